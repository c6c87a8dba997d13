/*
 * Runs the game from a terminal. Main reads the options and builds the scene. Each line of
 * standard input then becomes a command, followed by a batch of frames and a printout of the
 * board. Command turns words into taps, drags, button clicks, keys or reflected method calls, and
 * Press delivers them as pointer events up the handler chain. Print lists the piles, score, hint,
 * open dialogs and sprite names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// The start program: the scene, the frame loop, the commands from standard input, the board.
public static class Program
{
    public static void Main(string[] args)
    {
        // Gives the word at offset at after the flag, or null when the flag is absent: with --seed
        // 7, Option("--seed") is "7". A flag given as the last word throws.
        string Option(string name, int at = 1) => Array.IndexOf(args, name) is int i && i >= 0 ? args[i + at] : null;
        Application.persistentDataPath = Path.GetFullPath(Option("--data") ?? "data");
        if (Option("--seed") is string seed) UnityEngine.Random.InitState(int.Parse(seed));
        Scene.Build(Option("--test-animation"), Option("--test-animation", 2));
        Run(60);
        for (string line; (line = Console.ReadLine()) != null;)
        {
            var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            Console.WriteLine("> " + string.Join(" ", w));
            // Kept when the command throws, so a failed command still runs its frames and prints
            // the board.
            int frames = 60;
            try
            {
                frames = Command(w);
            }
            catch (Exception e)
            {
                // Errors from methods run by Call arrive wrapped by reflection, so the inner
                // exception is printed instead.
                Console.WriteLine(e is TargetInvocationException ? e.InnerException : e);
            }
            Run(frames);
        }
        Run(-1);
    }

    // Runs frames and prints the board; ends (saving PlayerPrefs) after a frame in which the game quit.
    static void Run(int frames)
    {
        for (int i = 0; i < frames && !Application.quitRequested; i++) Engine.Frame();
        if (frames < 0 || Application.quitRequested)
        {
            // Flushes PlayerPrefs and exits, so Print is skipped; negative frames take this path
            // at once without running any frame.
            PlayerPrefs.Save();
            Environment.Exit(0);
        }
        Print();
    }

    // Plays one command; answers how many frames to run after it (-1: quit).
    static int Command(string[] w)
    {
        switch (w[0])
        {
            case "tap":
                var cards = Anchor(w[1]).getAllCards();
                // With a card index, presses that card; otherwise presses the top card, or the
                // pile itself when it is empty.
                Press(w.Length > 2 ? cards[int.Parse(w[2])].gameObject : cards.Count > 0 ? cards[^1].gameObject : Anchor(w[1]).gameObject);
                break;
            case "drag":
                // Drags card w[2] of pile w[1] to where pile w[3] puts its next card; z is dropped
                // when the Vector3 becomes a Vector2.
                Press(Anchor(w[1]).getAllCards()[int.Parse(w[2])].gameObject, Spot(Anchor(w[3])));
                break;
            case "click":
                var button = Find(w[1]).Select(g => g.GetComponent<Button>()).First(b => b != null);
                Press(button.gameObject);
                // After the pointer events, the click listeners are invoked directly, but only for
                // a button that is interactable and active.
                if (button.interactable && button.isActiveAndEnabled) button.onClick.Invoke();
                break;
            case "gui":
                GUI.pressed = w[1];
                break;
            case "key":
                Input.down.Add(Enum.Parse<KeyCode>(w[1], true));
                break;
            case "call":
                Call(w[1], w[2], w.Skip(3).ToArray());
                break;
            case "wait":
                // Seconds times 60, parsed with invariant culture: wait 0.5 runs 30 frames.
                return (int)Math.Round(float.Parse(w[1], CultureInfo.InvariantCulture) * 60);
            case "show":
                return 0;
            case "quit":
                return -1;
            default:
                throw new ArgumentException("unknown command: " + w[0]);
        }
        return 60;
    }

    /// <summary>
    /// Piles as Scene builds them: 0 stock, 1 waste, 2 to 5 foundations, 6 to 12 columns, 13
    /// animation.
    /// </summary>
    static CardAnchor Anchor(string idx) => Game.instance.solitaireCardAnchors[int.Parse(idx)];

    // Where an anchor's next card goes.
    static Vector3 Spot(CardAnchor a) => a.transform.TransformPoint(a.getNextCardPos());

    /// <summary>
    /// Passes null event data, because the callbacks use the event captured in Press. The first
    /// object up from the target that has an enabled handler receives the event.
    /// </summary>
    static void Send<T>(GameObject target, Action<T> f) where T : IEventSystemHandler => ExecuteEvents.ExecuteHierarchy<T>(target, null, (h, _) => f(h));

    // A press on the target; with a destination, a drag there before the release.
    static void Press(GameObject target, Vector2? to = null)
    {
        var e = new PointerEventData(EventSystem.current) { pointerEnter = target, position = target.transform.position };
        Send<IPointerDownHandler>(target, h => h.OnPointerDown(e));
        if (to != null)
        {
            Send<IBeginDragHandler>(target, h => h.OnBeginDrag(e));
            // Because the same event object is moved, the drag and the release both report the
            // destination.
            e.position = to.Value;
            Send<IDragHandler>(target, h => h.OnDrag(e));
        }
        Send<IPointerUpHandler>(target, h => h.OnPointerUp(e));
    }

    // Scene objects by name, active ones first.
    static IEnumerable<GameObject> Find(string name) => Scene.root.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).Where(g => g.name == name).OrderBy(g => !g.activeInHierarchy);

    // A public method of a scene object's components, or a static one of a class, picked by argument count.
    static void Call(string target, string method, string[] args)
    {
        var obj = Find(target).FirstOrDefault();
        // When an object has that name, its MonoBehaviours' instance methods are searched.
        // Otherwise the name must be a type in Game's assembly, whose public static methods are
        // used.
        var found = obj != null
            ? obj.GetComponents<MonoBehaviour>().SelectMany(c => c.GetType().GetMethods().Where(m => !m.IsStatic).Select(m => (o: (object)c, m)))
            : typeof(Game).Assembly.GetType(target).GetMethods(BindingFlags.Static | BindingFlags.Public).Select(m => (o: (object)null, m));
        // Takes the first method with that name whose parameters beyond the given words are all
        // optional; those take their defaults. So f(int a, bool b = false) called with 3 gets 3
        // and false.
        var (o, mi) = found.First(x => x.m.Name == method && x.m.GetParameters().Length >= args.Length && x.m.GetParameters().Skip(args.Length).All(p => p.IsOptional));
        var result = mi.Invoke(o, mi.GetParameters().Select((p, i) => i < args.Length ? Arg(args[i], p.ParameterType) : p.DefaultValue).ToArray());
        if (result != null) Console.WriteLine("= " + result);
    }

    static object Arg(string s, Type t)
    {
        if (s == "null") return null;
        if (t.IsEnum) return Enum.Parse(t, s);
        // For object parameters the type is guessed: 5 becomes an int, true a bool, anything else
        // a string.
        if (t == typeof(object)) t = int.TryParse(s, out _) ? typeof(int) : bool.TryParse(s, out _) ? typeof(bool) : typeof(string);
        return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Values 1 and 11 to 13 become A, J, Q and K, followed by a suit letter picked by index: value
    /// 12 with suit 1 prints QS.
    /// </summary>
    static string Name(Card c) => c.getHidden() ? "##" : (c.getValue() switch { 1 => "A", 11 => "J", 12 => "Q", 13 => "K", int v => v.ToString() }) + "HSDC"[c.getSuit()];
    static string Texts(Component c) => string.Join(" | ", c.GetComponentsInChildren<Text>().Where(t => t.text != "").Select(t => t.name + ": " + t.text.Replace("\n", " / ")));
    static string Look(Card c) => c == null ? "-" : c.GetComponent<Image>().sprite?.name;

    // The renderer's plain stand-in.
    static void Print()
    {
        var g = Game.instance;
        var anchors = g.solitaireCardAnchors;
        for (int i = 0; i < anchors.Length; i++)
            Console.WriteLine($"[{i}] {anchors[i].name}: " + string.Join(" ", anchors[i].getAllCards().Select(Name).DefaultIfEmpty("-")));
        Console.WriteLine($"score {g.scoreText.text} | moves {g.moveStepText.text} | time {g.timerText.text} | mode {g.getGameMode()} | deals left {anchors[0].dealsLeftText.text}");
        // The hint is the prompt's card, on the pile whose next-card spot it sits nearest.
        var hint = g.smartPrompt.GetComponentsInChildren<Card>().FirstOrDefault();
        var to = hint == null ? null : anchors.OrderBy(a => Vector3.Distance(hint.transform.position, Spot(a))).First();
        Console.WriteLine("hint: " + (hint == null ? "-" : $"{Name(hint)} -> [{Array.IndexOf(anchors, to)}] {to.name}"));
        // Without includeInactive, hidden dialogs are skipped, so only open ones are listed, each
        // with its visible texts.
        var dialogs = g.GetComponentsInChildren<BaseUI>().Select(d => d.name + (Texts(d) is var t && t != "" ? " {" + t + "}" : ""));
        Console.WriteLine("dialogs: " + string.Join("; ", dialogs.DefaultIfEmpty("-")));
        var labels = g.bottomPanel.GetComponentsInChildren<Text>().Where(t => t != g.bottomPanel.modeText && t.text != "").Select(t => t.text);
        Console.WriteLine("bottom: " + string.Join(" ", labels) + " | " + g.bottomPanel.modeText.text);
        var all = anchors.SelectMany(a => a.getAllCards()).ToList();
        var face = all.FirstOrDefault(c => !c.getHidden());
        Console.WriteLine($"looks: theme={g.bgTheme.sprite?.name} back={Look(all.FirstOrDefault(c => c.getHidden()))} face={Look(face)} suit={(face == null ? "-" : face.bigSuitImg.sprite?.name)}");
    }
}
