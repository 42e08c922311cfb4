/*
 * Finds the folder holding run.sh, then starts the program with run.sh on an empty profile store
 * for the "Program" collection. It stops the program once the collection is done.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>
/// Starts the whole program with the README's command (run.sh), with no saved profiles, and
/// stops it after the tests.
/// </summary>
public class ProgramFixture : IDisposable
{
    public static readonly string Root = FindRoot();
    public const string Site = "http://127.0.0.1:18080/web";

    static string FindRoot()
    {
        // Walks up from the test binaries until a folder holds run.sh.
        var dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "run.sh"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        return dir;
    }

    public ProgramFixture()
    {
        var profiles = Path.Combine(Root, "site/App_Data/Profiles");
        // With the profiles folder deleted, every user starts from default settings.
        if (Directory.Exists(profiles)) Directory.Delete(profiles, true);
        Run("run.sh");
    }

    public static void Run(string args)
    {
        using (var process = Process.Start(new ProcessStartInfo("bash", args) { WorkingDirectory = Root, UseShellExecute = false }))
        {
            process.WaitForExit();
            // Any nonzero exit fails the fixture or the calling test at once.
            if (process.ExitCode != 0) throw new Exception("bash " + args + " failed");
        }
    }

    public void Dispose()
    {
        Run("run.sh stop");
    }
}

[CollectionDefinition("Program")]
public class ProgramCollection : ICollectionFixture<ProgramFixture> { }
