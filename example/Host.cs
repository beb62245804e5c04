// Does the part of Unity's scenes and player loop: loads scenes built in code, steps frames, feeds input and reports the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using SimpleInputNamespace;
using TMPro;
using UnityEngine;

/// <summary>
/// Runs scenes built in code: it sets up layers and culture once, builds the scene on each load,
/// steps frames, turns text commands into input or method calls, and prints the screen state.
/// </summary>
public static class Host
{
    // Layers 8..14 in this order: Smoke, LaserBox, Walkable, PathJoin, PathHandle, Player, Buildable.
    public const int SmokeLayer = 8, LaserBoxLayer = 9, WalkableLayer = 10, PlayerLayer = 13, BuildableLayer = 14;
    /// <summary>
    /// Any other index loads the main menu.
    /// </summary>
    public const int GameSceneIndex = 1, PlannerSceneIndex = 2, LevelSceneIndex = 3;

    // On-screen joystick and buttons of the current scene, by command name.
    public static Joystick joystick;
    public static readonly Dictionary<string, ButtonInputUI> buttons = new Dictionary<string, ButtonInputUI>();

    /// <summary>
    /// These names are held through Input.SetButton, and HoldInput checks them before the on-screen
    /// buttons.
    /// </summary>
    static readonly string[] heldButtons = { "Shoot", "Crouch", "Next", "CallGuards", "Jump" };
    /// <summary>
    /// Makes SetUp run once per process; every Build entry point calls it first.
    /// </summary>
    static bool setUp;
    // The level scene's MapMakerWFC.levelToWrite.
    static int sceneLevel;

    static void SetUp()
    {
        if (setUp) return;
        setUp = true;
        // Invariant culture keeps number parsing and printing on a dot decimal separator, whatever
        // the machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        string[] layers = { "Smoke", "LaserBox", "Walkable", "PathJoin", "PathHandle", "Player", "Buildable" };
        // As i runs from 0 to 6, this names layers 8 (Smoke) through 14 (Buildable).
        for (int i = 0; i < layers.Length; i++) LayerMask.SetLayerName(SmokeLayer + i, layers[i]);
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        // From here on, scene loads are routed to LoadScene.
        PlayerLoop.LoadScene = LoadScene;
    }

    static void LoadScene(int index)
    {
        // Clears the previous scene's controls first, so a scene without a HUD keeps none. The
        // game scene always builds level 0; the level scene builds whatever BuildLevel stored.
        joystick = null;
        buttons.Clear();
        if (index == GameSceneIndex) GameScene.Build(0);
        else if (index == LevelSceneIndex) GameScene.Build(sceneLevel);
        else if (index == PlannerSceneIndex) PlannerScene.Build();
        else MainMenu();
    }

    // Scene 0: what the exit button returns to.
    static void MainMenu()
    {
        // The main menu has only a camera.
        Make.MainCamera();
        Make.ActivateRoots();
    }

    // From the main menu into a training level, as the menu's level button does.
    public static void BuildGame(int level)
    {
        SetUp();
        InGameManager.GetInstance().LoadMainMenue();
        InGameManager.GetInstance().loadTrainingLevel(level);
    }

    // From the main menu into a level scene: the game scene saved with its MapMakerWFC's levelToWrite.
    public static void BuildLevel(int level)
    {
        SetUp();
        InGameManager.GetInstance().LoadMainMenue();
        // This must be stored before LoadLevel, because LoadScene reads it when it builds the
        // level scene.
        sceneLevel = level;
        Application.LoadLevel(LevelSceneIndex);
    }

    public static void BuildPlanner()
    {
        SetUp();
        InGameManager.GetInstance().LoadMainMenue();
        Application.LoadLevel(PlannerSceneIndex);
    }

    public static void Frames(int n)
    {
        // An n of 0 or less runs no frame.
        for (int i = 0; i < n; i++) PlayerLoop.RunFrame();
    }

