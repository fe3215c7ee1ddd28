// Stand-in for the ads SDK (Heyzap). No ad network: starting and the test suite log; a banner answers
// "loaded"; an interstitial answers "show" then "hide"; a fetched rewarded video plays through
// ("show", "incentivized_result_complete", "hide"). Each answer goes to the listener set when it is delivered.
namespace Heyzap
{
	public static class HeyzapAds
	{
		public const int FLAG_NO_OPTIONS = 0;

		public static void Start(string publisherId, int options) => UnityEngine.Debug.Log("Heyzap: started for " + publisherId);
		public static void ShowMediationTestSuite() => UnityEngine.Debug.Log("Heyzap: mediation test suite shown");
	}

	public class HZBannerShowOptions
	{
		public const string POSITION_BOTTOM = "bottom";
		public const string ADMOB_SIZE_SMART_BANNER = "smart_banner";
		public const string FACEBOOK_SIZE_HEIGHT_50_BANNER = "height_50";

		public string Position;
		public string SelectedAdMobSize;
		public string SelectedFacebookSize;
	}

	public static class HZBannerAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		static AdDisplayListener listener;
		public static bool showing;

		public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;

		public static void ShowWithOptions(HZBannerShowOptions options)
		{
			showing = true;
			UnityEngine.Debug.Log("Heyzap: banner at the " + options.Position);
			UnityEngine.Engine.Answer(() => listener?.Invoke("loaded", ""));
		}

		public static void Destroy()
		{
			showing = false;
			UnityEngine.Debug.Log("Heyzap: banner removed");
		}
	}

	public static class HZInterstitialAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		static AdDisplayListener listener;

		public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;

		public static void Show()
		{
			UnityEngine.Debug.Log("Heyzap: interstitial shown");
			foreach (string state in new[] { "show", "hide" })
				UnityEngine.Engine.Answer(() => listener?.Invoke(state, ""));
		}
	}

	public static class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		static AdDisplayListener listener;
		static bool available;

		public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;

		/// <summary>
		/// Fetch makes a video available at once, and nothing in this stub clears it, so
		/// IsAvailable stays true after Show; the real SDK loads over the network first.
		/// </summary>
		public static void Fetch() => available = true;

		public static bool IsAvailable() => available;

		public static void Show()
		{
			UnityEngine.Debug.Log("Heyzap: rewarded video shown");
			foreach (string state in new[] { "show", "incentivized_result_complete", "hide" })
				UnityEngine.Engine.Answer(() => listener?.Invoke(state, ""));
		}
	}
}
