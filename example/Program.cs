// The start: plays Unity's part for the project's scripts and no more. It builds the scenes as
// Unity would load them, points SaveDataManager.serverUrl at its argument, then reads commands
// from standard input and after each prints what the screen shows.
//   dotnet run --project example -- http://127.0.0.1:8080/
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;
using Object = UnityEngine.Object;

static class Start
{
    /// <summary>
    /// Creates an object under parent, or as a root when parent is null, and sets its own active
    /// flag. Components added later wake in AddComponent only if the object is already active in
    /// the hierarchy. So anything built under an inactive root waits until that root is activated.
    /// </summary>
    static GameObject Make(string name, GameObject parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.parent = parent?.transform;
        go.SetActive(active);
        return go;
    }

    static Text MakeText(string name, GameObject parent, string text = "", bool active = true)
    {
        Text t = Make(name, parent, active).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static GameObject MakeImage(string name, GameObject parent, bool active = true)
    {
        GameObject go = Make(name, parent, active);
        go.AddComponent<Image>();
        return go;
    }

    // As Unity's serializer fills a [SerializeField] private field.
    static void SetField(object target, string field, object value)
    {
        // GetField with these flags sees only fields declared on the target's own class. A private
        // field of a base class is not found, and SetValue on the null result throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    static InfoAlertBox MakeAlert(string name, GameObject parent)
    {
        // The alert starts inactive, so its InfoAlertBox is not awoken until MenuManager first
        // shows it.
        GameObject go = MakeImage(name, parent, false);
        InfoAlertBox alert = go.AddComponent<InfoAlertBox>();
        alert.alertText = MakeText(name + " text", go);
        return alert;
    }

    static GameObject MakeEffect(string name, GameObject parent, string label)
    {
        // An effect starts hidden and carries its fixed label as a Text on itself. Any name Text
        // made as its child shows and hides with it.
        GameObject go = Make(name, parent, false);
        go.AddComponent<Text>().text = label;
        return go;
    }

    static AR18CharactorController MakeCharactor(string name, GameObject parent, string spriteName, bool isWall)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<SpriteRenderer>();
        AR18CharactorController charactor = go.AddComponent<AR18CharactorController>();
        charactor.isWall = isWall;
        // Eight sprites named after spriteName, for "A" the names A0 to A7.
        charactor.sprites = Enumerable.Range(0, 8).Select(i => new Sprite { name = spriteName + i }).ToArray();
        return charactor;
    }

    static GameObject MakeMarker(string name, GameObject parent)
    {
        GameObject go = Make(name, parent);
        // The marker's TrackableName is its object name, which the found and lost commands look
        // up.
        go.AddComponent<TrackableBehaviour>().TrackableName = name;
        return go;
    }

    // The AR view, with its managers first, since the markers look them up in Awake.
    static GameObject BuildARView(string serverUrl)
    {
        // The root starts inactive, so nothing wakes while it is built. When Main activates it,
        // this host wakes components depth first in the order the children were parented.
        GameObject root = Make("ARView", null, false);
        Make("SaveDataManager", root).AddComponent<SaveDataManager>().serverUrl = serverUrl;

        GameObject ui = Make("MenuManager", root);
        ui.AddComponent<AudioSource>();
        MenuManager menu = ui.AddComponent<MenuManager>();
        menu.menu = MakeImage("menu", ui);
        // Only the menu starts visible. The change button, the message and both alerts stay
        // inactive until MenuManager shows them.
        menu.changeButton = MakeImage("change button", ui, false);
        menu.messageText = MakeText("message", ui, "", false);
        menu.infoAlert = MakeAlert("info alert", ui);
        menu.modalAlert = MakeAlert("modal alert", ui);

        GameObject effects = Make("PointManager", root);
        PointManager point = effects.AddComponent<PointManager>();
        point.pointGetEffect = MakeEffect("point get", effects, "ポイントゲット！");
        point.pointGetNameText = MakeText("point name", point.pointGetEffect);
        point.pointNoGetEffect = MakeEffect("point no get", effects, "取得済みです");
        point.stampGetEffect = MakeEffect("stamp get", effects, "スタンプゲット！");
        point.stampGetNameText = MakeText("stamp name", point.stampGetEffect);
        point.stampNoGetEffect = MakeEffect("stamp no get", effects, "スタンプ取得済みです");
        point.pointText = MakeText("point", effects);

        GameObject camera = Make("ARCamera", root);
        camera.AddComponent<Camera>();
        // From (0, 10, -10) looking at the origin, forward is about (0, -0.71, 0.71), so the Euler
        // angles read x 45 and y 0.
        camera.transform.position = new Vector3(0, 10, -10);
        camera.transform.LookAt(Vector3.zero);

        // ARController exists before the stamp controllers that are handed it. Its
        // charactorController is filled once the chara marker is built.
        ARController arController = Make("ARController", root).AddComponent<ARController>();

        GameObject pointMarker = MakeMarker("point", root);
        // The point markers use itemIDs 1 to 4; the stamps below use 6 to 22.
        pointMarker.AddComponent<AR18PointTrackableEventHandler>().itemID = 1;
        pointMarker.AddComponent<AR18PointTrackableController>();

        GameObject objectMarker = MakeMarker("object", root);
        objectMarker.AddComponent<AR18PointTrackableEventHandler>().itemID = 2;
        // Three hidden objects, each with a Renderer, so Shows prints "shown" for any of them that
        // is made active.
        objectMarker.AddComponent<AR18ObjectTrackableController>().showObjects = Enumerable.Range(1, 3).Select(i =>
        {
            GameObject obj = Make("object " + i, objectMarker, false);
            obj.AddComponent<Renderer>();
            return obj;
        }).ToArray();

        // Seventeen stamp markers, stamp6 to stamp22, one for each row of the Event2daysStamp
        // list, with the same itemIDs.
        for (int i = 6; i < 23; ++i)
        {
            GameObject stamp = MakeMarker("stamp" + i, root);
            AR18StampTrackableEventHandler handler = stamp.AddComponent<AR18StampTrackableEventHandler>();
            handler.eventID = 1;
            handler.itemID = i;
            handler.itemName = "スタンプ" + i;
            handler.getPoint = 1;
            handler.getCount = 1;
            // The private arController field is filled before the root is activated, so it is set
            // by the time the component wakes.
            SetField(stamp.AddComponent<AR18RENRANIA2016Controller>(), "arController", arController);
        }

        GameObject chara = MakeMarker("chara", root);
        chara.AddComponent<AR18PointTrackableEventHandler>().itemID = 3;
        AR18RENRANIA2016CharactorTrackableController charactors = chara.AddComponent<AR18RENRANIA2016CharactorTrackableController>();
        // Day one has two charactors, the second with isWall set; day two has one.
        charactors.showDay1Objects = new[] { MakeCharactor("day1 floor", chara, "A", false), MakeCharactor("day1 wall", chara, "B", true) };
        charactors.showDay2Objects = new[] { MakeCharactor("day2 floor", chara, "C", false) };
        arController.charactorController = charactors;

        GameObject video = MakeMarker("video", root);
        video.AddComponent<AR18PointTrackableEventHandler>().itemID = 4;
        video.AddComponent<AR18VideoTrackableController>();
        // Shows reports the screen's VideoPlaybackBehaviour state on this child of the video
        // marker.
        GameObject screen = Make("video screen", video);
        screen.AddComponent<VideoPlaybackBehaviour>();
        screen.AddComponent<Renderer>();
        screen.AddComponent<Collider>();

        GameObject mark = Make("mark", root);
        mark.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "mark" };
        mark.AddComponent<Ar18MarkSprite>().speedY = 5;
        return root;
    }

