// Stand-in for the vendor's Thrustmapper app installer (ThrustmapperPS4_Setup_<version>.exe on the
// update server). The program downloads it into persistentDataPath and, on the install click, quits and
// starts it with the argument "WebUpdate:<persistentDataPath>" (SettingsPanelActionsHandler.OpenUpdateFile).
// It installs nothing: it writes one line saying what it would install to <that folder>/AppInstaller.log,
// and fails (exit code 1) when that folder does not exist.
using System;
using System.IO;
using System.Linq;

public static class AppInstaller
{
    public static int Main(string[] args)
    {
        string folder = args.Where(a => a.StartsWith("WebUpdate:")).Select(a => a.Substring("WebUpdate:".Length)).FirstOrDefault();
        if (folder == null || !Directory.Exists(folder))
        {
            Console.Error.WriteLine("AppInstaller: no such folder: " + folder);
            return 1;
        }
        string package = Path.GetFileName(typeof(AppInstaller).Assembly.Location);
        File.AppendAllText(Path.Combine(folder, "AppInstaller.log"), package + ": would install the Thrustmapper app (web update from " + folder + ")\n");
        return 0;
    }
}
