using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using AdapterRPGtoTPC;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// The host: sets the save folder (first argument, ./save by default), registers the scenes,
/// loads scene 0 and plays what the user types, one command a line.
/// </summary>
static class Program
{
    const string Help = "commands: wait S | tap NAME | hold NAME S | axis NAME VALUE | drag DX | show | net on|off | ads on|off | fps N | load N | menu NAME ITEM | quit";

    static void Main(string[] args)
    {
        var save = Path.GetFullPath(args.Length > 0 ? args[0] : "save");
        Application.persistentDataPath = save;
        PlayFab.PlayFabSettings.LocalAccountsFile = save.TrimEnd('/') + "-cloud.json";
        // What the remote-config service sends: one flat JSON object of key to number or string.
        var remote = save.TrimEnd('/') + "-remote.json";
        if (File.Exists(remote))
            RemoteSettings.SetValues(JsonSerializer.Deserialize<System.Collections.Generic.Dictionary<string, JsonElement>>(File.ReadAllText(remote))
                .ToDictionary(p => p.Key, p => p.Value.ValueKind == JsonValueKind.Number ? (object)p.Value.GetDouble() : p.Value.GetString()));
        Scenes.Register();
        Console.WriteLine(Help);
        Host.LoadScene(0);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            try
            {
                if (!Run(words)) break;
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine(Help);
            }
        }
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static GameObject Target(string name)
    {
        var target = Host.Find(name);
        if (target == null) Console.WriteLine("no active object named " + name);
        return target;
    }

    static bool Run(string[] w)
    {
        GameObject target;
        switch (w[0])
        {
            case "wait":
                Host.Run(Number(w[1]));
                break;
            case "tap":
                if ((target = Target(w[1])) == null) break;
                Host.PointerDown(target);
                Host.PointerUp(target);
                Host.Click(target);
                Host.Frame();
                break;
            case "hold":
                if ((target = Target(w[1])) == null) break;
                Host.PointerDown(target);
                Host.Run(Number(w[2]));
                Host.PointerUp(target);
                Host.Click(target);
                Host.Frame();
                break;
            case "axis":
                CrossPlatformInputManager.SetAxis(w[1], Number(w[2]));
                break;
            case "drag":
                Input.SetMouseButton(0, true);
                Host.Frame();
                Input.mousePosition.x += Number(w[1]);
                Host.Frame();
                Input.SetMouseButton(0, false);
                Host.Frame();
                break;
            case "show":
                Show();
                break;
            case "net":
                Application.internetReachability = w[1] == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                break;
            case "ads":
                AdsManager.Filled = w[1] == "on";
                break;
            case "fps":
                Host.FrameRate = Number(w[1]);
                break;
            case "load":
                Host.LoadScene((int)Number(w[1]));
                Host.Frame();
                break;
            case "menu":
                if ((target = Target(w[1])) == null) break;
                var item = string.Join(" ", w.Skip(2));
                foreach (var c in target.GetComponents<MonoBehaviour>())
                foreach (var m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.GetCustomAttribute<ContextMenu>()?.menuItem == item) m.Invoke(c, null);
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine(Help);
                break;
        }
        return true;
    }

    // The active objects, their texts, buttons and fighters.
    static void Show()
    {
        Console.WriteLine("scene " + SceneManager.activeSceneBuildIndex + (Time.timeScale != 1 ? ", time scale " + Time.timeScale : "")
                          + (Screen.sleepTimeout == SleepTimeout.NeverSleep ? ", screen never sleeps" : ""));
        foreach (var root in Host.ActiveRoots.Where(r => !r.name.StartsWith("~"))) Print(root.transform, 1);
    }

    static void Print(Transform t, int depth)
    {
        var g = t.gameObject;
        var s = new StringBuilder(new string(' ', depth * 2) + g.name);
        var text = g.GetComponent<Text>();
        if (text != null && text.text != "") s.Append(" \"" + text.text.Replace("\n", " ") + "\"");
        var button = g.GetComponent<Button>();
        if (button != null) s.Append(button.interactable ? " [button]" : " [button, disabled]");
        var image = g.GetComponent<Image>();
        if (image != null && image.sprite != null) s.Append(" <" + image.sprite.name + ">");
        if (image != null && image.fillAmount < 1) s.Append(" fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
        var color = image != null ? image.color : text != null ? text.color : Color.white;
        if (color != Color.white) s.Append(" colour " + color);
        var outline = g.GetComponent<Outline>();
        if (outline != null && outline.enabled) s.Append(" outline " + outline.effectColor);
        var turned = Quaternion.Angle(Quaternion.identity, t.localRotation);
        if (turned > 0.5f) s.Append(" turned " + turned.ToString("0", CultureInfo.InvariantCulture) + " deg");
        var fighter = g.GetComponent<HumanAdapter>();
        if (fighter != null)
        {
            var h = fighter.HumanRPGObject;
            s.Append(string.Format(CultureInfo.InvariantCulture, " hp {0:0.#}/{1:0.#}, team {2}, {3} at ({4:0.#}, {5:0.#})", h.CurrentHealth, h.MaxHealth, h.FractionMask,
                g.GetComponent<TPC_Controller.DZInteractiveObject.Human>().State, t.position.x, t.position.z));
            foreach (var cloth in h.ClosedOnHuman.AllCarringObjects.Select(c => c.CarredRPGGameObject).OfType<DZ_RPG_Engine.ClothArmor>())
                s.Append(", wears cloth " + cloth.Appearance);
        }
        Console.WriteLine(s);
        foreach (Transform child in t)
            if (child.gameObject.activeSelf) Print(child, depth + 1);
    }
}
