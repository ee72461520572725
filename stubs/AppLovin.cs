// stand-in for the AppLovin ad SDK: shows no ad, records each interstitial asked for
public static class AppLovin {
	public static bool initialized;
	public static void InitializeSdk () { initialized = true; }
	public static void ShowInterstitial () { UnityEngine.Engine.log.Add("ad interstitial"); }
}