    static GameObject BuildInfo()
    {
        // LoadScene calls this builder on every load, so a reopened Info scene starts from new
        // objects. The root stays inactive for LoadScene to wake.
        GameObject root = Make("Info", null, false);
        InfoController info = Make("InfoController", root).AddComponent<InfoController>();
        // InfoController.Start pairs button i with infoData[i] while i is below both lengths, here
        // 2.
        info.infoButtons = new[] { "info button 1", "info button 2" }.Select(name =>
        {
            GameObject go = Make(name, root);
            InfoButton button = go.AddComponent<InfoButton>();
            button.dateText = MakeText("date", go);
            button.titleText = MakeText("title", go);
            return button;
        }).ToArray();
        // A url of "cmd:" plus a scene name is one InfoController.RunCommand opens. For the second
        // entry that scene is Event2daysStamp.
        info.infoData = new[]
        {
            new InfoData { date = "2016/11/01", title = "スタンプラリー開催のお知らせ", url = "https://example.com/news" },
            new InfoData { date = "", title = "スタンプ帳", url = "cmd:Event2daysStamp" },
        };
        info.myScroller = Make("info list", root).AddComponent<EnhancedScroller>();
        // The row template is inactive, so FindObjectsOfType and Print skip it. Only the copies
        // the scroller activates count as rows.
        GameObject row = Make("info row", root, false);
        info.cellViewPrefab = row.AddComponent<InfoCellView>();
        info.cellViewPrefab.dateText = MakeText("date", row);
        info.cellViewPrefab.titleText = MakeText("title", row);
        // The rows stack 140 apart, as GetCellViewSize gives: row 1 at y 0, row 2 at -140, row 3
        // at -280.
        info._data = new[]
        {
            new ScrollerInfoData { dateStr = "2016/10/20", titleStr = "公式サイト", url = "https://example.com/" },
            new ScrollerInfoData { dateStr = "", titleStr = "スタンプ帳を開く", url = "cmd:Event2daysStamp" },
            new ScrollerInfoData { dateStr = "", titleStr = "準備中", url = "" },
        };
        return root;
    }

