// The host: does the Unity player's part (data path, scenes, frames) and turns typed commands into a player's input.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Runs Start with the command-line options, then passes each non-blank standard-input line,
    /// trimmed, to Run. It stops at end of input or once the engine reports a quit request.
    /// </summary>
    public static int Main(string[] args)
    {
        Start(args);
        string line;
        // The quit flag is tested before ReadLine, so no further line is read after a "quit"
        // command or an Application.Quit made by the game itself.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            if (line.Trim().Length > 0) Run(line.Trim());
        // The end of the commands ends the app, as the player leaving it would.
        if (!Engine.QuitRequested) Application.Quit();
        return 0;
    }

    /// <summary>Options: [SCENE] [--prefs FILE] [--lang LANGUAGE] [--seed N].</summary>
    public static void Start(params string[] args)
    {
        string scene = "FirstLoad";
        // An option that takes a value reads the next argument by advancing i. Any other argument
        // is taken as the scene name, so the last one wins: "Lobby --seed 7" starts Lobby with
        // seed 7. An option given last, without its value, throws.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--prefs") PlayerPrefs.FilePath = args[++i];
            else if (args[i] == "--lang") Application.systemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), args[++i], true);
            else if (args[i] == "--seed") UnityEngine.Random.InitState(int.Parse(args[++i]));
            else scene = args[i];
        }
        Application.dataPath = FindDataPath();
        if (PlayerPrefs.FilePath != null) PlayerPrefs.Load();
        // Keys are built as "jewel_0" plus i+1, so i = 0 gives "jewel_01" priced "$1.99", up to
        // "jewel_03" at "$5.99". These are the same figures the jewel shop's items carry in
        // Scenes.
        string[] prices = { "$1.99", "$2.99", "$5.99" };
        for (int i = 0; i < 3; i++) UnityEngine.Purchasing.StoreCatalogue.Prices["jewel_0" + (i + 1)] = prices[i];
        Scenes.Register();
        Scenes.Start(scene);
    }

    /// <summary>
    /// Walks up from the app's base directory to the first ancestor that holds src/Resources, and
    /// returns that ancestor's src folder. If there is none, it falls back to src under the working
    /// directory, whether or not that folder exists.
    /// </summary>
    static string FindDataPath()
    {
        for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            if (Directory.Exists(System.IO.Path.Combine(dir.FullName, "src", "Resources"))) return System.IO.Path.Combine(dir.FullName, "src");
        return System.IO.Path.Combine(Environment.CurrentDirectory, "src");
    }

    public static void Run(string line)
    {
        Console.WriteLine("> " + line);
        // Splits at the first space only, so the argument keeps its own spaces: "type hello world"
        // gives command "type" and argument "hello world". A bare command gets an empty argument.
        var words = line.Split(new[] { ' ' }, 2);
        var arg = words.Length > 1 ? words[1] : "";
        // Any exception from a command is printed as "command failed", so one bad line does not
        // end the session.
        try
        {
            switch (words[0])
            {
                // Invariant culture makes "0.5" parse the same under every system locale.
                case "wait": Engine.Play(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "press": Press(arg); break;
                case "click": Click(arg); break;
                case "type":
                    // Takes the last InputField under the live roots. It raises onValueChanged
                    // itself so listeners, such as TestTool's parser, see the new text.
                    var field = Active<InputField>().Last();
                    field.text = arg;
                    field.onValueChanged.Invoke(arg);
                    break;
                // "tap wrong" taps a non-target tile of the row to clear; any other argument taps
                // a target tile.
                case "tap": Tap(arg == "wrong"); break;
                case "hold": Hold(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "play": Play(int.Parse(arg)); break;
                // One frame runs after the key press so components that poll Input while updating
                // see it.
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); Engine.Frame(); break;
                case "touch": Input.AddTouch(new Touch { phase = TouchPhase.Began }); Engine.Frame(); break;
                // Any argument other than "off" makes the network reachable.
                case "net": Application.internetReachability = arg == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; break;
                case "background": Engine.Broadcast("OnApplicationPause", true); Engine.Broadcast("OnApplicationFocus", false); break;
                case "foreground": Engine.Broadcast("OnApplicationFocus", true); Engine.Broadcast("OnApplicationPause", false); break;
                case "quit": Application.Quit(); break;
                case "show": Show(); break;
                default: Console.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (Exception e) { Console.WriteLine("command failed: " + e.Message); }
    }

    /// <summary>
    /// Gathers components of type T under every engine root. Callers that take Last pick the final
    /// match in this order.
    /// </summary>
    static T[] Active<T>() where T : Component
    {
        return Engine.Roots.SelectMany(r => r.GetComponentsInChildren<T>()).ToArray();
    }

    /// <summary>press Type[i].Method [ARG]: calls a public method of the i-th live component of that type.</summary>
    static void Press(string arg)
    {
        // Trace: "UITopMenu[1].OnPressX true" gives target "UITopMenu", method "OnPressX", index 1
        // and argument "true". Without brackets, the index stays 0.
        var parts = arg.Split(new[] { ' ' }, 2);
        var target = parts[0].Substring(0, parts[0].LastIndexOf('.'));
        var method = parts[0].Substring(target.Length + 1);
        int index = 0;
        if (target.EndsWith("]"))
        {
            index = int.Parse(target.Substring(target.IndexOf('[') + 1).TrimEnd(']'));
            target = target.Substring(0, target.IndexOf('['));
        }
        // Looks the name up as a full type name in each loaded assembly; the first that knows it
        // wins. An unknown name throws from First.
        var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(target)).First(t => t != null);
        var component = Active<Component>().Where(type.IsInstanceOfType).ElementAt(index);
        int given = parts.Length > 1 ? 1 : 0;
        // Picks the first public overload whose required parameters fit the zero or one argument
        // given, and which can take that many. The argument fills the first parameter; every other
        // parameter gets its default.
        var m = type.GetMethods().First(x => x.Name == method && x.GetParameters().Count(p => !p.IsOptional) <= given && x.GetParameters().Length >= given);
        var args = m.GetParameters().Select(p => p.Position < given ? Convert(parts[1], p.ParameterType) : p.DefaultValue).ToArray();
        // Exceptions thrown inside the method are logged through Debug.LogException, unwrapped,
        // instead of being reported as a failed command.
        try { m.Invoke(component, args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
    }

    static object Convert(string value, Type type)
    {
        // Enum names parse case-insensitively. Everything else goes through ChangeType with
        // invariant culture, so "1.5" becomes 1.5f in any locale.
        if (type.IsEnum) return Enum.Parse(type, value, true);
        return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>click NAME: a Button's onClick, or a Toggle flipped, on the active GameObject of that name; else a Button labelled NAME.</summary>
    static void Click(string name)
    {
        var buttons = Active<Button>().ToArray();
        // Matches the GameObject name first, then a child Text's label, taking the last match in
        // each case. With neither, the toggle lookup throws, and Run reports the failure.
        var button = buttons.LastOrDefault(b => b.name == name) ?? buttons.LastOrDefault(b => b.GetComponentInChildren<Text>()?.text == name);
        if (button != null) { button.onClick.Invoke(); return; }
        var toggle = Active<Toggle>().Last(t => t.name == name);
        toggle.isOn = !toggle.isOn;
    }

    // ---- play ----

    static GameManager Game { get { return UnityEngine.Object.FindObjectOfType<GameManager>(); } }

    /// <summary>
    /// The row's height on screen is the container's local y plus the row's own local y, so rows
    /// move as the container scrolls.
    /// </summary>
    static float ScreenY(Transform row) { return Game.tileRowContainer.localPosition.y + row.localPosition.y; }

    /// <summary>The row the player must clear next, or during bonus time the lowest row with a jewel tile.</summary>
    static TileRow RowToClear()
    {
        var game = Game;
        if (game == null) return null;
        // Only rows still holding a target tile count. The row whose currentRow equals clearRow
        // comes first. Failing that, bonus time takes the lowest such row above y 0; outside bonus
        // time the result is null.
        var rows = game.tileRowContainer.GetComponentsInChildren<TileRow>().Where(r => r.tiles.Any(t => t.isTargetTile)).ToArray();
        return rows.FirstOrDefault(r => r.currentRow == game.clearRow) ?? rows.OrderBy(r => ScreenY(r.transform)).FirstOrDefault(r => game.isBonusPlaying && ScreenY(r.transform) > 0);
    }

    /// <summary>
    /// One pointer event object is shared by every tap, hold and play.
    /// </summary>
    static readonly PointerEventData pointer = new PointerEventData();

    static void Tap(bool wrong)
    {
        var row = RowToClear();
        var tile = row.tiles.First(t => t.isTargetTile != wrong);
        tile.OnPointerDown(pointer);
        tile.OnPointerUp(pointer);
    }

    static void Hold(float seconds)
    {
        var tile = RowToClear().tiles.First(t => t.isTargetTile);
        tile.OnPointerDown(pointer);
        // Engine time runs between down and up, so the tile is held for that many seconds.
        Engine.Play(seconds);
        tile.OnPointerUp(pointer);
    }

    /// <summary>play N: clears the next N rows as a player would, tapping (or holding) each target in the lower part of the screen.</summary>
    static void Play(int count)
    {
        for (int n = 0; n < count; n++)
        {
            TileRow row = null;
            // Waits up to 60 × 30 = 1800 frames for a row to clear while the game is playing. The
            // row must sit below a third of the screen height, 1920 / 3 = 640. If the GameManager
            // disappears, it returns without a message.
            for (int frame = 0; frame < 60 * 30; frame++)
            {
                row = RowToClear();
                if (row != null && Game.isPlaying && ScreenY(row.transform) < Scenes.Height / 3) break;
                row = null;
                if (Game == null) return;
                Engine.Frame();
            }
            if (row == null) { Console.WriteLine("play: no row to clear"); return; }
            foreach (var tile in row.tiles.Where(t => t.isTargetTile).ToArray())
            {
                // Tile height measured in rows: 570 / 285 = 2 exceeds 1.5, so the tile is held for
                // 2 creation intervals plus 0.1 s. A 285-tall tile gives 1 and is only tapped.
                float rows = ((RectTransform)tile.transform).sizeDelta.y / Scenes.RowHeight;
                tile.OnPointerDown(pointer);
                if (rows > 1.5f) Engine.Play(rows * Game.IntervalOfCreatingTime + 0.1f);
                tile.OnPointerUp(pointer);
            }
        }
    }

    // ---- show ----

    static void Show()
    {
        Console.WriteLine("scene: " + Engine.ActiveSceneName);
        var player = UnityEngine.Object.FindObjectOfType<PlayerDataManager>();
        if (player != null) Console.WriteLine("jewels: " + player.JewelCount);
        Console.WriteLine("popups: " + string.Join(", ", Active<Popup>().Select(p => p.name)));
        foreach (var text in Active<Text>())
            if (!string.IsNullOrEmpty(text.text)) Console.WriteLine("  " + Path(text.transform) + ": " + text.text + (text.font ? " [font " + text.font.name + "]" : ""));
        var game = Game;
        // Images inside the tile row container are left out, so the tiles do not flood the sprite
        // list.
        Console.WriteLine("sprites: " + string.Join(", ", Active<Image>().Where(i => i.sprite && (game == null || !i.transform.IsChildOf(game.tileRowContainer))).Select(i => i.name + "=" + i.sprite.name)));
        if (game != null)
            Console.WriteLine("game: playing=" + game.isPlaying + " bonus=" + game.isBonusPlaying + " score=" + game.curScore + " tier=" + game.tier + " bpm=" + game.curBPM + " clearRow=" + game.clearRow + " retries=" + game.retryCount + " jewelsSaved=" + game.savedJewel);
    }

    /// <summary>
    /// Joins names from the root down, for example "Lobby/UITopMenu/TextJewel".
    /// </summary>
    static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }
}
