// Stand-in for the native video server process that loads RvnService: it creates the stand-in
// request machine and translation manager, starts RvnService's host with them, and stops it on
// SIGTERM or SIGINT. The service endpoint (port) is in this program's .exe.config; the data
// file and the site's frames folder are its appSettings, relative to the program's folder.
using System;
using System.Configuration;
using System.IO;
using Mono.Unix;
using Mono.Unix.Native;
using RvnService;

namespace RvnHost
{
    static class Program
    {
        static void Main()
        {
            Func<string, string> setting = name => Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings[name]));
            var server = new StandInServer(setting("DataFile"), setting("FramesFolder"), setting("BlankFrame"));

            var host = new RvnServiceHost();
            host.Start(server, server);
            Console.WriteLine("RvnService started");

            UnixSignal.WaitAny(new[] { new UnixSignal(Signum.SIGTERM), new UnixSignal(Signum.SIGINT) });
            host.Stop();
            Console.WriteLine("RvnService stopped");
        }
    }
}