    static GameObject BuildEvent2daysStamp()
    {
        GameObject root = Make("Event2daysStamp", null, false);
        Event2daysStampController stamps = Make("Event2daysStampController", root).AddComponent<Event2daysStampController>();
        stamps.eventID = 1;
        stamps.descText = MakeText("desc", root);
        stamps.myScroller = Make("stamp list", root).AddComponent<EnhancedScroller>();
        GameObject row = Make("stamp row", root, false);
        stamps.cellViewPrefab = row.AddComponent<Event2daysStampCellView>();
        stamps.cellViewPrefab.numText = MakeText("num", row);
        stamps.cellViewPrefab.logoImage = MakeImage("logo", row).GetComponent<Image>();
        stamps.cellViewPrefab.logoText = MakeText("logo text", row);
        stamps.cellViewPrefab.day1CheckImage = MakeImage("day1 check", row);
        stamps.cellViewPrefab.day2CheckImage = MakeImage("day2 check", row);
        // Range(6, 17) gives itemIDs 6 through 22, matching the stamp markers.
        stamps._data = Enumerable.Range(6, 17).Select(i => new ScrollerStampData { name = "stamp" + i, itemID = i, logoStr = "スタンプ" + i }).ToArray();
        return root;
    }

    // What one object shows: its texts, images, sprites, renderers and video.
    static string Shows(GameObject go)
    {
        // Gives one description per component, or null for the rest. An enabled, non-empty Text
        // shows with line breaks as " / " and its alignment unless UpperLeft. An enabled Image
        // shows its sprite or object name in brackets, and a SpriteRenderer its sprite name and
        // world yaw. Any other enabled Renderer shows "shown", and a VideoPlaybackBehaviour its
        // state. SpriteRenderer is tested before Renderer because it is one. A centered "a\nb"
        // prints "a / b (MiddleCenter)".
        var shown = go.GetComponents().Select(c =>
            c is Text t && t.enabled && t.text != "" ? t.text.Replace("\n", " / ") + (t.alignment == TextAnchor.UpperLeft ? "" : " (" + t.alignment + ")") :
            c is Image i && i.enabled ? "[" + (i.sprite ? i.sprite.name : go.name) + "]" :
            c is SpriteRenderer s && s.enabled ? s.sprite.name + " y=" + Math.Round(go.transform.eulerAngles.y) :
            c is Renderer r && r.enabled ? "shown" :
            c is VideoPlaybackBehaviour v ? v.CurrentState.ToString() : null);
        return string.Join(", ", shown.Where(s => s != null));
    }

    static void Print(GameObject go)
    {
        // An inactive object hides its whole subtree.
        if (!go.activeInHierarchy) return;
        // A row, a button or an alert reads as one line.
        if (go.GetComponent<EnhancedScrollerCellView>() != null || go.GetComponent<InfoButton>() != null || go.GetComponent<InfoAlertBox>() != null)
        {
            // Tree lists the object and its active descendants, so a row prints its texts after
            // its name, joined by " | ".
            Console.WriteLine(go.name + ": " + string.Join(" | ", go.Tree().Select(Shows).Where(s => s != "")));
            return;
        }
        // Other objects print only when they show something, and their children follow on lines of
        // their own.
        string shows = Shows(go);
        if (shows != "") Console.WriteLine(go.name + ": " + shows);
        foreach (GameObject child in go.Children()) Print(child);
    }

    /// <summary>
    /// Only this object's components. GetComponentsInChildren returns nothing for an inactive
    /// object, so this needs an active one.
    /// </summary>
    static Component[] GetComponents(this GameObject go) { return go.GetComponentsInChildren<Component>().Where(c => c.gameObject == go).ToArray(); }
    /// <summary>
    /// Direct children that are active; inactive ones are left out.
    /// </summary>
    static GameObject[] Children(this GameObject go) { return go.GetComponentsInChildren<Transform>().Where(t => t.parent == go.transform).Select(t => t.gameObject).ToArray(); }
    /// <summary>
    /// The object and its active descendants, each parent before its children.
    /// </summary>
    static GameObject[] Tree(this GameObject go) { return go.GetComponentsInChildren<Transform>().Select(t => t.gameObject).ToArray(); }

