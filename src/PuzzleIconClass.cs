/// <summary>
/// One stage: _id counts from 1 within its chapter; _complete and _unlocked are 0 or 1.
/// </summary>
[System.Serializable]
public class PuzzleIconClass
{
    public int _id;
    public int _chapterId;
    public string _question;
    public string _answer;
    public int _complete;
    public int _unlocked;
}
