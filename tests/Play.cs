using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game as the example runs it: the levels that its scene code builds, frames and input
/// through its commands. No script may fail on the way.
/// </summary>
public class Play
{
    public readonly StringWriter Log = new StringWriter();
    readonly Host host;

    public static string NewPrefs() { return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs"); }

    /// <summary>Loads the level; level 1 is booted to its start menu.</summary>
    public Play(int level = 1, string prefs = null)
    {
        Levels.Setup(prefs ?? NewPrefs());
        foreach (string axis in new[] { "Horizontal", "Vertical", "Mouse X", "Mouse Y" }) Input.SetAxis(axis, 0);
        foreach (string button in new[] { "Duck", "Mouse2" }) Input.SetButton(button, false);
        Engine.quit = false;
        host = new Host(Log);
        Engine.Load(level);
        if (level == 1) Do("frames 6");
    }

    /// <summary>Runs the commands and gives the last status line.</summary>
    public string Do(params string[] commands)
    {
        foreach (string c in commands) host.Run(c);
        string[] lines = Log.ToString().Split('\n');
        Assert.DoesNotContain(lines, l => l.StartsWith("error"));
        return lines.LastOrDefault(l => l.StartsWith("t=")) ?? "";
    }

    public void StartGame() { Do("ui StartGame", "frames 60"); }

    public static List<Rigidbody> Tapes()
    {
        return Engine.Objects.Where(g => g.activeInHierarchy && g.layer == Levels.TapeLayer && int.TryParse(g.name, out int seed))
            .Select(g => g.GetComponent<Rigidbody>()).OrderBy(r => Vector3.Distance(r.position, Player.instance.transform.position)).ToList();
    }

    /// <summary>Lays the tape, or the nearest one, on the floor where the player looks down, and looks down at it.</summary>
    public Rigidbody LookAtTape(Rigidbody tape = null)
    {
        tape = tape ?? Tapes()[0];
        tape.position = Player.instance.transform.position + new Vector3(0, 0.02f, 1.36f);
        Do("axis Mouse Y -1", "frames 18", "axis Mouse Y 0", "frames 2");
        return tape;
    }

    public Rigidbody PickUpTape(Rigidbody tape = null)
    {
        tape = LookAtTape(tape);
        Do("key Mouse0", "axis Mouse Y 1", "frames 18", "axis Mouse Y 0", "frames 20");
        return tape;
    }

    public void GoTo(float x, float z)
    {
        Player.instance.transform.position = new Vector3(x, 0, z);
        Player.instance.myRigidbody.velocity = Vector3.zero;
    }

    /// <summary>Picks up the tape, or the nearest one, and inserts it.</summary>
    public Rigidbody Insert(int tv, Rigidbody tape = null)
    {
        tape = PickUpTape(tape);
        InsertHeld(tv);
        return tape;
    }

    /// <summary>Takes the held tape to the TV, clicks it in and waits for the world to open.</summary>
    public void InsertHeld(int tv)
    {
        GoTo(-4 + 4 * tv, 3.3f);
        Do("frames 30", "key Mouse0", "frames 200");
    }

    /// <summary>Clicks the TV, facing it with empty hands, and waits for the world to close.</summary>
    public void Eject(int tv)
    {
        GoTo(-4 + 4 * tv, 3.3f);
        Do("frames 5", "key Mouse0", "frames 200");
    }
}
