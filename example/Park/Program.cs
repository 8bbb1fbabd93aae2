// The console program that plays the engine's part for the game scripts: it loads the park scene, runs
// frames and reads commands, one a line, from standard input (coordinates are screen pixels, origin
// bottom-left).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program {
    /// <summary>
    /// Printed for an unknown command, a wrong number of words, or a coordinate or time that is not
    /// a number.
    /// </summary>
    const string Usage = "commands: touch X Y | move X Y | release | tap X Y | wait SECONDS | show | go SCENE | quit";
    /// <summary>
    /// The last touch position, shared by touch, move, release and tap; move and release act from
    /// it without being given a new start point.
    /// </summary>
    static Vector2 finger;

    /// <summary>
    /// Registers the scenes, loads the first one and runs half a second before reading commands.
    /// Each non-blank line is echoed after "&gt; " and then run; the loop ends at end of input or
    /// on quit, and Main always returns 0.
    /// </summary>
    public static int Main() {
        ParkScene.Register();
        Application.LoadLevel(ParkScene.FirstScene);
        Host.RunFor(0.5f);
        string line;
        while ((line = Console.ReadLine()) != null) {
            string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            if (!Run(w)) {
                break;
            }
        }
        Host.Quit();
        return 0;
    }

    /// <summary>
    /// The invariant culture makes "1.5" parse the same in any locale; text that is not a number
    /// throws FormatException, which Run catches.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static bool Run(string[] w) {
        // Command words are matched case-insensitively, but the number of words must be exact.
        string cmd = w[0].ToLowerInvariant();
        try {
            if (cmd == "touch" && w.Length == 3) {
                finger = new Vector2(F(w[1]), F(w[2]));
                Touch(TouchPhase.Began, finger, Vector2.zero);
            } else if (cmd == "move" && w.Length == 3) {
                Vector2 from = finger, to = new Vector2(F(w[1]), F(w[2]));
                // The drag is split into six frames, each with its delta from the previous point:
                // from (0, 0) to (60, 0) every frame moves 10 pixels, with delta (10, 0).
                for (int i = 1; i <= 6; i++) {
                    Vector2 last = finger;
                    finger = Vector2.Lerp(from, to, i / 6f);
                    Touch(TouchPhase.Moved, finger, finger - last);
                }
            } else if (cmd == "release" && w.Length == 1) {
                Touch(TouchPhase.Ended, finger, Vector2.zero);
                Lift();
            } else if (cmd == "tap" && w.Length == 3) {
                finger = new Vector2(F(w[1]), F(w[2]));
                Touch(TouchPhase.Began, finger, Vector2.zero);
                // A tap is Began and Ended on two frames in a row at the same point, followed by
                // Lift.
                Touch(TouchPhase.Ended, finger, Vector2.zero);
                Lift();
            } else if (cmd == "wait" && w.Length == 2) {
                Host.RunFor(F(w[1]));
            } else if (cmd == "show" && w.Length == 1) {
                foreach (GameObject root in Host.Roots) {
                    Show(root, 0);
                }
            } else if (cmd == "go" && w.Length == 2) {
                // The current scene is left before the next one loads, and a quarter second then
                // runs.
                ParkScene.Leave();
                Application.LoadLevel(w[1]);
                Host.RunFor(0.25f);
            } else if (cmd == "quit" && w.Length == 1) {
                return false;
            } else {
                Console.WriteLine(Usage);
            }
        } catch (FormatException) {
            Console.WriteLine(Usage);
        }
        return true;
    }

    static void Touch(TouchPhase phase, Vector2 position, Vector2 delta) {
        // There is only ever one touch: finger 0, a 1/60 second delta time and a tap count of 1,
        // followed by exactly one frame.
        Host.SetTouches(new Touch { fingerId = 0, phase = phase, position = position, deltaPosition = delta, deltaTime = 1f / 60f, tapCount = 1 });
        Host.RunFrame();
    }

    static void Lift() {
        // With no touches set, 0.2 seconds run, so the release settles before the next command.
        Host.SetTouches();
        Host.RunFor(0.2f);
    }

    /// <summary>
    /// Prints one line per object, indented two spaces per depth, then recurses into the children
    /// in transform order.
    /// </summary>
    static void Show(GameObject go, int depth) {
        Transform t = go.transform;
        string text = new string(' ', depth * 2) + go.name + (t.parent != null ? "  parent=" + t.parent.name : "")
            + string.Format(CultureInfo.InvariantCulture, "  pos=({0:F2}, {1:F2})", t.position.x, t.position.y);
        SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
        if (sr != null) {
            text += "  order=" + sr.sortingOrder + "  sprite=" + (sr.sprite != null ? sr.sprite.name : "none");
            // The color is printed only when it differs from white.
            if (sr.color != Color.white) {
                text += "  color=" + sr.color;
            }
        }
        if (!go.activeInHierarchy) {
            text += "  inactive";
        }
        string[] clips = go.GetComponents<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name).ToArray();
        if (clips.Length > 0) {
            text += "  playing=" + string.Join(",", clips);
        }
        if (go.GetComponents<ParticleSystem>().Any(p => p.isPlaying)) {
            text += "  particles";
        }
        // Text from the registered scene describers is appended after two spaces.
        string extra = ParkScene.Describe(go);
        Console.WriteLine(extra != null ? text + "  " + extra : text);
        foreach (Transform child in t) {
            Show(child.gameObject, depth + 1);
        }
    }
}