    /// <summary>
    /// The first T on an active object, or null when none is loaded.
    /// </summary>
    static T Find<T>() where T : Object { return (T)Object.FindObjectsOfType(typeof(T)).FirstOrDefault(); }

    // The n-th shown row or button from the top, counting from 1.
    static T Nth<T>(int n) where T : Component
    {
        // Rows sort by world height, highest first, because the scroller places each row below the
        // summed sizes of the rows above it. With rows at 0, -140 and -280, Nth(2) is the middle
        // one. An n out of range, 0 included, gives null, and the command does nothing.
        return Object.FindObjectsOfType(typeof(T)).Cast<T>().OrderByDescending(c => c.transform.position.y).ElementAtOrDefault(n - 1);
    }

    static void Run(string line)
    {
        // An empty line or an unknown command only runs the frames below.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1] : "";
        MenuManager menu = MenuManager.Instance;
        switch (words.FirstOrDefault())
        {
            case "found":
            case "lost":
                // Markers are matched by name among active objects. An unknown name leaves marker
                // null, and nothing happens.
                TrackableBehaviour marker = Object.FindObjectsOfType(typeof(TrackableBehaviour)).Cast<TrackableBehaviour>().FirstOrDefault(t => t.TrackableName == arg);
                marker?.OnTrackerUpdate(words[0] == "found" ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND);
                break;
            case "camera":
                Transform camera = Camera.main.transform;
                // The invariant culture makes "1.5" parse in any locale. Fewer than three numbers
                // throws.
                float[] xyz = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                camera.position = new Vector3(xyz[0], xyz[1], xyz[2]);
                camera.LookAt(Vector3.zero);
                break;
            case "tap":
                // "tap ok" closes the modal alert if it is up, else the info alert. "tap prev"
                // sends -1 and any other word sends +1, but only while the change button shows.
                if (arg == "ok") (menu.modalAlert.gameObject.activeInHierarchy ? menu.modalAlert : menu.infoAlert).gameObject.SetActive(false);
                else if (menu.changeButton.activeInHierarchy) menu.OnChangeButton(arg == "prev" ? -1 : 1);
                break;
            case "open":
                if (menu.menu.activeInHierarchy) menu.OpenScene(arg);
                break;
            case "back":
                // Find gives null unless the stamp scene is loaded.
                Find<Event2daysStampController>()?.OnBack();
                break;
            case "row":
                // A row number that isn't an integer makes int.Parse throw.
                Nth<InfoCellView>(int.Parse(arg))?.OnClick();
                break;
            case "button":
                Nth<InfoButton>(int.Parse(arg))?.OnClick();
                break;
            case "wait":
                // Plays seconds times ten frames of 0.1 s each. "wait 3" gives 30 frames. "wait
                // 0.25" gives Math.Round(2.5) = 2 frames, since halves round to even.
                for (int i = 0; i < Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) * 10); i++) Host.RunFrame(0.1f);
                break;
        }
        // Frames run until the replies are in, and one more to draw what they showed.
        do
        {
            while (Host.Busy) Thread.Sleep(5);
            // These frames have deltaTime 0, so message and effect timers move only under wait.
            // The loop repeats because a frame may start a new request.
            Host.RunFrame(0);
        } while (Host.Busy);
        Host.RunFrame(0);
    }

    static void Main(string[] args)
    {
        // With no argument the url becomes "/". Any url gains the trailing slash that request
        // paths are appended to.
        string serverUrl = args.Length > 0 ? args[0] : string.Empty;
        if (!serverUrl.EndsWith("/")) serverUrl += "/";
        // Scenes are only registered here; each is built when MenuManager.OpenScene loads it.
        SceneManager.Register("Info", BuildInfo);
        SceneManager.Register("Event2daysStamp", BuildEvent2daysStamp);
        GameObject arView = BuildARView(serverUrl);
        // Activating the AR view wakes all its components in one pass.
        arView.SetActive(true);
        string line = "";
        // The first pass runs with an empty line, which only plays frames. So Start runs and the
        // opening screen prints before any input is read.
        do
        {
            if (line != "") Console.WriteLine("> " + line);
            Run(line);
            // Roots are the active transforms with no parent, in creation order, so an opened
            // scene prints after the AR view.
            foreach (Transform root in Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.parent == null)) Print(root.gameObject);
            Console.WriteLine();
        } while ((line = Console.ReadLine()?.Trim()) != null);
    }
}
