// Stand-in for the audio toolkit's AudioController: there is no sound device, so playing a sound
// prints its name as a line.
public static class AudioController
{
    public static void Play(string audioID)
    {
        System.Console.WriteLine("sound " + audioID);
    }
}
