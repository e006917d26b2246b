/*
 * Turns lines of text into simulated input on the running game and writes back what the game
 * reports. The static constructor attaches the log, scene-load, analytics, ad and sound hooks
 * once, all printing to one shared writer, and each new Player swaps that writer. Run splits a
 * line into words and dispatches it: pointer commands go through Drag and Pinch, which feed
 * touches frame by frame, and show walks the active hierarchy through Tree and Describe, printing
 * one line per object. The click, tap, drag, pinch, key and wait commands advance frames
 * themselves, so a caller only feeds lines in order until Run returns false.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Plays the typed commands: click PATH, tap X Y, drag X1 Y1 X2 Y2, pinch X Y D1 D2, key NAME, wait SECONDS, show [PATH], quit.
    /// Points are screen pixels; a press lasts a frame, a drag moves over several.
    /// </summary>
    public class Player
    {
        /// <summary>
        /// Static so the hooks attached once in the static constructor print to whichever writer
        /// the latest Player was given; before any Player exists everything is discarded.
        /// </summary>
        static TextWriter output = TextWriter.Null;

        /// <summary>
        /// Runs once per process, so the hooks are attached a single time however many Players are
        /// made; each lambda reads output when it fires rather than keeping a writer of its own.
        /// </summary>
        static Player()
        {
            // Plain log messages get a "log: " prefix; other types are prefixed with the LogType
            // name, so a warning prints as "Warning: " followed by the message.
            Host.LogHandler = (type, message) => output.WriteLine(type == LogType.Log ? "log: " + message : type + ": " + message);
            Host.SceneLoaded += name => output.WriteLine("scene: " + name);
            Umeng.Analytics.Print = line => output.WriteLine(line);
            AdsManager.Print = line => output.WriteLine(line);
            AudioSource.HostOnSound += (source, what) => output.WriteLine("sound: " + what);
        }

        /// <summary>Prints to writer what the game logs, each scene switch and the analytics, ad and sound calls.</summary>
        public Player(TextWriter writer)
        {
            // Because output is static, this changes where every hook prints, and the last Player
            // created decides where all output goes.
            output = writer;
        }

        /// <summary>Plays one command line; false once the game should end.</summary>
        public bool Run(string line)
        {
            // Empty entries are dropped, so runs of spaces make no empty words and "tap  10   20"
            // still gives three words.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word starts with # do nothing and keep the session
            // going.
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            // Numbers parse with the invariant culture, so the decimal separator is "." on any
            // machine; a missing word or a non-number throws instead of being skipped.
            float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
            switch (words[0])
            {
                case "click":
                    // The path is every word after "click" joined back with single spaces, so
                    // names containing a space still match; GameObject.Find returns only active
                    // objects.
                    GameObject target = GameObject.Find(string.Join(" ", words.Skip(1)));
                    if (target == null) output.WriteLine("no active object " + string.Join(" ", words.Skip(1)));
                    else EventSystem.HostClick(target);
                    // A frame runs whether or not the object was found, so the click is processed
                    // before the next command is read.
                    Host.Frame();
                    break;
                case "tap":
                    // A tap is a drag whose two ends are equal, so Drag sends no moves: down, one
                    // frame, up.
                    Drag(new Vector2(F(1), F(2)), new Vector2(F(1), F(2)));
                    break;
                case "drag":
                    Drag(new Vector2(F(1), F(2)), new Vector2(F(3), F(4)));
                    break;
                case "pinch":
                    Pinch(new Vector2(F(1), F(2)), F(3), F(4));
                    break;
                case "key":
                    // The word must be a KeyCode member name, matched with case, such as "key
                    // Escape"; an unknown name throws.
                    Input.HostPressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                    Host.Frame();
                    break;
                case "wait":
                    Host.RunSeconds(F(1));
                    break;
                case "show":
                    // With no path the listing covers every active root; otherwise the rest of the
                    // line, joined with spaces, names the one object to start from.
                    output.Write(Show(words.Length > 1 ? string.Join(" ", words.Skip(1)) : null));
                    break;
                case "quit":
                    return false;
                default:
                    output.WriteLine("commands: click PATH, tap X Y, drag X1 Y1 X2 Y2, pinch X Y D1 D2, key NAME, wait SECONDS, show [PATH], quit");
                    break;
            }
            // Even after a command other than quit, the session ends once the game itself has
            // asked to quit.
            return !Host.QuitRequested;
        }

        /// <summary>One finger: down at from, moved to to over ten frames, up there.</summary>
        public static void Drag(Vector2 from, Vector2 to)
        {
            // Finger 0 goes down and a frame runs so the press is seen on its own before any
            // movement.
            Input.HostTouchDown(0, from);
            Host.Frame();
            // Equal ends skip the ten move frames, which is what makes a tap.
            if (from != to)
            {
                for (int i = 1; i <= 10; i++)
                {
                    // Step i puts the finger i tenths of the way along, so step 10 lands exactly
                    // on to; from (0,0) to (100,0) passes x = 10, 20 … 100.
                    Input.HostTouchMove(0, Vector2.Lerp(from, to, i / 10f));
                    Host.Frame();
                }
            }
            Input.HostTouchUp(0);
            Host.RunFrames(2); // the release frame, then one without any touch
        }

        /// <summary>Two fingers on a level line centred on centre, from apart, going down a frame apart, moved to to apart over ten frames, up.</summary>
        public static void Pinch(Vector2 centre, float from, float to)
        {
            // The fingers land on separate frames, finger 0 left of centre first, each half of
            // from away along x.
            Input.HostTouchDown(0, centre - new Vector2(from / 2, 0));
            Host.Frame();
            Input.HostTouchDown(1, centre + new Vector2(from / 2, 0));
            Host.Frame();
            for (int i = 1; i <= 10; i++)
            {
                // Half the spacing at step i; from 200 to 400 gives halves 110, 120 … 200, so the
                // fingers end 400 apart.
                Vector2 half = new Vector2(Mathf.Lerp(from, to, i / 10f) / 2, 0);
                Input.HostTouchMove(0, centre - half);
                Input.HostTouchMove(1, centre + half);
                Host.Frame();
            }
            // Both fingers lift in the same frame, then the release frame and one touch-free frame
            // run, as in Drag.
            Input.HostTouchUp(0);
            Input.HostTouchUp(1);
            Host.RunFrames(2);
        }

        /// <summary>The active scene and the active objects below path (every root when null), with what each shows.</summary>
        public static string Show(string path)
        {
            // The scene line always comes first, even when the path is not found.
            var text = new StringBuilder("scene " + Host.ActiveScene + "\n");
            if (path == null)
            {
                // Roots with activeSelf false are left out, as Tree leaves out such children, so
                // nothing under an inactive object is listed.
                foreach (GameObject root in Host.RootObjects.Where(r => r.activeSelf)) Tree(root.transform, 1, text);
            }
            else
            {
                // Find sees only active objects, so a path below an inactive parent reports "no
                // active object".
                GameObject start = GameObject.Find(path);
                if (start == null) text.Append("  no active object " + path + "\n");
                else Tree(start.transform, 1, text);
            }
            return text.ToString();
        }

        /// <summary>
        /// Two spaces of indent per level, starting at depth 1; a child with activeSelf false is
        /// skipped together with everything below it.
        /// </summary>
        static void Tree(Transform node, int depth, StringBuilder text)
        {
            text.Append(new string(' ', depth * 2)).Append(node.name).Append(Describe(node.gameObject)).Append('\n');
            foreach (Transform child in node)
                if (child.gameObject.activeSelf) Tree(child, depth + 1, text);
        }

        static string Describe(GameObject go)
        {
            var parts = new StringBuilder();
            // Components are read in the order the object holds them, and each adds at most one
            // fragment: a switch takes the first case that matches, so a disabled Image or an
            // unmuted AudioSource adds nothing.
            foreach (Component c in go.GetComponents<Component>())
            {
                switch (c)
                {
                    // Text is always printed, with "hidden" before it when the component is
                    // disabled.
                    case Text t: parts.Append((t.enabled ? " text \"" : " hidden text \"") + t.text + "\""); break;
                    case AudioSource u when u.mute: parts.Append(" muted"); break;
                    case Image i when i.enabled: parts.Append(" image " + Name(i.sprite) + Tint(i.color) + Pixels(i.sprite)); break;
                    case RawImage r when r.enabled: parts.Append(" texture " + Name(r.texture)); break;
                    case SpriteRenderer s: parts.Append((s.enabled ? " sprite " : " hidden sprite ") + Name(s.sprite) + Tint(s.color) + " order " + s.sortingOrder); break;
                    // The first point is rounded to whole units, and the material colour is only
                    // added when the shared material has a _Color property.
                    case LineRenderer l: parts.Append(" line " + l.positionCount + " points" + Tint(l.startColor) + " order " + l.sortingOrder
                        + (l.positionCount > 0 ? " from " + Mathf.RoundToInt(l.GetPosition(0).x) + "," + Mathf.RoundToInt(l.GetPosition(0).y) : "")
                        + (l.sharedMaterial != null && l.sharedMaterial.HasProperty("_Color") ? " material" + Tint(l.sharedMaterial.color) : "")); break;
                    case Animator a: parts.Append(" state " + (a.HostStateName ?? "-")); break;
                    case Canvas v when v.overrideSorting: parts.Append(" order " + v.sortingOrder); break;
                    case Toggle g: parts.Append(g.isOn ? " on" : " off"); break;
                    // Only enabled colliders on objects without a RectTransform count as
                    // clickable; colliders on UI objects are not reported this way.
                    case Collider2D d when d.enabled && !(go.transform is RectTransform): parts.Append(" clickable"); break;
                }
            }
            // Anything that can be pressed gets its screen point: a Selectable, a click handler or
            // any 2D collider, enabled or not.
            if (go.GetComponent<Selectable>() != null || go.GetComponent<IPointerClickHandler>() != null || go.GetComponent<Collider2D>() != null)
            {
                Vector2 at = EventSystem.HostScreenPointOf(go);
                parts.Append(" at " + Mathf.RoundToInt(at.x) + "," + Mathf.RoundToInt(at.y));
            }
            Transform tr = go.transform;
            // Only the x scale is checked; when it is not 1 the local offset is printed too, as in
            // "scale 1.5 offset 20,-40".
            if (tr.localScale.x != 1) parts.Append(" scale " + tr.localScale.x.ToString("0.###", CultureInfo.InvariantCulture) + " offset " + Mathf.RoundToInt(tr.localPosition.x) + "," + Mathf.RoundToInt(tr.localPosition.y));
            return parts.ToString();
        }

        /// <summary>The most used colours that a sprite's texture holds besides white and clear (a fill layer's paint, the line art).</summary>
        static string Pixels(Sprite sprite) => sprite == null || sprite.texture == null ? "" : string.Concat(sprite.texture.GetPixels32()
            .Where(c => c.a > 0 && !(c.r == 255 && c.g == 255 && c.b == 255)).GroupBy(Hex).OrderByDescending(g => g.Count()).Take(3)
            .Select(g => " " + g.Key + " x" + g.Count()));

        /// <summary>
        /// Width and height come from the sprite's rect, truncated to whole numbers, as in "star
        /// 64x64".
        /// </summary>
        static string Name(Sprite sprite) => sprite == null ? "none" : sprite.name + " " + (int)sprite.rect.width + "x" + (int)sprite.rect.height;

        static string Name(Texture texture) => texture == null ? "none" : texture.name + " " + texture.width + "x" + texture.height;

        /// <summary>
        /// Four two-digit uppercase hex bytes in r, g, b, a order, so opaque red is "#FF0000FF".
        /// </summary>
        static string Hex(Color32 c) => "#" + c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + c.a.ToString("X2");

        /// <summary>
        /// Pure white adds nothing, so only tinted graphics show a colour; the Color is converted
        /// to Color32 before Hex formats it.
        /// </summary>
        static string Tint(Color color) => color == Color.white ? "" : " colour " + Hex(color);
    }
}