    /// <summary>
    /// Runs one command line and returns what it prints ("" for none).
    /// </summary>
    public static string Run(string commandLine)
    {
        // Tokens are split on spaces and tabs; any exception further down comes back as an error
        // line instead of escaping.
        string[] a = commandLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return "";
        try
        {
            switch (a[0])
            {
                case "wait":
                    // wait without a count steps one frame.
                    Frames(a.Length > 1 ? int.Parse(a[1]) : 1);
                    return "";
                case "status":
                    return Status();
                case "mouse":
                    // Presses at (x, y) for one frame and releases for one. Without both
                    // coordinates, a[1] or a[2] is out of range and the exception becomes an error
                    // line.
                    Input.mousePosition = new Vector3(F(a[1]), F(a[2]), 0);
                    Input.SetMouseButton(0, true);
                    Frames(1);
                    Input.SetMouseButton(0, false);
                    Frames(1);
                    return "";
                case "click":
                    return Click(a);
                case "Joystick":
                    if (joystick == null) return "error: no joystick in this scene";
                    // The stick is held for n frames (default 1), then centred, and one more frame
                    // runs with it released.
                    joystick.Value = new Vector2(F(a[1]), F(a[2]));
                    Frames(a.Length > 3 ? int.Parse(a[3]) : 1);
                    joystick.Value = Vector2.zero;
                    Frames(1);
                    return "";
            }
            // Anything else is a held input. "Jump 1 5" sets 1, runs 5 frames, sets 0 and runs 1
            // more, 6 frames in all; "Jump" alone holds 1 for a single frame.
            Action<float> set = HoldInput(a[0]);
            if (set == null) return "error: unknown command " + a[0];
            set(a.Length > 1 ? F(a[1]) : 1f);
            Frames(a.Length > 2 ? int.Parse(a[2]) : 1);
            set(0f);
            Frames(1);
            return "";
        }
        catch (Exception e)
        {
            // Exceptions thrown inside reflected methods arrive wrapped, so the inner message is
            // reported.
            return "error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message;
        }
    }

    /// <summary>
    /// Bad text throws FormatException, which Run turns into an error line.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // How to hold an input by name: axis, button, on-screen button or key.
    static Action<float> HoldInput(string name)
    {
        // Order settles clashes: "A" is a registered on-screen button, so it reaches the button
        // and not KeyCode.A. The int check keeps numbers such as "5" from being taken as KeyCode
        // values, which Enum.TryParse would otherwise accept. Key names are case-sensitive.
        if (name == "Horizontal" || name == "Vertical") return v => Input.SetAxis(name, v);
        if (heldButtons.Contains(name)) return v => Input.SetButton(name, v != 0);
        if (buttons.TryGetValue(name, out ButtonInputUI b)) return v => b.button.value = v != 0;
        if (Enum.TryParse(name, false, out KeyCode key) && !int.TryParse(name, out _)) return v => Input.SetKey(key, v != 0);
        return null;
    }

    static object Target()
    {
        GameControler gc = InGameManager.GetInstance().gameControler;
        // The bool test turns a controller that tests false into a plain null, so Click's null
        // check skips it and falls back to InGameManager.
        return gc ? gc : null;
    }

