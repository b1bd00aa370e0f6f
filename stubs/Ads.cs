// Stand-ins for the ad services (GT_AdMobAdBinding, GT_AdService, ARY_CBLifecycleHandler): they
// print what they are asked to do and show no ad. No network.
using System;

public static class GT_AdMobAdBinding
{
    public static void Initialise()
    {
        Console.WriteLine("Ads: banner service initialised");
    }
}

public static class GT_AdService
{
    public static void RequestAd(bool testing, string adUnitId)
    {
        Console.WriteLine("Ads: banner requested for " + adUnitId);
    }
}

public static class ARY_CBLifecycleHandler
{
    public static void ShowAd()
    {
        Console.WriteLine("Ads: interstitial ad shown");
    }
}
