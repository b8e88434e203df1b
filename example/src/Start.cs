// The start: plays the Unity host's part (scenes, prefabs, frame loop, input) for Program and for tests.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using MMO.Client.Unity.World.Objects;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Everything here runs on the calling thread: commands and frames never overlap.
    /// </summary>
    public static class Start
    {
        public const string Usage = "commands: click HANDLER [INT] | type OBJECT TEXT... | toggle OBJECT on|off | dropdown OBJECT INDEX | scroll OBJECT 0..1"
            + " | key KEYCODE | press|drag|release OBJECT X Y | wait SECONDS | show | quit";

        /// <summary>
        /// Register runs once per process. A later Setup, as tests may call, only reloads the Start
        /// scene.
        /// </summary>
        static bool s_bRegistered;
        static readonly Stopwatch s_clock = Stopwatch.StartNew();

        /// <summary>Registers the scenes and prefabs (once) and loads "Start".</summary>
        public static void Setup()
        {
            if (!s_bRegistered)
            {
                s_bRegistered = true;
                Scenes.Register();
            }
            Host.LoadScene("Start");
        }

        /// <summary>Runs frames of 1/30 s in real time for that long (at least one).</summary>
        public static void Frames(float seconds)
        {
            // The frame count is seconds × 30, rounded, with a minimum of 1. For example, "wait
            // 0.5" gives 15 frames, and Frames(0) gives one.
            int n = Math.Max(1, (int)Math.Round(seconds * 30));
            for (int i = 0; i < n && !Host.QuitRequested; i++)
            {
                long t0 = s_clock.ElapsedMilliseconds;
                Layout();
                Host.RunFrame(1 / 30f);
                // Each frame sleeps out the rest of its 33 ms. A frame that takes longer is not
                // made up.
                int wait = 33 - (int)(s_clock.ElapsedMilliseconds - t0);
                if (wait > 0)
                {
                    Thread.Sleep(wait);
                }
            }
        }

        /// <summary>The engine's grid layout: a scroll view's cards side by side, the scrolled-to one at x 0.</summary>
        static void Layout()
        {
            foreach (GameObject go in Host.ActiveObjects())
            {
                ScrollRect r = go.GetComponent<ScrollRect>();
                GridLayoutGroup g = r == null || r.content == null ? null : r.content.GetComponent<GridLayoutGroup>();
                for (int i = 0; g != null && i < r.content.childCount; i++)
                {
                    // Card i sits at (i − scroll × (count − 1)) × cell width. With 3 cards of 300
                    // and scroll 0.5 this gives −300, 0 and 300. At scroll 1 the last card is at
                    // 0. This runs before every frame.
                    r.content.GetChild(i).localPosition = new Vector3((i - r.horizontalNormalizedPosition * (r.content.childCount - 1)) * g.cellSize.x, 0, 0);
                }
            }
        }

        static float F(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        static T Get<T>(string name)
        {
            GameObject go = Host.Find(name);
            T c = go == null ? default(T) : go.GetComponent<T>();
            // An object that is missing, or that lacks the component, throws ArgumentException,
            // which Command prints as an error.
            if (c == null)
            {
                throw new ArgumentException("no active " + typeof(T).Name + " '" + name + "'");
            }
            return c;
        }

        /// <summary>Runs one command line between frames; returns what it printed.</summary>
        public static string Command(string line)
        {
            // Splitting drops empty entries, so runs of spaces count as one separator.
            string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                // An empty line matches no case and falls through to the usage text, as an unknown
                // command does.
                switch (a.Length == 0 ? "" : a[0])
                {
                    case "click": return Click(a[1], a.Length > 2 ? (object)int.Parse(a[2]) : null);
                    // Every word after the object name is joined back with single spaces. "type
                    // Name hello world" sets "hello world", and with no words the text becomes
                    // empty.
                    case "type": Get<InputField>(a[1]).text = string.Join(" ", a, 2, a.Length - 2); return "";
                    // Any word other than "on" turns the toggle off.
                    case "toggle": Get<Toggle>(a[1]).isOn = a[2] == "on"; return "";
                    case "dropdown": Get<Dropdown>(a[1]).value = int.Parse(a[2]); return "";
                    case "scroll": Get<ScrollRect>(a[1]).horizontalNormalizedPosition = F(a[2]); return "";
                    case "key":
                        // The key is held down for one frame and released for the next. An unknown
                        // key name throws ArgumentException and prints as an error.
                        KeyCode k = Enum.Parse<KeyCode>(a[1], true);
                        Host.SetKey(k, true);
                        Frames(0);
                        Host.SetKey(k, false);
                        Frames(0);
                        return "";
                    case "press":
                    case "drag":
                    case "release":
                        Vector2 pos = new Vector2(F(a[2]), F(a[3]));
                        bool bOk = a[0] == "press" ? Host.PointerDown(a[1], pos) : a[0] == "drag" ? Host.Drag(a[1], pos) : Host.PointerUp(a[1], pos);
                        return bOk ? "" : "no active object '" + a[1] + "'\n";
                    case "wait": Frames(F(a[1])); return "";
                    case "show": return Show();
                    case "quit": Host.Quit(); return "";
                }
            }
            catch (Exception e) when (!(e is IndexOutOfRangeException || e is FormatException))
            {
                return "error: " + (e is TargetInvocationException ? e.InnerException : e).Message + "\n";
            }
            catch (Exception)
            {
            }
            return Usage + "\n";
        }

        /// <summary>Calls the public handler on the last active project component that has it, else clicks the button of that name.</summary>
        static string Click(string handler, object arg)
        {
            // With an argument, only a handler taking one int matches; without one, only a
            // parameterless handler matches.
            Type[] sig = arg == null ? Type.EmptyTypes : new[] { typeof(int) };
            MonoBehaviour target = null;
            MethodInfo method = null;
            foreach (GameObject go in Host.ActiveObjects())
            {
                foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
                {
                    MethodInfo m = b.GetType().GetMethod(handler, BindingFlags.Public | BindingFlags.Instance, null, sig, null);
                    // Each match overwrites the previous one, so the last active match in
                    // ActiveObjects order wins. Methods declared by engine classes are never
                    // chosen.
                    if (m != null && b.isActiveAndEnabled && m.DeclaringType.Assembly != typeof(MonoBehaviour).Assembly)
                    {
                        target = b;
                        method = m;
                    }
                }
            }
            if (target != null)
            {
                method.Invoke(target, arg == null ? null : new[] { arg });
                return "clicked " + handler + " on " + target.name + " (" + target.GetType().Name + ")\n";
            }
            // When no component handler exists, a button of that name is clicked instead.
            if (Host.Find(handler) != null && Host.Click(handler, Vector2.zero))
            {
                return "clicked button " + handler + "\n";
            }
            return "no active handler or object '" + handler + "'\n";
        }

        static string V(Vector3 v)
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", v.x, v.y, v.z);
        }

        /// <summary>The active objects by depth, with texts, fills, toggles, values, items and hp.</summary>
        static string Show()
        {
            StringBuilder sb = new StringBuilder("scene " + Application.loadedLevelName + "\n");
            foreach (GameObject go in Host.ActiveObjects())
            {
                // Objects below a tank view are skipped, so a tank prints as one line, not as its
                // parts.
                if (go.transform.parent != null && go.transform.parent.GetComponentInParent<LevelObjects.TankView>() != null)
                {
                    continue;
                }
                // Each ancestor adds two spaces of indent.
                for (Transform p = go.transform.parent; p != null; p = p.parent)
                {
                    sb.Append("  ");
                }
                sb.Append(go.name);
                foreach (Component c in go.GetComponents<Component>())
                {
                    LevelObjects.ItemView view = c as LevelObjects.ItemView;
                    // Each component adds at most one suffix. An image shows only while partly
                    // filled, and an item view with an item shows its id, team, world position
                    // and, if present, its hp.
                    sb.Append(c switch
                    {
                        Text t => " \"" + t.text + "\"",
                        InputField f => " [" + f.text + "]",
                        Image i when i.fillAmount < 1 => string.Format(CultureInfo.InvariantCulture, " fill={0:0.00}", i.fillAmount),
                        Toggle t => t.isOn ? " on" : " off",
                        Dropdown d => " value=" + d.value,
                        ScrollRect r => string.Format(CultureInfo.InvariantCulture, " scroll={0:0.00}", r.horizontalNormalizedPosition),
                        Destroyable d => " hp=" + d.hp + "/" + d.hpMax,
                        UI.VehicleListElement e => " vehicle=" + e.Record.id.Value + (e.IsActive ? " owned" : "") + " x=" + e.ViewPos.x,
                        _ when view != null && view.Item != null => " " + view.Item.Id + " team=" + view.Item.Team + " pos=" + V(go.transform.position)
                            + (view.Item.Property.ContainsKey("hp") ? " hp=" + view.Item.Property["hp"] + "/" + view.Item.Property["hp.max"] : ""),
                        _ => ""
                    });
                }
                sb.Append('\n');
            }
            return sb.ToString();
        }
    }
}
