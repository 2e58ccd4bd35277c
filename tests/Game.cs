using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example as a user does: its own Main on a save folder, fed typed commands. Each play
/// loads the game afresh, as a new process would, with Random seeded.
/// </summary>
static class Game
{
    // The game's assemblies, and the save's formatter with its cache of types, loaded afresh.
    class Context : AssemblyLoadContext
    {
        protected override Assembly Load(AssemblyName name) =>
            name.Name == "Stubs" || name.Name == "Assembly-CSharp" || name.Name == "Example" || name.Name == "System.Runtime.Serialization.Formatters"
                ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"))
                : null;
    }

    public static string NewSave()
    {
        var dir = Path.Combine(Path.GetTempPath(), "gladiator-tests", Guid.NewGuid().ToString("N"), "save");
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// The example's output for the commands (';' between them). The region is the device's
    /// locale, null for none; setup runs first, given the game's types by name.
    /// </summary>
    public static string Play(string save, string commands, string region = "en-US", Action<Func<string, Type>> setup = null) =>
        Run(type =>
        {
            type("UnityEngine.Random").GetMethod("InitState").Invoke(null, new object[] { 7 });
            setup?.Invoke(type);
            type("Program, Example").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new[] { save } });
        }, commands, region);

    /// <summary>
    /// Runs the body in a fresh load of the game, given its types by name, with the commands as the
    /// console's input; returns what the game wrote.
    /// </summary>
    public static string Run(Action<Func<string, Type>> body, string commands = "", string region = "en-US")
    {
        var context = new Context();
        var output = new StringWriter();
        var culture = CultureInfo.CurrentCulture;
        var stdin = Console.In;
        var stdout = Console.Out;
        try
        {
            CultureInfo.CurrentCulture = region == null ? CultureInfo.InvariantCulture : new CultureInfo(region);
            Console.SetIn(new StringReader(commands.Replace(';', '\n')));
            Console.SetOut(output);
            using (context.EnterContextualReflection())
            {
                body(name => Type.GetType(name.Contains(',') ? name : name + ", Stubs") ?? Type.GetType(name + ", Assembly-CSharp"));
            }
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
            Console.SetIn(stdin);
            Console.SetOut(stdout);
        }
        return output.ToString();
    }

    /// <summary>
    /// In this process: a new save folder and an empty scene at normal speed, nothing pending.
    /// </summary>
    public static string FreshScene()
    {
        var save = NewSave();
        Application.persistentDataPath = save;
        GameData.Unload();
        Host.Scenes[99] = () => { };
        Host.LoadScene(99);
        Time.timeScale = 1;
        return save;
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
    /// A save past the tutorial and the privacy question, changed as the test needs.
    /// </summary>
    public static string Save(Action<GameData> change = null)
    {
        var save = NewSave();
        var data = Saved(save);
        data.TutorialProgress = 1;
        change?.Invoke(data);
        data.Save();
        PlayerPrefs.SetInt("GdprState", (int)GdprState.Accepted);
        GameData.Unload();
        return save;
    }

    /// <summary>
    /// The text of the last `show` in the output.
    /// </summary>
    public static string LastShow(string output) => output.Substring(output.LastIndexOf("> show", StringComparison.Ordinal));

    /// <summary>
    /// The commands repeated n times.
    /// </summary>
    public static string Times(int n, string commands) => string.Concat(System.Linq.Enumerable.Repeat(commands + ";", n));
}