    // A public method of the GameControler, else of InGameManager, whose parameters take the arguments.
    static string Click(string[] a)
    {
        if (a.Length < 2) return "error: click needs a method name";
        // Methods are tried in GetMethods order, and the first whose name and parameter count
        // match and whose arguments all convert is invoked. A void method prints "", anything else
        // prints its result as an invariant string.
        int argCount = a.Length - 2;
        foreach (object target in new[] { Target(), InGameManager.GetInstance() })
        {
            if (target == null) continue;
            foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (method.Name != a[1] || method.GetParameters().Length != argCount) continue;
                object[] args = Convert(method.GetParameters(), a);
                if (args == null) continue;
                object result = method.Invoke(target, args);
                return method.ReturnType == typeof(void) ? "" : System.Convert.ToString(result, CultureInfo.InvariantCulture);
            }
        }
        return "error: no method " + a[1] + " taking " + argCount + " argument(s) like those";
    }

    /// <summary>
    /// Converts each argument after the method name to its parameter type. Returning null means
    /// this overload doesn't fit, and Click moves on to the next one.
    /// </summary>
    static object[] Convert(ParameterInfo[] ps, string[] a)
    {
        object[] args = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
        {
            Type t = ps[i].ParameterType;
            string arg = a[i + 2];
            // Enums parse ignoring case. A Vector3 takes "x,y,z" without spaces, since spaces
            // split tokens; a Vector3 with non-numeric parts throws from F rather than returning
            // null.
            if (t.IsEnum && Enum.TryParse(t, arg, true, out object e)) args[i] = e;
            else if (t == typeof(string)) args[i] = arg;
            else if (t == typeof(bool) && bool.TryParse(arg, out bool b)) args[i] = b;
            else if (t == typeof(int) && int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n)) args[i] = n;
            else if (t == typeof(float) && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) args[i] = f;
            else if (t == typeof(Vector3) && arg.Split(',').Length == 3) args[i] = new Vector3(F(arg.Split(',')[0]), F(arg.Split(',')[1]), F(arg.Split(',')[2]));
            else return null;
        }
        return args;
    }

    /// <summary>
    /// For example, (1.5, 0, −2) prints as (1.50,0.00,-2.00).
    /// </summary>
    static string P(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.00},{1:0.00},{2:0.00})", v.x, v.y, v.z);
    /// <summary>
    /// Drops "(Clone)" so copies show their template's name.
    /// </summary>
    static string Name(UnityEngine.Object o) => o.name.Replace("(Clone)", "");
    /// <summary>
    /// Tests activeSelf only, so an object under an inactive parent still counts as shown.
    /// </summary>
    static bool Shown(Transform t) => t != null && t.gameObject.activeSelf;

    /// <summary>
    /// What the screen shows: HUD texts, shown panels and buttons, and every character.
    /// </summary>
    public static string Status()
    {
        // The output lines are, in order: the frame; then, when there is a controller, the camera,
        // HUD texts, shown items and counters; then players and guards; then, when there is a
        // MapLoader, the planner characters, camera and water tiles. The trailing newline is
        // trimmed.
        StringBuilder s = new StringBuilder();
        InGameManager m = InGameManager.GetInstance();
        s.Append("frame ").Append(Time.frameCount).Append(" started ").Append(m.gameStarted()).Append('\n');
        GameControler gc = m.gameControler;
        if (gc)
        {
            s.Append("camera ").Append(m.camera_follow.cameraDirection).Append('\n');
            s.Append("hud alert=\"").Append(gc.alertText.text).Append("\" name=\"").Append(gc.playerNameText.text)
                .Append("\" runwalk=\"").Append(gc.RunWalkBtnText.text).Append("\" platform=\"").Append(gc.platformNumber.text)
                .Append("\" pickup=\"").Append(gc.pickupBodyText.text).Append("\"\n");
            List<string> shown = new List<string>();
            if (gc.loadingScreen.activeSelf) shown.Add("loading");
            if (gc.missionCompleted.activeSelf) shown.Add("completed");
            if (gc.missionFailed.activeSelf) shown.Add("failed");
            if (gc.retryDialog.activeSelf) shown.Add("retry");
            foreach (Transform panel in gc.tutorialLevelTopLevel) if (panel.gameObject.activeSelf) shown.Add("tutorial" + panel.name.Replace("Tutorial", ""));
            GameObject[] btns = { gc.BlackPlayerBtn, gc.WhitePlayerBtn, gc.BluePlayerBtn, gc.YellowPlayerBtn };
            GameObject[] portraits = { gc.BlackPlayerImage, gc.WhitePlayerImage, gc.BluePlayerImage, gc.YellowPlayerImage };
            for (int i = 0; i < 4; i++)
            {
                if (!btns[i].activeSelf) continue;
                string label = btns[i].transform.Find("Action/btn/Action/Label_Passive").GetComponent<TextMeshProUGUI>().text;
                // An entry looks like Black:label, with * added when that portrait is active.
                shown.Add(btns[i].name.Replace("PlayerBtn", "") + ":" + label + (portraits[i].activeSelf ? "*" : ""));
            }
            if (gc.pickupBody.activeSelf) shown.Add("pickup");
            // Visibility is taken from the panel two levels up, as built by BuildHud's Path calls.
            if (Shown(gc.btnClimb.parent.parent)) shown.Add("climb");
            if (Shown(gc.btnSwitchEnd.parent.parent))
            {
                Transform[] sw = { gc.btnSwitchOn, gc.btnSwitchOff, gc.btnSwitchStart, gc.btnSwitchEnd };
                // Lists the visible switch buttons, for example switch:On/End.
                shown.Add("switch:" + string.Join("/", sw.Where(Shown).Select(t => t.name.Replace("btnSwitch", ""))));
            }
            if (Shown(gc.btnGuardStop.parent.parent)) shown.Add("guardstop");
            if (Shown(gc.btnLaserClose.parent.parent)) shown.Add("laserclose");
            s.Append("shown ").Append(string.Join(" ", shown)).Append('\n');
            s.Append("alert ").Append(gc.alert).Append(" kills ").Append(gc.guardsKilled).Append(" bodies ").Append(gc.bodyAddedToGoal)
                .Append(" win ").Append(gc.win).Append('\n');
        }
        for (int i = 0; i < m.players.Count; i++)
        {
            Player p = m.players[i];
            if (!p) continue;
            // * marks the current player.
            s.Append("player ").Append(Name(p)).Append(i == m.currentPlayerIndex ? "*" : "").Append(' ').Append(P(p.transform.position))
                .Append(" dead=").Append(p.isDead).Append(" weapon=").Append(p.currentWeapon).Append('/').Append(p.CurrentWeaponBulletCount())
                .Append(" state=").Append(p.input.state).Append(" crouched=").Append(p.input.isCrouched).Append(" insmoke=").Append(p.isHiddenInSmoke()).Append('\n');
        }
        foreach (EvilGard g in m.gards)
        {
            if (!g) continue;
            s.Append("guard ").Append(Name(g)).Append(' ').Append(P(g.transform.position)).Append(" state=").Append(g.guardState)
                .Append(" bubble=\"").Append(g.bubbleCurrentText).Append("\"\n");
        }
        MapLoader loader = m.m_MapLoader;
        if (loader && loader.players != null)
        {
            // ActionsToDo is private on Humain, so it is read by reflection; a value that isn't an
            // IList counts as 0 tasks.
            FieldInfo tasks = typeof(Humain).GetField("ActionsToDo", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < loader.players.Length; i++)
            {
                Humain h = loader.players[i];
                if (!h) continue;
                IList list = tasks.GetValue(h) as IList;
                s.Append("char ").Append(i).Append(h == m.m_currentHumain ? "*" : "").Append(' ').Append(P(h.transform.position))
                    .Append(" tasks=").Append(list == null ? 0 : list.Count).Append(" crouching=").Append(h.isCrouching).Append('\n');
            }
            if (m.m_Camera) s.Append("camera ").Append(P(m.m_Camera.transform.position)).Append('\n');
            // Construction tiles sit directly under the map maker.
            MapMakerWFC map = m.mapMakerWFC;
            if (map)
            {
                List<string> tiles = new List<string>();
                // Picks up the planner's Water tile objects placed directly under the map maker.
                foreach (Transform t in map.transform) if (t.name.StartsWith("Water")) tiles.Add(Name(t) + P(t.position));
                s.Append("tiles ").Append(string.Join(" ", tiles)).Append('\n');
            }
        }
        return s.ToString().TrimEnd('\n');
    }
}

