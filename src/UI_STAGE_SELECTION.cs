/*
 * Shows the stage grid for the selected chapter while the stage menu scene is active. The scene
 * event turns the panel's cameras on, sets the chapter title, subtitle and logo, and rebuilds one
 * button per puzzle item of that chapter. Buttons appear one by one with a punch and a sound when
 * arriving from the chapter menu, and all at once when returning from a puzzle or re-entering the
 * menu. Any other scene hides the panel by disabling its cameras.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_STAGE_SELECTION : MonoBehaviour {

    public StageButton _stageButtonPrefab;

    Transform _contentContainer;
    void Awake() {
        _contentContainer = transform.Find("Container/Anchor (UpperCenter)/MENU");        
        _container = transform.Find("Container").gameObject;
        _container.GetComponent<tk2dUICamera>().enabled = false;
        _container.GetComponent<Camera>().enabled = false;
        _tTitleQuiz = transform.Find("Container/Anchor (UpperCenter)/Chapter/tQuiz").GetComponent<tk2dTextMesh>();
        _tTitle = transform.Find("Container/Anchor (UpperCenter)/Chapter/tTitle").GetComponent<tk2dTextMesh>();
        _iLogo = transform.Find("Container/Anchor (UpperCenter)/Chapter/Logo").GetComponent<SpriteRenderer>();


    }

    void OnEnable() {
        EventManager.onChangeGameSceneEvent += EventManager_onChangeGameSceneEvent;
    }
    void OnDisable() {
        EventManager.onChangeGameSceneEvent -= EventManager_onChangeGameSceneEvent;
    }
    tk2dTextMesh _tTitle, _tTitleQuiz;
    SpriteRenderer _iLogo;
    void EventManager_onChangeGameSceneEvent(GAME_SCENE gameScene) {
       
        switch (gameScene) {
            case GAME_SCENE.SCENE_STAGE_MENU:
                _container.GetComponent<tk2dUICamera>().enabled = true;
                _container.GetComponent<Camera>().enabled = true;
                _tTitle.text = GameController._chapterName;
                // Chapters below 3 get the first subtitle and all others the second.
                if (GameController._chapterSelect < 3) {
                    _tTitleQuiz.text = "Tebak Nama Pemain";
                }else
                _tTitleQuiz.text = "Serba Serbi";
                _tTitleQuiz.Commit();
                // Logo files are named by the chapter number padded to four digits, so chapter 7
                // loads LogoImageData/0007.
                _iLogo.sprite = Resources.Load<Sprite>("LogoImageData/" + GameController._chapterSelect.ToString("0000"));
                LoadButtons();
                break;
            default:
                _container.GetComponent<tk2dUICamera>().enabled = false;
                _container.GetComponent<Camera>().enabled = false;
                break;
        }
    }
    void BackButton(tk2dUIItem obj) {
        
        AudioController.Play("sfxCancel");
        EventManager.ChangeGameSceneMethod(GAME_SCENE.SCENE_CHAPTER_MENU);
    }

    void RemoveStage() {
        for (int i = 0; i < _contentContainer.childCount; i++) {
            Destroy(_contentContainer.GetChild(i).gameObject);
        }
    }
    GameObject _container;
    /// <summary>
    /// Places buttons in a grid from (-3.7, -4.8), 1.85 apart. col wraps only after exceeding
    /// TOTAL_COLOMN, so each row holds five buttons at x = -3.7, -1.85, 0, 1.85 and 3.7, and the
    /// next row sits 1.85 lower. Stage numbers count from 1 in list order within the chapter,
    /// regardless of the items' _id.
    /// </summary>
    IEnumerator LoadStage() {
        float xposOrigin = -3.7f;
        float xpos = xposOrigin;
        float ypos = -4.8f;
        float xOffset = 1.85f;
        float yOffset = -1.85f;
        int col = 0;
        int stageCount = 1;
        List<PuzzleIconClass> lvl = ContentManagerTebakIcon.Instance._items;
        for (int i = 0; i < lvl.Count; i++) {
            if (lvl[i]._chapterId == GameController._chapterSelect) {
                AudioController.Play("sfxPopUp");
                StageButton stage = Instantiate(_stageButtonPrefab);
                stage.SetContent(GameController._chapterSelect, stageCount, lvl[i]._complete, lvl[i]._unlocked);
                stage.transform.SetParent(_contentContainer);
                stage.transform.localPosition = new Vector3(xpos, ypos, BUTTON_DEPTH);
                xpos += xOffset;
                stageCount++;

                col++;
                if (col > TOTAL_COLOMN) {
                    xpos = xposOrigin;
                    ypos += yOffset;
                    col = 0;
                }
                Utillity.Punch(stage.transform);
                // The 0.05 s pause makes each button pop in after the previous one.
                yield return new WaitForSeconds(0.05f);
            }
        }
        yield return new WaitForSeconds(0.1f);
    }

    void LoadButtons() {
        // Stopping by name works because LoadStage is also started by name, so re-entering during
        // an unfinished animation does not keep adding buttons to the new grid.
        StopCoroutine("LoadStage");
        RemoveStage();
        // Previous scenes other than the three listed leave the grid empty.
        switch (GameController._prevScene) {
            case GAME_SCENE.SCENE_CHAPTER_MENU:
                StartCoroutine("LoadStage");
                break;
            case GAME_SCENE.SCENE_INGAME:
            case GAME_SCENE.SCENE_STAGE_MENU:
                float xposOrigin = -3.7f;
                float xpos = xposOrigin;
                float ypos = -4.8f;
                float xOffset = 1.85f;
                float yOffset = -1.85f;
                int col = 0;
                int stageCount = 1;
                List<PuzzleIconClass> lvl = ContentManagerTebakIcon.Instance._items;
                for (int i = 0; i < lvl.Count; i++) {
                    if (lvl[i]._chapterId == GameController._chapterSelect) {                        
                        StageButton stage = Instantiate(_stageButtonPrefab);
                        stage.SetContent(GameController._chapterSelect, stageCount, lvl[i]._complete, lvl[i]._unlocked);
                        stage.transform.SetParent(_contentContainer);
                        stage.transform.localPosition = new Vector3(xpos, ypos, BUTTON_DEPTH);
                        xpos += xOffset;
                        stageCount++;

                        col++;
                        if (col > TOTAL_COLOMN) {
                            xpos = xposOrigin;
                            ypos += yOffset;
                            col = 0;
                        }                     
                        
                    }
                }
                break;
        }
    }
    const int TOTAL_COLOMN = 4;
    const float BUTTON_DEPTH = 80f;
}
