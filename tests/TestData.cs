using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestData
{
    /// <summary>The engine finds the game's folders from the current directory, wherever the build output is.</summary>
    [ModuleInitializer]
    internal static void RunFromTheRepository()
    {
        Directory.SetCurrentDirectory(typeof(TestData).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
            .First(a => a.Key == "RepoRoot").Value);
    }

    /// <summary>A fresh, empty folder for a device's saved progress.</summary>
    public static string NewDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }
}