/// <summary>
/// Small builders for scene objects: roots built inactive, children, components, box colliders.
/// </summary>
public static class Make
{
    /// <summary>
    /// Holds the roots created since the last ActivateRoots. The list is static, so a build that
    /// never calls ActivateRoots leaves its roots for the next one.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();

    public static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        // Starts inactive so fields can be wired before any component wakes, and is recorded for
        // ActivateRoots.
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    // The scene's camera, tagged so Camera.main finds it.
    public static GameObject MainCamera()
    {
        GameObject cam = Root("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        return cam;
    }

    // Like a loaded scene: every root turns active once its fields are wired, so Awake sees them.
    public static void ActivateRoots()
    {
        foreach (GameObject root in roots) root.SetActive(true);
        // Cleared so the next scene's roots start from an empty list.
        roots.Clear();
    }

    // An inactive holder for templates ("prefabs"); the templates themselves stay activeSelf.
    public static GameObject Holder(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    public static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        // worldPositionStays false keeps the position local to the parent; with a null parent the
        // object stays top-level.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    public static T Child<T>(string name, GameObject parent, float x = 0, float y = 0, float z = 0) where T : Component
    {
        return Obj(name, parent, x, y, z).AddComponent<T>();
    }

    // Nested children along a path like "Action/btn/Action"; returns the last one.
    public static GameObject Path(GameObject parent, string path)
    {
        // Every call creates fresh objects, so "Action/btn/Action" makes three new nested
        // children.
        foreach (string part in path.Split('/')) parent = Obj(part, parent);
        return parent;
    }

    public static BoxCollider Box(GameObject go, Vector3 size, Vector3 center, bool trigger = false)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.center = center;
        box.isTrigger = trigger;
        return box;
    }

    public static AudioSource[] Audio(GameObject parent, int count)
    {
        GameObject go = Obj("Audio", parent);
        AudioSource[] sources = new AudioSource[count];
        // All sources share one Audio child, and the array index follows the order they were
        // added.
        for (int i = 0; i < count; i++) sources[i] = go.AddComponent<AudioSource>();
        return sources;
    }
}
