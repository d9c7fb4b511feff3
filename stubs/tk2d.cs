// Stand-in for 2D Toolkit (tk2d): the text mesh, sliced sprite, UI camera and UI item the game
// calls. There is no renderer, so a text mesh only keeps its text and color.
using UnityEngine;

public class tk2dTextMesh : Component
{
    public string text = string.Empty;
    public Color color = Color.white;

    public void Commit() { }
}

public class tk2dSlicedSprite : Component
{
    public Color color = Color.white;
}

/// <summary>
/// UI items under a camera whose tk2dUICamera is disabled take no input.
/// </summary>
public class tk2dUICamera : Behaviour { }

/// <summary>
/// A tap presses, releases and clicks the item; each sends the message named for it, if any, to
/// the target object with the item as the argument.
/// </summary>
public class tk2dUIItem : Component
{
    public GameObject sendMessageTarget;
    public string SendMessageOnDownMethodName, SendMessageOnUpMethodName, SendMessageOnClickMethodName;

    public void Tap()
    {
        foreach (string methodName in new[] { SendMessageOnDownMethodName, SendMessageOnUpMethodName, SendMessageOnClickMethodName })
            if (!string.IsNullOrEmpty(methodName))
                sendMessageTarget.SendMessage(methodName, this);
    }
}
