// The host's scenes and prefabs: what the Unity editor would hold for FirstLoad, Lobby, Game and TestTool.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// A reference screen of 1080 by 1920. One tile row is 285 tall, and each of the four lanes is
    /// 1080 / 4 = 270 wide.
    /// </summary>
    public const float Width = 1080, Height = 1920, RowHeight = 285;
    /// <summary>
    /// Inactive parent of every prefab. Null means the prefabs are not built yet, and the next
    /// Prefab call builds them.
    /// </summary>
    static GameObject holder;
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// Clearing the holder and the cache makes the next Prefab call build fresh prefabs. The map
    /// then ties each scene name to its builder; FirstLoad also builds the managers, including the
    /// song parser.
    /// </summary>
    public static void Register()
    {
        holder = null;
        prefabs.Clear();
        Engine.Scenes["FirstLoad"] = () => { Managers(true); Build("FirstLoad", root => { root.AddComponent<SceneFirstLoad>(); Title(root); }); };
        Engine.Scenes["Lobby"] = Lobby;
        Engine.Scenes["Game"] = () => Build("Game", root => { GameContent(root); root.AddComponent<SceneGame>().PrefabGamePool = Prefab("GamePool"); });
        Engine.Scenes["TestTool"] = TestTool;
    }

    /// <summary>Starts the run at the given scene; a scene other than FirstLoad gets the managers first.</summary>
    public static void Start(string scene)
    {
        // FirstLoad builds its managers inside its own builder. TestTool gets managers without a
        // SongParser, because its scene adds a parser wired to an input field. Every other scene
        // gets the full managers here.
        if (scene != "FirstLoad" && scene != "TestTool") Managers(true);
        if (scene == "TestTool") Managers(false);
        // The name is set before the builder runs, so code that runs while the scene is built
        // already sees it.
        Engine.ActiveSceneName = scene;
        Engine.Scenes[scene]();
    }

    // ---- helpers ----

    public static GameObject View(string name, Transform parent, float w = 0, float h = 0, params Type[] types)
    {
        // Creates a GameObject with a RectTransform sized w by h (zero by default), parented
        // without keeping its world position. Each listed component is then added in order.
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
        foreach (var t in types) go.AddComponent(t);
        return go;
    }

    static T Add<T>(Transform parent, string name, float w = 0, float h = 0) where T : Component
    {
        return View(name, parent, w, h, typeof(T)).GetComponent<T>();
    }

    static Text Label(Transform parent, string name, string text = "")
    {
        var t = Add<Text>(parent, name);
        t.text = text;
        return t;
    }

    /// <summary>Builds a scene root inactive, lets fill set it up, then activates it as a scene load does.</summary>
    static GameObject Build(string name, Action<GameObject> fill, bool keep = false)
    {
        // The root stays inactive while fill wires references, so activation only happens once
        // everything is set. With keep, the root is marked DontDestroyOnLoad before activation, as
        // the managers are.
        var root = View(name, null, Width, Height);
        root.SetActive(false);
        fill(root);
        if (keep) UnityEngine.Object.DontDestroyOnLoad(root);
        root.SetActive(true);
        return root;
    }

    /// <summary>Gives every engine-typed field that the scene left empty a blank child view.</summary>
    public static void FillViews(Component c)
    {
        // Walks from the component's own type up through its bases until it reaches MonoBehaviour,
        // reading the fields declared at each level, so inherited fields are filled too. The
        // component must derive from MonoBehaviour. Like the inspector, only public or
        // [SerializeField] fields count.
        for (var type = c.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                // Arrays are filled only when already allocated. Each empty slot gets a view named
                // after the field plus its index, for example "icons0" and "icons1" for a two-slot
                // field called icons. A null array stays null.
                if (f.FieldType.IsArray && IsView(f.FieldType.GetElementType()) && f.GetValue(c) != null)
                {
                    var a = (Array)f.GetValue(c);
                    for (int i = 0; i < a.Length; i++)
                        if ((UnityEngine.Object)a.GetValue(i) == null) a.SetValue(NewView(f.FieldType.GetElementType(), f.Name + i, c.transform), i);
                }
                else if (IsView(f.FieldType) && (UnityEngine.Object)f.GetValue(c) == null)
                    f.SetValue(c, NewView(f.FieldType, f.Name, c.transform));
            }
    }

    static bool IsView(Type t)
    {
        // A view type is GameObject, any Transform, or a Component type from Engine's assembly. &&
        // binds tighter than ||, so the assembly test applies only to the Component case.
        return t == typeof(GameObject) || typeof(Transform).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(Engine).Assembly;
    }

    static object NewView(Type t, string name, Transform parent)
    {
        // Returns whatever fits the field: the new GameObject, its transform, or a newly added
        // component of that type.
        var go = View(name, parent);
        if (t == typeof(GameObject)) return go;
        if (typeof(Transform).IsAssignableFrom(t)) return go.transform;
        return go.AddComponent(t);
    }

    static void Bind(GameObject go, UnityEngine.Events.UnityAction action)
    {
        (go.GetComponent<Button>() ?? go.AddComponent<Button>()).onClick.AddListener(action);
    }

    static void BindToggle(Toggle toggle, UnityEngine.Events.UnityAction<bool> action)
    {
        toggle.onValueChanged.AddListener(action);
    }

    /// <summary>A button child named after each public parameterless OnPress/OnEvent method, bound to it.</summary>
    static void BindMethods(Component c)
    {
        // Skips any method that already has a child of its name. Buttons made by hand, or by an
        // earlier call, are therefore not doubled. Each delegate is bound to this instance.
        foreach (var m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            if ((m.Name.StartsWith("OnPress") || m.Name.StartsWith("OnEvent")) && m.GetParameters().Length == 0 && c.transform.Find(m.Name) == null)
                Bind(View(m.Name, c.transform), (UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), c, m));
    }

    /// <summary>
    /// The sprite carries only a name, which Host's show command prints for each Image.
    /// </summary>
    static Sprite Art(string name) { return new Sprite { name = name }; }

    public static GameObject Prefab(string name)
    {
        // Prefabs are built lazily on the first request. An unknown name throws
        // KeyNotFoundException.
        if (holder == null) MakePrefabs();
        return prefabs[name];
    }

    // ---- FirstLoad: the managers that live for the whole run ----

    static void Managers(bool withParser)
    {
        Build("Managers", root =>
        {
            var t = root.transform;
            var lang = Add<LocalizingStringManager>(t, "LocalizingStringManager");
            lang.FontDefault = new Font { name = "Default" };
            lang.FontJapanese = new Font { name = "Japanese" };
            Add<SceneControlManager>(t, "SceneControlManager");
            Add<PlayerDataManager>(t, "PlayerDataManager");
            Add<AppEventManager>(t, "AppEventManager");
            Add<FacebookManager>(t, "FacebookManager");
            Add<GPGSManager>(t, "GPGSManager");
            Add<GameServerLogManager>(t, "GameServerLogManager");
            Add<IAPManager>(t, "IAPManager");
            Add<LocalNotificationManager>(t, "LocalNotificationManager");
            Add<IRVManager>(t, "IRVManager");
            Add<AdNetworkManager>(t, "AdNetworkManager");
            var tiles = Add<TileData>(t, "TileData");
            // The TileSheet row count sets how many sprites of each kind are made, numbered from
            // 1. With 3 rows, that gives lobby_tile_1 to lobby_tile_3, and likewise for single and
            // long tiles.
            int tileCount = Resources.Load<TileSheet>("TileSheet").dataArray.Length;
            tiles.listLobbyTileSprite = Enumerable.Range(1, tileCount).Select(i => Art("lobby_tile_" + i)).ToList();
            tiles.listSingleTileSprite = Enumerable.Range(1, tileCount).Select(i => Art("single_tile_" + i)).ToList();
            tiles.listLongTileSprite = Enumerable.Range(1, tileCount).Select(i => Art("long_tile_" + i)).ToList();
            var songs = Add<SongData>(t, "SongData");
            songs.listMusicFile = new List<TextAsset>();
            // Loads song_01, song_02 and so on until the first missing name. If song_03 is absent,
            // song_04 is never looked for.
            for (int i = 1; Resources.Load<TextAsset>("song_0" + i) != null; i++) songs.listMusicFile.Add(Resources.Load<TextAsset>("song_0" + i));
            if (withParser) Add<SongParser>(t, "SongParser");
            var keys = Add<SoundKeyManager>(t, "SoundKeyManager");
            keys.audioSource = keys.gameObject.AddComponent<AudioSource>();
            keys.sounds = new List<AudioClip>();
            // 7 octaves × 12 notes gives 84 clips, ordered C1, C#1 … B1, C2 … B7. A note's index
            // is (octave − 1) × 12 plus its place in the scale.
            foreach (var octave in "1234567")
                foreach (var note in new[] { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" })
                    keys.sounds.Add(new AudioClip { name = note + octave });

            var canvas = View("Canvas", t, Width, Height, typeof(CanvasScaler));
            var popups = Add<PopupManager>(canvas.transform, "PopupManager", Width, Height);
            // One popup prefab per PopupType name, in enum order. The first Prefab call here
            // builds every prefab while the Managers root is still inactive.
            popups.listPopupPrefab = Enum.GetNames(typeof(PopupType)).Select(n => Prefab(n).GetComponent<Popup>()).ToList();
            var ui = Add<UIManager>(canvas.transform, "UIManager", Width, Height);
            ui.objLoading = View("Loading", ui.transform, Width, Height, typeof(Image));
            ui.objLoading.GetComponent<Image>().sprite = Art("loading");
            ui.objLoading.SetActive(false);
            var simple = Add<SimplePopup.SimplePopupManager>(canvas.transform, "SimplePopupManager", Width, Height);
            simple.popup = View("SimplePopup", simple.transform, 800, 500, typeof(Image));
            simple.textMessage = Label(simple.popup.transform, "SimplePopupMessage");
            simple.buttonParent = View("SimplePopupButtons", simple.popup.transform).transform;
            simple.prefabButton = Prefab("SimplePopupButton");
            simple.popup.SetActive(false);
        }, true);
    }

    static void Title(GameObject root)
    {
        var img = Add<Image>(root.transform, "Title", Width, Height);
        img.sprite = Art("title_en");
        var sel = img.gameObject.AddComponent<LocalizingImageSelector>();
        sel.SpriteKorean = Art("title_kr");
        sel.setNativeSize = true;
        Label(root.transform, "TitleName").gameObject.AddComponent<LocalizingText>().StringKey = "APP_NAME";
    }

    // ---- Lobby ----

    static void Lobby()
    {
        Build("Lobby", root =>
        {
            var t = root.transform;
            var scene = root.AddComponent<SceneLobby>();
            var lobby = scene.uiLobby = Add<UILobby>(t, "UILobby", Width, Height);
            Label(t, "AppName").gameObject.AddComponent<LocalizingText>().StringKey = "APP_NAME";

            var top = Add<UITopMenu>(t, "UITopMenu", Width, 200);
            top.toggleSound = Add<Toggle>(top.transform, "ToggleSound");
            // Bound through onValueChanged, so the handler receives the toggle's new isOn value.
            // BindMethods skips this method because it takes a parameter.
            BindToggle(top.toggleSound, top.OnPressButtonSoundOnOff);
            Label(top.transform, "TextJewel").gameObject.AddComponent<JewelUpdate>();
            // Runs after the hand-made fields are set, so only fields still empty get blank views.
            // Buttons for the remaining parameterless OnPress and OnEvent methods come next.
            FillViews(top);
            BindMethods(top);

            // Both list panels sit 434 below centre. Like starts hidden with its toggle off, so
            // the Music tab shows first.
            lobby.scrollRectMusic = Panel(t, "ScrollRectMusic", UILobby.TabMenu.Music, -434, true);
            lobby.scrollRectLike = Panel(t, "ScrollRectLike", UILobby.TabMenu.Like, -434, true);
            lobby.scrollRectTile = Add<ScrollRect>(t, "ScrollRectTile", Width, 500);
            lobby.scrollRectTile.transform.localPosition = new Vector3(0, 320, 0);
            // Entries match ToggleTabMenu by position: Music first, then Like.
            lobby.ObjListMenus = new[] { lobby.scrollRectMusic.gameObject, lobby.scrollRectLike.gameObject };
            lobby.scrollRectLike.gameObject.SetActive(false);
            lobby.ToggleTabMenu = new[] { Add<Toggle>(t, "ToggleMusic"), Add<Toggle>(t, "ToggleLike") };
            lobby.ToggleTabMenu[1].isOn = false;
            // The shared ToggleGroup keeps one tab on at a time. Every change on either toggle
            // reaches OnPressToggleTabMenu.
            var group = lobby.gameObject.AddComponent<ToggleGroup>();
            foreach (var toggle in lobby.ToggleTabMenu)
            {
                toggle.group = group;
                BindToggle(toggle, lobby.OnPressToggleTabMenu);
            }

            var sel = lobby.uiTileSelector = Add<UITileSelector>(lobby.scrollRectTile.transform, "UITileSelector", Width, 400);
            sel.PrefabListTile = Prefab("ItemListTile");
            sel.panel = View("Panel", sel.transform, Width, 400).GetComponent<RectTransform>();
            sel.center = View("Center", sel.transform).GetComponent<RectTransform>();
            lobby.ObjTileArrowGroup = View("TileArrowGroup", sel.transform);
            sel.rightArrow = View("RightArrow", lobby.ObjTileArrowGroup.transform);
            sel.leftArrow = View("LeftArrow", lobby.ObjTileArrowGroup.transform);
            FillViews(sel);
            // The right arrow passes true and the left arrow false.
            Bind(sel.rightArrow, () => sel.SelectTileWithArrow(true));
            Bind(sel.leftArrow, () => sel.SelectTileWithArrow(false));
            // Runs last, after every hand-set field, so none of them is replaced by a blank view.
            FillViews(lobby);
        });
    }

    /// <summary>
    /// A 1080-by-1200 ScrollRect at height y, carrying a UIListMusic for the given tab with its
    /// content view and three item prefabs. withTrigger adds an EventTrigger.
    /// </summary>
    static ScrollRect Panel(Transform parent, string name, UILobby.TabMenu tab, float y, bool withTrigger)
    {
        var rect = Add<ScrollRect>(parent, name, Width, 1200);
        rect.transform.localPosition = new Vector3(0, y, 0);
        if (withTrigger) rect.gameObject.AddComponent<EventTrigger>();
        var list = rect.gameObject.AddComponent<UIListMusic>();
        list.tabMenu = tab;
        list.content = View("Content", rect.transform, Width, 0).GetComponent<RectTransform>();
        list.prefabItemListMusic = Prefab("ItemListMusic");
        list.prefabItemListMusicNew = Prefab("ItemListMusicNew");
        list.prefabItemListMusicLike = Prefab("ItemListMusicLike");
        return rect;
    }

    // ---- Game and TestTool ----

    static void GameContent(GameObject root)
    {
        var t = root.transform;
        var canvas = View("Canvas", t, Width, Height, typeof(CanvasScaler));
        var gm = Add<GameManager>(t, "GameManager");
        gm.canvasScaler = canvas.GetComponent<CanvasScaler>();
        gm.ImgBG = Add<Image>(canvas.transform, "ImgBG", Width, Height);
        gm.ImgBG.transform.localPosition = new Vector3(0, Height / 2, 0);   // full screen: its position is the middle
        gm.tileRowContainer = View("TileRowContainer", canvas.transform, Width, Height).transform;
        gm.arraySpriteBG = new[] { Art("bg_1"), Art("bg_2"), Art("bg_3") };
        gm.UIJewel = View("UIJewel", canvas.transform);
        Label(gm.UIJewel.transform, "TextJewelSaved");
        gm.textScore = Label(canvas.transform, "TextScore");
        gm.textDesc = Label(canvas.transform, "TextDesc");
        gm.UITier = View("UITier", canvas.transform);
        // Fills slots 0 to 2 of ObjTierStar and ObjTierCrown, so both arrays must already hold at
        // least three slots. They are named Star1 to Star3 and Crown1 to Crown3.
        for (int i = 0; i < 3; i++)
        {
            gm.ObjTierStar[i] = View("Star" + (i + 1), gm.UITier.transform);
            gm.ObjTierCrown[i] = View("Crown" + (i + 1), gm.UITier.transform);
        }
        gm.EffStarOn = Prefab("EffStarOn");
        gm.EffCrownOn = Prefab("EffCrownOn");
        gm.EffDecreaseJewel = Prefab("EffDecreaseJewel");
        // The same TileRow object that GamePool lists among its prefabs.
        gm.tileRowPrefab = Prefab("TileRow").GetComponent<TileRow>();
        Bind(View("ButtonPause", canvas.transform), gm.PauseGame);
    }

    static void TestTool()
    {
        Build("TestTool", root =>
        {
            GameContent(root);
            // The same game content as the Game scene, plus a SongParser in test mode. Host's
            // "type" command reaches this parser through the input field's onValueChanged.
            root.AddComponent<SceneTestTool>().PrefabGamePool = Prefab("GamePool");
            var parser = Add<SongParser>(root.transform, "SongParser");
            parser.isTestTool = true;
            parser.inputField = Add<InputField>(root.transform, "InputField");
            parser.feedback = Label(root.transform, "Feedback");
            parser.inputField.onValueChanged.AddListener(s => parser.OnValueChanged());
        });
    }

    // ---- prefabs, under an inactive holder kept for the whole run ----

    static void MakePrefabs()
    {
        // Prefabs sit under an inactive holder kept across scene loads, so their components do not
        // run while stored.
        holder = new GameObject("Prefabs");
        holder.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(holder);
        var h = holder.transform;
        // Registers a blank view under its name and returns it.
        Func<string, GameObject> blank = n => prefabs[n] = View(n, h);
        foreach (var n in new[] { "EffStarOn", "EffCrownOn", "EffDecreaseJewel", "LongTileSoundSpot", "ClickBonusTileEffect", "ItemListMusicNew", "ItemListMusicLike", "EffStar", "EffCrown" })
            blank(n);

        var sb = View("SimplePopupButton", h, 200, 100, typeof(Button), typeof(Image));
        Label(sb.transform, "Text");
        prefabs[sb.name] = sb;

        // Four tiles across, lanes 0 to 3. Start and resume buttons are each a lane wide, and both
        // start hidden.
        var row = Add<TileRow>(h, "TileRow", Width, RowHeight);
        row.tiles = new List<Tile>();
        for (int i = 0; i < 4; i++) row.tiles.Add(NewTile(row.transform, i));
        row.objButtonStart = View("ButtonStart", row.transform, Width / 4, RowHeight);
        row.objButtonResume = View("ButtonResume", row.transform, Width / 4, RowHeight);
        Bind(row.objButtonStart, row.OnPressButtonStart);
        Bind(row.objButtonResume, row.OnPressButtonResume);
        row.objButtonStart.SetActive(false);
        row.objButtonResume.SetActive(false);
        prefabs[row.name] = row.gameObject;

        var pool = Add<SpawnPool>(h, "GamePool");
        // The blank prefabs were registered above, so both lookups by name succeed here.
        pool.prefabs = new List<GameObject> { row.gameObject, prefabs["LongTileSoundSpot"], prefabs["ClickBonusTileEffect"] };
        prefabs[pool.name] = pool.gameObject;

        var music = Add<ItemListMusic>(h, "ItemListMusic", Width, 160);
        music.objButtonUnlockJewel = View("objButtonUnlockJewel", music.transform);
        music.textPrice = Label(music.objButtonUnlockJewel.transform, "textPrice");
        // Fills objButtonPlay and objButtonUnlockAd, which the Bind calls below need as existing
        // GameObjects.
        FillViews(music);
        Bind(music.objButtonPlay, music.OnPressPlay);
        Bind(music.objButtonUnlockAd, music.OnPressUnlockAd);
        Bind(music.objButtonUnlockJewel, music.OnPressUnlockJewel);
        prefabs[music.name] = music.gameObject;

        // The tile keeps its Image and Button on one object. ObjButtonAd comes from FillViews
        // before it is bound.
        var tile = View("ItemListTile", h, 180, 180, typeof(Image), typeof(Button)).AddComponent<ItemListTile>();
        tile.ImageTile = tile.GetComponent<Image>();
        tile.ObjButtonJewel = View("ObjButtonJewel", tile.transform);
        tile.TextJewelPrice = Label(tile.ObjButtonJewel.transform, "TextJewelPrice");
        FillViews(tile);
        Bind(tile.ObjButtonAd, tile.OnPressAD);
        Bind(tile.ObjButtonJewel, tile.OnPressBuyByJewel);
        prefabs[tile.name] = tile.gameObject;

        foreach (var name in Enum.GetNames(typeof(PopupType)))
        {
            // The component type is "UI" plus the enum name, with PopupCredit becoming
            // PopupCredits: PopupGameResult gives UIPopupGameResult. Popup, then FillViews, then
            // BindMethods run in that order, so hand-made parts are kept.
            var type = typeof(Popup).Assembly.GetType("UI" + name.Replace("PopupCredit", "PopupCredits"));
            var p = (Popup)View(name, h, Width, Height, typeof(Image)).AddComponent(type);
            Popup(p);
            FillViews(p);
            BindMethods(p);
            prefabs[name] = p.gameObject;
        }
    }

    static Tile NewTile(Transform row, int lane)
    {
        var tile = Add<Tile>(row, "Tile" + lane, Width / 4, RowHeight);
        // x = (lane − 1.5) × 270 gives −405, −135, 135 and 405: the centres of four 270-wide
        // columns across 1080.
        tile.transform.localPosition = new Vector3((lane - 1.5f) * Width / 4, 0, 0);
        tile.tileImage = tile.gameObject.AddComponent<Image>();
        tile.SpriteWhite_Tile_1 = Art("white_tile_1");
        tile.SpriteWhite_Tile_2 = Art("white_tile_2");
        tile.sprBonusTile = Art("bonus_tile");
        tile.rightHitColor = new Color(0.5f, 0.5f, 0.5f, 1);
        tile.objGradation = View("Gradation", tile.transform);
        Add<Image>(tile.objGradation.transform, "GradationBack");
        Add<Image>(tile.objGradation.transform, "GradationLine");
        tile.objTextEffect = View("TextEffect", tile.transform);
        Label(tile.objTextEffect.transform, "TextEffectScore");
        tile.TouchSpace = View("TouchSpace", tile.transform);
        tile.ImageTouchSpace = tile.TouchSpace.AddComponent<Image>();
        tile.TouchSpaceEmpty = View("TouchSpaceEmpty", tile.transform);
        tile.ImageTouchSpaceEmpty = tile.TouchSpaceEmpty.AddComponent<Image>();
        FillViews(tile);
        return tile;
    }

    /// <summary>The parts of each popup that a blank view would not give: prefabs, lists, bindings.</summary>
    static void Popup(Popup p)
    {
        var result = p as UIPopupGameResult;
        if (result != null)
        {
            result.PosStars = Enumerable.Range(1, 3).Select(i => View("PosStar" + i, p.transform).transform).ToArray();
            result.PosCrowns = Enumerable.Range(1, 3).Select(i => View("PosCrown" + i, p.transform).transform).ToArray();
            result.prefabEffStar = prefabs["EffStar"];
            result.prefabEffCrown = prefabs["EffCrown"];
            result.ToggleLikeSong = Add<Toggle>(p.transform, "ToggleLikeSong");
            // The like toggle starts off.
            result.ToggleLikeSong.isOn = false;
            BindToggle(result.ToggleLikeSong, result.OnPressToggleLike);
            // The play button lies on the back shown for an open song, so it hides with it.
            result.ObjRecommendSongBackPlay = View("ObjRecommendSongBackPlay", p.transform);
            result.btnRecommedSongPlay = View("btnRecommedSongPlay", result.ObjRecommendSongBackPlay.transform);
            FillViews(result);
            Bind(result.btnRecommedSongPlay, result.OnPressButtonRecommendSongPlay);
            Bind(result.btnRecommedSongUnlock, result.OnPressButtonRecommendSongUnlockJewel);
            Bind(result.btnRecommedSongUnlockAd, result.OnPressButtonRecommendUnlockAd);
        }
        var shop = p as UIPopupJewelShop;
        if (shop != null)
        {
            // Three paid packs: 50 jewels for 1.99, 100 for 2.99 and 250 for 5.99.
            int[] jewels = { 50, 100, 250 };
            float[] dollars = { 1.99f, 2.99f, 5.99f };
            for (int i = 0; i < 3; i++)
            {
                shop.itemNormal[i] = JewelItem(p.transform, "ItemJewel" + (i + 1), jewels[i], dollars[i]);
                // Each lambda captures its own index copy, 0, 1 or 2. The shared loop variable i
                // would already be 3 by the time a button is pressed.
                var index = i;
                Bind(shop.itemNormal[i].gameObject, () => shop.OnPressPurchaseButton(index));
            }
            // The ad item gives 5 jewels at price 0, so its label reads "AD".
            shop.itemAd = JewelItem(p.transform, "ItemJewelAd", 5, 0);
            Bind(shop.itemAd.gameObject, shop.OnPressShowAd);
            // Named after its handler. BindMethods, run later, finds a child with that name and
            // adds no second button for it.
            shop.ObjIOSRestorePurchaseButton = View("OnPressRestorePurchase", p.transform);
            Bind(shop.ObjIOSRestorePurchaseButton, shop.OnPressRestorePurchase);
        }
        var free = p as UIPopupJewelShopFree;
        if (free != null)
        {
            free.itemAd = JewelItem(p.transform, "ItemJewelAd", 5, 0);
            Bind(free.itemAd.gameObject, free.OnPressShowAd);
        }
        var reward = p as UIPopupRewardAd;
        if (reward != null)
        {
            // FillViews runs first so btnClose exists before it is bound.
            FillViews(reward);
            Bind(reward.btnClose, reward.OnEventClose);
        }
    }

    static ItemJewelShop JewelItem(Transform parent, string name, int jewels, float dollars)
    {
        var item = Add<ItemJewelShop>(parent, name);
        item.jewelCount = jewels;
        item.jewelPrice = dollars;
        // A positive price shows as "$" plus the number, for example "$1.99". Zero shows "AD".
        item.textJewelPrice = Label(item.transform, name + "Price", dollars > 0 ? "$" + dollars : "AD");
        return item;
    }
}
