// The host's part of the Unity engine: a console player. It creates a GameObject with the named
// MonoBehaviour, as a scene holding it would, runs frames and takes commands from standard input.
// Usage: dotnet run --project stubs/Player -- [KEY=VALUE ...] ClassName
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Program
    {
        private const string Help = "Commands: show | click NAME | toggle NAME | type NAME TEXT | key KEY[+KEY] | open ClassName [Field=Value ...] [Method=\"a,b\"] | wait SECONDS | quit";

        public static int Main(string[] args)
        {
            var className = args.LastOrDefault(a => !a.Contains('='));
            foreach (var setting in args.Where(a => a.Contains('=')))
            {
                var i = setting.IndexOf('=');
                Environment.SetEnvironmentVariable(setting.Substring(0, i), setting.Substring(i + 1));
            }
            if (className == null)
            {
                Console.WriteLine("Usage: dotnet run --project stubs/Player -- [KEY=VALUE ...] ClassName");
                Console.WriteLine(Help);
                return 1;
            }
            Run(() => Open(className, ""));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine("> " + line);
                }
                if (line == "quit")
                {
                    break;
                }
                Run(() => Execute(line));
            }
            return 0;
        }

        /// <summary>Runs a command, then frames until nothing is pending.</summary>
        private static void Run(Action command)
        {
            try
            {
                command();
                // Unity runs frames continuously in real time. This player runs frames only after
                // each command, and stops once nothing is pending or the game-time limit is
                // reached.
                if (!EngineLoop.RunUntilIdle())
                {
                    Console.WriteLine("(still busy after 60 seconds of game time)");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + e.Message);
            }
        }

        private static void Execute(string line)
        {
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "show":
                    Console.Write(Show());
                    break;
                case "click":
                    if (!EngineLoop.Click(rest) && !EngineLoop.ClickGui(rest))
                    {
                        Console.WriteLine("Nothing to click named " + rest);
                    }
                    break;
                case "toggle":
                    if (!EngineLoop.Toggle(rest))
                    {
                        Console.WriteLine("No toggle to switch named " + rest);
                    }
                    break;
                case "type":
                    var nameEnd = rest.IndexOf(' ');
                    var field = nameEnd < 0 ? rest : rest.Substring(0, nameEnd);
                    if (!EngineLoop.Type(field, nameEnd < 0 ? "" : rest.Substring(nameEnd + 1)))
                    {
                        Console.WriteLine("No input field named " + field);
                    }
                    break;
                case "key":
                    EngineLoop.PressKeys(rest.Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k.Trim(), true)).ToArray());
                    break;
                case "open":
                    var classEnd = rest.IndexOf(' ');
                    Open(classEnd < 0 ? rest : rest.Substring(0, classEnd), classEnd < 0 ? "" : rest.Substring(classEnd + 1));
                    break;
                case "wait":
                    EngineLoop.RunFor(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture));
                    break;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }

        /// <summary>
        /// Field=Value pairs; a value with spaces goes in double quotes: Title="Two words". A public
        /// method named in place of a field (Setup="1,Odin,true") is called before the first frame, as
        /// its caller outside this code would call it before Start.
        /// </summary>
        private static void Open(string className, string fieldValues)
        {
            var type = PrefabDescriptions.FindType(className);
            var values = new Dictionary<string, string>();
            var calls = new Dictionary<MethodInfo, string>();
            foreach (Match m in Regex.Matches(fieldValues, "(\\w+)=(?:\"([^\"]*)\"|(\\S+))"))
            {
                var value = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
                var method = type.GetMethods().FirstOrDefault(x => x.Name == m.Groups[1].Value);
                if (method != null)
                {
                    calls[method] = value;
                }
                else
                {
                    values[m.Groups[1].Value] = value;
                }
            }
            var component = PrefabDescriptions.Create(type, values);
            foreach (var call in calls)
            {
                // Methods are invoked after the component is created but before any frame runs.
                // The values are converted by Arguments, which splits them at commas unless the
                // method takes one string.
                call.Key.Invoke(component, Arguments(call.Key.GetParameters(), call.Value));
            }
        }

        /// <summary>
        /// The value split at commas and converted to the parameter types in order; a delegate
        /// parameter gets null, and a lone string parameter takes the whole value.
        /// </summary>
        private static object[] Arguments(ParameterInfo[] parameters, string value)
        {
            var parts = new Queue<string>(parameters.Length == 1 && parameters[0].ParameterType == typeof(string) ? new[] { value } : value.Split(','));
            return parameters.Select(p => typeof(Delegate).IsAssignableFrom(p.ParameterType) ? null
                : PrefabDescriptions.ConvertText(parts.Dequeue().Trim(), p.ParameterType)).ToArray();
        }

        /// <summary>The active objects, indented by depth, with their texts and widgets; then the OnGUI drawing.</summary>
        private static string Show()
        {
            var sb = new StringBuilder();
            foreach (var root in EngineLoop.AllObjects.Where(o => o.transform.parent == null && o.activeInHierarchy))
            {
                ShowObject(root, 0, sb);
            }
            foreach (var label in EngineLoop.GuiLabels)
            {
                sb.AppendLine("GUI label: " + label);
            }
            foreach (var button in EngineLoop.GuiButtons)
            {
                sb.AppendLine("GUI button: [" + button + "]");
            }
            return sb.ToString();
        }

        private static void ShowObject(GameObject go, int depth, StringBuilder sb)
        {
            var parts = new List<string>();
            foreach (var c in go.GetComponents<Component>())
            {
                switch (c)
                {
                    case Button b:
                        parts.Add(b.interactable ? "[button]" : "[button, not interactable]");
                        break;
                    case Toggle t:
                        parts.Add(t.isOn ? "[toggle on]" : "[toggle off]");
                        break;
                    case TMP_InputField input:
                        parts.Add("[input \"" + input.text + "\"]");
                        break;
                    case Text text:
                        parts.Add("\"" + text.text + "\"");
                        break;
                    case TMP_Text text:
                        parts.Add("\"" + text.text + "\"");
                        break;
                    case Image image when image.overrideSprite != null:
                        parts.Add("(image " + image.overrideSprite.name + ")");
                        break;
                    case MonoBehaviour mb when mb.GetType().Assembly != typeof(MonoBehaviour).Assembly:
                        parts.Add("<" + mb.GetType().Name + ">");
                        break;
                }
            }
            sb.Append(' ', depth * 2).Append(go.name);
            if (parts.Count > 0)
            {
                sb.Append(' ').Append(string.Join(" ", parts));
            }
            sb.AppendLine();
            for (var i = 0; i < go.transform.childCount; i++)
            {
                var child = go.transform.GetChild(i).gameObject;
                if (child.activeSelf)
                {
                    ShowObject(child, depth + 1, sb);
                }
            }
        }
    }
}
