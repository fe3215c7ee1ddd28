/*
 * Tests the store, ads and platform services through the log and prefs. Purchases asked of the
 * store here are answered as declined. Complete skips the store and hands
 * GameManager.ProcessPurchase a finished consumable purchase, so the reward paths can be tested.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreAndServicesTests
{
	static void Complete(Session game, string product) =>
		game.Manager.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition(product, ProductType.Consumable))));

	[Fact]
	public void PurchasesAreAskedOfTheStoreWhichAnswersUnpaid()
	{
		using Session game = new Session();
		game.Run("wait 2.1");
		// Each product is asked of the store. The log must show declines, and no coins or no-ads
		// flag may be saved.
		foreach (string product in new[] { "noads", "coin200", "coin500", "coin900" })
			game.Run("click GameManager Purchase " + product + "\nwait 0.1");
		string log = game.Log();
		Assert.Contains("Purchase failed: com.ketchapp.ballz.noads", log);
		Assert.Contains("Purchase failed: com.ketchapp.ballz.900", log);
		Assert.Contains("PaymentDeclined", log);
		Assert.Equal(0, PlayerPrefs.GetInt("savedNumberOfCoins"));
		Assert.Equal(0, PlayerPrefs.GetInt("NoAdsInAppBought"));
		game.Run("click GameManager RestorePurchases\nwait 0.1");
		Assert.Contains("Restore purchases failed", game.Log());
	}

	[Fact]
	public void CompletedCoinPurchasesAndVideosCountUpAndSave()
	{
		using Session game = new Session();
		game.Run("wait 2.1");
		// The 500 coins are saved at once while the menu counter counts up: between 1 and 499 at
		// 0.5 s and 500 by 1.5 s.
		Complete(game, GameManager.coins500Identifier);
		Assert.Equal(500, PlayerPrefs.GetInt("savedNumberOfCoins"));
		game.Run("wait 0.5");
		int shown = int.Parse(game.Manager.MainMenuCoinsText.text);
		Assert.InRange(shown, 1, 499);
		game.Run("wait 1");
		Assert.Equal("500", game.Manager.MainMenuCoinsText.text);

		// A video adds 20 coins (500 to 520), saved at once and counted up on screen.
		game.Run("click GameManager GetCoinsByWatchingAVideo\nwait 0.1");
		Assert.Equal(520, PlayerPrefs.GetInt("savedNumberOfCoins"));
		Assert.NotEqual("520", game.Manager.MainMenuCoinsText.text);
		game.Run("wait 1.5");
		Assert.Equal("520", game.Manager.MainMenuCoinsText.text);

		// A video reward while a purchase still counts up: both counters end, the game runs on.
		Complete(game, GameManager.coins200Identifier);
		// The video starts 0.08 s into the 200-coin count-up. The next 1.5 s must finish within
		// ten seconds, and the menu must end at 520 + 200 + 20 = 740.
		game.Run("wait 0.08\nclick GameManager GetCoinsByWatchingAVideo");
		Assert.True(Task.Run(() => game.Run("wait 1.5")).Wait(10000));
		Assert.Equal("740", game.Manager.MainMenuCoinsText.text);
	}

	[Fact]
	public void NoAdsRemovesTheBannerInterstitialAndCrossPromotionAndContinuesAtOnce()
	{
		using Session game = new Session();
		game.Run("wait 2.1");
		// Completing no-ads saves its flag, greys the game-over button and hides the banner.
		// Asking for it again is refused without reaching the store.
		Complete(game, GameManager.noAdsIdentifier);
		Assert.Equal(1, PlayerPrefs.GetInt("NoAdsInAppBought"));
		Assert.Equal("NO_ADS_disabled", game.Manager.NoAdsInGameOver.GetComponent<UnityEngine.UI.Image>().sprite.name);
		Assert.False(Heyzap.HZBannerAd.showing);
		game.Run("click GameManager Purchase noads\nwait 0.1");
		string log = game.Log();
		Assert.Contains("No ads already purchased", log);
		Assert.DoesNotContain("Store: purchase", log);

		game.Run("click GameManager StartGamePlay\nwait 1");
		Assert.False(Heyzap.HZBannerAd.showing);
		// Across three game overs no promotion square, interstitial or banner appears, yet the
		// icons still come after 5.5 s.
		for (int gameOvers = 1; gameOvers <= 3; gameOvers++)
		{
			game.PlayToGameOver();
			Assert.False(KetchappPromo.squareShowing);
			game.Run("wait 5.5");
			Assert.True(game.Manager.Icons.activeSelf);
			game.Run("click GameManager ReloadGamePlay\nwait 1.5");
		}
		log = game.Log();
		Assert.DoesNotContain("interstitial shown", log);
		Assert.DoesNotContain("banner at", log);

		game.PlayToGameOver();
		// With no-ads bought, the continue takes effect at once, with no rewarded video shown.
		game.Run("click GameManager OneMoreChanceRewardedVideo");
		Assert.False(game.Manager.isDead);
		Assert.DoesNotContain("rewarded video shown", game.Log());
	}

	[Fact]
	public void LeaderboardShowsTheScoreReportedAtGameOver()
	{
		using Session game = new Session();
		game.StartGame();
		game.PlayToGameOver();
		// The leaderboard shows 8, the score reported at game over.
		game.Run("wait 0.1\nclick GameManager LeaderBoard");
		Assert.Contains("leaderboard " + GameManager.leaderboardID + ": local player 8", game.Log());
	}

	[Fact]
	public void ShareWritesTheScreenshotAndHandsItOnWithTheBestScore()
	{
		using Session game = new Session();
		// A second screenshot replaces the first texture, and the earlier texture then reads as
		// null.
		game.StartGame().Turn().Run("click GameManager ScreenshotWithDelay\nwait 0.1");
		Texture2D shot = game.Manager.tempTexture;
		game.Run("click GameManager ScreenshotWithDelay\nwait 0.1");
		Assert.True(shot == null && game.Manager.tempTexture != null);
		// Share writes screenshot.png under the session's data path, checked by its first four
		// bytes. It passes the file and the best score 2 to the share intent.
		game.Run("click GameManager ReloadLevel\nwait 0.5\nclick GameManager Share\nwait 0.1");
		string screenshot = Path.Combine(game.DataPath, "screenshot.png");
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(screenshot).Take(4).ToArray());
		string log = game.Log();
		Assert.Contains("Share: " + screenshot, log);
		Assert.Contains("My best score is 2.", log);
		Assert.Contains("startActivity(android.content.Intent): setAction(android.content.Intent.ACTION_SEND); putExtra(android.content.Intent.EXTRA_STREAM, android.net.Uri.parse(file://" + screenshot, log);
		Assert.Contains("setType(image/png)", log);

		// Each share button sets the text that OnShareTextWithImage then sends, as the exact
		// strings assert.
		game.Run("click GameManager TwitterShare\nclick GameManager OnShareTextWithImage");
		Assert.Contains("My best score is2Can you beat my score?", game.Log());
		game.Run("click GameManager FacebookShare\nclick GameManager OnShareTextWithImage");
		Assert.Contains("Playing Ballz It is awesome. My best score is 2. Can you beat my score?\"", game.Log());
	}

	[Fact]
	public void RateOpensTheStorePageAndTheAdToolsReachTheirSdks()
	{
		using Session game = new Session();
		// Rate opens the store page, and the other two buttons log their ad tools.
		game.Run("wait 2.1\nclick GameManager Rate\nclick GameManager ShowSuite\nclick GameManager showCrossPromo");
		string log = game.Log();
		Assert.Contains("OpenURL: market://details?id=", log);
		Assert.Contains("mediation test suite shown", log);
		Assert.Contains("Cross-promotion: requested", log);
	}

	[Fact]
	public void SoundToggleIsSavedAndRestoredAtTheNextStart()
	{
		string dataPath;
		using (Session game = new Session())
		{
			// The sound toggle mutes the listener and is saved under the data path. A second
			// session on the same path starts muted, and toggling again restores the volume and
			// saves 0.
			game.Run("wait 2.1\nclick GameManager ToggleSound");
			Assert.Equal(0f, AudioListener.volume);
			Assert.Same(game.Manager.SoundOff, game.Manager.SoundButton1.sprite);
			Assert.Equal(Color.grey, game.Manager.SoundButton.color);
			dataPath = game.DataPath;
		}
		using Session again = new Session(null, dataPath);
		again.Run("wait 0.1");
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal(Color.grey, again.Manager.SoundButton1.color);
		again.Run("click GameManager ToggleSound");
		Assert.Equal(1f, AudioListener.volume);
		Assert.Same(again.Manager.SoundOn, again.Manager.SoundButton.sprite);
		Assert.False(again.Manager.MusicOffLineObj.enabled);
		Assert.Equal(0, PlayerPrefs.GetInt("SoundOff"));
	}

	[Fact]
	public void EscapeClosesTheShopThenQuitsFromTheMenu()
	{
		using Session game = new Session();
		// Escape first closes the shop back to the menu without quitting. A second Escape from the
		// menu requests quit.
		game.Run("wait 2.1\nclick GameManager OpenShopScreen\nkey Escape");
		Assert.False(game.Manager.ShopScreen.activeSelf);
		Assert.True(game.Manager.MainMenu.activeSelf);
		Assert.False(Application.quitRequested);
		game.Run("key Escape");
		Assert.True(Application.quitRequested);
	}
}
