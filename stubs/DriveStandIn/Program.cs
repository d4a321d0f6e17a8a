// Starts the drive stand-in (Drive.cs) by hand: dotnet run --project stubs/DriveStandIn [-- <settings file>]
using System;
using System.IO;
using System.Threading;

namespace DriveStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "drive.settings");
            DriveSettings settings = DriveSettings.Load(file);
            Drive drive = Drive.Start(settings);
            Console.WriteLine("Drive stand-in " + settings.MCode + " on " + settings.Address + ":" + drive.Port
                + (settings.SerialPort != "" ? " and " + settings.SerialPort : "") + ", files in "
                + Path.GetFullPath(settings.Folder) + ". Ctrl+C ends it.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
