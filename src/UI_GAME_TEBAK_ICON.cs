/*
 * Drives the icon-guessing puzzle screen. A scene event loads the puzzle item for the selected
 * chapter and stage, shows one icon per word of its answer and lays out one input box per letter.
 * Key presses, deletes and hints then fill or empty those boxes through a shared _cursor while
 * _tAnswer's text builds the typed letters. CheckAnswer compares that text with the space-free
 * _answer after each change. A match plays the goal animation, and OnGoalAnimationComplete then
 * saves progress and either loads the next stage or returns to the stage menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using DG.Tweening;

public class UI_GAME_TEBAK_ICON : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static UI_GAME_TEBAK_ICON Instance;

    tk2dTextMesh _tAnswer;
    tk2dTextMesh _tHint;
    tk2dTextMesh _tQuizTitle;
    tk2dSlicedSprite _videoButton;
    Transform _inputContainer;
    Transform _iconContainer;
    public TebakIconItem _iconItemPrefab;
    public InputTextClass _inputBoxPrefab;
    /// <summary>
    /// Boxes in reading order; box i shows letter i of _answer once spaces are stripped, and
    /// _cursor points at the next empty one.
    /// </summary>
    public List<InputTextClass> _inputBoxList;
    bool _isVideoReady;
    Animator _anim;
    SpriteRenderer _answerImage;

    /// <summary>
    /// Set from the puzzle data in LoadIconPuzzle; GenerateInputBox then removes its spaces, so
    /// after loading it holds only the letters the player must type.
    /// </summary>
    string _answer = "KOPLAK";
    /// <summary>
    /// Number of letters revealed by hints on the current puzzle; reset on each scene change into
    /// the puzzle.
    /// </summary>
    int _useHint = 0;
    /// <summary>
    /// Index of the next box to fill; kept equal to the length of _tAnswer's text.
    /// </summary>
    int _cursor = 0;

    /// <summary>
    /// Both cameras start disabled so the panel stays hidden until a scene event turns them on; the
    /// pools are created here because LoadIconPuzzle and GenerateInputBox spawn and recycle from
    /// them.
    /// </summary>
    void Awake()
    {
        Instance = this;
        _anim = GetComponent<Animator>();
        _container = transform.Find("Container").gameObject;
        _container.GetComponent<tk2dUICamera>().enabled = false;
        _container.GetComponent<Camera>().enabled = false;
        _answerImage = transform.Find("Container/Anchor (UpperCenter)/QUIZ/_QuizImage").GetComponent<SpriteRenderer>();
        _tAnswer = transform.Find("Container/Anchor (UpperCenter)/QUIZ/tAnswer").GetComponent<tk2dTextMesh>();
        _tHint = transform.Find("Container/Anchor (LowerCenter)/KeyBoard/HintButton/tHint").GetComponent<tk2dTextMesh>();
        _videoButton = transform.Find("Container/Anchor (LowerCenter)/KeyBoard/RequestButton").GetComponent<tk2dSlicedSprite>();
        _inputContainer = transform.Find("Container/Anchor (UpperCenter)/QUIZ/InputContainer");
        _tQuizTitle = transform.Find("Container/Anchor (UpperCenter)/tTitle").GetComponent<tk2dTextMesh>();
        _iconContainer = transform.Find("Container/Anchor (UpperCenter)/QUIZ/_QuizImage/IconContainer");
        _tAnswer.text = string.Empty;
        _tAnswer.Commit();
        _iconItemPrefab.CreatePool();
        _inputBoxPrefab.CreatePool();
    }

    public void UpdateHintText()
    {
        // Reloads GameController._hint from saved data before showing it, so the label reflects
        // the stored count.
        SaveDataManager.LoadHint();
        _tHint.text = GameController._hint + string.Empty;
        _tHint.Commit();
    }

    void OnEnable()
    {
        // Subscribed only while enabled; OnDisable removes the handler so a disabled panel ignores
        // scene changes.
        EventManager.onChangeGameSceneEvent += EventManager_onChangeGameSceneEvent;
    }

    void OnDisable()
    {
        EventManager.onChangeGameSceneEvent -= EventManager_onChangeGameSceneEvent;
    }

    void EventManager_onChangeGameSceneEvent(GAME_SCENE gameScene)
    {
        switch (gameScene)
        {
            case GAME_SCENE.SCENE_WINNING:
            case GAME_SCENE.SCENE_HINT:
            case GAME_SCENE.SCENE_INGAME:
                // The winning, hint and in-game scenes all show this panel with a freshly loaded
                // puzzle. DOTween.Clear drops every running tween, not only this panel's, and the
                // counters are zeroed before the puzzle is rebuilt.
                DG.Tweening.DOTween.Clear();
                _useHint = 0;
                _cursor = 0;
                _container.GetComponent<tk2dUICamera>().enabled = true;
                _container.GetComponent<Camera>().enabled = true;
                LoadIconPuzzle();
                UpdateHintText();
                CheckVideoAvailAble();
                break;
            default:
                // Any other scene hides the panel by turning off its cameras; the puzzle state is
                // left as it is.
                _container.GetComponent<tk2dUICamera>().enabled = false;
                _container.GetComponent<Camera>().enabled = false;
                break;
        }
    }

    void CleanIconContainer()
    {
        for (int i = 0; i < _iconContainer.childCount; i++)
        {
            _iconContainer.GetChild(i).Recycle();
        }
    }

    /// <summary>
    /// Finds the item whose _id and _chapterId match the selected stage and chapter, shows its
    /// icons, then builds the input boxes. If no item matches, _answer keeps its previous value and
    /// the boxes are built from that.
    /// </summary>
    void LoadIconPuzzle()
    {
        CleanIconContainer();
        _anim.Play("GoalIdle", -1, 0);
        _isCorrect = false;
        _tAnswer.text = string.Empty;
        _tAnswer.Commit();

        List<PuzzleIconClass> items = ContentManagerTebakIcon.Instance._items;
        int _Chapter = GameController._chapterSelect;
        int _Lvl = GameController._StageSelect;

        for (int i = 0; i < items.Count; i++)
        {
            if (items[i]._id == _Lvl && items[i]._chapterId == _Chapter)
            {
                _answer = items[i]._answer.ToUpper();
                _iconContainer.localScale = new Vector3(0.3125f, 0.3125f, 0.3125f);
                _tQuizTitle.text = items[i]._question.ToUpper();

                // Each lowercased word names a sprite under Resources/PuzzleArt; Resources.Load
                // returns null when no sprite has that path, so that icon shows nothing.
                string[] splitString = items[i]._answer.ToLower().Split(" "[0]);
                int len = splitString.Length;

                // Icons sit one unit apart and centred on zero: xOffset * len equals len - 1, so
                // the start is -(len - 1) / 2. For three words xOffset is 2/3, the start is -1 and
                // the icons land at -1, 0 and 1; a single word sits at 0.
                float xOffset = (len - 1f) / len;
                Debug.Log("fac " + xOffset);
                Debug.Log("len " + len);

                float x = ((xOffset * len)/ 2f) * -1; // Start X
                for (int j = 0; j < len; j++)
                {

                    TebakIconItem n = _iconItemPrefab.Spawn();
                    n.transform.SetParent(_iconContainer);
                    Debug.Log("Cari Gambar = "+ splitString[j]);
                    n._sprite.sprite = Resources.Load<Sprite>("PuzzleArt/" + splitString[j]);
                    n.transform.localPosition = new Vector3(x, 0,-1);
                    x++;
                }
                // Fewer words get a larger container; counts above five keep the 0.3125 scale set
                // before the loop.
                switch (len) {
                    case 1:
                    case 2:
                        _iconContainer.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                    break;
                    case 3:
                        _iconContainer.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                        break;
                    case 4:
                        _iconContainer.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    break;
                    case 5:
                        _iconContainer.localScale = new Vector3(0.3125f, 0.3125f, 0.3125f);
                    break;
                }
                break;
            }
        }

        GenerateInputBox();
    }

    void ClearInputContainer()
    {
        for (int i = 0; i < _inputContainer.childCount; i++)
        {
            _inputContainer.GetChild(i).Recycle();
        }
        // The list is replaced, not cleared, after its boxes go back to the pool.
        _inputBoxList = new List<InputTextClass>();
    }

    /// <summary>
    /// Lays the answer out in rows of boxes, wrapping only between words. joinString records word
    /// indices in row order, with 99 as a row break and 88 as the end marker, so it works only
    /// while the answer has fewer than 88 words.
    /// </summary>
    void GenerateInputBox()
    {
        ClearInputContainer();
        List<int> joinString = new List<int>();
        string[] splitString = _answer.Split(" "[0]);
        int limit = 15;
        int letterCount = 0;
        for (int i = 0; i < splitString.Length; i++)
        {
            Debug.Log(splitString[i]);
            // letterCount counts letters only, summed over all rows so far, and limit grows by 15
            // at each break, so each row holds about 15 letters. A word that would push the total
            // past limit starts a new row.
            if (letterCount + splitString[i].Length > limit)
            {
                limit += 15;
                joinString.Add(99);
                Debug.Log("joinString add [99]");
                joinString.Add(i);
                Debug.Log("joinString add [" + i + "]");
            }
            else
            {
                joinString.Add(i);
            }
            letterCount += splitString[i].Length;
        }
        joinString.Add(88);

        float x = -4;
        float y = 0.5f;
        float xOffset = 0.55f;
        float yOffset = 0.8f;
        List<string> joinStringArray = new List<string>();

        string _joinString = string.Empty;
        for (int i = 0; i < joinString.Count; i++)
        {
            Debug.Log("jl = " + joinString[i]);
            if (joinString[i] < 88)
            {
                _joinString += splitString[joinString[i]] + " ";
            }
            else if (joinString[i] == 99)
            {
                joinStringArray.Add(_joinString);
                _joinString = string.Empty;
            }
            else if (joinString[i] == 88)
            {
                joinStringArray.Add(_joinString);
                _joinString = string.Empty;
            }
        }

        for (int i = 0; i < joinStringArray.Count; i++)
        {
            // Centres the row: each row string ends with a space that is not drawn, so it spans
            // Length - 1 slots of 0.55. For "AB CDE " (length 7) x starts at -1.425, boxes fill
            // the five letter slots, and the space slot is skipped but still advances x.
            x = (joinStringArray[i].Length - 1f) * xOffset / 2f * -1f + 0.225f;
            for (int j = 0; j < joinStringArray[i].Length - 1; j++)
            {

                if (joinStringArray[i].Substring(j, 1) != " ")
                {
                    InputTextClass n = _inputBoxPrefab.Spawn();
                    n.transform.SetParent(_inputContainer);
                    n.transform.localPosition = new Vector3(x, y, -.1f);
                    n.SetText(string.Empty);
                    _inputBoxList.Add(n);
                    x += xOffset;
                }
                else
                {
                    x += xOffset;
                }
            }
            // Each row sits 0.8 below the last, starting at y = 0.5.
            y -= yOffset;
        }

        // Spaces are removed last so _answer's letters line up one-to-one with _inputBoxList,
        // which has no box for a space.
        _answer = _answer.Replace(" ", string.Empty);
    }
    bool _isCorrect;
    void SetCorrectAnimation()
    {
        _anim.Play("GoalAnimation", -1, 0);
        AudioController.Play("sfxCorrect");
        AudioController.Play("sfxApplause");
        _isCorrect = true;
    }

    /// <summary>
    /// The typed letter is the last character of the key's GameObject name, so a key named "KeyA"
    /// types "A". If the key has no child, GetChild throws a UnityException, which is caught; the
    /// letter was already added by then.
    /// </summary>
    void KeyDown(tk2dUIItem obj)
    {
        Utillity.ButtonDown(obj.transform);
        Debug.Log(obj.gameObject.name.Substring((obj.gameObject.name).Length - 1, 1));
        AddText(obj.gameObject.name.Substring((obj.gameObject.name).Length - 1, 1));
        try
        {
            AudioController.Play("sfxKeyDown");
            obj.transform.GetChild(0).GetComponent<tk2dTextMesh>().color = new Color(102 / 255f, 161 / 255f, 151 / 255f);
        }
        catch (UnityException u)
        {

        }
    }

    void KeyDownDelete(tk2dUIItem obj)
    {
        Utillity.ButtonDown(obj.transform);
        DeleteText();
        try
        {
            AudioController.Play("sfxKeyDown");
            obj.transform.GetChild(0).GetComponent<tk2dTextMesh>().color = new Color(102 / 255f, 161 / 255f, 151 / 255f);
        }
        catch (UnityException ur)
        {

        }
    }

    /// <summary>
    /// Restores the key's scale and its label's white colour after KeyDown or KeyDownDelete.
    /// </summary>
    void KeyUp(tk2dUIItem obj)
    {
        Utillity.ButtonUp(obj.transform);
        try
        {
            AudioController.Play("sfxKeyUp");
            obj.transform.GetChild(0).GetComponent<tk2dTextMesh>().color = Color.white;
        }
        catch (UnityException ur)
        {

        }
    }

    void InputKey(tk2dUIItem obj)
    {
    }

    void InputSpace(tk2dUIItem obj)
    {
        Debug.Log(obj.gameObject.name);
        AddText(" ");
    }

    void AddText(string text)
    {
        // A space only parts words: the boxes and _answer hold letters alone.
        if (_isCorrect || text == " ")
            return;
        // Input stops once every box is filled.
        if (_cursor >= _answer.Length)
            return;
        // The text and the boxes grow together, so _cursor stays equal to the text's length.
        _tAnswer.text = _tAnswer.text + text;
        _tAnswer.Commit();
        _inputBoxList[_cursor].SetText(text);
        _cursor++;
        CheckAnswer();
    }

    void ClearText()
    {
        _cursor = 0;
        _tAnswer.text = string.Empty;
        _tAnswer.Commit();

        for (int i = 0; i < _inputBoxList.Count; i++)
        {
            _inputBoxList[i].SetText(string.Empty);
        }
    }
    /// <summary>
    /// Fills every box with the answer. It is reached only when _useHint equals the answer's
    /// length, so the substring is the whole answer and the following CheckAnswer marks it correct.
    /// </summary>
    void InstantPuzzle()
    {
        ClearText();
        for (int i = 0; i < _answer.Length; i++)
        {
            _inputBoxList[i].SetText(_answer.Substring(i, 1));
            _cursor++;
        }
        _tAnswer.text = _answer.Substring(0, _useHint);
        _tAnswer.Commit();
    }

    [SerializeField] const string _videoAdsId = "rewardedVideo";
    void RequestHint()
    {
        ShowRewardedAd();
    }
    /// <summary>
    /// Only greys out the request button when Unity Ads has no rewarded video ready; it is checked
    /// each time a puzzle loads, not on a timer.
    /// </summary>
    void CheckVideoAvailAble()
    {
        if (Advertisement.IsReady(_videoAdsId))
        {
            _isVideoReady = true;
            _videoButton.color = Color.white;
        }
        else
        {
            _isVideoReady = false;
            _videoButton.color = Color.grey;
        }
    }



    /// <summary>
    /// The 5-second cooldown, counted down in Update, ignores taps right after an ad was requested;
    /// nothing happens when no rewarded ad is ready.
    /// </summary>
    public void ShowRewardedAd()
    {
        if (_refreshButtonVideoAdsCd > 0)
            return;

        if (FenvitixAdsManagers.Instance.IsRewardedVideoAdReady())
        {
            FenvitixAdsManagers.Instance.ShowRewardedAds(HandleShowResult);
            _refreshButtonVideoAdsCd = 5f;
            AudioController.Play("sfxConfirm");
        }

    }

    /// <summary>
    /// Only a finished ad pays out: five hints are added, saved and shown. Skipped and failed
    /// results change nothing.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                GameController._hint += 5;
                SaveDataManager.SaveHint();
                UpdateHintText();
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }


    /// <summary>
    /// Each hint reveals one more leading letter: the boxes are cleared, then the first _useHint
    /// letters are written back and _cursor moved past them, discarding what the player typed. With
    /// "KOPLAK" and _useHint 2, the boxes show K and O and _cursor is 2. Revealing every letter
    /// makes the answer match and sets _isCorrect, so later calls return early and _useHint never
    /// exceeds the answer length.
    /// </summary>
    void UseHint()
    {
        if (_isCorrect)
            return;
        if (GameController._hint > 0)
        {
            GameController._hint--;
            AudioController.Play("sfxConfirm");
            SaveDataManager.SaveHint();
            UpdateHintText();
            _useHint++;
            ClearText();
            if (_useHint == _answer.Length)
            {
                InstantPuzzle();
            }
            else
            {
                for (int i = 0; i < _useHint; i++)
                {
                    _inputBoxList[i].SetText(_answer.Substring(i, 1));
                    _cursor++;
                }
                _tAnswer.text = _answer.Substring(0, _useHint);
                _tAnswer.Commit();
            }
            CheckAnswer();
        }
    }

    /// <summary>
    /// Removes the last letter, including one placed by a hint; _cursor and the text shrink
    /// together.
    /// </summary>
    void DeleteText()
    {
        if (_isCorrect)
            return;
        if (_tAnswer.text.Length <= 0)
            return;
        if (_cursor <= 0)
            return;

        _cursor--;
        _inputBoxList[_cursor].SetText(string.Empty);

        _tAnswer.text = _tAnswer.text.Substring(0, _tAnswer.text.Length - 1);
        _tAnswer.Commit();

        CheckAnswer();
    }

    void BackButton()
    {
        AudioController.Play("sfxCancel");
        EventManager.ChangeGameSceneMethod(GAME_SCENE.SCENE_STAGE_MENU);
    }

    /// <summary>
    /// Correct only when the typed letters equal _answer exactly; the wrong sound plays only when
    /// every box is filled with a mismatch.
    /// </summary>
    void CheckAnswer()
    {

        if (_tAnswer.text == _answer)
        {
            Debug.Log("jawaban Bener");
            SetCorrectAnimation();
            _isCorrect = true;
        }
        else if (_cursor >= _answer.Length)
        {
            AudioController.Play("sfxWrong");
        }
    }

    /// <summary>
    /// Completes the current level through UpdateProgress.
    /// </summary>
    public void OnGoalAnimationComplete()
    {
        UpdateProgress();
    }

    /// <summary>
    /// Seconds left before another rewarded ad can be requested; Update counts it down.
    /// </summary>
    public float _refreshButtonVideoAdsCd;
    GameObject _container;
    void Update()
    {
        if (_refreshButtonVideoAdsCd > 0)
            _refreshButtonVideoAdsCd -= Time.deltaTime;

        // X key reveals one more letter like UseHint but without spending or checking hint count;
        // like UseHint it does nothing once the puzzle is solved.
        if (Input.GetKeyDown(KeyCode.X) && !_isCorrect)
        {
            SaveDataManager.SaveHint();
            UpdateHintText();
            _useHint++;
            ClearText();
            if (_useHint == _answer.Length)
            {
                InstantPuzzle();
            }
            else
            {
                for (int i = 0; i < _useHint; i++)
                {
                    _inputBoxList[i].SetText(_answer.Substring(i, 1));
                    _cursor++;
                }
                _tAnswer.text = _answer.Substring(0, _useHint);
                _tAnswer.Commit();
            }
            CheckAnswer();
        }
    }

    /// <summary>
    /// Marks the current item unlocked and complete, then unlocks the next list item if it is in
    /// the same chapter and loads its puzzle; otherwise it saves and returns to the stage menu. It
    /// relies on items being listed in stage order within a chapter, because the next entry is
    /// unlocked while _StageSelect becomes _Lvl + 1.
    /// </summary>
    void UpdateProgress()
    {
        List<PuzzleIconClass> items = ContentManagerTebakIcon.Instance._items;
        int _Chapter = GameController._chapterSelect;
        int _Lvl = GameController._StageSelect;

        for (int i = 0; i < items.Count; i++)
        {
            if (items[i]._id == _Lvl && items[i]._chapterId == _Chapter)
            {
                Debug.Log("Puzzle Ch " + _Chapter + " lv " + _Lvl + " is Complete");
                ContentManagerTebakIcon.Instance._items[i]._unlocked = 1;
                ContentManagerTebakIcon.Instance._items[i]._complete = 1;
                if (i + 1 >= items.Count)
                {
                    Debug.Log("nggak ada level baru balik ke stage select");
                    SaveDataManager.Instance.SaveDataProgression();
                    EventManager.ChangeGameSceneMethod(GAME_SCENE.SCENE_STAGE_MENU);
                }
                else
                {
                    if (items[i + 1]._chapterId == _Chapter)
                    {
                        Debug.Log("Next level masih ada kita unlock");
                        ContentManagerTebakIcon.Instance._items[i + 1]._unlocked = 1;
                        SaveDataManager.SaveHint();
                        UpdateHintText();
                        SaveDataManager.Instance.SaveDataProgression();



                        // Switching to SCENE_INGAME runs the scene handler again, which loads the
                        // puzzle for the new _StageSelect.
                        GameController._StageSelect = _Lvl + 1;                      
                        EventManager.ChangeGameSceneMethod(GAME_SCENE.SCENE_INGAME);
                    }
                    else
                    {
                        Debug.Log("Next level udah nggak ada balik ke stage select");
                        SaveDataManager.Instance.SaveDataProgression();
                        EventManager.ChangeGameSceneMethod(GAME_SCENE.SCENE_STAGE_MENU);
                    }
                }
                break;
            }
        }
    }
}
