using UnityEngine;

/// <summary>
/// One icon of the puzzle, standing for one word of the answer.
/// </summary>
public class TebakIconItem : MonoBehaviour
{
    public SpriteRenderer _sprite;

    void Awake()
    {
        _sprite = GetComponent<SpriteRenderer>();
    }
}
