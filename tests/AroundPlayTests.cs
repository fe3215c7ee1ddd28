/*
 * Tests the game around the play itself: bringing back a game quit midway, replay and reload,
 * pause, help, the shop, the follow rewards and the unlock-all purchase. Each test builds a
 * Session, which gives the run a fresh data path, resets the GameManager statics and seeds the
 * random generator with 7 before scene 0 loads. Player input goes through Session.Run as text
 * commands, one per line, such as wait, click, key, scroll, land and hit. The results are then
 * read from GameManager.instance and from PlayerPrefs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AroundPlayTests
{
	[Fact]
	public void AGameQuitMidwayComesBackWithItsRowsScoreAndBall()
	{
		// These three are declared outside the first using block because the second session needs
		// them after the first is disposed: the data path to reopen the same prefs, and each row's
		// contents and height to compare against.
		string dataPath;
		int[][] saved;
		float[] heights;
		using (Session first = new Session())
		{
			first.StartGame();
			// Two turns land at 1.2 and then at -1.2, so the restored ball should stand at -1.2.
			// Each turn adds one to a score that starts at 1, giving the 3 asserted below.
			first.Fire().Run("land 1.2\nwait 1.5");
			first.Fire().Run("land -1.2\nwait 1.5");
			dataPath = first.DataPath;
			// Each of the three rows is snapshotted as its obstacle values followed by each slot's
			// object kind, in one array, so a single equality checks both.
			saved = Enumerable.Range(0, 3).Select(r => first.RowAt(r).ValueOfObstacle.Concat(first.RowAt(r).TypeOfObjectInRow.Select(t => t.Object)).ToArray()).ToArray();
			heights = Enumerable.Range(0, 3).Select(r => first.RowAt(r).transform.position.y).ToArray();
			// The test relies on quitting mid-game to leave a game that can be restored in the
			// prefs under this data path.
			Program.Quit();
		}
		using Session again = new Session(null, dataPath);
		// Reusing the data path makes the second session start from the first one's prefs.
		// StartGamePlay then brings back the saved board rather than a new one.
		again.Run("wait 2.1\nclick GameManager StartGamePlay\nwait 1.5");
		Assert.Equal(3, again.Manager.currentScore);
		Assert.Equal(new Vector3(-1.2f, -7.2f, 0f), again.Manager.FirstBall.transform.position);
		for (int r = 0; r < 3; r++)
		{
			Assert.Equal(saved[r], again.RowAt(r).ValueOfObstacle.Concat(again.RowAt(r).TypeOfObjectInRow.Select(t => t.Object)).ToArray());
			Assert.Equal(heights[r], again.RowAt(r).transform.position.y);
		}
		Row restored = again.RowAt(0);
		// Every active block in the first row must show as text the saved value at its own slot
		// index.
		foreach (Row block in Session.Children(restored.gameObject).Select(o => o.GetComponent<Row>()).Where(b => b != null && b.gameObject.activeSelf))
			Assert.Equal(restored.ValueOfObstacle[block.myIndexInParent].ToString(), block.NumberText.text);
	}

	/// <summary>
	/// The prefs are seeded before the scene loads, so the first StartGamePlay takes the restore
	/// path with a saved row count of 7. The game must end at once and reset the restore flag to 0,
	/// so the next start is a fresh game.
	/// </summary>
	[Fact]
	public void ASavedBoardOfEightRowsEndsInGameOverAtOnce()
	{
		using Session game = new Session(() => { PlayerPrefs.SetInt("ShouldGamePlayBeRestored", 1); PlayerPrefs.SetInt("SavedNumberOfRows", 7); });
		game.Run("wait 2.1\nclick GameManager StartGamePlay");
		Assert.True(game.Manager.isDead);
		Assert.True(game.Manager.GameOverScreen.activeSelf);
		Assert.Equal(0, PlayerPrefs.GetInt("ShouldGamePlayBeRestored"));
	}

	[Fact]
	public void ReplayStartsANewGameAndReloadSavesAndReturnsToTheMenu()
	{
		using Session game = new Session();
		// One turn raises the score to 2. A score of 1 after ReloadGamePlay therefore shows that a
		// new game began rather than a resume.
		game.StartGame().Turn();
		game.Run("click GameManager ReloadGamePlay\nwait 1");
		Assert.Equal(1, game.Manager.currentScore);
		Assert.True(game.Manager.GamePlayScreen.activeSelf);
		Assert.NotNull(game.Manager.InstantiatedRowPrefabs[0]);

		// Each way out of play (the reload button, Escape and R) must return to the menu. The next
		// StartGamePlay must then resume with the score from before leaving.
		foreach (string leave in new[] { "click GameManager ReloadLevel", "key Escape", "key R" })
		{
			// A turn before each exit makes the score differ from round to round, so a resume can
			// be told apart from a fresh game.
			game.Turn();
			int score = game.Manager.currentScore;
			game.Run(leave + "\nwait 0.5");
			Assert.True(game.Manager.MainMenu.activeSelf);
			Assert.False(game.Manager.didStartGame);
			game.Run("click GameManager StartGamePlay\nwait 1.5");
			Assert.Equal(score, game.Manager.currentScore);
		}
	}

	[Fact]
	public void PauseFreezesTimeAndResumes()
	{
		using Session game = new Session();
		// Pausing right after firing catches the ball in flight. The ball not moving over a waited
		// second shows that time is frozen.
		game.StartGame().Fire().Run("click GameManager TogglePauseAndPlay");
		Assert.True(game.Manager.PauseScreen.activeSelf);
		Assert.False(game.Manager.GamePlayScreen.activeSelf);
		Vector3 ball = game.Manager.FirstBall.transform.position;
		game.Run("wait 1");
		Assert.Equal(ball, game.Manager.FirstBall.transform.position);
		game.Run("click GameManager TogglePauseAndPlay\nwait 0.5");
		Assert.False(game.Manager.PauseScreen.activeSelf);
		// Half a second after resuming, the ball must have risen more than 7 units, so it is
		// moving again.
		Assert.True(game.Manager.FirstBall.transform.position.y > ball.y + 7f);
	}

	[Fact]
	public void HelpMarksThePageByTheScrollAndClosesToTheMenu()
	{
		using Session game = new Session();
		// A scroll value of 1 moves the how-to-play scroll to its second page. The page markers
		// swap white and gray to follow it.
		game.Run("wait 2.1\nclick GameManager OpenHelpScreen");
		Assert.True(game.Manager.HelpScreen.activeSelf);
		Assert.False(game.Manager.MainMenu.activeSelf);
		Assert.Equal(Color.white, game.Manager.HelpPage1.color);
		game.Run("scroll HowToPlayScroll 1");
		Assert.Equal(Color.white, game.Manager.HelpPage2.color);
		Assert.Equal(Color.gray, game.Manager.HelpPage1.color);
		game.Run("click GameManager CloseHelpScreen");
		Assert.True(game.Manager.MainMenu.activeSelf);
		Assert.False(game.Manager.HelpScreen.activeSelf);
	}

	[Fact]
	public void ShopUnlocksWithEnoughCoinsAndTheNextGameTakesTheColour()
	{
		using Session game = new Session();
		game.Run("wait 2.1");
		// Five video rewards of 20 coins each (the store tests show one taking 500 to 520) add up
		// to the 100 shown in the shop.
		for (int i = 0; i < 5; i++)
			game.Run("click GameManager GetCoinsByWatchingAVideo\nwait 1.5");
		game.Run("click GameManager OpenShopScreen");
		Assert.Equal("100", game.Manager.ShopScreenNumberOfCoinsText.text);
		ShopSet[] sets = game.Manager.ShopSets.Select(s => s.GetComponent<ShopSet>()).ToArray();
		Assert.False(sets[0].LockedObject.activeSelf);
		Assert.True(sets[0].Selected.enabled);
		Assert.True(sets.Skip(1).All(s => s.LockedObject.activeSelf));

		// Unlocking set 1 spends all 100 coins and moves the selection from set 0 to set 1.
		game.Run("click ShopSet1 UnlockThisBall");
		Assert.Equal("0", game.Manager.ShopScreenNumberOfCoinsText.text);
		Assert.Equal(0, PlayerPrefs.GetInt("savedNumberOfCoins"));
		Assert.False(sets[1].LockedObject.activeSelf);
		Assert.True(sets[1].Selected.enabled);
		Assert.False(sets[0].Selected.enabled);

		// With 0 coins left, unlocking set 8 fails. Its lock icon grows past scale 1, is back at 1
		// half a second later, and its pref stays 0.
		game.Run("click ShopSet8 UnlockThisBall");
		Assert.True(sets[8].LockedObject.transform.localScale.x > 1f);
		// Selecting set 7, which was never unlocked, leaves the selection on colour 1.
		game.Run("click ShopSet7 SelectThisBall\nwait 0.5");
		Assert.Equal(1f, sets[8].LockedObject.transform.localScale.x);
		Assert.True(sets[8].LockedObject.activeSelf);
		Assert.Equal(0, PlayerPrefs.GetInt("is8unlocked"));
		Assert.Equal(1, PlayerPrefs.GetInt("selectedColor"));

		game.Run("click GameManager CloseShopScreen");
		Assert.True(game.Manager.MainMenu.activeSelf);
		Assert.False(game.Manager.ShopScreen.activeSelf);
		Assert.True(Heyzap.HZBannerAd.showing);
		game.Run("click GameManager StartGamePlay\nwait 0.1");
		// The next game's first ball takes BallColors[1], the colour bought above.
		Assert.Equal(game.Manager.BallColors[1], game.Manager.FirstBall.GetComponent<SpriteRenderer>().color);
	}

	[Fact]
	public void FollowingOpensThePagesAndEarnsTheShareColours()
	{
		using Session game = new Session();
		// Following opens the app link at once and the web page 1.1 s later. It also selects
		// reward colour 9 and marks it in the share row.
		game.Run("wait 2.1\nclick GameManager OpenShopScreen\nclick GameManager KetchappFacebook");
		Assert.Contains("OpenURL: fb://page/", game.Log());
		game.Run("wait 1.1");
		Assert.Contains("OpenURL: https://www.facebook.com/", game.Log());
		Assert.Equal(9, PlayerPrefs.GetInt("selectedColor"));
		Assert.True(game.Manager.SelectedInShare[0].activeSelf);

		// With the game paused the second follow's web page never opens, yet its colour 10 is
		// still given.
		game.Run("click GameManager KetchappTwitter\npause\nwait 1.1");
		Assert.DoesNotContain("https://twitter.com", game.Log());
		Assert.Equal(10, PlayerPrefs.GetInt("selectedColor"));
		game.Run("click GameManager DoThisForRensaRixFacebook");
		Assert.Equal(11, PlayerPrefs.GetInt("selectedColor"));

		// Closing and reopening the shop redraws it: all share balls are shown and the first
		// follow button is gone.
		game.Run("click GameManager CloseShopScreen\nclick GameManager OpenShopScreen");
		Assert.True(game.Manager.BallInShare.All(b => b.activeSelf));
		Assert.False(game.Manager.KetchappFacebookObject.activeSelf);
	}

	[Fact]
	public void UnlockAllUnlocksEveryColourAndShowsTheShop()
	{
		using Session game = new Session();
		// The unlock-all purchase opens the shop with every set unlocked. Colour 0 stays selected,
		// the first two share balls are shown and the purchase flag is saved.
		game.Run("wait 2.1\nclick GameManager UnlockAllInAppPurchase");
		Assert.True(game.Manager.ShopScreen.activeSelf);
		ShopSet[] sets = game.Manager.ShopSets.Select(s => s.GetComponent<ShopSet>()).ToArray();
		Assert.True(sets.All(s => !s.LockedObject.activeSelf));
		Assert.True(sets[0].Selected.enabled);
		Assert.Equal(0, PlayerPrefs.GetInt("selectedColor"));
		Assert.True(game.Manager.BallInShare.Take(2).All(b => b.activeSelf));
		Assert.Equal(1, PlayerPrefs.GetInt("UnlockAllInAppBought"));
	}
}
