using UnityEngine;

/// <summary>
/// Holds the player's current choice and hint count, and opens the chapter menu at start.
/// </summary>
public class GameController : MonoBehaviour
{
    public static int _chapterSelect;
    public static string _chapterName;
    public static int _StageSelect;
    public static GAME_SCENE _prevScene;
    public static int _hint;

    void Start()
    {
        EventManager.ChangeGameSceneMethod(GAME_SCENE.SCENE_CHAPTER_MENU);
    }
}
