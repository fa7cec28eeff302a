// Start program, doing Unity's part: builds the scene as Unity would load it (objects, prefabs, serialized fields).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IxroNix;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene in code and fills its serialized fields by reflection. Part adds a
/// component, first adding the Image or Text it relies on, loads art named after the object, and
/// calls Fill for game scripts. Fill creates a child object for each empty Unity-typed field,
/// nested as Under says, and Fill runs again on the new components, so whole hierarchies grow from
/// one Add. Roots are mostly created inactive, filled and wired, then activated, so the scripts'
/// start-up sees finished fields. Made keeps every component built, so Named and PathOf can find
/// inactive ones for commands.
/// </summary>
public static class Scene
{
    /// <summary>
    /// DeclaredOnly makes each lookup see one class only, so Get, Set and Fill walk the base types
    /// themselves to reach inherited private fields.
    /// </summary>
    const BindingFlags AllFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    // Every component the scene builder made, so a command can name one that is inactive.
    public static readonly List<Component> Made = new List<Component>();

    // Fields whose object sits under another field's object of the same component, as in the scene's hierarchy.
    static readonly Dictionary<string, string> Under = new Dictionary<string, string>
    {
        ["buttonFold"] = "baseActionsRoot", ["buttonCheck"] = "baseActionsRoot", ["buttonCall"] = "baseActionsRoot",
        ["buttonRaise"] = "baseActionsRoot", ["buttonRaiseMin"] = "raiseActionsRoot", ["buttonRaiseMax"] = "raiseActionsRoot",
        ["buttonRaiseVar"] = "raiseActionsRoot", ["buttonRaiseBack"] = "raiseActionsRoot", ["raiseSlider"] = "raiseExtrasActionsRoot",
        ["requiredBetText"] = "requiredBetRoot", ["buttonText"] = "buttonAnteUp",
        ["_PanelTextNew"] = "_PanelNew", ["_NewButton"] = "_PanelNew", ["_LockRoomButton"] = "_PanelNew",
        ["_PanelTextAnte"] = "_PanelAnte", ["_PanelTextBlind"] = "_PanelBlind", ["_PanelTextWait"] = "_PanelWait",
        ["_PanelTextCall"] = "_PanelAction", ["_AlertTitle"] = "_PanelAlert", ["_AlertText"] = "_PanelAlert",
        ["_AlertChip"] = "_PanelAlert", ["_FBShareButtonObject"] = "_PanelAlert", ["_ConfirmTitle"] = "_PanelConfirm",
        ["_ConfirmText"] = "_PanelConfirm", ["_OvrvwTextType"] = "_PanelOverview", ["_OverviewRenderer"] = "_PanelOverview",
        ["_Ball"] = "_PanelPosition",
    };

    // ---- helpers ----

    public static GameObject Obj(string name, Transform parent = null, bool active = true, bool ui = true)
    {
        // UI objects get a RectTransform; world objects get a plain Transform.
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (!active) go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Returns the component already on the object if there is one, so calling it twice adds
    /// nothing.
    /// </summary>
    public static T Add<T>(GameObject go) where T : Component => (T)Part(typeof(T), go);

    /// <summary>
    /// The Fill check comes first, so a type matching both conditions gets only an Image.
    /// </summary>
    static Component Part(Type type, GameObject go)
    {
        if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
        Component c = go.GetComponent(type);
        if (c != null) return c;
        if (typeof(UIDynamicAmountFill).IsAssignableFrom(type)) Add<Image>(go);
        else if (typeof(UIDynamicAmount).IsAssignableFrom(type)) Add<Text>(go);
        c = go.AddComponent(type);
        Made.Add(c);
        if (c is Image image) image.sprite = Resources.Load<Sprite>(go.name);
        if (c is RawImage raw) raw.texture = Resources.Load<RenderTexture>(go.name);
        // Only game scripts are filled; Unity's own components keep their fields as created.
        if (c is MonoBehaviour && c.GetType().Assembly != typeof(MonoBehaviour).Assembly) Fill(c);
        return c;
    }

    public static Text Label(Transform parent, string name, string text)
    {
        Text t = Add<Text>(Obj(name, parent));
        t.text = text;
        return t;
    }

    public static Button Btn(Transform parent, string name, Action onClick) => Wire(Add<Button>(Obj(name, parent)), onClick);

    public static Button Wire(Button button, Action onClick)
    {
        button.onClick.AddListener(() => onClick());
        return button;
    }

    public static InputField InputBox(Transform parent, string name, Action<string> onEndEdit)
    {
        InputField field = Add<InputField>(Obj(name, parent));
        field.onEndEdit.AddListener(s => onEndEdit(s));
        return field;
    }

    /// <summary>
    /// Walks from the runtime type up through its base types; throws MissingFieldException if no
    /// class declares the field.
    /// </summary>
    public static object Get(object target, string field)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, AllFields);
            if (f != null) return f.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    public static T Get<T>(object target, string field) => (T)Get(target, field);

