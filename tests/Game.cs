using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the example as a user does: a fresh process on a save folder, fed typed commands.
/// </summary>
static class Game
{
    public static string NewSave()
    {
        var dir = Path.Combine(Path.GetTempPath(), "gladiator-tests", Guid.NewGuid().ToString("N"), "save");
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// The example's output for the commands; region is the device's locale (none: no region set).
    /// </summary>
    public static string Play(string save, string commands, string region = "en_US.UTF-8")
    {
        var dir = AppContext.BaseDirectory;
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        start.ArgumentList.Add(Path.Combine(dir, "Example.dll"));
        start.ArgumentList.Add(save);
        start.Environment.Remove("LC_ALL");
        start.Environment["LANG"] = region ?? "C";
        using var process = Process.Start(start);
        process.StandardInput.Write(commands.Replace(';', '\n') + "\nquit\n");
        process.StandardInput.Close();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    /// <summary>
    /// The saved game, read by the game's own code.
    /// </summary>
    public static GameData Saved(string save)
    {
        Application.persistentDataPath = save;
        GameData.Unload();
        return GameData.GetGameData();
    }

    /// <summary>
    /// The last `show` of the output.
    /// </summary>
    public static string LastShow(string output) => output.Substring(output.LastIndexOf("> show", StringComparison.Ordinal));
}
