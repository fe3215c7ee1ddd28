/*
 * Tests the first seconds of a run: the splash, the main menu shown with prefs seeded before load,
 * the start-up messages of the services in the log, and the first StartGamePlay, whose row only
 * appears after a delay.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void SplashThenMainMenuWithSavedCoinsAndSoundAndServicesStarted()
	{
		using Session game = new Session(() => { PlayerPrefs.SetInt("savedNumberOfCoins", 30); PlayerPrefs.SetInt("SoundOff", 1); });
		// The splash is still up at 1 s and gone by 2.1 s, which is why the other tests begin with
		// wait 2.1.
		game.Run("wait 1");
		Assert.True(game.Manager.SplashScreenFake.activeSelf);
		game.Run("wait 1.1");
		Assert.False(game.Manager.SplashScreenFake.activeSelf);
		Assert.True(game.Manager.MainMenu.activeInHierarchy);
		Assert.Equal("30", game.Manager.MainMenuCoinsText.text);
		Assert.Equal(0f, AudioListener.volume);
		Assert.Same(game.Manager.SoundOff, game.Manager.SoundButton.sprite);
		string log = game.Log();
		Assert.Contains("com.ketchapp.ballz.900 - Consumable", log);
		Assert.Contains("Play Games: signed in", log);
		Assert.Contains("Heyzap: started", log);
		Assert.Contains("Cross-promotion: requested", log);
	}

	[Fact]
	public void StartGameShowsFirstBallLabelRowAndGameScreen()
	{
		using Session game = new Session();
		game.Run("wait 2.1\nclick GameManager StartGamePlay");
		// No row exists right after StartGamePlay. Within a second it stands at 4.2, and its
		// blocks hold values of 1 or 2.
		Assert.Null(game.Manager.InstantiatedRowPrefabs[0]);
		game.Run("wait 1");
		Assert.Equal(new Vector3(0f, -7.2f, 0f), game.Manager.FirstBall.transform.position);
		Assert.Equal("x1", game.Manager.OnlyNumberOfTextUsed.GetComponent<TextMesh>().text);
		Row row = game.RowAt(0);
		Assert.Equal(4.2f, row.transform.position.y);
		for (int i = 0; i < 7; i++)
			if (row.IsObstacleActive[i] == 1 && row.TypeOfObjectInRow[i].TypeOfObject == 0)
				Assert.InRange(row.ValueOfObstacle[i], 1, 2);
		Assert.True(game.Manager.GamePlayScreen.activeInHierarchy);
		Assert.False(game.Manager.MainMenu.activeInHierarchy);
		Assert.Equal("1", game.Manager.currentScoreText.text);
		Assert.True(game.Manager.FirstGamePlayHelp.activeSelf);
		Assert.True(Heyzap.HZBannerAd.showing);
	}
}
