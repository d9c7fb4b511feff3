using UnityEngine;

/// <summary>
/// One letter box of the answer.
/// </summary>
public class InputTextClass : MonoBehaviour
{
    tk2dTextMesh _text;

    void Awake()
    {
        _text = GetComponent<tk2dTextMesh>();
    }

    public void SetText(string text)
    {
        _text.text = text;
        _text.Commit();
    }
}
