using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows rewarded videos on the placement the puzzle screen checks.
/// </summary>
public class FenvitixAdsManagers : MonoBehaviour
{
    public static FenvitixAdsManagers Instance;
    const string _rewardedVideoId = "rewardedVideo";

    void Awake()
    {
        Instance = this;
    }

    public bool IsRewardedVideoAdReady()
    {
        return Advertisement.IsReady(_rewardedVideoId);
    }

    public void ShowRewardedAds(System.Action<ShowResult> callback)
    {
        Advertisement.Show(_rewardedVideoId, new ShowOptions { resultCallback = callback });
    }
}
