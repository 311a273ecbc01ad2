/*
 * Runs one text command against the built scene: the first word picks the action, and Find
 * resolves object paths from a root name down through child names. Click, down and up reach a
 * button, call reaches members of a class in Game's assembly by reflection, and show prints what
 * an object displays. Only click, down, up and call end with one Engine.Frame. An exception is
 * printed instead and skips that frame.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The player's commands, one a line: click PATH [X Y], down PATH, up PATH,
    /// call PATH|- Class.member[.member] [args], wait SECONDS, show PATH. A frame runs after each tap or call.
    /// </summary>
    public static class Player
    {
        public static void Execute(string line)
        {
            // Quoted text stays one word with its quotes trimmed, and the rest splits on
            // whitespace: click "Canvas/Menu/Play" 10 20 gives click, Canvas/Menu/Play, 10 and 20.
            var words = Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray();
            if (words.Length == 0) return;
            try
            {
                switch (words[0])
                {
                    // Coordinates are optional. A missing path word throws
                    // IndexOutOfRangeException, which the catch below prints.
                    case "click": Click(Find(words[1]), words.Skip(2).Select(Number).ToArray()); break;
                    // Unlike click, down and up go to the object without this method checking that
                    // it is active, interactable or a button.
                    case "down": Find(words[1]).OnPointerDown(); break;
                    case "up": Find(words[1]).OnPointerUp(); break;
                    case "call": Call(words); break;
                    // Wait returns so that no extra frame follows the waited time, and show only
                    // reads.
                    case "wait": Engine.Run(Number(words[1])); return;
                    case "show": Show(words[1]); return;
                    default: Console.WriteLine("error: unknown command '" + words[0] + "'"); return;
                }
            }
            catch (Exception e)
            {
                // As Unity logs an exception and goes on with the next frame.
                Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
                return;
            }
            Engine.Frame();
        }

        /// <summary>
        /// Invariant culture makes "0.5" parse the same in any locale. Text that is not a number
        /// throws FormatException.
        /// </summary>
        static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

        /// <summary>The object at a path of names from its root, active or not.</summary>
        public static GameObject Find(string path)
        {
            // Splits at the first slash only: "Canvas/Menu/Play" gives the root Canvas and the
            // child path Menu/Play.
            var names = path.Split('/', 2);
            // When several parentless objects share the name, the first in GameObject.all wins.
            var root = GameObject.all.Select(g => g.transform).FirstOrDefault(t => t.parent == null && t.name == names[0]);
            var found = names.Length == 1 ? root : root?.Find(names[1]);
            return found ? found.gameObject : throw new ArgumentException("no object at " + path);
        }

        /// <summary>A tap as Unity delivers it: to an active, interactable button, where its raycast filter accepts the point.</summary>
        static void Click(GameObject go, float[] point)
        {
            var button = go.GetComponent<Button>() ?? throw new ArgumentException(go.name + " is no button");
            // Only exactly two numbers count as a point. With none, one or three, the raycast
            // filter is not asked. A refused tap prints a message instead of invoking onClick.
            if (!go.activeInHierarchy || !button.interactable)
                Console.WriteLine(go.name + " does not take taps now");
            else if (point.Length == 2 && go.GetComponent<ICanvasRaycastFilter>() is ICanvasRaycastFilter filter && !filter.IsRaycastLocationValid(new Vector2(point[0], point[1]), null))
                Console.WriteLine("the tap falls through " + go.name);
            else
                button.onClick.Invoke();
        }

        /// <summary>Calls a method, or reads or sets a field or property, on the object's component or statically with '-'.</summary>
        static void Call(string[] words)
        {
            // In "call - Game.instance.choose 2", words[1] is the object path or '-' for static
            // access, words[2] the member chain, and the rest the arguments.
            var path = words[2].Split('.');
            // Classes match by simple name only, and the first type with that name is used.
            var type = typeof(Game).Assembly.GetTypes().FirstOrDefault(t => t.Name == path[0]) ?? throw new ArgumentException("no class " + path[0]);
            object target = words[1] == "-" ? null : Find(words[1]).GetComponent(type) ?? throw new ArgumentException(words[1] + " has no " + path[0]);
            var args = words.Skip(3).ToArray();
            var owner = type;
            for (int i = 1; i < path.Length; i++)
            {
                // A segment is a name with an optional generic argument: Get<Int32> gives Get and
                // Int32.
                var name = Regex.Match(path[i], @"^(\w+)(?:<(\w+)>)?$");
                // Static lookup applies whenever the current target is null, including after a
                // member that read null.
                var flags = BindingFlags.Public | BindingFlags.NonPublic | (target == null ? BindingFlags.Static : BindingFlags.Instance);
                // Takes the first method whose parameter count fits: for (int a, int b = 2), one
                // or two arguments match and three do not.
                var method = owner.GetMethods(flags).FirstOrDefault(m => m.Name == name.Groups[1].Value && m.IsGenericMethodDefinition == name.Groups[2].Success && m.GetParameters().Length >= args.Length
                    && m.GetParameters().Count(p => !p.IsOptional) <= args.Length);
                // A method is used only at the last segment. Earlier segments are always read as
                // fields or properties.
                if (method != null && i == path.Length - 1)
                {
                    // The type argument is looked up as System.<name>, so Int32 works and an
                    // unknown name throws.
                    if (name.Groups[2].Success) method = method.MakeGenericMethod(Type.GetType("System." + name.Groups[2].Value, true));
                    // Given arguments are converted to their parameter types, and trailing
                    // parameters left out take their declared defaults.
                    var values = method.GetParameters().Select((p, k) => k < args.Length ? Convert(args[k], p.ParameterType) : p.DefaultValue).ToArray();
                    var result = method.Invoke(target, values);
                    if (method.ReturnType != typeof(void)) Console.WriteLine("-> " + (result ?? "null"));
                    return;
                }
                // If a field and a property both match, the field wins.
                var field = owner.GetField(name.Value, flags);
                var property = owner.GetProperty(name.Value, flags);
                var valueType = field?.FieldType ?? property?.PropertyType ?? throw new MissingMemberException(owner.Name + " has no " + name.Value);
                // Setting needs the last segment and exactly one argument: call -
                // Game.instance.choose 2 reads instance, then sets choose to 2.
                if (i == path.Length - 1 && args.Length == 1)
                {
                    if (field != null) field.SetValue(target, Convert(args[0], valueType));
                    else property.SetValue(target, Convert(args[0], valueType));
                    return;
                }
                // Steps one member deeper. The next lookup uses the member's declared type, not
                // the runtime type of its value.
                target = field != null ? field.GetValue(target) : property.GetValue(target);
                owner = valueType;
            }
            Console.WriteLine("-> " + (target ?? "null"));
        }

        /// <summary>
        /// Object parameters receive the raw string. Other types go through ChangeType, so "3"
        /// becomes 3 for an int and "x" throws FormatException.
        /// </summary>
        static object Convert(string arg, Type type) =>
            type == typeof(object) ? arg : System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);

        /// <summary>Prints what the player would see of the object.</summary>
        static void Show(string path)
        {
            var go = Find(path);
            // Tells activeSelf and activeInHierarchy apart: an object switched on under a hidden
            // parent reads "inside a hidden object".
            var seen = new System.Collections.Generic.List<string>
            {
                go.activeInHierarchy ? "active" : go.activeSelf ? "inside a hidden object" : "hidden",
                "at (" + go.transform.localPosition.x + ", " + go.transform.localPosition.y + ")",
            };
            if (go.GetComponent<Text>() is Text text) seen.Add("text \"" + text.text + "\" alpha " + text.color.a);
            if (go.GetComponent<Image>() is Image image) seen.Add("image " + (image.sprite ? image.sprite.name : "none") + " colour " + Colour(image.color));
            if (go.GetComponent<Button>() is Button button && !button.interactable) seen.Add("not interactable");
            if (go.GetComponent<Struna>() is Struna struna) seen.Add("clip " + (struna.source ? struna.source.clip.name : "none (silent)"));
            if (go.transform.childCount > 0) seen.Add("children " + string.Join(" ", go.transform.Cast<Transform>().Select(t => t.name)));
            Console.WriteLine(path + ": " + string.Join(", ", seen));
        }

        /// <summary>
        /// Each channel gets at most two decimals: Color(1, 0.8f, 0) prints as (1, 0.8, 0, 1).
        /// </summary>
        static string Colour(Color c) => "(" + string.Join(", ", new[] { c.r, c.g, c.b, c.a }.Select(f => f.ToString("0.##", CultureInfo.InvariantCulture))) + ")";
    }
}
