// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad service is reached. An ad is ready and
// is watched to the end; only a test's own call makes it not ready or end Skipped or Failed.
namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool ready = true;
        public static ShowResult result = ShowResult.Finished;

        public static bool IsReady(string placementId)
        {
            return ready;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            showOptions.resultCallback(result);
        }
    }
}
