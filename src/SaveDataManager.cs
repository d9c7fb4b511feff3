/*
 * Persists the hint count, plus one complete and one unlocked int per stage, in PlayerPrefs. Start
 * runs after every Awake, so the items ContentManagerTebakIcon loads in Awake are already there to
 * overwrite with saved values.
 */
using UnityEngine;

/// <summary>
/// Keeps the hint count and each stage's progress in PlayerPrefs and reads them back at start.
/// </summary>
public class SaveDataManager : MonoBehaviour
{
    public static SaveDataManager Instance;
    const int START_HINT = 3;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        LoadHint();
        foreach (PuzzleIconClass item in ContentManagerTebakIcon.Instance._items)
        {
            // A stage that was never saved keeps the value the data file gave it.
            item._complete = PlayerPrefs.GetInt(Key(item, "complete"), item._complete);
            item._unlocked = PlayerPrefs.GetInt(Key(item, "unlocked"), item._unlocked);
        }
    }

    static string Key(PuzzleIconClass item, string field)
    {
        // Chapter 1, stage 2, field complete gives "ch1_lv2_complete".
        return "ch" + item._chapterId + "_lv" + item._id + "_" + field;
    }

    public static void SaveHint()
    {
        PlayerPrefs.SetInt("hint", GameController._hint);
    }

    public static void LoadHint()
    {
        GameController._hint = PlayerPrefs.GetInt("hint", START_HINT);
    }

    public void SaveDataProgression()
    {
        foreach (PuzzleIconClass item in ContentManagerTebakIcon.Instance._items)
        {
            PlayerPrefs.SetInt(Key(item, "complete"), item._complete);
            PlayerPrefs.SetInt(Key(item, "unlocked"), item._unlocked);
        }
    }
}
