// Stand-in for the vendor's TMFirmwareUpdater.exe, which writes the eSwap Pro's firmware from the
// package the program downloaded. Started by SettingsPanelActionsHandler.PerformFirmwareUpdate from
// the program's folder with the argument "path:<persistentDataPath>", it takes the firmware package
// from that folder, under the file name the update manifest eSwapPS4.xml beside it gives, and reports
// as the program reads it (SettingsPanelActionsHandler.StartCountdown and ConfirmFWWriteOK): lines in
// <path>/temp, "TMFirmwareUpdater: dProgress 0.000000" ... "dProgress 1.000000" a second apart, then
// the success line; without the package, one line with "error" instead.
// Nothing is written to a controller.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;

public static class TMFirmwareUpdater
{
    public const string SuccessLine = "This eSwap PRO Controller has been successfully updated.";

    public static void Main(string[] args)
    {
        string folder = args.Where(a => a.StartsWith("path:")).Select(a => a.Substring("path:".Length)).FirstOrDefault() ?? ".";
        string temp = Path.Combine(folder, "temp");
        string package = PackagePath(folder);
        if (package == null || !File.Exists(package))
        {
            File.WriteAllText(temp, "TMFirmwareUpdater: error: no firmware package in " + folder + "\n");
            return;
        }
        File.WriteAllText(temp, string.Format("TMFirmwareUpdater: writing {0} ({1} bytes)\n", Path.GetFileName(package), File.ReadAllBytes(package).Length));
        for (int step = 0; step <= 4; step++)
        {
            Thread.Sleep(1000);
            File.AppendAllText(temp, string.Format(CultureInfo.InvariantCulture, "TMFirmwareUpdater: dProgress {0:F6}\n", step / 4.0));
        }
        File.AppendAllText(temp, SuccessLine + "\n");
    }

    // The manifest's eSwapPS4Firmware entry: its version, then its package file name.
    static string PackagePath(string folder)
    {
        string manifest = Path.Combine(folder, "eSwapPS4.xml");
        if (!File.Exists(manifest)) return null;
        var doc = new XmlDocument { XmlResolver = null };
        doc.Load(manifest);
        XmlNode file = doc.SelectSingleNode("Apps/Garbenix/eSwap/eSwapPS4Firmware")?.ChildNodes[1];
        return file == null ? null : Path.Combine(folder, file.InnerText);
    }
}
