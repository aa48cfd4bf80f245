// Stand-in for the vendor's TMFirmwareUpdater.exe, which writes the eSwap Pro's firmware from the
// package the program downloaded. Started by SettingsPanelActionsHandler.PerformFirmwareUpdate from
// the program's folder with the argument "path:<persistentDataPath>", it reports as the program reads
// it (SettingsPanelActionsHandler.StartCountdown and ConfirmFWWriteOK): lines in <path>/temp,
// "TMFirmwareUpdater: dProgress 0.250000" ... "dProgress 1.000000", then the success line.
// Nothing is written to a controller.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

public static class TMFirmwareUpdater
{
    public const string SuccessLine = "This eSwap PRO Controller has been successfully updated.";

    public static void Main(string[] args)
    {
        string folder = args.Where(a => a.StartsWith("path:")).Select(a => a.Substring("path:".Length)).FirstOrDefault() ?? ".";
        string temp = Path.Combine(folder, "temp");
        File.WriteAllText(temp, "");
        for (int step = 0; step <= 4; step++)
        {
            File.AppendAllText(temp, string.Format(CultureInfo.InvariantCulture, "TMFirmwareUpdater: dProgress {0:F6}\n", step / 4.0));
            Thread.Sleep(100);
        }
        File.AppendAllText(temp, SuccessLine + "\n");
    }
}
