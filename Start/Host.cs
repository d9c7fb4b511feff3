// The start: plays the engine's part at the console. It builds the scene in code, runs frames,
// turns typed commands into taps and keys, and prints the visible screen after each.
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Host
{
    /// <summary>
    /// One 60 Hz frame; Settle and the wait command both advance the engine clock by this step, so
    /// "wait 5" runs about 300 frames.
    /// </summary>
    public const float FRAME_TIME = 1f / 60f;
    /// <summary>
    /// Ends in '/', so a control name is appended directly; Build, Command and Screen must all
    /// reach the keyboard through this same string.
    /// </summary>
    const string KEY_BOARD = "Container/Anchor (LowerCenter)/KeyBoard/";
    public static UI_STAGE_SELECTION _stageSelection;
    public static UI_GAME_TEBAK_ICON _puzzle;
    /// <summary>
    /// The roots of the last Build, switched off by the next one. It starts empty, so the first
    /// Build switches nothing off; the three prefabs are never listed here.
    /// </summary>
    static GameObject[] _roots = new GameObject[0];

    public static void Main()
    {
        Build();
        // Starts empty, so the first pass runs no command and only settles and prints the opening
        // screen; end of input (null) or "quit" ends the loop.
        string line = string.Empty;
        do
        {
            if (line.Length > 0)
                Command(line);
            Settle();
            Console.Write(Screen());
            Console.Write("> ");
        } while ((line = Console.ReadLine()?.Trim()) != null && line != "quit");
    }

    /// <summary>
    /// Builds the scene; a scene built before is switched off first, as when the game restarts.
    /// </summary>
    public static void Build()
    {
        // Deactivating an old root sends OnDisable to its woken scripts and drops their
        // coroutines; the objects remain but get no more Start or Update.
        foreach (GameObject root in _roots)
            root.SetActive(false);
        // Managers is active, so each AddComponent runs that script's Awake at once;
        // ContentManagerTebakIcon has therefore loaded its items before SaveDataManager's Start
        // reads them on the next frame.
        GameObject managers = new GameObject("Managers");
        managers.AddComponent<GameController>();
        managers.AddComponent<ContentManagerTebakIcon>();
        managers.AddComponent<SaveDataManager>();
        managers.AddComponent<FenvitixAdsManagers>();

        // The stage button prefab sends OnClick to itself; since Instantiate repoints references
        // inside the copied hierarchy, each spawned button targets its own copy.
        GameObject stageButton = new GameObject("StageButton");
        Item(stageButton, stageButton, null, null, "OnClick");
        Node(stageButton, "tStage").AddComponent<tk2dTextMesh>();
        Node(stageButton, "Lock");
        Node(stageButton, "Complete");
        GameObject icon = new GameObject("Icon");
        icon.AddComponent<SpriteRenderer>();
        GameObject inputBox = new GameObject("InputBox");
        inputBox.AddComponent<tk2dTextMesh>();

        // Nodes and components are added while the root is inactive, so UI_STAGE_SELECTION wakes
        // only at the SetActive below, after its prefab field is set.
        GameObject stages = Screen("UI_STAGE_SELECTION");
        Node(stages, "Container/Anchor (UpperCenter)/MENU");
        Node(stages, "Container/Anchor (UpperCenter)/Chapter/tQuiz").AddComponent<tk2dTextMesh>();
        Node(stages, "Container/Anchor (UpperCenter)/Chapter/tTitle").AddComponent<tk2dTextMesh>();
        Node(stages, "Container/Anchor (UpperCenter)/Chapter/Logo").AddComponent<SpriteRenderer>();
        _stageSelection = stages.AddComponent<UI_STAGE_SELECTION>();
        _stageSelection._stageButtonPrefab = stageButton.AddComponent<StageButton>();

        GameObject puzzle = Screen("UI_GAME_TEBAK_ICON");
        // The GoalAnimation state ends after one second of frames and then sends
        // OnGoalAnimationComplete to the puzzle root's scripts; while it plays, PlayerLoop.Pending
        // keeps Settle running.
        puzzle.AddComponent<Animator>().SetClipEndEvent("GoalAnimation", 1f, "OnGoalAnimationComplete");
        Node(puzzle, "Container/Anchor (UpperCenter)/tTitle").AddComponent<tk2dTextMesh>();
        Node(puzzle, "Container/Anchor (UpperCenter)/QUIZ/_QuizImage/IconContainer");
        Node(puzzle, "Container/Anchor (UpperCenter)/QUIZ/_QuizImage").AddComponent<SpriteRenderer>();
        Node(puzzle, "Container/Anchor (UpperCenter)/QUIZ/tAnswer").AddComponent<tk2dTextMesh>();
        Node(puzzle, "Container/Anchor (UpperCenter)/QUIZ/InputContainer");
        // Makes 26 keys, "Key A" to "Key Z"; each sends KeyDown on press and KeyUp on release to
        // the puzzle root, and its letter exists only as its tKey text.
        for (char letter = 'A'; letter <= 'Z'; letter++)
        {
            Item(Node(puzzle, KEY_BOARD + "Key " + letter), puzzle, "KeyDown", "KeyUp", null);
            Node(puzzle, KEY_BOARD + "Key " + letter + "/tKey").AddComponent<tk2dTextMesh>().text = letter + string.Empty;
        }
        Item(Node(puzzle, KEY_BOARD + "Space"), puzzle, null, null, "InputSpace");
        Item(Node(puzzle, KEY_BOARD + "Delete"), puzzle, "KeyDownDelete", "KeyUp", null);
        Item(Node(puzzle, KEY_BOARD + "HintButton"), puzzle, null, null, "UseHint");
        Node(puzzle, KEY_BOARD + "HintButton/tHint").AddComponent<tk2dTextMesh>();
        Item(Node(puzzle, KEY_BOARD + "RequestButton"), puzzle, null, null, "RequestHint").gameObject.AddComponent<tk2dSlicedSprite>();
        _puzzle = puzzle.AddComponent<UI_GAME_TEBAK_ICON>();
        _puzzle._iconItemPrefab = icon.AddComponent<TebakIconItem>();
        _puzzle._inputBoxPrefab = inputBox.AddComponent<InputTextClass>();

        _roots = new[] { managers, stages, puzzle };
        stages.SetActive(true);
        puzzle.SetActive(true);
    }

    /// <summary>
    /// A screen root, inactive until its prefabs are set, with its Container camera and back button.
    /// </summary>
    static GameObject Screen(string name)
    {
        GameObject screen = new GameObject(name);
        screen.SetActive(false);
        // The second Node call finds the Container made by the first; Visible reads the Camera and
        // Tap reads the tk2dUICamera, so both must sit on this one object.
        Node(screen, "Container").AddComponent<Camera>();
        Node(screen, "Container").AddComponent<tk2dUICamera>();
        Item(Node(screen, "Container/BackButton"), screen, null, null, "BackButton");
        return screen;
    }

    /// <summary>
    /// Finds the object at the path under the root, making each missing part.
    /// </summary>
    static GameObject Node(GameObject root, string path)
    {
        Transform at = root.transform;
        foreach (string name in path.Split('/'))
        {
            // Each step looks only among the direct children of the current object and takes the
            // first with that name; a missing one is made and attached, so "Container/BackButton"
            // creates Container if needed, then BackButton under it.
            Transform next = at.Find(name) ?? new GameObject(name).transform;
            next.SetParent(at);
            at = next;
        }
        return at.gameObject;
    }

    static tk2dUIItem Item(GameObject obj, GameObject target, string onDown, string onUp, string onClick)
    {
        // Each of the three events names its own method on target; Build passes null for the
        // events a control does not use, and the returned item lets a caller add components to the
        // object.
        tk2dUIItem item = obj.AddComponent<tk2dUIItem>();
        item.sendMessageTarget = target;
        item.SendMessageOnDownMethodName = onDown;
        item.SendMessageOnUpMethodName = onUp;
        item.SendMessageOnClickMethodName = onClick;
        return item;
    }

    /// <summary>
    /// Runs frames until no coroutine, animation event or destroy is left, at least one.
    /// </summary>
    public static void Settle()
    {
        do
            PlayerLoop.RunFrame(FRAME_TIME);
        while (PlayerLoop.Pending);
    }

    /// <summary>
    /// Carries out one typed command; what cannot be done is said and the game goes on.
    /// </summary>
    public static void Command(string line)
    {
        // A limit of three parts keeps the chapter name whole: "chapter 1 Bintang Lapangan" gives
        // "chapter", "1" and "Bintang Lapangan". words[0] needs a non-empty line, which Main
        // guarantees.
        string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        bool done = true;
        switch (words[0])
        {
            case "chapter" when words.Length == 3 && int.TryParse(words[1], out int chapter):
                // A chapter can be chosen only from the chapter menu, where neither screen's
                // camera is on; the values are set before the scene event so the screens can read
                // them.
                done = !Visible(_stageSelection) && !Visible(_puzzle);
                if (done)
                {
                    GameController._chapterSelect = chapter;
                    GameController._chapterName = words[2];
                    EventManager.ChangeGameSceneMethod(GAME_SCENE.SCENE_STAGE_MENU);
                }
                break;
            case "stage" when words.Length == 2:
                Transform menu = _stageSelection.transform.Find("Container/Anchor (UpperCenter)/MENU");
                // Matches the visible button whose label equals the typed number; with no match,
                // FirstOrDefault gives null and Tap reports false.
                done = Tap(Children(menu).FirstOrDefault(b => b.Find("tStage").GetComponent<tk2dTextMesh>().text == words[1]));
                break;
            case "type" when words.Length > 1:
                // Taps one key for each character after the first space, upper-cased, and a space
                // taps Space: "type kopi susu" taps K, O, P, I, Space, S, U, S, U. The &= does not
                // short-circuit, so the remaining keys are still tapped after a character with no
                // key, such as a digit.
                foreach (char letter in line.Substring(line.IndexOf(' ') + 1).ToUpper())
                    done &= Tap(_puzzle.transform.Find(KEY_BOARD + (letter == ' ' ? "Space" : "Key " + letter)));
                break;
            case "delete":
                done = Tap(_puzzle.transform.Find(KEY_BOARD + "Delete"));
                break;
            case "hint":
                done = Tap(_puzzle.transform.Find(KEY_BOARD + "HintButton"));
                break;
            case "video":
                done = Tap(_puzzle.transform.Find(KEY_BOARD + "RequestButton"));
                break;
            case "back":
                done = Tap(_stageSelection.transform.Find("Container/BackButton")) || Tap(_puzzle.transform.Find("Container/BackButton"));
                break;
            case "x":
                // Goes through Input rather than a UI item, so it needs no visible screen; the
                // press lasts until the end of the next frame.
                Input.PressKey(KeyCode.X);
                break;
            case "wait" when words.Length == 2 && float.TryParse(words[1], out float seconds):
                // Runs frames even when nothing is pending, so coroutines waiting on
                // WaitForSeconds reach their time.
                for (float waited = 0; waited < seconds; waited += FRAME_TIME)
                    PlayerLoop.RunFrame(FRAME_TIME);
                break;
            // A case whose guard fails, such as "chapter x A" or a bare "wait", lands here and
            // returns before the screen check.
            default:
                Console.WriteLine("unknown command: " + line);
                return;
        }
        if (!done)
            Console.WriteLine("not on screen: " + line);
    }

    /// <summary>
    /// Taps a UI item, as a touch does, when its screen's camera is on.
    /// </summary>
    static bool Tap(Transform item)
    {
        if (item == null)
            return false;
        // Climbs to the nearest ancestor with a tk2dUICamera, the screen's Container; if that
        // camera is off or there is none, the tap is refused, as a hidden screen takes no touches.
        for (Transform at = item; at != null; at = at.parent)
        {
            if (at.GetComponent<tk2dUICamera>() != null)
            {
                if (!at.GetComponent<tk2dUICamera>().enabled)
                    return false;
                item.GetComponent<tk2dUIItem>().Tap();
                return true;
            }
        }
        return false;
    }

    static bool Visible(MonoBehaviour screen)
    {
        // A screen counts as shown when its Container camera is enabled, not when its root is
        // active; Build leaves both roots active.
        return screen.transform.Find("Container").GetComponent<Camera>().enabled;
    }

    static Transform[] Children(Transform parent)
    {
        // Only children whose own active flag is set count, so inactive copies left in place, such
        // as recycled pool copies, are skipped.
        return Enumerable.Range(0, parent.childCount).Select(parent.GetChild).Where(c => c.gameObject.activeSelf).ToArray();
    }

    static string Text(Transform root, string path)
    {
        return root.Find(path).GetComponent<tk2dTextMesh>().text;
    }

    /// <summary>
    /// The visible screen: its texts, sprites, stage buttons and letter boxes as laid out.
    /// </summary>
    public static string Screen()
    {
        StringBuilder screen = new StringBuilder();
        if (Visible(_stageSelection))
        {
            Transform top = _stageSelection.transform.Find("Container/Anchor (UpperCenter)");
            screen.AppendLine("== " + Text(top, "Chapter/tQuiz") + " | " + Text(top, "Chapter/tTitle") + " | logo " + top.Find("Chapter/Logo").GetComponent<SpriteRenderer>().sprite?.name);
            Rows(screen, top.Find("MENU"), 2f, b => "[" + Text(b, "tStage") + (b.Find("Lock").gameObject.activeSelf ? " locked]" : b.Find("Complete").gameObject.activeSelf ? " complete]" : " open]"));
            screen.AppendLine("(stage N, back)");
        }
        else if (Visible(_puzzle))
        {
            Transform top = _puzzle.transform.Find("Container/Anchor (UpperCenter)");
            screen.AppendLine("== " + Text(top, "tTitle") + " | hints " + Text(_puzzle.transform, KEY_BOARD + "HintButton/tHint") + " | video " + (_puzzle.transform.Find(KEY_BOARD + "RequestButton").GetComponent<tk2dSlicedSprite>().color.Equals(Color.grey) ? "grey" : "ready"));
            Rows(screen, top.Find("QUIZ/_QuizImage/IconContainer"), 2f, i => "<" + i.GetComponent<SpriteRenderer>().sprite?.name + ">");
            Rows(screen, top.Find("QUIZ/InputContainer"), 0.6f, b => b.GetComponent<tk2dTextMesh>().text.Length > 0 ? b.GetComponent<tk2dTextMesh>().text : "_");
            screen.AppendLine("(type WORDS, delete, hint, video, x, back)");
        }
        else
            screen.AppendLine("== chapter menu (chapter N NAME)");
        return screen.ToString();
    }

    /// <summary>
    /// Prints the active children row by row, top first; a gap wider than the step is a blank.
    /// </summary>
    static void Rows(StringBuilder screen, Transform container, float step, Func<Transform, string> label)
    {
        // Rows are grouped by exact y, highest first, then sorted by x. Example with step 0.6:
        // items at x 0, 0.5, 1.0 and 2.0 print "_ _ _   _", because only the last gap, 1.0,
        // exceeds the step.
        foreach (IGrouping<float, Transform> row in Children(container).GroupBy(c => c.localPosition.y).OrderByDescending(r => r.Key))
        {
            Transform[] items = row.OrderBy(c => c.localPosition.x).ToArray();
            for (int i = 0; i < items.Length; i++)
                screen.Append((i == 0 ? string.Empty : items[i].localPosition.x - items[i - 1].localPosition.x > step ? "   " : " ") + label(items[i]));
            screen.AppendLine();
        }
    }
}
