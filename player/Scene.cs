/*
 * Build makes the GameManager object first and keeps the component in the static manager, which
 * Field and BuildTemplates then write to, so they only work once Build has set it. Through
 * reflection it gives each AudioSource field its own AudioSource on that object and each AudioClip
 * field a named clip, then sets the tuning numbers and arrays. After that it creates the world,
 * the screens with their children, the UI widgets, nine shop entries and the templates. Make
 * creates and parents an object. Field stores a value in the public GameManager field of the given
 * name, so every name passed to Field, Screen or Widget must match such a field exactly.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene 0, built in code as the game's scene holds it: the manager, the world, the screens and the
/// templates under the inactive "Prefabs". Art and sound are blank placeholders. Each object is
/// named as the field that points at it.
/// </summary>
public static class Scene
{
	/// <summary>
	/// Assigned at the start of Build and read by Field, Widget, Screen and BuildTemplates.
	/// </summary>
	static GameManager manager;

	public static void Build(int scene)
	{
		GameObject managerObject = new GameObject("GameManager");
		managerObject.AddComponent<Camera>();
		manager = managerObject.AddComponent<GameManager>();
		foreach (FieldInfo field in typeof(GameManager).GetFields())
		{
			// Each AudioSource field gets a separate component on the manager's object, and each
			// AudioClip a blank clip named as the field.
			if (field.FieldType == typeof(AudioSource))
				field.SetValue(manager, managerObject.AddComponent<AudioSource>());
			else if (field.FieldType == typeof(AudioClip))
				field.SetValue(manager, new AudioClip { name = field.Name });
		}

		manager.InitialPosition = new Vector3(0f, 5.7f, -10f);
		// Eight heights 1.5 apart, from 4.2 down to −6.3, one for each of the eight entries of
		// InstantiatedRowPrefabs and RowData.
		manager.yPositions = new[] { 4.2f, 2.7f, 1.2f, -0.3f, -1.8f, -3.3f, -4.8f, -6.3f };
		manager.targetSpeed = 6f;
		manager.fillImageTmer = 5f;
		manager.InstantiatedRowPrefabs = new GameObject[8];
		manager.RowData = new Game.RowSnapshot[8];
		for (int i = 0; i < manager.RowData.Length; i++)
			manager.RowData[i] = new Game.RowSnapshot { ObstaclesTypeOfObject = new int[7], ObstaclesObject = new int[7], IsObstacleActive = new int[7], ValueOfObstacle = new int[7] };
		manager.InstantiatedBallsInDragAndRelease = new GameObject[1000];
		manager.scoreSets = new[] { 13, 31, 50, 71 };
		// Colors(6, 0.3f) gives (0.3, 0, 1) for i = 0 and (0.3, 0.5, 0.5) for i = 3.
		manager.StartColors = Colors(6, 0.3f);
		manager.NumberTextColors = Colors(6, 0.9f);
		manager.BallColors = Colors(12, 0.6f);
		manager.ColorObtainedAfterSharing = Colors(3, 0.8f);
		manager.SoundOn = new Sprite { name = "SoundOn" };
		manager.SoundOff = new Sprite { name = "SoundOff" };
		manager.tempTexture = new Texture2D(720, 1280);

		// The world.
		Field("BallsParent", Make("BallsParent"));
		// Program.Land finds this floor by the name "Down" and drops balls to y −7.2, just above
		// it.
		GameObject down = Make("Down", null, true, "Down");
		down.transform.position = new Vector3(0f, -7.5f, 0f);
		down.AddComponent<BoxCollider2D>();
		foreach (string wall in new[] { "Left", "Right", "Top" })
			Make(wall, null, true, "Boundary").AddComponent<BoxCollider2D>();
		GameObject arrow = Field("Arrow", Make("Arrow", null, false));
		manager.PathInArrow = new GameObject[10];
		for (int i = 0; i < manager.PathInArrow.Length; i++)
			manager.PathInArrow[i] = Make("Dot", arrow);
		GameObject fastForward = Field("FFButton", Make("FFButton"));
		fastForward.AddComponent<FastForwardTouchAction>();
		fastForward.AddComponent<BoxCollider2D>();
		Field("FFLabel", Make("FFLabel")).AddComponent<SpriteRenderer>();

		// The screens, with what sits on each as its children.
		GameObject mainMenu = Screen("MainMenu", null);
		GameObject gamePlay = Screen("GamePlayScreen", null, false);
		GameObject help = Screen("HelpScreen", null);
		GameObject shop = Screen("ShopScreen", null);
		GameObject pause = Screen("PauseScreen", null);
		GameObject gameOver = Screen("GameOverScreen", null);
		// These four start active and the next four start hidden; Screen also stores each one in
		// the field of the same name.
		foreach (string name in new[] { "SplashScreenFake", "YouWon20CoinsObject", "GamePlayBG", "GamePlayEnvironment" })
			Screen(name, null);
		foreach (string name in new[] { "HideRowObject", "FirstGamePlayHelp", "SlideToLaunchObject", "AlertYouLoseObject" })
			Screen(name, null, false);
		// Children go under their screen, so they show only while that screen is active.
		Screen("Icons", gameOver);
		Screen("VideoCoinObject", gameOver);
		Screen("KetchappFacebookObject", shop);
		Screen("KetchappTwitterObject", shop);
		Screen("ShopIconInTitleScreen", mainMenu).AddComponent<Animator>();
		Screen("NoAdsIconInTitleScreen", mainMenu).AddComponent<Image>();
		Screen("NoAdsInGameOver", gameOver).AddComponent<Image>();
		Screen("NoAdsInPauseScreen", pause).AddComponent<Image>();
		Screen("GetOneMoreChance", gameOver, false).AddComponent<Image>();
		Screen("ContinuePlaying", gameOver, false).AddComponent<Image>();
		manager.SelectedInShare = new GameObject[3];
		manager.BallInShare = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// Names with an index are not GameManager fields, so these are stored through the
			// arrays and not through Field.
			manager.SelectedInShare[i] = Make("SelectedInShare" + i, shop, false);
			manager.BallInShare[i] = Make("BallInShare" + i, shop, false);
		}

		// Widget stores the component, not its GameObject, in the field.
		Widget<Text>("currentScoreText", gamePlay);
		Widget<Text>("HighScoreText", gamePlay);
		Widget<Text>("GamePlayCoinsText", gamePlay);
		Widget<Text>("MainMenuCoinsText", mainMenu);
		Widget<Text>("GameOverScreenCoinsText", gameOver);
		Widget<Text>("HighScoreTextInGameOver", gameOver);
		Widget<Text>("CurrentScoreTextInGameOver", gameOver);
		Widget<Text>("ShopScreenNumberOfCoinsText", shop);
		Widget<Image>("HelpPage1", help);
		Widget<Image>("HelpPage2", help);
		Widget<ScrollRect>("HowToPlayScroll", help);
		// Program's scroll command raises onValueChanged, which reaches HelpScroll through this
		// listener.
		manager.HowToPlayScroll.onValueChanged.AddListener(position => manager.HelpScroll());
		Widget<ScrollRect>("ShopScroll", shop);
		Widget<Image>("SoundButton", mainMenu);
		Widget<Image>("MusicOffLineObj", mainMenu);
		Widget<Image>("SoundButton1", pause);
		Widget<Image>("MusicOffLineObj1", pause);

		// One cost for each of nine sets: set 0 is free and ShopSet3 costs 150.
		int[] costs = { 0, 100, 100, 150, 150, 200, 200, 250, 250 };
		manager.ShopSets = new GameObject[costs.Length];
		for (int i = 0; i < costs.Length; i++)
		{
			GameObject entry = manager.ShopSets[i] = Make("ShopSet" + i, shop);
			ShopSet set = entry.AddComponent<ShopSet>();
			set.numberOfBallColor = i;
			set.NumberOfCoinsRequiredToUnlock = costs[i];
			set.BallColor = Make("BallColor", entry).AddComponent<Image>();
			set.Selected = Make("Selected", entry).AddComponent<Image>();
			set.NumberOfCoinsRequiredToUnlockText = Make("NumberOfCoinsRequiredToUnlockText", entry).AddComponent<Text>();
			// LockedObject starts inactive; Program.Show reads its activeSelf as "locked".
			set.LockedObject = Make("LockedObject", entry, false);
		}

		// The templates go under an inactive parent, so none of them is active in the hierarchy,
		// and Program.Find prefers a live object of the same name.
		BuildTemplates(Make("Prefabs", null, false));
	}

	static void BuildTemplates(GameObject prefabs)
	{
		manager.NumberOfTextPrefab = Make("NumberOfTextPrefab", prefabs);
		manager.NumberOfTextPrefab.AddComponent<TextMesh>();
		GameObject newBallsText = Make("NumberOfNewBallsText", prefabs);
		newBallsText.AddComponent<TextMesh>();

		// The ball template is tagged PlayerBall and has zero gravity. Its Ball script keeps the
		// body in rigid and points at the NumberOfNewBallsText template.
		GameObject ball = manager.BallPrefab = Make("Ball", prefabs, true, "PlayerBall");
		Ball script = ball.AddComponent<Ball>();
		script.rigid = ball.AddComponent<Rigidbody2D>();
		script.rigid.gravityScale = 0f;
		script.maxSpeed = 800f;
		script.waitTime = 0.1f;
		script.NumberOfNewBallsText = newBallsText;
		ball.AddComponent<CircleCollider2D>();
		ball.AddComponent<SpriteRenderer>();

		GameObject pickUpBall = Make("PickUpBall", prefabs);
		// Falls under gravity 1; the BallPlus item points at this template, and Program.Show lists
		// its "PickUpBall(Clone)" copies.
		pickUpBall.AddComponent<Misc>().isPickupBall = true;
		pickUpBall.AddComponent<Rigidbody2D>().gravityScale = 1f;
		pickUpBall.AddComponent<SpriteRenderer>();

		GameObject obstacle = Make("Obstacle", prefabs, false);
		obstacle.AddComponent<BoxCollider2D>();
		Row block = obstacle.AddComponent<Row>();
		block.type = Row.RowType.Square;
		// One SpriteRenderer serves as both Obstacle and SpriteColor.
		block.Obstacle = block.SpriteColor = Make("Sprite", obstacle).AddComponent<SpriteRenderer>();
		block.NumberText = Make("Number", obstacle).AddComponent<TextMesh>();
		block.particle = Make("Particle", obstacle, false).AddComponent<ParticleSystem>();

		GameObject[] items = new GameObject[5];
		string[] tags = { "BallPlus", "HorizontalBreak", "VerticalBreak", "SpreadBall", "Coin" };
		for (int i = 0; i < items.Length; i++)
		{
			// Each item is named and tagged alike, and Program.Show prints the tag for an item's
			// slot.
			items[i] = Make(tags[i], prefabs, true, tags[i]);
			Break item = items[i].AddComponent<Break>();
			// Trigger colliders make Program.Contact send OnTriggerEnter2D for any hit with an
			// item.
			items[i].AddComponent<CircleCollider2D>().isTrigger = true;
			if (i == 0)
			{
				// Item 0 (BallPlus) gets a Ring child and the pick-up template; items 1 and 2 get
				// a hidden Beam; SpreadBall and Coin keep Break's defaults.
				Make("Ring", items[i]);
				item.PickUpBall = pickUpBall;
			}
			else if (i < 3)
			{
				item.breaktype = i == 1 ? Break.BreakType.Horizontal : Break.BreakType.Vertical;
				item.ObjectBreak = Make("Beam", items[i], false);
			}
		}

		GameObject rowPrefab = manager.RowPrefab = Make("RowPrefab", prefabs, false);
		Row row = rowPrefab.AddComponent<Row>();
		row.type = Row.RowType.Instantiate;
		row.Positions = new GameObject[7];
		for (int i = 0; i < row.Positions.Length; i++)
		{
			row.Positions[i] = Make("Position", rowPrefab);
			// Slot x runs −3.6 + 1.2 × i: −3.6, −2.4 … 3.6 for slots 0 to 6.
			row.Positions[i].transform.localPosition = new Vector3(-3.6f + 1.2f * i, 0f, 0f);
		}
		// The square block is the only kind of obstacle a row can make.
		row.ObjectsInRow = new[] { obstacle };
		row.Items = items;
		row.InstantiatedObjectsInRow = new GameObject[7];
		row.InstantiatedItems = new GameObject[7];
		row.IsObstacleActive = new int[7];
		row.ValueOfObstacle = new int[7];
		row.TypeOfObjectInRow = new Row.Obstacles[7];
		row.usedUpnums = new int[3];
	}

	static GameObject Make(string name, GameObject parent = null, bool active = true, string tag = "Untagged")
	{
		// The tag is set first and the active state last, after the parent is in place.
		GameObject obj = new GameObject(name) { tag = tag };
		if (parent != null)
			obj.transform.parent = parent.transform;
		obj.SetActive(active);
		return obj;
	}

	/// <summary>Sets the manager's field of that name.</summary>
	static T Field<T>(string name, T value)
	{
		// GetField gives null for a name with no public field, and the SetValue call then throws
		// NullReferenceException.
		typeof(GameManager).GetField(name).SetValue(manager, value);
		return value;
	}

	static GameObject Screen(string name, GameObject parent, bool active = true) => Field(name, Make(name, parent, active));

	static void Widget<T>(string name, GameObject parent) where T : Component, new() => Field(name, Make(name, parent).AddComponent<T>());

	/// <summary>Distinct placeholder colours.</summary>
	static Color[] Colors(int count, float brightness)
	{
		Color[] colors = new Color[count];
		for (int i = 0; i < count; i++)
			colors[i] = new Color(brightness, (float)i / count, 1f - (float)i / count);
		return colors;
	}
}