    /// <summary>
    /// Same walk as Get; the first class that declares the field gets the value.
    /// </summary>
    public static void Set(object target, string field, object value)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, AllFields);
            if (f != null) { f.SetValue(target, value); return; }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    // Fills the empty serialized fields as the scene would: a child object per field (or one under the field named in Under),
    // a blank sprite or texture for art.
    public static void Fill(Component c)
    {
        // Stops at Unity's assembly, so only the game's own classes are filled.
        for (Type t = c.GetType(); t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(AllFields))
            {
                // A field counts when it is public or marked SerializeField, and not
                // HideInInspector. Value-type fields are never null and are left alone.
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(HideInInspector))) continue;
                object value = f.GetValue(c);
                Transform parent = ParentOf(c, f.Name);
                // An array keeps its length; only null slots are filled, named after the field and
                // index, for example "_Players0". A null array falls to the branch below, where
                // Make gives null, so it stays null.
                if (value is Array array && typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType.GetElementType()))
                {
                    for (int i = 0; i < array.Length; i++)
                        if (array.GetValue(i) == null) array.SetValue(Make(f.FieldType.GetElementType(), f.Name + i, parent), i);
                }
                else if (value == null && Make(f.FieldType, f.Name, parent) is object made)
                {
                    f.SetValue(c, made);
                }
            }
    }

    /// <summary>
    /// Finds the parent transform for a field: the field named in Under, or for GameManager's
    /// "_Player" fields the "_PanelPlayers" object, otherwise the component's own object. An empty
    /// parent field is created first, under its own parent, and stored, so later fields share it.
    /// </summary>
    static Transform ParentOf(Component c, string field)
    {
        string parentField = Under.TryGetValue(field, out string p) ? p
            : field.StartsWith("_Player") && c is GameManager ? "_PanelPlayers" : null;
        if (parentField == null) return c.transform;
        // This lookup sees only the component's own class and public base fields; when it finds
        // nothing, the object goes under the component.
        FieldInfo f = c.GetType().GetField(parentField, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (f == null) return c.transform;
        object parent = f.GetValue(c);
        if (parent == null)
        {
            parent = Make(f.FieldType, parentField, ParentOf(c, parentField));
            f.SetValue(c, parent);
        }
        // The parent field may hold a GameObject or any Component.
        return parent is GameObject go ? go.transform : ((Component)parent).transform;
    }

    static object Make(Type type, string name, Transform parent)
    {
        // Reusing a child of the same name keeps hand-built children and avoids duplicates when
        // Fill runs twice.
        Transform existing = parent.Find(name);
        if (type == typeof(GameObject)) return existing != null ? existing.gameObject : Obj(name, parent);
        if (typeof(Component).IsAssignableFrom(type)) return Part(type, existing != null ? existing.gameObject : Obj(name, parent));
        // Art is loaded by field name; any other type yields null.
        if (type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type)) return Resources.Load(name, type);
        return null;
    }

    // ---- the scene at load ----

    public static void BuildManagers(string name, string marker)
    {
        GameObject photon = Obj("_PhotonManager", ui: false);
        photon.AddComponent<PhotonManager>();
        photon.AddComponent<PhotonChatManager>();
        photon.AddComponent<PhotonRoundTimer>();

        // Stored before the PlayFab and player managers below are created.
        if (name != null) PlayerPrefs.SetString("_PlayerName", name);
        if (marker != null) PlayerPrefs.SetString("_PlayerMarker", marker);

        // Registered in Resources, so loading by that path returns these objects.
        RegisterPrefab("_PhotonManager", typeof(PhotonManager), typeof(PhotonChatManager), typeof(PhotonRoundTimer));
        RegisterPrefab("_PlayfabManager", typeof(PlayFabManager));

        Obj("_PlayfabManager", ui: false).AddComponent<PlayFabManager>();
        Add<CanvasScaler>(Obj("Canvas")).referenceResolution = new Vector2(960, 540);
        Obj("WalletManager", ui: false).AddComponent<WalletManager>();
        Obj("PlayerManager", ui: false).AddComponent<PlayerManager>();
        Obj("FacebookManager", ui: false).AddComponent<FacebookManager>();
        Obj("CourseManager", ui: false).AddComponent<CourseManager>();
        Obj("HoleManager", ui: false).AddComponent<HoleManager>();
        Obj("GolfGame", ui: false).AddComponent<GolfGame>();
        // Looked up by name in the assembly that holds GolfGame.
        Obj("MetaRewardManager", ui: false).AddComponent(typeof(GolfGame).Assembly.GetType("MetaRewardManager"));
        Obj("TweenTGManager", ui: false).AddComponent<TweenTGManager>();
    }

    static void RegisterPrefab(string path, params Type[] components)
    {
        GameObject prefab = Obj(path, active: false, ui: false);
        Resources.Register(path, prefab);
        prefab.SetActive(true);
        foreach (Type t in components) prefab.AddComponent(t);
    }

    public static void BuildWorld()
    {
        foreach (string cam in new[] { "MainCamera", "GolferCamera" }) Obj(cam, ui: false).AddComponent<Camera>();
        // Nine holes with four disabled cameras each, 36 in all, named like
        // "Hole3-Overview-Camera".
        for (int n = 1; n <= 9; n++)
            foreach (string suffix in new[] { "-Camera", "-Overview-Camera", "-Overview-Camera-Green", "-Hole-Camera" })
                Obj("Hole" + n + suffix, ui: false).AddComponent<Camera>().enabled = false;
        for (int k = 0; k < 4; k++)
        {
            // Four markers, each with a portrait child holding a SpriteRenderer, plus the same set
            // for the green.
            Obj("Marker_" + k + "_portrait", Obj("Marker_" + k, ui: false).transform, ui: false).AddComponent<SpriteRenderer>();
            Obj("Marker_Green_" + k + "_portrait", Obj("Marker_Green_" + k, ui: false).transform, ui: false).AddComponent<SpriteRenderer>();
        }
        foreach (string m in new[] { "Marker_tee", "Marker_pin", "Marker_Green_pin" }) Obj(m, ui: false);
        Obj("GolferHolder", ui: false).AddComponent<GolferManager>();
        Obj("GolfBallSmall", ui: false).AddComponent<BallManager>();
    }

    public static PanelRegisterInfo BuildRegister()
    {
        // The panel is filled while inactive; the listeners ignore the typed string and only call
        // the panel's update methods.
        GameObject root = Obj("Register", active: false);
        PanelRegisterInfo panel = Add<PanelRegisterInfo>(root);
        panel._ProfileName.onEndEdit.AddListener(s => panel.UpdateName());
        panel._ProfileLoc.onEndEdit.AddListener(s => panel.UpdateLocation());
        panel._ProfileZip.onEndEdit.AddListener(s => panel.UpdateZipcode());
        Btn(root.transform, "Continue", panel.FinishRegistering);
        panel.OnContinueRegistering = () => Console.WriteLine("* Registration is done.");
        root.SetActive(true);
        return panel;
    }

    public static GameObject BuildLobby()
    {
        // The no-rooms notice is a MovePanel with a text child.
        GameObject lobby = Obj("Lobby");
        Label(Add<MovePanel>(Obj("notify_no_rooms", lobby.transform)).transform, "Text", "No rooms yet");
        GameObject entry = Obj("RoomEntry", Obj("room_list", lobby.transform).transform, active: false);
        LobbyRoomController room = Add<LobbyRoomController>(entry);
        // The join object was created by Fill for the _ButtonJoin field; a Button is added so it
        // can be clicked.
        Add<Button>(Get<MovePanel>(room, "_ButtonJoin").gameObject);
        // Activating once and deactivating runs the template's start-up, and the template is left
        // hidden for copying.
        entry.SetActive(true);
        entry.SetActive(false);
        PhotonManager.Instance._RoomEntryTemplate = room;
        return lobby;
    }

    // ---- the game objects, once in the room ----

    public static void BuildSession()
    {
        // Root stays inactive until the players' colours, dealer labels, alert buttons, map
        // corners and chat are in place.
        GameObject root = Obj("SessionUI", active: false);
        SessionUI ui = Add<SessionUI>(root);
        // One gradient per seat, for four seats.
        Set(Get(ui, "panelPlayers"), "colors", Enumerable.Range(0, 4).Select(i => Gradient(i)).ToArray());
        // Walks every child regardless of active state.
        foreach (GameplayPlayerEntryUI entry in root.GetComponentsInChildrenAll<GameplayPlayerEntryUI>())
            Label(Get<GameObject>(entry, "dealerIcon").transform, "label", "DEALER");

        GameplayAlertUI alert = ui.Alert;
        Wire(Get<Button>(alert, "buttonOK"), () => alert.SetActive(false));
        Wire(Get<Button>(alert, "buttonShare"), alert.ShareOnFacebook);
        alert.gameObject.SetActive(false);

        // The map corners span 600 by 400 units on screen.
        Get<RectTransform>(ui.Overview, "mapLeftCornerTrans").position = new Vector3(100, 500, 0);
        Get<RectTransform>(ui.Overview, "mapRightCornerTrans").position = new Vector3(700, 100, 0);
        Chat(ui.Chat.transform);
        root.SetActive(true);

        // Created after the session UI is shown.
        Obj("SessionManager", ui: false).AddComponent<SessionManager>();
    }

    public static void BuildTable()
    {
        GameObject root = Obj("Table", active: false);
        GameManager table = root.AddComponent<GameManager>();
        // Assigned before Fill, so Fill keeps the world's managers instead of creating empty ones.
        table._BallManager = UnityEngine.Object.FindObjectOfType<BallManager>();
        table._GolferManager = UnityEngine.Object.FindObjectOfType<GolferManager>();
        Fill(table);
        // One DEALER label per seat, 0 to 3, so the screen listing shows who deals.
        for (int seat = 0; seat < 4; seat++)
            Label(Get<Image>(table, "_PlayerDealer" + seat).transform, "label", "DEALER");

        Add<Button>(table._NewButton.gameObject).onClick.AddListener(table.ReadyForNewHole);
        Add<Button>(table._LockRoomButton.gameObject).onClick.AddListener(table.LockRoomAndPlay);
        // The lock-room button starts hidden.
        table._LockRoomButton.gameObject.SetActive(false);
        Add<Button>(table._FBShareButtonObject.gameObject).onClick.AddListener(table.ShareOnFacebook);
        Btn(table._PanelAction.transform, "Call", () => GolfGame.Instance.SetCall());
        Btn(table._PanelAction.transform, "Raise", table.GotoRaise);
        Btn(table._PanelAction.transform, "Fold", () => GolfGame.Instance.BetFold());
        Btn(root.transform, "ChatToggle", table.ToggleChatWindow);
        Btn(root.transform, "Overview", table.CameraOverviewShowOverride);
        Chat(table._PanelChat.transform);
        root.SetActive(true);
    }

    // The chat line: what is entered goes to the room and the field empties.
    static void Chat(Transform panel)
    {
        InputField field = null;
        field = InputBox(panel, "chatInput", text =>
        {
            if (string.IsNullOrEmpty(text)) return;
            PhotonChatManager.Instance.SubmitStringAsMessage(text);
            field.text = "";
        });
    }

    /// <summary>
    /// Seat colour fading to white, fully opaque; seats 0 to 3 only, since a higher seat is out of
    /// the colour array's range.
    /// </summary>
    static Gradient Gradient(int seat)
    {
        Color[] colors = { Color.red, Color.blue, Color.green, Color.yellow };
        Gradient g = new Gradient();
        g.SetKeys(new[] { new GradientColorKey(colors[seat], 0), new GradientColorKey(Color.white, 1) },
                  new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
        return g;
    }

    /// <summary>
    /// Unlike GetComponentsInChildren without includeInactive, this also yields components on
    /// inactive children.
    /// </summary>
    static IEnumerable<T> GetComponentsInChildrenAll<T>(this GameObject go)
    {
        foreach (T c in go.GetComponents<T>()) yield return c;
        foreach (Transform child in go.transform)
            foreach (T c in child.gameObject.GetComponentsInChildrenAll<T>()) yield return c;
    }

    // ---- what the player sees ----

    public static string PathOf(Transform t)
    {
        string name = t.name;
        Transform parent = t.parent;
        if (parent != null)
        {
            List<Transform> same = parent.Cast<Transform>().Where(s => s.name == t.name).ToList();
            if (same.Count > 1) name += "#" + (same.IndexOf(t) + 1);
        }
        return parent == null ? name : PathOf(parent) + "/" + name;
    }

    // Components of type T named by path (as PathOf prints it) or by a unique object name; active ones first.
    public static List<T> Named<T>(string name) where T : Component
    {
        List<T> all = UnityEngine.Object.FindObjectsOfType<T>().Concat(Made.OfType<T>().Where(c => c != null)).Distinct().ToList();
        List<T> byPath = all.Where(c => PathOf(c.transform) == name).ToList();
        return byPath.Count > 0 ? byPath : all.Where(c => c.name == name).OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).ToList();
    }
}
