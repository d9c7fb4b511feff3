/// <summary>
/// Tells every screen which scene is now shown.
/// </summary>
public static class EventManager
{
    public static event System.Action<GAME_SCENE> onChangeGameSceneEvent;
    static GAME_SCENE _currentScene;

    /// <summary>
    /// Keeps the scene being left in GameController._prevScene before the screens hear of the new
    /// one.
    /// </summary>
    public static void ChangeGameSceneMethod(GAME_SCENE gameScene)
    {
        GameController._prevScene = _currentScene;
        _currentScene = gameScene;
        if (onChangeGameSceneEvent != null)
            onChangeGameSceneEvent(gameScene);
    }
}
