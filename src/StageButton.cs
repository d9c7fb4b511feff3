using UnityEngine;

/// <summary>
/// One button of the stage grid; its tk2dUIItem sends OnClick to it.
/// </summary>
public class StageButton : MonoBehaviour
{
    int _stage;
    bool _unlocked;

    public void SetContent(int chapter, int stage, int complete, int unlocked)
    {
        _stage = stage;
        _unlocked = unlocked == 1;
        tk2dTextMesh tStage = transform.Find("tStage").GetComponent<tk2dTextMesh>();
        tStage.text = stage + string.Empty;
        tStage.Commit();
        transform.Find("Lock").gameObject.SetActive(!_unlocked);
        transform.Find("Complete").gameObject.SetActive(complete == 1);
    }

    /// <summary>
    /// A locked stage does not open.
    /// </summary>
    void OnClick()
    {
        if (!_unlocked)
            return;
        GameController._StageSelect = _stage;
        EventManager.ChangeGameSceneMethod(GAME_SCENE.SCENE_INGAME);
    }
}
