using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads every stage from Resources/PuzzleIconData, ordered by chapter then stage.
/// </summary>
public class ContentManagerTebakIcon : MonoBehaviour
{
    public static ContentManagerTebakIcon Instance;
    public List<PuzzleIconClass> _items;

    void Awake()
    {
        Instance = this;
        JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("PuzzleIconData").text, this);
    }
}
