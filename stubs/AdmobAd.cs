// Stand-in for the AdMob ads plug-in (AdmobAd): not the ad service, a plain replacement that
// keeps and prints what it was told.
using System;

public class AdmobAd{
	private static AdmobAd instance = new AdmobAd();
	
	public bool adEnabled;
	public bool interstitialLoaded;
	public bool interstitialShown;
	public bool bannerShown;
	
	public static AdmobAd Instance(){
		return instance;
	}
	
	public void EnableAd(){
		adEnabled = true;
		Tell(@"enabled");
	}
	
	public void DisableAd(){
		adEnabled = false;
		Tell(@"disabled");
	}
	
	public void LoadInterstitialAd(){
		interstitialLoaded = true;
		Tell(@"interstitial loaded");
	}
	
	public void ShowInterstitialAd(){
		interstitialShown = true;
		Tell(@"interstitial shown");
	}
	
	public void ShowBannerAd(){
		bannerShown = true;
		Tell(@"banner shown");
	}
	
	public void HideBannerAd(){
		bannerShown = false;
		Tell(@"banner hidden");
	}
	
	private void Tell(string what){
		Console.WriteLine(@"ads: "+what);
	}
}
