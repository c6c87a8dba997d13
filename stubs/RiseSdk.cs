// Stands in for RiseSdk, the ad SDK: prints what it would show; OnExit quits the game.
using UnityEngine;

public class RiseSdk
{
    public static RiseSdk Instance { get; } = new RiseSdk();
    public void ShowBanner(int position) => Debug.Log("[ad] banner at " + position);
    public void CloseBanner() => Debug.Log("[ad] banner closed");
    public void ShowAd(string tag) => Debug.Log("[ad] " + tag);
    public void OnExit() => Application.Quit();
}
