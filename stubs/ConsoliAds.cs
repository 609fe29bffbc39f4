// Plain stand-in for the ConsoliAds ad service: it prints what was asked and shows no ad.
using UnityEngine;

public class ConsoliAds
{
	public static readonly ConsoliAds Instance = new ConsoliAds();

	public void initialize(bool userConsent) => Debug.Log("ConsoliAds initialize " + userConsent);

	public void ShowInterstitial(int sceneIndex) => Debug.Log("ConsoliAds interstitial " + sceneIndex + ": no ad shown");
}
