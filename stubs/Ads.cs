// Stand-in for the rewarded-video ad network: an ad is ready with internet and a filled ad (the
// host can empty it); showing one plays it and calls back.
using System;
using PrilaVo.AdvertisingManager;
using UnityEngine;

namespace PrilaVo.AdvertisingManager
{
    public enum UnityPlacementIDs { rewardedVideo, recoveryAfterDeath, doubleBonus, getMaxReward, getItemMarket, noMoneyDM, buyMoneyMagazine }
}

public class AdsManager
{
    public static AdsManager Instance { get; } = new AdsManager();

    /// <summary>Whether the network has an ad to give; the host sets it.</summary>
    public static bool Filled = true;

    public static bool IsInternetConection() => Application.internetReachability != NetworkReachability.NotReachable;

    public static bool IsReadyRewardedVideoStatic(UnityPlacementIDs placement) => Instance.IsReadyRewardedVideo(placement);

    public bool IsReadyRewardedVideo(UnityPlacementIDs placement) => IsInternetConection() && Filled;

    public void ShowRewardedVideo(Action onCompleted, UnityPlacementIDs placement)
    {
        if (!IsReadyRewardedVideo(placement))
        {
            Debug.Log("[Ads] no rewarded video to show for " + placement);
            return;
        }
        Debug.Log("[Ads] rewarded video watched: " + placement);
        onCompleted?.Invoke();
    }
}
