/*
 * Tests play itself: aiming and firing, block hits and colours, pickups, lasers, the spread item,
 * turn ends, fast forward, game over and continue. Session.Item plays turns that break nothing, at
 * most six, until an item with the wanted tag is on the board. It returns the item's address as
 * row.slot, which the hit command takes. The tests rely on the fixed random seed, for example to
 * expect game over at score 8 when nothing is broken.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
	static Row Block(Session game, string address) => game.RowAt(int.Parse(address.Split('.')[0])).GetComponentsInRow().First(r => r.myIndexInParent == int.Parse(address.Split('.')[1]));

	[Fact]
	public void DragDownShowsArrowAndReleaseFiresTheBallsOneByOne()
	{
		using Session game = new Session();
		game.StartGame();
		string ballPlus = game.Item("BallPlus");
		// Hitting the BallPlus item makes two balls. Landing and waiting end the turn, so the next
		// drag fires both.
		game.Fire().Run("hit b0 " + ballPlus + "\nland\nwait 3");
		Assert.Equal(2, game.Manager.numberOfBalls);

		// The drag starts at the first ball's screen place. Pulling 200 pixels down shows the
		// arrow, and pulling to 500 must move the tenth path dot's local x below its value at the
		// shorter pull.
		game.Run("down 360 900\nmove 360 700");
		Assert.True(game.Manager.Arrow.activeSelf);
		float shortSpread = game.Manager.PathInArrow[9].transform.localPosition.x;
		game.Run("move 360 400");
		Assert.True(game.Manager.PathInArrow[9].transform.localPosition.x < shortSpread);
		game.Run("up");
		Assert.False(game.Manager.Arrow.activeSelf);
		// Balls leave one at a time: one child under BallsParent right at release and two after
		// 0.1 s.
		Assert.True(game.Manager.FirstBall.GetComponent<Rigidbody2D>().velocity.y > 0f);
		Assert.Equal(1, game.Manager.BallsParent.transform.childCount);
		game.Run("wait 0.1");
		Assert.Equal(2, game.Manager.BallsParent.transform.childCount);
		Assert.Equal("x1", game.Manager.OnlyNumberOfTextUsed.GetComponent<TextMesh>().text);
	}

	[Fact]
	public void ShortOrUpwardDragsAndDragsDuringATurnFireNothing()
	{
		using Session game = new Session();
		game.StartGame();
		// A 20-pixel pull and an upward pull both fire nothing: the ball stays at rest and
		// dragging stays allowed.
		game.Run("down 360 900\nmove 360 880\nup\ndown 360 900\nmove 360 1100\nup");
		Assert.Equal(Vector2.zero, game.Manager.FirstBall.GetComponent<Rigidbody2D>().velocity);
		Assert.True(game.Manager.canDragAndRelease);

		game.Fire().Run("wait 0.5");
		Vector3 flying = game.Manager.FirstBall.transform.position;
		// Firing again while the ball is in flight adds no ball and keeps the released count at 1.
		game.Fire();
		Assert.Equal(1, game.Manager.BallsParent.transform.childCount);
		Assert.Equal(1, game.Manager.tempLastReleasedNumberOfBalls);
		Assert.True(game.Manager.FirstBall.transform.position.y > flying.y);
	}

	[Fact]
	public void HitsTakeOneOffBurstAtZeroAndAnEmptyRowGoes()
	{
		using Session game = new Session();
		game.StartGame();
		game.Fire();
		Row row = game.RowAt(0);
		Row[] blocks = row.GetComponentsInRow().Where(b => b.gameObject.activeSelf).ToArray();
		// FirstOrDefault may find no block with 2 hits left, so the single-hit check runs only
		// when one exists.
		Row strong = blocks.FirstOrDefault(b => b.HitsLeft == 2);
		if (strong != null)
		{
			game.Run("hit b0 0." + strong.myIndexInParent);
			Assert.Equal(1, strong.HitsLeft);
			Assert.Equal("1", strong.NumberText.text);
			Assert.True(strong.gameObject.activeSelf);
		}
		// Each active block is hit until it has no hits left, which empties the row.
		foreach (Row block in blocks)
			while (block.HitsLeft > 0)
				game.Run("hit b0 0." + block.myIndexInParent);
		game.Run("wait 0.1");
		// A burst block is hidden and its slot is marked -1 in IsObstacleActive.
		Assert.False(blocks[0].gameObject.activeSelf);
		Assert.Equal(-1, row.IsObstacleActive[blocks[0].myIndexInParent]);
		// Unity's overloaded == reports a destroyed object as null. The row is still present after
		// 0.1 s and gone 0.3 s later.
		Assert.True(row != null);
		game.Run("wait 0.3");
		Assert.True(row == null);
	}

	[Fact]
	public void BlocksTakeTheColourOfTheirBandAndFadeTowardsTheNextOnAHit()
	{
		using Session game = new Session();
		game.StartGame().Fire();
		Row block = game.RowAt(0).GetComponentsInRow().First(b => b.gameObject.activeSelf);
		// Each pair is a hit count and the colour band expected for it. The pairs sit at band
		// edges: 5 is in band 4 and 6 in band 3, 12 is in band 3 and 13 in band 0, 70 is in band 2
		// and 71 in band 5.
		foreach ((int hits, int band) in new[] { (5, 4), (6, 3), (12, 3), (13, 0), (31, 1), (50, 2), (70, 2), (71, 5) })
		{
			block.HitsLeft = hits;
			block.SetColorOfObstacle();
			Assert.Equal(game.Manager.StartColors[band], block.Obstacle.color);
			Assert.Equal(game.Manager.NumberTextColors[band], block.NumberText.color);
		}
		// One hit from 13 leaves 12, which is also written to the row's value array. The colour is
		// expected at 13/60 (about 0.217) of the way from band 0 towards band 3, checked on the
		// green channel to four places.
		block.HitsLeft = 13;
		game.Run("hit b0 0." + block.myIndexInParent);
		Assert.Equal(12, block.HitsLeft);
		Assert.Equal(12, game.RowAt(0).ValueOfObstacle[block.myIndexInParent]);
		Color expected = Color.Lerp(game.Manager.StartColors[0], game.Manager.StartColors[3], 13f / 60f);
		Assert.Equal(expected.g, block.Obstacle.color.g, 4);
	}

	[Fact]
	public void BallPlusAddsABallWithPopupAndThePickupBallJoinsTheFirstBall()
	{
		using Session game = new Session();
		game.StartGame();
		string address = game.Item("BallPlus");
		// Hitting BallPlus counts the new ball at once and leaves a pickup ball. After landing,
		// the label shows x2 and the popup +1, and the pickup is gone within four seconds.
		game.Fire().Run("hit b0 " + address);
		Assert.Equal(2, game.Manager.numberOfBalls);
		GameObject pickup = Engine.Find("PickUpBall(Clone)");
		Assert.NotNull(pickup);
		game.Run("land 1.2\nwait 0.2");
		Assert.Equal("x2", game.Manager.OnlyNumberOfTextUsed.GetComponent<TextMesh>().text);
		Assert.Equal("+1", game.Manager.CollectedBallTextObject.GetComponent<TextMesh>().text);
		game.Run("wait 4");
		Assert.True(pickup == null);
	}

	[Fact]
	public void CoinIsCountedAndSaved()
	{
		using Session game = new Session();
		game.StartGame();
		string coin = game.Item("Coin");
		// The coin is counted, shown and saved to prefs on the hit itself, before the turn ends.
		game.Fire().Run("hit b0 " + coin);
		Assert.Equal(1, game.Manager.numberOfCoins);
		Assert.Equal("1", game.Manager.GamePlayCoinsText.text);
		Assert.Equal(1, PlayerPrefs.GetInt("savedNumberOfCoins"));
	}

	[Fact]
	public void LasersShowTheirBeamBrieflyAndGoAfterTheTurn()
	{
		using Session game = new Session();
		game.StartGame();
		string horizontal = game.Item("HorizontalBreak");
		// The horizontal laser is found by tag among its row's children, and its beam is the Break
		// component's ObjectBreak.
		GameObject item = Session.Children(game.Manager.InstantiatedRowPrefabs[int.Parse(horizontal.Split('.')[0])]).First(o => o.tag == "HorizontalBreak" && o.activeSelf);
		GameObject beam = item.GetComponent<Break>().ObjectBreak;
		game.Fire().Run("hit b0 " + horizontal);
		Assert.True(beam.activeSelf);
		// The beam is centred at x 0 at the item's height and shows for less than 0.1 s. The laser
		// item stays through the turn and is gone after the landing.
		Assert.Equal(new Vector3(0f, item.transform.position.y, 0f), beam.transform.position);
		Assert.Same(game.Manager.Laser, game.Manager.LaserAudioEffectSource.clip);
		game.Run("wait 0.1");
		Assert.False(beam.activeSelf);
		game.Run("wait 1.5");
		Assert.True(item.activeSelf);
		game.Run("land\nwait 1.5");
		Assert.False(item.activeSelf);
	}

	[Fact]
	public void SpreadBallSendsTheBallUpAtANewAngle()
	{
		using Session game = new Session();
		game.StartGame();
		string spread = game.Item("SpreadBall");
		game.Fire();
		Rigidbody2D body = game.Manager.FirstBall.GetComponent<Rigidbody2D>();
		// The ball fired straight up has no x speed. After the spread item it must head up at a
		// new angle with a speed of 16.
		Assert.Equal(0f, body.velocity.x);
		game.Run("hit b0 " + spread);
		Assert.NotEqual(0f, body.velocity.x);
		Assert.True(body.velocity.y > 0f);
		Assert.Equal(16f, body.velocity.magnitude, 3);
		Assert.Same(game.Manager.SpreadBallHitSound, game.Manager.SpreadBallAudioEffectSource.clip);
	}

	[Fact]
	public void LandingEndsTheTurnAddsARowAndLowersTheOthers()
	{
		using Session game = new Session();
		game.StartGame();
		// Landing at -2.4 ends the turn. The ball waits there on the floor and the score goes from
		// 1 to 2, which is also the best. The first row drops 1.5, from 4.2 to 2.7, and a new row
		// takes 4.2. Score and ball x are saved.
		game.Fire().Run("wait 0.3\nland -2.4\nwait 1.5");
		Assert.Equal(new Vector3(-2.4f, -7.2f, 0f), game.Manager.FirstBall.transform.position);
		Assert.Equal(2, game.Manager.currentScore);
		Assert.Equal("2", game.Manager.HighScoreText.text);
		Assert.Equal(2.7f, game.RowAt(0).transform.position.y);
		Assert.Equal(4.2f, game.RowAt(1).transform.position.y);
		Assert.Equal("x1", game.Manager.OnlyNumberOfTextUsed.GetComponent<TextMesh>().text);
		Assert.True(game.Manager.canDragAndRelease);
		Assert.Equal(2, PlayerPrefs.GetInt("savedCurrentScore"));
		Assert.Equal(-2.4f, PlayerPrefs.GetFloat("BallPosX"));
	}

	[Fact]
	public void FastForwardAfterFifteenSecondsUntilTheTurnEnds()
	{
		using Session game = new Session();
		game.StartGame();
		// The fast-forward button is still hidden 13.5 s after firing and shown by 15.5 s. Tapping
		// it runs time at 4x until the landing resets it to 1.
		game.Fire().Run("wait 13.5");
		Assert.False(game.Manager.FFButton.activeSelf);
		game.Run("wait 2");
		Assert.True(game.Manager.FFButton.activeSelf);
		Assert.True(game.Manager.FFLabel.activeSelf);
		game.Run("tap FFButton");
		Assert.Equal(4f, Time.timeScale);
		Assert.False(game.Manager.FFLabel.activeSelf);
		game.Run("land\nwait 1");
		Assert.Equal(1f, Time.timeScale);

		// On a later long turn the button returns but its label does not.
		game.Fire().Run("wait 16");
		Assert.True(game.Manager.FFButton.activeSelf);
		Assert.False(game.Manager.FFLabel.activeSelf);
	}

	[Fact]
	public void GameOverReportsTheScoreOffersAContinueThenAdsOnLaterGameOvers()
	{
		using Session game = new Session();
		game.StartGame();
		// With nothing broken the rows reach the bottom at score 8, which is reported and shown as
		// best. The icons appear only after about 5.5 s.
		game.PlayToGameOver();
		Assert.True(game.Manager.GameOverScreen.activeSelf);
		Assert.Equal("BEST 8", game.Manager.HighScoreTextInGameOver.text);
		Assert.True(game.Manager.GetOneMoreChance.activeSelf || game.Manager.ContinuePlaying.activeSelf);
		Assert.False(game.Manager.Icons.activeSelf);
		Assert.Contains("score 8 reported", game.Log());
		game.Run("wait 5.5");
		Assert.True(game.Manager.Icons.activeSelf);

		// The second and third game overs check the ad order: an interstitial on the second and
		// the promotion square on the third.
		for (int gameOvers = 2; gameOvers <= 3; gameOvers++)
		{
			game.Run("click GameManager ReloadGamePlay\nwait 1.5");
			game.PlayToGameOver();
			string log = game.Log();
			Assert.Equal(gameOvers == 2, log.Contains("interstitial shown"));
			Assert.Equal(gameOvers == 3, KetchappPromo.squareShowing);
		}
	}

	[Fact]
	public void ContinueAfterTheVideoClearsTheBottomAndKeepsTheScore()
	{
		using Session game = new Session();
		game.StartGame();
		game.PlayToGameOver();
		// Finds the lowest remaining row by height among the eight slots. The continue must remove
		// that row.
		int lowest = Enumerable.Range(0, 8).Where(r => game.Manager.InstantiatedRowPrefabs[r] != null).OrderBy(r => game.RowAt(r).transform.position.y).First();
		// After the continue video the game resumes at score 8 with the ball back at x 0, and the
		// next turn counts on to 9.
		game.Run("click GameManager OneMoreChanceRewardedVideo\nwait 0.2");
		Assert.False(game.Manager.isDead);
		Assert.False(game.Manager.GameOverScreen.activeSelf);
		Assert.True(game.Manager.InstantiatedRowPrefabs[lowest] == null);
		Assert.Equal(8, game.Manager.currentScore);
		Assert.Equal(new Vector3(0f, -7.2f, 0f), game.Manager.FirstBall.transform.position);
		game.Turn();
		Assert.Equal(9, game.Manager.currentScore);
	}
}

static class RowExtensions
{
	/// <summary>The blocks of a row container.</summary>
	public static Row[] GetComponentsInRow(this Row row) => Session.Children(row.gameObject).Select(o => o.GetComponent<Row>()).Where(r => r != null).ToArray();
}
