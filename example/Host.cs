/*
 * Reads one command per line, runs it against the loaded level and prints results to the writer
 * given at construction. Run splits the line into words and dispatches on the first. Input
 * commands queue presses and axis values in Input, and frame commands step Engine.Frame and then
 * print Status. The ui command calls a public MenuController method by reflection once the right
 * canvas group is interactable. Show and Tapes only read the scene: Show dumps an object's
 * component fields through Format, and Tapes lists the nearest numbered rigidbodies. Engine.print
 * goes to the same writer, so engine messages and command results share one stream, in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Runs the typed commands on the running level: frames, input, the menu's controls, and what to
/// show. Each command that runs frames prints the status line.
/// </summary>
public class Host
{
    /// <summary>
    /// Names of MenuController methods that Control lets through only while the options canvas
    /// group is interactable; every other name is checked against the main menu group, apart from
    /// PlayClick and ToggleOptionsMenu, which pass with either group.
    /// </summary>
    static readonly string[] OptionsControls = { "ChangeVolume", "ChangeQuality", "ChangeSensitivity", "ChangeFOV", "ToggleInvert", "ToggleFullscreen", "ChangeResolution", "ApplyScreenSettings" };
    /// <summary>
    /// Matches the position Levels gives the tape outline when it is built; Status reports the
    /// outline as "-" while it sits exactly there.
    /// </summary>
    static readonly Vector3 OutOfTheWay = new Vector3(-999, -999, -999);
    readonly TextWriter output;

    public Host(TextWriter output)
    {
        this.output = output;
        // Engine messages, such as the "trigger" line Animator.SetTrigger prints, go to the same
        // writer as command results, interleaved in the order they happen.
        Engine.print = output.WriteLine;
    }

    public void Run(string line)
    {
        // Everything from the first '#' on is dropped, and words split on runs of spaces or tabs,
        // so a blank or comment-only line does nothing. For "key  Jump # x", words is
        // {"key","Jump"} and rest is "Jump".
        int hash = line.IndexOf('#');
        string[] words = (hash >= 0 ? line.Substring(0, hash) : line).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        // rest rejoins the remaining words with single spaces, so a multi-word button name arrives
        // as one argument.
        string rest = string.Join(" ", words.Skip(1));
        switch (words[0])
        {
            case "frames":
                Frames(int.Parse(rest));
                break;
            case "key":
                // The press is queued and reaches the one frame run here; the release is queued
                // after it and lands on whichever frame runs next, though GetButton reads false at
                // once.
                Input.SetButton(rest, true);
                Frames(1);
                Input.SetButton(rest, false);
                break;
            case "hold":
                Input.SetButton(rest, true);
                break;
            case "release":
                Input.SetButton(rest, false);
                break;
            case "axis":
                // The last word is the value, and every word between the command and it forms the
                // axis name: "axis Mouse X 2.5" sets "Mouse X" to 2.5. The value stays until set
                // again, and no frame runs.
                Input.SetAxis(string.Join(" ", words.Skip(1).Take(words.Length - 2)), float.Parse(words[words.Length - 1], CultureInfo.InvariantCulture));
                break;
            case "ui":
                // A frame runs and the status prints even when Control refuses the call.
                Control(words[1], words.Length > 2 ? words[2] : null);
                Frames(1);
                break;
            case "show":
                Show(rest);
                break;
            case "tapes":
                Tapes(int.Parse(rest));
                break;
            default:
                output.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    void Frames(int n)
    {
        // Stops early once Engine.quit is set; the status line prints either way, including for
        // "frames 0".
        for (int i = 0; i < n && !Engine.quit; i++) Engine.Frame();
        output.WriteLine(Status());
    }

    /// <summary>Does what the menu's button or slider does, unless its canvas group is not interactable.</summary>
    void Control(string method, string argument)
    {
        MenuController menu = MenuController.instance;
        MethodInfo m = typeof(MenuController).GetMethod(method);
        if (!InGame() || m == null)
        {
            output.WriteLine("no such control: " + method);
            return;
        }
        bool interactable = OptionsControls.Contains(method) ? menu.optionsMenuCanvasGroup.interactable
            : method == "PlayClick" || method == "ToggleOptionsMenu" ? menu.mainMenuCanvasGroup.interactable || menu.optionsMenuCanvasGroup.interactable
            : menu.mainMenuCanvasGroup.interactable;
        if (!interactable)
        {
            output.WriteLine("not interactable: " + method);
            return;
        }
        ParameterInfo[] p = m.GetParameters();
        // Only the first parameter is filled, from the second word converted with the invariant
        // culture: "ui ChangeVolume 0.5" passes 0.5 if that parameter is a float. A parameterless
        // method gets a null argument array, and extra words are ignored.
        object[] args = p.Length == 0 ? null : new[] { Convert.ChangeType(argument, p[0].ParameterType, CultureInfo.InvariantCulture) };
        // Invoke wraps anything the menu method throws in TargetInvocationException; printing its
        // inner message keeps one failing control from ending the command loop.
        try { m.Invoke(menu, args); }
        catch (TargetInvocationException e) { output.WriteLine("error in MenuController: " + e.InnerException.Message); }
    }

    static bool InGame()
    {
        // False until the game level's GameController is present and active, for example during
        // the splash, so callers skip everything that reads game objects.
        return GameController.instance != null && GameController.instance.gameObject.activeInHierarchy;
    }

    public static string Status()
    {
        string cursor = "cursor=" + (Cursor.visible ? "visible" : "hidden");
        string t = string.Format(CultureInfo.InvariantCulture, "t={0:F2}", Time.time);
        // The line is space-separated key=value tokens; outside the game only the time and cursor
        // appear, with menu=-.
        if (!InGame()) return t + " menu=- " + cursor;
        Player p = Player.instance;
        GameController gc = GameController.instance;
        // A held body shows as its name followed by the quoted title read from the MenuTape on the
        // player's replaceTape.
        string held = p.grabbedRigidbody == null ? "-" : p.grabbedRigidbody.name + ":\"" + p.replaceTape.GetComponent<MenuTape>().tapeText.text + "\"";
        // Vectors have their spaces removed so each stays a single token of the space-separated
        // line.
        string outline = p.tapeOutline.position == OutOfTheWay ? "-" : p.tapeOutline.position.ToString().Replace(" ", "");
        string sound = MusicController.instance.mixer.currentSnapshot == null ? "-" : MusicController.instance.mixer.currentSnapshot.name;
        // The subtitle is shown, quoted, only while the Apparition component is enabled.
        string subtitle = Apparition.instance.enabled ? "\"" + Apparition.instance.subText.text + "\"" : "-";
        return string.Format(CultureInfo.InvariantCulture,
            "{0} menu={1} {2} pos={3} look={4} fov={5:F1} grounded={6} outline={7} held={8} tvzone={9} worlds={10} spheres={11:F2},{12:F2},{13:F2} sound={14} subtitle={15}",
            t, MenuController.instance.inMenu, cursor, p.transform.position.ToString().Replace(" ", ""),
            p.playerCameraTransform.forward.ToString().Replace(" ", ""), p.playerCamera.fieldOfView, p.isGrounded, outline, held,
            p.inTvZone, gc.mainMaskValue, gc.sphereScale[0], gc.sphereScale[1], gc.sphereScale[2], sound, subtitle);
    }

    void Show(string name)
    {
        if (name == "settings")
        {
            // Prints the live audio, quality and screen values, then each line of the prefs file
            // as stored, indented.
            output.WriteLine(string.Format(CultureInfo.InvariantCulture, "volume={0:F3} antiAliasing={1} screen={2}x{3} fullScreen={4}",
                AudioListener.volume, QualitySettings.antiAliasing, Screen.width, Screen.height, Screen.fullScreen));
            if (File.Exists(Levels.PrefsFile)) foreach (string pref in File.ReadAllLines(Levels.PrefsFile)) output.WriteLine("  " + pref);
            return;
        }
        GameObject g = Engine.Find(name);
        if (g == null)
        {
            output.WriteLine("no object called " + name);
            return;
        }
        output.WriteLine(g.name + (g.activeSelf ? "" : " (inactive)") + " layer=" + g.layer + " tag=" + g.tag);
        foreach (Component c in g.GetComponents<Component>())
        {
            output.WriteLine("  " + c.GetType().Name);
            // Walks from the component's own type up its base types, stopping before Component or
            // UnityEngine.Object, so fields of classes in between, such as Behaviour, still print.
            // DeclaredOnly ties each field to the type declaring it, so none prints twice.
            for (Type type = c.GetType(); type != typeof(Component) && type != typeof(UnityEngine.Object); type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Auto-property backing fields, named like <volume>k__BackingField, print as
                    // volume.
                    output.WriteLine("    " + f.Name.Replace("<", "").Replace(">k__BackingField", "") + " = " + Format(f.GetValue(c)));
                }
            }
        }
    }

    static string Format(object v)
    {
        // Case order matters: string comes before IEnumerable because a string is a sequence of
        // chars. Text, TextMesh, Material and Transform come before the general Component and
        // UnityEngine.Object cases that would otherwise catch them.
        switch (v)
        {
            case null: return "null";
            case string s: return "\"" + s + "\"";
            // At most three decimals with trailing zeros dropped: 0.12345 prints 0.123 and 2f
            // prints 2.
            case float f: return f.ToString("0.###", CultureInfo.InvariantCulture);
            case UnityEngine.UI.Text text: return "Text \"" + text.text + "\"";
            case TextMesh mesh: return "TextMesh \"" + mesh.text + "\"";
            case Material m: return "Material " + m.name + " {" + string.Join(", ", m.Properties.Select(kv => kv.Key + ": " + Format(kv.Value))) + "}";
            case Transform tr: return tr.name + " at " + tr.position;
            case Component c: return c.name + " (" + c.GetType().Name + ")";
            case UnityEngine.Object o: return o.GetType().Name + " " + o.name;
            // Items go back through Format one by one, so nested lists and arrays of objects
            // recurse with the same rules.
            case IEnumerable items: return "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]";
            default: return Convert.ToString(v, CultureInfo.InvariantCulture);
        }
    }

    void Tapes(int n)
    {
        Vector3 at = Player.instance.transform.position;
        // Candidates are active objects whose name parses as an integer and that carry a
        // Rigidbody.
        IEnumerable<Rigidbody> tapes = Engine.Objects.Where(g => g.activeInHierarchy && int.TryParse(g.name, out int seed))
            .Select(g => g.GetComponent<Rigidbody>()).Where(r => r != null);
        // Sorted by distance from where the player stood at the call, nearest first; an n above
        // the count lists them all, and n of 0 or less lists none.
        foreach (Rigidbody tape in tapes.OrderBy(r => Vector3.Distance(r.position, at)).Take(n))
        {
            output.WriteLine(tape.name + " " + tape.position);
        }
    }
}
