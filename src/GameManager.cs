/*
 * Runs the whole ball-launching game as a scene singleton that is also the Unity IAP store
 * listener, tying UI screens, ads, promo, sharing, audio and PlayerPrefs persistence to one
 * object. Awake registers products and Play Games, and Start reads any saved board, then either
 * starts play at once (when the static reloadGame flag survived a scene reload) or opens the main
 * menu. During play, score increases can spawn a row into the InstantiatedRowPrefabs ring buffer,
 * and coroutines step every row down one yPositions slot; a row that reaches the last slot while
 * still holding live blocks ends the game. When the last row coroutine finishes,
 * SaveStateOfGamePlay writes score, balls, ball position and per-row cell data under RowData keys.
 * On the next launch, RetrieveStateOfGamePlay and InstantiateAccordingly read those same keys
 * back, so key names must stay identical across save, load and purchase code.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using System;
using UnityEngine.Purchasing;
using Heyzap;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using static Game;



using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour, IStoreListener
{


    /// <summary>
    /// Product IDs are registered with the store builder in Awake and compared again in Purchase
    /// and updateForTransactionWithIdentifier, so each string must stay identical in all three
    /// places.
    /// </summary>
    public static string noAdsIdentifier = "com.ketchapp.ballz.noads";
    public static string coins200Identifier = "com.ketchapp.ballz.200";
    public static string coins500Identifier = "com.ketchapp.ballz.500";
    public static string coins900Identifier = "com.ketchapp.ballz.900";

    /// <summary>
    /// Used both to open the leaderboard UI and as the target when GameOver reports currentScore.
    /// </summary>
    public static string leaderboardID = "YOUR_LEADERBOARD_ID";







    #region Variables



    /// <summary>
    /// Start replaces any assigned value with a fresh empty GameObject. Every spawned row is
    /// parented here, which is how DeleteAllInstantiatedRows finds them.
    /// </summary>
    public GameObject InstantiatedRowsParent;
    public GameObject BallsParent;

    public bool nowPickUpBallMovesToMainBall;
    public GameObject SlideToLaunchObject;
    public GameObject AlertYouLoseObject;

    #region Publics



    /// <summary>
    /// Assigned in both Awake and Start, and read as GameManager.instance by coroutines and
    /// callbacks throughout this class.
    /// </summary>
    public static GameManager instance;

    /// <summary>
    /// Spawn point for every new row, both for fresh rows and for rows rebuilt from a save.
    /// </summary>
    public Vector3 InitialPosition;
    /// <summary>
    /// Ordered row heights. A Row's currentYPositionNumber indexes this array, each lowering moves
    /// it to index + 1, and reaching Length - 1 triggers the game-over check in
    /// MoveToNextYPosition.
    /// </summary>
    public float[] yPositions;
    /// <summary>
    /// Row speed in units per second for Vector3.MoveTowards. Restores raise it to 1000 so rows
    /// snap into place, and ResetTargetSpeed puts it back to 6.
    /// </summary>
    public float targetSpeed = 6f;
    /// <summary>
    /// Seconds the continue button takes to empty. FillImageTimer removes 1/fillImageTmer of fill
    /// per second, so 5 gives 0.2 per second and an empty bar after 5 seconds.
    /// </summary>
    public float fillImageTmer = 5f;

    public Text currentScoreText,
    HighScoreText,
    MainMenuCoinsText,
    GamePlayCoinsText,
    GameOverScreenCoinsText;


    public int currentScore;
    public int highScore;

    public float CurrentXPositionForMonster;
    public int ReachedBackToDownAfterRelease;





    public AudioClip BallObjectHitSound;
    public AudioClip SpreadBallHitSound;
    public AudioClip LevelUpSound;

    public AudioSource AudioEffectSource;
    public AudioSource BallHitAudioEffectSource;


    public AudioSource LaserAudioEffectSource;
    public AudioSource NumberOfCoinsBallPlusAudioSource;
    public AudioSource SpreadBallAudioEffectSource;

    public AudioSource TimerOneMoreChance;
    public AudioSource CoinIncreaseCounter;




    public GameObject Arrow;

    public GameObject[] PathInArrow;

    public Color[] StartColors;
    public Color[] NumberTextColors;

    public GameObject GamePlayEnvironment;
    public int numberOfCoins;


    public ScrollRect HowToPlayScroll;
    public Image HelpPage1;
    public Image HelpPage2;


    public bool PickUpballActive;

    public bool canDeletePowerUpsNow;

    public GameObject RensaRixFacebookObject;

    public GameObject KetchappTwitterObject;
    public GameObject KetchappFacebookObject;

    public AudioClip CoinCollect;
    public AudioClip Laser;
    public AudioClip TapSound;

    public bool didGetBanner;
    public bool didShowCrossPromo;



    public Sprite noAdsDisabledSprite;
    public Sprite splashImageSprite;
   
    public GameObject FFButton;
    public GameObject FFLabel;
    public float elapsedTimeSinceBallFired;

    public GameObject ReplayButton;




    /// <summary>
    /// Gate for InstantiateAndLowerPrefabs. It is cleared when a row is spawned and set again by
    /// the last row coroutine, so a score increase that arrives while rows are still moving spawns
    /// nothing.
    /// </summary>
    public bool shouldLowerRows;

    /// <summary>
    /// Stops StartGamePlay from building a second first ball. TogglePauseAndPlay clears it.
    /// </summary>
    public bool didStartGame;
    /// <summary>
    /// Slot index that SaveStateOfGamePlay must skip once after a revive. The value -100 means
    /// there is no such slot.
    /// </summary>
    public int rowToDeleteAfterContinue;
    public AudioClip ButtonClickSound;
    public AudioClip ExplodeSound;
    public bool canDragAndRelease;
    public GameObject MonsterHoldingBall;

    public GameObject GamePlayBG;



    public int[] scoreSets;
    /// <summary>
    /// Static, so it survives SceneManager.LoadScene. When true, the next Start calls StartGamePlay
    /// instead of OpenMainMenu.
    /// </summary>
    public static bool reloadGame;
    public static GameObject SpawnPoolObject;
    public GameObject SpawnPoolPrefab;
    public Color[] BallColors;
    public string BannerAdAndroid;
    public string InterstitalAdAndroid;

    public string BannerAdIOS;
    public string InterstitalAdIOS;

    public GameObject YouWon20CoinsObject;


    public GameObject ShopIconInTitleScreen;
    public GameObject NoAdsIconInTitleScreen;
    public GameObject NoAdsInGameOver;
    public GameObject NoAdsInPauseScreen;

    #endregion



    #region Privates

    /// <summary>
    /// Filled only by OnInitialized. Purchase and RestorePurchases dereference these fields, so
    /// they depend on store initialization having succeeded.
    /// </summary>
    private IStoreController controller;
    private IExtensionProvider extensions;
    public GameObject BallPrefab;
    public GameObject OnlyNumberOfTextUsed;
    public GameObject NumberOfTextPrefab;
    public int selectedColor;
    public GameObject FirstGamePlayHelp;
    public GameObject Icons;
    #region ScreenRelated

    public GameObject HelpScreen;
    public GameObject GamePlayScreen;
    public GameObject MainMenu;
    public GameObject BallSelection;
    public GameObject ShopScreen;
    public Text ShopScreenNumberOfCoinsText;
    public ScrollRect ShopScroll;
    /// <summary>
    /// Step counter for IncreaseCoinsAnim. It is reset to 0 when each animation ends, and
    /// tempNumberOfCoins holds the pre-increase balance it counts up from.
    /// </summary>
    int tempValue;
    int tempNumberOfCoins;
    public bool allowIncreaseCoinsAnim;

    #endregion



    public GameObject VideoCoinObject;


    public bool canShowPickUpBallTextValue;
    public int collectedNumberOfPickUpBalls;
    public int tempNumberOfBalls;

    public bool isCollectedBallCoroutineRunning;
    public GameObject CollectedBallTextObject;
    public GameObject HideRowObject;

    public GameObject RowPrefab;

    /// <summary>
    /// Ring buffer of row objects with write index numberOfInstantiatedRowPrefabs, which wraps to 0
    /// at Length. During a restore the slot index is also the RowData index.
    /// </summary>
    public GameObject[] InstantiatedRowPrefabs;
    int numberOfInstantiatedRowPrefabs;

    /// <summary>
    /// Count of non-null slots found by LowerAllRowPrefabs. The row coroutine whose slot index
    /// equals this count minus one re-arms lowering and saves.
    /// </summary>
    public int numberOfRowsToWait;
    public bool takeScreenshot;
    public bool canPlayLevelUpSound;
    int tempObjectCount;
    /// <summary>
    /// While true, SaveStateOfGamePlay defers instead of saving.
    /// </summary>
    public bool isrowMoving;



    public AudioClip GameOverSound;

    public GameObject GameOverScreen;



    /// <summary>
    /// Static game-over counters that persist across scene reloads. GameOver shows an interstitial
    /// on every second count and the promo square on every third.
    /// </summary>
    public static int NumberOfTimesGamePlayedCountForInterstitialAD;
    public static int NumberOfTimesGamePlayedCountForKetchappAD = 0;


    /// <summary>
    /// Two alternative continue buttons. ShowContinueGameOverScreen activates one of them at
    /// random.
    /// </summary>
    public GameObject GetOneMoreChance, ContinuePlaying;

    public bool rewardedVideoAdOnlyOnce;
    /// <summary>
    /// Slot of the row after the one that fell below the board. ContinueGamePlayAfterDeath destroys
    /// this slot to make room.
    /// </summary>
    public int DisableThisRowAfterRevive;
    public bool isDead;

    public Text HighScoreTextInGameOver,
    CurrentScoreTextInGameOver;





    public int numberOfBalls;
    public int tempLastReleasedNumberOfBalls;
    public GameObject FirstBall;

    public AudioClip BallPlusSound;

    public GameObject PauseScreen;
    public GameObject[] ShopSets;

    string textToShare;
    public Color[] ColorObtainedAfterSharing;

    public GameObject[] SelectedInShare;
    public GameObject[] BallInShare;

    bool leftApp;



    public GameObject NextFirstBall;

    /// <summary>
    /// Slot 0 is always the first ball and slot k holds the k-th launched ball, so the array must
    /// be at least numberOfBalls long.
    /// </summary>
    [HideInInspector]
    public GameObject[] InstantiatedBallsInDragAndRelease;

    byte[] screenshot;
    public Texture2D tempTexture;

    /// <summary>
    /// A value of 1 means PlayerPrefs holds a board to rebuild. MoveToNextYPosition and
    /// ResetTargetSpeed clear it once the restore has run.
    /// </summary>
    public int ShouldGamePlayBeRestored;
    /// <summary>
    /// Highest saved row index rather than a count, which is why restore loops run from 0 up to and
    /// including this value.
    /// </summary>
    public int SavedNumberOfRows;

    public GameObject[] InstantiateSavedRows;
    public bool ReloadingSavedRows;


    public GameObject SplashScreenFake;
    public static bool OnlyOnceSplashScreen;

    public Image SoundButton;
    public Image SoundButton1;
    public Sprite SoundOn;
    public Sprite SoundOff;

    public Image MusicOffLineObj;
    public Image MusicOffLineObj1;

    public GameObject destroyThisObj;

    /// <summary>
    /// In-memory copy of each saved row: seven cells of object, type, active flag and value, plus
    /// the slot number.
    /// </summary>
    public RowSnapshot[] RowData;

    private float targetVolume = 0.3f;

    #endregion



    #endregion




    #region functions
    /// <summary>
    /// Time.timeScale 4 speeds up every deltaTime-driven move and every WaitForSeconds.
    /// SaveStateOfGamePlay will not save, and SetPathInArrow will not draw, until the scale is back
    /// to 1.
    /// </summary>
    public void FastForward()
    {
        Time.timeScale = 4f;
        FFButton.SetActive(false);
        FFLabel.SetActive(false);

        PlayerPrefs.SetInt("DidShowFastForwardMessage", 1);

    }


    /// <summary>
    /// Runs before any Start, so instance is already set for other objects. Purchasing initializes
    /// asynchronously and reports back through OnInitialized or OnInitializeFailed.
    /// </summary>
    void Awake()
    {

        Debug.Log("Awake");
        instance = this;
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Add our purchasable products with their corresponding IDs and what kind of products they are (Consumable, Non-Consumable, or Subscription)
        builder.AddProduct(noAdsIdentifier, ProductType.NonConsumable);

        builder.AddProduct(coins200Identifier, ProductType.Consumable);
        builder.AddProduct(coins500Identifier, ProductType.Consumable);
        builder.AddProduct(coins900Identifier, ProductType.Consumable);
        // And ask Unity to connect to the Unity Purchasing Foundation
        UnityPurchasing.Initialize(this, builder);

        // Play Games is activated with a default configuration, so the Social calls in Start and
        // GameOver go through it.
        PlayGamesClientConfiguration clientConfig = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(clientConfig);
        // recommended for debugging:
        PlayGamesPlatform.DebugLogEnabled = true;
        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();

    }


    #region IAP


    /// <summary>
    /// Keeps the controller and extensions for later purchases and restores; the loop only logs the
    /// products the store reports as purchasable.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        this.controller = controller;
        this.extensions = extensions;
        Debug.Log("Available items:");
        // You now have access to the full product catalog (localized titles, prices, etc.) via controller.products
        foreach (var item in controller.products.all)
        {
            if (item.availableToPurchase)
            {
                Debug.Log(string.Join(" - ",
                    new[]
                    {
                        item.metadata.localizedTitle,
                        item.metadata.localizedDescription,
                        item.metadata.isoCurrencyCode,
                        item.metadata.localizedPrice.ToString(),
                        item.metadata.localizedPriceString,
                    }));
            }
        }
    }


    /// <summary>
    /// Only logs the reason. controller stays unset, so Purchase and RestorePurchases have nothing
    /// to use.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("Billing failed to initialize!");
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                Debug.Log("No products available for purchase!");
                break;
        }
    }

    /// <summary>
    /// Content is granted before the method returns Complete, which tells Unity IAP the purchase is
    /// finished. Each delivery of a coin pack adds coins again, and IDs with no match are ignored.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
        Debug.Log("Receipt: " + e.purchasedProduct.receipt);

        // Unlock the purchased content.
        updateForTransactionWithIdentifier(e.purchasedProduct.definition.id);

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log("Purchase failed: " + i.definition.id);
        Debug.Log(p);

    }


    #endregion

    public void ShowSuite()
    {
        HeyzapAds.ShowMediationTestSuite();
    }

    public void showCrossPromo()
    {
        KetchappPromo.RequestKetchappPromo();
    }

    /// <summary>
    /// Starts the ad SDK and prefetches a rewarded ad so later IsAvailable checks can succeed.
    /// Clearing didGetBanner makes the next StartGamePlay request a banner.
    /// </summary>
    public void StartHeyzapAd()
    {
        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);

        HZIncentivizedAd.Fetch();

        didGetBanner = false;
    }


    /// <summary>
    /// The banner is shown only without the no-ads purchase, but the listener is installed either
    /// way. It sets didGetBanner on "loaded" and clears it on "error", so StartGamePlay requests
    /// again only after an error or before any banner has loaded.
    /// </summary>
    public void HeyzapAd()
    {
        //banner ad
        if (!IsNoAdsInAppPurchased())
        {


            HZBannerShowOptions showOptions = new HZBannerShowOptions();
            showOptions.Position = HZBannerShowOptions.POSITION_BOTTOM;
            showOptions.SelectedAdMobSize = HZBannerShowOptions.ADMOB_SIZE_SMART_BANNER;
            showOptions.SelectedFacebookSize = HZBannerShowOptions.FACEBOOK_SIZE_HEIGHT_50_BANNER;
            HZBannerAd.ShowWithOptions(showOptions);
        }


        HZBannerAd.AdDisplayListener bannerListener = delegate (string adState, string adTag)
        {
            if (adState == "loaded")
            {
                didGetBanner = true;
            }

            if (adState == "error")
            {
                didGetBanner = false;
            }

            if (adState == "click")
            {
            }

        };
        HZBannerAd.SetDisplayListener(bannerListener);

    }



    /// <summary>
    /// Order matters here. The rows parent must exist before DeleteAllInstantiatedRows, and
    /// RetrieveStateOfGamePlay must run before StartGamePlay, which reads ShouldGamePlayBeRestored
    /// and SavedNumberOfRows.
    /// </summary>
    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Social.localUser.Authenticate(success =>
        {
            // handle success or failure
        });

        InstantiatedRowsParent = new GameObject("InstantiatedRowsParent");
        // Resets the skip slot to the "none" sentinel before any save can run.
        rowToDeleteAfterContinue = -100;
        // Copies the share-reward colors into the tail of BallColors. With 10 colors and 2
        // rewards, BallColors[9] gets reward 1 and BallColors[8] gets reward 0, so reward colors
        // start at index BallColors.Length - ColorObtainedAfterSharing.Length.
        for (int i = 0; i < ColorObtainedAfterSharing.Length; i++)
        {
            BallColors[BallColors.Length - 1 - i] = ColorObtainedAfterSharing[ColorObtainedAfterSharing.Length - 1 - i];
        }


        // The static flag is set by DisableSplashScreen, so the fake splash shows for 2 seconds
        // only on the first Start in the process and is skipped on later scene reloads.
        if (!OnlyOnceSplashScreen)
        {
            SplashScreenFake.SetActive(true);
            Invoke("DisableSplashScreen", 2f);
        }
        else
        {
            SplashScreenFake.SetActive(false);
        }

        Debug.Log("Start initiated/ Starting heyzap");
        StartHeyzapAd();
        if (!IsNoAdsInAppPurchased() && !didShowCrossPromo)
        {
            didShowCrossPromo = true;
            showCrossPromo();
        }

        DeleteAllInstantiatedRows();

        VideoCoinObject.SetActive(false);
        YouWon20CoinsObject.SetActive(false);



        Application.targetFrameRate = 60;


        // GetInt returns 0 when the key has never been saved, so a new install starts with 0
        // coins.
        numberOfCoins = PlayerPrefs.GetInt("savedNumberOfCoins");
        GameOverScreenCoinsText.text = MainMenuCoinsText.text = GamePlayCoinsText.text = "" + numberOfCoins;

        canDeletePowerUpsNow = false;
        HelpScreen.SetActive(false);
        PauseScreen.SetActive(false);
        GameOverScreen.SetActive(false);
        MainMenu.SetActive(false);
        ShopScreen.SetActive(false);
        instance = this;

        Time.timeScale = 1f;

        FFButton.SetActive(false);
        FFLabel.SetActive(false);

        shouldLowerRows = true;

        RetrieveStateOfGamePlay();
        // Only stored values 0 and 1 change the volume; any other value leaves
        // AudioListener.volume as it is.
        if (PlayerPrefs.GetInt("SoundOff") == 0)
        {
            AudioListener.volume = 1;
        }
        else if (PlayerPrefs.GetInt("SoundOff") == 1)
        {
            AudioListener.volume = 0;
        }

        // Button art is synced only for a volume of exactly 0 or 1. The music-off lines are hidden
        // only in the "on" branch.
        if (AudioListener.volume == 0)
        {
            SoundButton.sprite = SoundOff;
            SoundButton1.sprite = SoundOff;
            SoundButton.color = Color.grey;
            SoundButton1.color = Color.grey;
        }
        else if (AudioListener.volume == 1)
        {
            SoundButton.sprite = SoundOn;
            SoundButton1.sprite = SoundOn;
            SoundButton.color = Color.white;
            SoundButton1.color = Color.white;
            MusicOffLineObj.enabled = false;
            MusicOffLineObj1.enabled = false;
        }


        if (reloadGame)
            StartGamePlay();

        else
            OpenMainMenu();


        // A score of 1 marks a fresh game, which shows the slide hint and clears the stored
        // one-continue-per-game flag.
        if (currentScore == 1)
        {

            SlideToLaunchObject.SetActive(true);
            PlayerPrefs.SetInt("rewardedVideoAdOnlyOnce", 0);

        }


    }


    #region buttonFunctions
    /// <summary>
    /// Builds the first ball and its count text, then either rebuilds the saved board or starts a
    /// new one at score 1 with a single ball. Screens are switched 0.05 seconds later by
    /// DisableHideRows.
    /// </summary>
    public void StartGamePlay()
    {

        if (didStartGame)
        {

            Debug.Log("Game already started");
            return;
        }
        didStartGame = true;


        // Requests a banner only if none has loaded yet, or if the last attempt ended in an error.
        if (!didGetBanner)
        {
            HeyzapAd();
        }
        //Cross Promo Load
        KetchappPromo.RemoveKetchappSquare();
        KetchappPromo.FetchKetchappSquare();


        FFButton.SetActive(false);
        FFLabel.SetActive(false);

        elapsedTimeSinceBallFired = 0;

        selectedColor = PlayerPrefs.GetInt("selectedColor");
        print(selectedColor);

        Arrow.SetActive(false);


        HelpScreen.SetActive(false);
        PauseScreen.SetActive(false);
        GameOverScreen.SetActive(false);
        isDead = false;
        canDeletePowerUpsNow = false;

        // -7.2 is the floor height this class uses for the resting ball in every path: start,
        // restore clamp, game over and revive.
        GameObject objBall = Instantiate(BallPrefab, Vector3.up * -7.2f, Quaternion.identity);
        objBall.transform.parent = BallsParent.transform;
        FirstBall = objBall;
        FirstBall.GetComponent<Ball>().isFirstBall = true;

        // Slot 0 must be the first ball, because launches, saves and revives read the ball
        // position from slot 0.
        InstantiatedBallsInDragAndRelease[0] = FirstBall;

        // The single shared count label rides on the first ball at offset (-0.3, 0.9). Launches
        // move it between balls and Update clamps its height.
        OnlyNumberOfTextUsed = Instantiate(NumberOfTextPrefab, Vector3.zero, Quaternion.identity);
        OnlyNumberOfTextUsed.transform.parent = FirstBall.transform;
        OnlyNumberOfTextUsed.transform.localPosition = new Vector3(-0.3f, 0.9f, 0f);




        // A cover object hides rows during setup. DisableHideRows turns it off after 0.05 seconds.
        HideRowObject.SetActive(true);
        isrowMoving = false;
        shouldLowerRows = true;


        FirstBall.GetComponent<Ball>().SetText();
        FirstBall.GetComponent<Ball>().isFirstBall = true;





        // Resets the ring index so restored rows land in slots 0..SavedNumberOfRows, matching
        // their RowData indices.
        numberOfInstantiatedRowPrefabs = 0;

        canPlayLevelUpSound = false;


        PlayThisAudio(ButtonClickSound, AudioEffectSource, 0.3f);


        // Restore path: puts the ball back at its saved position, then either rebuilds the rows
        // or, for a full board, goes straight to GameOver.
        if (ShouldGamePlayBeRestored == 1)
                {
                    FirstBall.transform.position = new Vector3(PlayerPrefs.GetFloat("BallPosX"), PlayerPrefs.GetFloat("BallPosY"), PlayerPrefs.GetFloat("BallPosZ"));
                    // Any saved height above the floor is snapped back to -7.2, so a ball saved
                    // mid-flight restarts on the floor.
                    if (FirstBall.transform.position.y > -7.2f)
                    {
                        FirstBall.transform.position = Vector3.up * -7.2f;
                    }
                    // A saved top index of 7 is treated as a lost game. The save flags are cleared
                    // before GameOver so the next launch does not restore it again.
                    if (SavedNumberOfRows == 7)
                    {
                        isDead = true;
                        SavedNumberOfRows = 0;
                        PlayerPrefs.SetInt("SavedNumberOfRows", 0);
                        PlayerPrefs.SetInt("ShouldGamePlayBeRestored", 0);
                        GameOver();
                    }

                    else
                    {
                      

                        InstantiateAccordingly();
                        instance.OnlyNumberOfTextUsed.GetComponent<TextMesh>().text = "x" + numberOfBalls.ToString();
            }





        }

        else
        {
            // Fresh game: the score and ball count reset to 1, and the first row is spawned and
            // lowered 0.1 seconds later through InstantiateAndLowerPrefabs.
            PlayerPrefs.SetInt("savedCurrentScore", 1);
            currentScore = 1;
            numberOfBalls = 1;
            Invoke("InstantiateAndLowerPrefabs", 0.1f);
            instance.OnlyNumberOfTextUsed.GetComponent<TextMesh>().text = "x" + 1.ToString();
            PlayerPrefs.SetInt("rewardedVideoAdOnlyOnce", 0);




        }

        if (currentScore == 1)
            FirstGamePlayHelp.SetActive(true);

        else
            FirstGamePlayHelp.SetActive(false);

        // High score is read from savedHighScore. IncreaseScore writes both savedHighScore and
        // highScore, but only the former is read back.
        highScore = PlayerPrefs.GetInt("savedHighScore");

        HighScoreText.text = "" + highScore;

        HighScoreTextInGameOver.text = "BEST " + highScore;
        CurrentScoreTextInGameOver.text = currentScoreText.text = "" + currentScore;

        numberOfCoins = PlayerPrefs.GetInt("savedNumberOfCoins");
        GamePlayCoinsText.text = "" + numberOfCoins;


        Invoke("DisableHideRows", 0.05f);
    }

    /// <summary>
    /// Page highlight follows the scroll: a normalized position above 0.5 marks page 2. HelpScroll
    /// applies the same rule while the user scrolls.
    /// </summary>
    public void OpenHelpScreen()
    {
        PlayThisAudio(ButtonClickSound, AudioEffectSource, 0.3f);
        MainMenu.SetActive(false);
        GamePlayScreen.SetActive(false);
        HelpScreen.SetActive(true);
        if (HowToPlayScroll.horizontalNormalizedPosition > 0.5f)
        {
            HelpPage2.color = Color.white;
            HelpPage1.color = Color.gray;
        }
        else
        {
            HelpPage1.color = Color.white;
            HelpPage2.color = Color.gray;
        }
    }

    public void CloseHelpScreen()
    {
        PlayThisAudio(ButtonClickSound, AudioEffectSource, 0.3f);
        MainMenu.SetActive(true);
        GamePlayScreen.SetActive(false);
        HelpScreen.SetActive(false);

    }

    /// <summary>
    /// Also serves as the return path from the shop, so it resets time scale to 1 and refreshes the
    /// coin text and no-ads art each time.
    /// </summary>
    public void OpenMainMenu()
    {
        //Cross Promo Remove
        KetchappPromo.RemoveKetchappSquare();
        numberOfCoins = PlayerPrefs.GetInt("savedNumberOfCoins");
        ShopIconInTitleScreen.GetComponent<Animator>().enabled = false;
        ShopIconInTitleScreen.SetActive(true);
        // The shop icon animates only when the player holds at least 200 coins and unlock-all has
        // not been bought. Otherwise the animator stays off.
        if (numberOfCoins >= 200 && !IsUnlockAllInAppPurchased())
        {
            ShopIconInTitleScreen.GetComponent<Animator>().enabled = true;
        }
        ShopIconInTitleScreen.SetActive(true);
        // Resets rotation and scale so that turning the animator off does not leave the icon in a
        // mid-animation pose.
        ShopIconInTitleScreen.transform.eulerAngles = Vector3.zero;
        ShopIconInTitleScreen.transform.localScale = Vector3.one;

        ShopScreen.SetActive(false);



        MainMenuCoinsText.text = "" + numberOfCoins;


        Time.timeScale = 1f;

        SetNoAdsButtons();

        // OnlyOnceSplashScreen is still false during the first Start, so the automatic menu open
        // at launch is silent; later opens play the click.
        if (OnlyOnceSplashScreen)
            PlayThisAudio(ButtonClickSound, AudioEffectSource, 0.3f);
        GamePlayBG.SetActive(false);
        GamePlayEnvironment.SetActive(false);
        MainMenu.SetActive(true);

    }

    /// <summary>
    /// Removes the banner and promo square, reinitializes each ShopSet, scrolls to the start, then
    /// marks the selected color either in a ShopSet or in one of the share-reward slots.
    /// </summary>
    public void OpenShopScreen()
    {
        HZBannerAd.Destroy();
        KetchappPromo.RemoveKetchappSquare();

        FFButton.SetActive(false);
        FFLabel.SetActive(false);

        for (int i = 0; i < ShopSets.Length; i++)
        {
            ShopSets[i].GetComponent<ShopSet>().Start();
        }
        ShopScroll.horizontalNormalizedPosition = 1;
        ShopScroll.verticalNormalizedPosition = 1f;
        ResetSelectedInShopScreen();
        selectedColor = PlayerPrefs.GetInt("selectedColor");
        // Values at or beyond ShopSets.Length refer to share-reward colors, which are handled by
        // the checks below.
        if (selectedColor < ShopSets.Length)
        {
            ShopSets[selectedColor].GetComponent<ShopSet>().Selected.enabled = true;
        }

        // With 10 BallColors and 2 reward colors, a selection of 8 is the first share reward and 9
        // is the second.
        if (selectedColor == BallColors.Length - ColorObtainedAfterSharing.Length)
        {
            SetSelectedColorAfterShare(0);
            DisableThis(KetchappFacebookObject);
            SelectedInShare[0].SetActive(true);

            BallInShare[0].SetActive(true);
        }

        if (selectedColor == BallColors.Length - ColorObtainedAfterSharing.Length + 1)
        {
            SetSelectedColorAfterShare(1);
            DisableThis(KetchappTwitterObject);
            SelectedInShare[1].SetActive(true);

            BallInShare[1].SetActive(true);



        }

        numberOfCoins = PlayerPrefs.GetInt("savedNumberOfCoins");
        ShopScreen.SetActive(true);
        PlayThisAudio(ButtonClickSound, AudioEffectSource, 0.3f);
        ShopScreenNumberOfCoinsText.text = MainMenuCoinsText.text = "" + numberOfCoins;
        MainMenu.SetActive(false);


        // Share flags decide whether each share button is still offered or its reward ball is
        // shown as owned.
        if (PlayerPrefs.GetInt("isKetchappFBShared") == 1)
        {
            DisableThis(KetchappFacebookObject);
            BallInShare[0].SetActive(true);
        }
        else
        {
            EnableThis(KetchappFacebookObject);
            BallInShare[0].SetActive(false);
            SelectedInShare[0].SetActive(false);
        }

        if (PlayerPrefs.GetInt("isKetchappTWITTERShared") == 1)
        {
            DisableThis(KetchappTwitterObject);
            BallInShare[1].SetActive(true);
        }
        else
        {
            EnableThis(KetchappTwitterObject);
            BallInShare[1].SetActive(false);
            SelectedInShare[1].SetActive(false);
        }

        // Re-destroys any banner once per second while the shop stays open. CheckAndDestroyAd
        // cancels itself when the shop is no longer active.
        InvokeRepeating("CheckAndDestroyAd", 1f, 1f);
    }


    /// <summary>
    /// Stops the banner-removal loop and shows the banner again unless no-ads has been bought.
    /// </summary>
    public void CloseShopScreen()
    {
        ShopScreen.SetActive(false);

        OpenMainMenu();

        CancelInvoke("CheckAndDestroyAd");
        if (!IsNoAdsInAppPurchased())
        {
            //banner ad
            HZBannerShowOptions showOptions = new HZBannerShowOptions();
            showOptions.Position = HZBannerShowOptions.POSITION_BOTTOM;
            showOptions.SelectedAdMobSize = HZBannerShowOptions.ADMOB_SIZE_SMART_BANNER;
            showOptions.SelectedFacebookSize = HZBannerShowOptions.FACEBOOK_SIZE_HEIGHT_50_BANNER;
            HZBannerAd.ShowWithOptions(showOptions);
        }

    }

    /// <summary>
    /// Product IDs with no match are ignored, so a new product needs a branch here as well as a
    /// registration in Awake.
    /// </summary>
    public void updateForTransactionWithIdentifier(string productIdentifier)
    {

        if (productIdentifier == noAdsIdentifier)
            NoAds();

        else if (productIdentifier == coins200Identifier)
            Inapp200();

        else if (productIdentifier == coins500Identifier)
            Inapp500();

        else if (productIdentifier == coins900Identifier)
            Inapp900();
    }

    #region PlayGames
    //Google Play Games
    public void LeaderBoard()
    {

        PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardID);
    }
    void OnPlayerConnected()
    {
        Debug.Log("Player Connected");
    }

    void OnPlayerDisconnected()
    {
        Debug.Log("Player Disconnected");
    }
    #endregion
    #region IAP Functions
    /// <summary>
    /// Uses the Apple-specific extension. Any restored purchases arrive through ProcessPurchase,
    /// and the callback only reports whether the restore process itself ran.
    /// </summary>
    public void RestorePurchases()
    {
        // Fetch the Apple store-specific subsystem.
        var apple = extensions.GetExtension<IAppleExtensions>();
        // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
        // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
        apple.RestoreTransactions((result) =>
        {
            if (result)
            {
                Debug.Log("--- Restore completed ---");
                // This does not mean anything was restored,
                // merely that the restoration process succeeded.
            }
            else
            {
                Debug.Log("--- Restore purchases failed ---");
                // Restoration failed.

            }
        });
    }


    /// <summary>
    /// Maps button names to product IDs. No-ads is skipped once the PlayerPrefs flag is set, and
    /// unknown names do nothing.
    /// </summary>
    public void Purchase(string productName)
    {
        Debug.Log("Did tap on purchase : " + productName);


        if (productName == "noads")
        {
            if (PlayerPrefs.GetInt("NoAdsInAppBought") != 0)
            {
                Debug.Log("No ads already purchased");
                return;
            }
            controller.InitiatePurchase(noAdsIdentifier);
        }

        else if (productName == "coin200")
        {
            controller.InitiatePurchase(coins200Identifier);
        }
        else if (productName == "coin500")
        {
            controller.InitiatePurchase(coins500Identifier);
        }
        else if (productName == "coin900")
        {
            controller.InitiatePurchase(coins900Identifier);
        }

    }

    public void Inapp200()
    {
        Debug.Log("Purchase 200 coins");
        IncreaseCoins(200);

    }

    public void Inapp500()
    {
        Debug.Log("Purchase 500 coins");
        IncreaseCoins(500);

    }

    public void Inapp900()
    {
        Debug.Log("Purchase 900 coins");
        IncreaseCoins(900);

    }


    /// <summary>
    /// The new total is stored at once and the display is then animated. With 150 coins and +200,
    /// PlayerPrefs holds 350 immediately while the text counts up from 151.
    /// </summary>
    public void IncreaseCoins(int increaseBynumberOfCoins)
    {
        GameManager.instance.CoinIncreaseCounter.Play();
        numberOfCoins = PlayerPrefs.GetInt("savedNumberOfCoins");
        tempNumberOfCoins = numberOfCoins;
        PlayerPrefs.SetInt("savedNumberOfCoins", numberOfCoins + increaseBynumberOfCoins);
        numberOfCoins = PlayerPrefs.GetInt("savedNumberOfCoins");
        allowIncreaseCoinsAnim = true;
        GameManager.instance.StartCoroutine(IncreaseCoinsAnim(increaseBynumberOfCoins));
    }

    /// <summary>
    /// The first 20 steps wait 0.05 seconds each; past 20 the loop no longer yields, so the rest of
    /// the count finishes within the same frame. For +200 that means about one second of ticking,
    /// then a jump to the final value.
    /// </summary>
    public IEnumerator IncreaseCoinsAnim(int value)
    {
        while (tempValue < value && allowIncreaseCoinsAnim)
        {
            tempValue++;
            GameOverScreenCoinsText.text = ShopScreenNumberOfCoinsText.text = MainMenuCoinsText.text = GamePlayCoinsText.text = "" + (tempNumberOfCoins + tempValue);
            if (tempValue <= 20)
                yield return new WaitForSeconds(0.05f);
        }
        // Finishes by syncing every coin label with the stored balance, so the display always ends
        // on the saved value.
        yield return null;
        numberOfCoins = PlayerPrefs.GetInt("savedNumberOfCoins");
        Debug.Log("Change coins test : " + numberOfCoins);
        GameOverScreenCoinsText.text = ShopScreenNumberOfCoinsText.text = MainMenuCoinsText.text = GamePlayCoinsText.text = "" + numberOfCoins;
        tempValue = 0;
        allowIncreaseCoinsAnim = false;
    }


    /// <summary>
    /// Single in-game coin pickup, written to PlayerPrefs immediately so it is kept even if the run
    /// is lost.
    /// </summary>
    public void IncreaseNumberOfCoins()
    {

        numberOfCoins++;
        PlayerPrefs.SetInt("savedNumberOfCoins", numberOfCoins);

        numberOfCoins = PlayerPrefs.GetInt("savedNumberOfCoins");



        PlayThisAudio(CoinCollect, NumberOfCoinsBallPlusAudioSource, 0.25f);
        GamePlayCoinsText.text = "" + numberOfCoins;
    }


    /// <summary>
    /// Adds 20 coins only when the rewarded ad reports completion. If no ad is available, the
    /// listener is set but nothing is shown.
    /// </summary>
    public void GetCoinsByWatchingAVideo()
    {
        HZIncentivizedAd.AdDisplayListener listener = delegate (string adState, string adTag)
        {
            if (adState.Equals("incentivized_result_complete"))
            {
                IncreaseCoins(20);
            }
            if (adState.Equals("incentivized_result_incomplete"))
            {
            }
        };

        HZIncentivizedAd.SetDisplayListener(listener);

        if (HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Show();
        }

    }

    /// <summary>
    /// Without the no-ads purchase, the game sources are muted during a rewarded ad and revived on
    /// completion; with it, play continues immediately.
    /// </summary>
    public void OneMoreChanceRewardedVideo()
    {
        if (!IsNoAdsInAppPurchased())
        {
            HZIncentivizedAd.AdDisplayListener listener = delegate (string adState, string adTag)
            {
                // Only the volume restore on this line depends on "hide" or "failed". The
                // TimerOneMoreChance line below runs for every ad event.
                if (adState.Equals("hide") || adState.Equals("failed"))
                    AudioEffectSource.volume = CoinIncreaseCounter.volume = SpreadBallAudioEffectSource.volume = NumberOfCoinsBallPlusAudioSource.volume = LaserAudioEffectSource.volume = BallHitAudioEffectSource.volume = 1f;
                TimerOneMoreChance.volume = 0;
                // A completed ad revives the player and resets the interstitial counter, so the
                // next interstitial waits two more game overs.
                if (adState.Equals("incentivized_result_complete"))
                {
                    ContinueGamePlayAfterDeath();
                    NumberOfTimesGamePlayedCountForInterstitialAD = 0;
                }
                if (adState.Equals("incentivized_result_incomplete"))
                {
                }
            };
            HZIncentivizedAd.SetDisplayListener(listener);


            if (HZIncentivizedAd.IsAvailable())
            {
                AudioEffectSource.volume = CoinIncreaseCounter.volume = TimerOneMoreChance.volume = SpreadBallAudioEffectSource.volume = NumberOfCoinsBallPlusAudioSource.volume = LaserAudioEffectSource.volume = BallHitAudioEffectSource.volume = 0f;
                HZIncentivizedAd.Show();
            }

        }

        else
        {
            Debug.Log("no ads / continue game");
            ContinueGamePlayAfterDeath();
        }


    }
    #endregion

    public void DisableAlertYouLoseObject()
    {
        AlertYouLoseObject.SetActive(false);
    }
    /// <summary>
    /// Spawns numberOfBalls - 1 extra balls, one every waitTime, filling slots from the highest
    /// index down to 1. With 4 balls, slots 3, 2 and 1 are filled and the label reads x3, x2, x1
    /// before it is cleared; slot 0 stays the first ball.
    /// </summary>
    public IEnumerator InstantiateAndGiveforceInDirection(Vector2 dir, float waitTime, Vector3 startPositionForBallPrefab)
    {

        // A launch made while the slide hint is still visible shows the lose alert for 2 seconds.
        if (SlideToLaunchObject.activeInHierarchy)
        {
            AlertYouLoseObject.SetActive(true);
            Invoke("DisableAlertYouLoseObject", 2f);
        }
        SlideToLaunchObject.SetActive(false);
        instance.canShowPickUpBallTextValue = false;
        FirstGamePlayHelp.SetActive(false);

        // Counts down the balls still to spawn, starting one below the total because the first
        // ball is already in play.
        tempNumberOfBalls = instance.numberOfBalls - 1;


        instance.InstantiatedBallsInDragAndRelease[0] = instance.FirstBall;

        while (tempNumberOfBalls > 0)
        {
            yield return new WaitForSeconds(waitTime);
            instance.OnlyNumberOfTextUsed.GetComponent<TextMesh>().text = "x" + tempNumberOfBalls.ToString();
            if (instance.InstantiatedBallsInDragAndRelease[tempNumberOfBalls] != null && !instance.InstantiatedBallsInDragAndRelease[tempNumberOfBalls].GetComponent<Ball>().isFirstBall)
            {
                // The shared label is detached before its parent ball is destroyed; otherwise it
                // would be destroyed along with the ball as a child.
                if (instance.OnlyNumberOfTextUsed.transform.parent != instance.InstantiatedBallsInDragAndRelease[tempNumberOfBalls].transform)
                {
                    Destroy(instance.InstantiatedBallsInDragAndRelease[tempNumberOfBalls]);
                }
                else
                {
                    instance.OnlyNumberOfTextUsed.transform.parent = null;
                    Destroy(instance.InstantiatedBallsInDragAndRelease[tempNumberOfBalls]);
                }

            }
            GameObject temp = Instantiate(instance.BallPrefab, startPositionForBallPrefab, Quaternion.identity);
            temp.transform.parent = BallsParent.transform;
            temp.name = "" + temp.name + " " + tempNumberOfBalls.ToString();
            instance.InstantiatedBallsInDragAndRelease[tempNumberOfBalls] = temp;
            instance.InstantiatedBallsInDragAndRelease[tempNumberOfBalls].GetComponent<Ball>().ApplyForce(dir);
            instance.InstantiatedBallsInDragAndRelease[tempNumberOfBalls].GetComponent<Ball>().PositionInArray = tempNumberOfBalls;

            tempNumberOfBalls--;

        }
        // After the last spawn, the label is blanked and reattached to the first ball at its
        // standard offset.
        yield return null;
        instance.OnlyNumberOfTextUsed.GetComponent<TextMesh>().text = "";
        instance.OnlyNumberOfTextUsed.transform.parent = instance.FirstBall.transform;
        instance.OnlyNumberOfTextUsed.transform.localPosition = new Vector3(-0.3f, 0.9f, 0);
    }


    /// <summary>
    /// Floats the text up at 1.1 units per second and fades its alpha by 1 per second until it
    /// reaches y -4.7. It then clears PickUpballActive and destroys the text.
    /// </summary>
    public IEnumerator CollectedBallsText(GameObject tempText)
    {
        yield return new WaitForSeconds(0.001f);
        isCollectedBallCoroutineRunning = true;
        if (tempText != null)
        {
            if (isCollectedBallCoroutineRunning)
            {
                yield return new WaitForSeconds(0.001f);
                while (tempText.transform.position.y < -4.7f)
                {
                    float alpha = Mathf.MoveTowards(tempText.GetComponent<TextMesh>().color.a, 0f, 1f * Time.deltaTime);
                    tempText.GetComponent<TextMesh>().color = new Color(tempText.GetComponent<TextMesh>().color.r, tempText.GetComponent<TextMesh>().color.g, tempText.GetComponent<TextMesh>().color.b, alpha);
                    tempText.transform.position += Vector3.up * 1.1f * Time.deltaTime;
                    yield return null;
                }
                yield return null;
            }

        }
        instance.PickUpballActive = false;
        isCollectedBallCoroutineRunning = false;

        if (tempText != null)
            Destroy(tempText);

    }

    public void DisableHideRows()
    {
        MainMenu.SetActive(false);
        GamePlayScreen.SetActive(true);
        GamePlayBG.SetActive(true);
        GamePlayEnvironment.SetActive(true);

        HideRowObject.SetActive(false);

    }


    /// <summary>
    /// Writes into the current ring slot, replacing the stored reference, then advances and wraps.
    /// With 8 slots, the write after slot 7 goes to slot 0. The slot number is appended to the
    /// object name.
    /// </summary>
    public void InstantiateAtInitialPosition()
    {

        InstantiatedRowPrefabs[numberOfInstantiatedRowPrefabs] = Instantiate(RowPrefab, InitialPosition, Quaternion.identity);
        InstantiatedRowPrefabs[numberOfInstantiatedRowPrefabs].transform.SetParent(InstantiatedRowsParent.transform);
        InstantiatedRowPrefabs[numberOfInstantiatedRowPrefabs].name = "" + InstantiatedRowPrefabs[numberOfInstantiatedRowPrefabs].name + " : " + numberOfInstantiatedRowPrefabs;
        InstantiatedRowPrefabs[numberOfInstantiatedRowPrefabs].SetActive(true);
        numberOfInstantiatedRowPrefabs++;

        if (numberOfInstantiatedRowPrefabs == InstantiatedRowPrefabs.Length)
            numberOfInstantiatedRowPrefabs = 0;

    }

    /// <summary>
    /// The flag is cleared right after the coroutine starts. The coroutine waits 0.5 seconds and
    /// moves the row only if nothing set the flag in between; it never changes
    /// currentYPositionNumber.
    /// </summary>
    public void CheckAndMoveToYPosition(GameObject obj)
    {
        if (obj != null)
        {
            StartCoroutine(CheckAndMoveToNextYPosition(obj));
            obj.GetComponent<Row>().isMovingDownNow = false;
        }
    }
    private IEnumerator CheckAndMoveToNextYPosition(GameObject rowObject)
    {
        yield return new WaitForSeconds(0.5f);
        if (rowObject != null)
        {
            if (!rowObject.GetComponent<Row>().isMovingDownNow)
            {
                yield return null;
                rowObject.GetComponent<Row>().isMovingDownNow = true;
            }
            else
            {
                yield break;
            }
        }



        if (rowObject != null)
        {
            if (rowObject.GetComponent<Row>().isMovingDownNow)
            {
                yield return new WaitForSeconds(0.001f);
                if (rowObject.GetComponent<Row>().currentYPositionNumber + 1 < yPositions.Length)
                {
                    float targetYpos = yPositions[rowObject.GetComponent<Row>().currentYPositionNumber + 1];

                    while (rowObject.transform.position.y != targetYpos)
                    {
                        rowObject.GetComponent<Row>().isMovingDownNow = true;
                        rowObject.transform.position = Vector3.MoveTowards(rowObject.transform.position, new Vector3(rowObject.transform.position.x, targetYpos, rowObject.transform.position.z), targetSpeed * Time.deltaTime);
                        yield return null;
                    }
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// Starts a MoveToNextYPosition coroutine for every slot, null ones included, and handles the
    /// bookkeeping: screenshot, level-up sound, re-enabling drag input and the pickup state.
    /// </summary>
    public void LowerAllRowPrefabs()
    {
        takeScreenshot = false;
        isrowMoving = false;
        numberOfRowsToWait = 0;
        Debug.Log("InstantiatedRowPrefabs.Length: " + InstantiatedRowPrefabs.Length);
        for (int i = 0; i < InstantiatedRowPrefabs.Length; i++)
        {
            if (InstantiatedRowPrefabs[i] != null)
            {
                // A row already at the second-to-last slot is about to reach the bottom, so the
                // board is captured 0.6 seconds later for sharing.
                if (InstantiatedRowPrefabs[i].activeInHierarchy && InstantiatedRowPrefabs[i].GetComponent<Row>().currentYPositionNumber == yPositions.Length - 2)
                {
                    print("ok");
                    takeScreenshot = true;
                }
                numberOfRowsToWait++;
            }

            isrowMoving = true;



            StartCoroutine(MoveToNextYPosition(InstantiatedRowPrefabs[i], i));
        }
        if (takeScreenshot)
        {
            Invoke("ScreenshotWithDelay", 0.6f);
        }

        // canPlayLevelUpSound is false on the first lowering after StartGamePlay, so the opening
        // row drops silently.
        if (currentScore > 1 && canPlayLevelUpSound)
            PlayThisAudio(LevelUpSound, NumberOfCoinsBallPlusAudioSource, 0.7f);

        canPlayLevelUpSound = true;
        ReloadingSavedRows = false;
        Debug.Log("Did lower prefab");
        instance.OnlyNumberOfTextUsed.SetActive(true);
        instance.canShowPickUpBallTextValue = true;
        instance.nowPickUpBallMovesToMainBall = true;
        instance.canDragAndRelease = true;
        instance.PickUpballActive = false;
        instance.nowPickUpBallMovesToMainBall = true;

        // Cancelling first leaves at most one delayedPickupUpdate pending, however quickly
        // lowerings follow one another.
        CancelInvoke("delayedPickupUpdate");
        Invoke("delayedPickupUpdate", 0.2f);
    }



    void delayedPickupUpdate()
    {
        if (instance.FirstBall.GetComponent<Ball>().isFirstBall && instance.canDragAndRelease && instance.PickUpballActive)
        {
            instance.PickUpballActive = false;
        }
    }

    /// <summary>
    /// In restore mode the row moves at speed 1000 without the 0.25-second wait. Afterwards it
    /// advances the row's slot, ends the game if the row reached the last slot with live blocks,
    /// and destroys rows below -6.
    /// </summary>
    private IEnumerator MoveToNextYPosition(GameObject rowObject, int row)
    {
        if (ShouldGamePlayBeRestored == 1)
        {
            targetSpeed = 1000f;
        }
        else
        {
            yield return new WaitForSeconds(0.25f);
        }
        isrowMoving = true;
        if (rowObject != null)
        {
            if (isrowMoving)
            {
                rowObject.GetComponent<Row>().isMovingDownNow = true;

                yield return new WaitForSeconds(0.001f);
                if (rowObject.GetComponent<Row>().currentYPositionNumber + 1 < yPositions.Length)
                {
                    float targetYpos = yPositions[rowObject.GetComponent<Row>().currentYPositionNumber + 1];
                    if (rowObject != null)
                    {
                        // Exits only on exact equality. MoveTowards returns the target exactly
                        // once it is within one step, so the loop ends.
                        while (rowObject.transform.position.y != targetYpos)
                        {
                            rowObject.GetComponent<Row>().isMovingDownNow = true;
                            rowObject.transform.position = Vector3.MoveTowards(rowObject.transform.position, new Vector3(rowObject.transform.position.x, targetYpos, rowObject.transform.position.z), targetSpeed * Time.deltaTime);
                            yield return null;
                        }
                    }
                }
                yield return null;
            }
        }
        if (rowObject != null)
        {
            // Incremented after every call, whether or not the row moved.
            rowObject.GetComponent<Row>().currentYPositionNumber++;
            if (rowObject.GetComponent<Row>().currentYPositionNumber == yPositions.Length - 1)
            {
                tempObjectCount = 0;
                // Counts untagged cells whose SpriteColor object is active. Any such cell at the
                // last slot means game over.
                for (int i = 0; i < rowObject.GetComponent<Row>().InstantiatedObjectsInRow.Length; i++)
                {
                    if (rowObject.GetComponent<Row>().InstantiatedObjectsInRow[i] != null)
                    {
                        if (rowObject.GetComponent<Row>().InstantiatedObjectsInRow[i].tag == "Untagged")
                        {
                            if (rowObject.GetComponent<Row>().InstantiatedObjectsInRow[i].GetComponent<Row>().SpriteColor.gameObject.activeInHierarchy)
                                tempObjectCount++;
                        }
                    }
                }
                if (tempObjectCount > 0)
                {
                    GameOver();
                }

                if (rowObject.transform.position.y < -6f)
                {
                    int rowNumber = 0;
                    for (int i = 0; i < InstantiatedRowPrefabs.Length; i++)
                    {
                        if (rowObject == InstantiatedRowPrefabs[i])
                        {
                            rowNumber = i;
                            break;
                        }
                    }

                    // Records the slot after the fallen row, wrapping at the end. With 8 slots, a
                    // fallen row at slot 3 gives 4 and one at slot 7 gives 0.
                    rowNumber++;

                    if (rowNumber > InstantiatedRowPrefabs.Length - 1)
                    {
                        rowNumber = 0;
                    }

                    DisableThisRowAfterRevive = rowNumber;
                    Destroy(rowObject);
                }
            }

            // Destroy takes effect at the end of the frame, so a row destroyed above can still be
            // read on the following lines during this frame.
            if (rowObject != null)
            {
                float targetYpos = yPositions[rowObject.GetComponent<Row>().currentYPositionNumber];
                if (rowObject.transform.position.y == targetYpos)
                {
                    isrowMoving = false;
                }
            }
            rowObject.GetComponent<Row>().isMovingDownNow = false;
            rowObject.GetComponent<Row>().CheckAndSetPosition();
        }
        GetComponent<Camera>().enabled = true;
        ShouldGamePlayBeRestored = 0;
        // The coroutine for index numberOfRowsToWait - 1 re-arms lowering and saves the board, so
        // a save follows each full lowering.
        if (row == numberOfRowsToWait - 1)
        {
            shouldLowerRows = true;
            SaveStateOfGamePlay();
        }
    }
    /// <summary>
    /// Counts timer down to below zero while draining the fill. It then hides the button and shows
    /// Icons, the same result as declining to continue.
    /// </summary>
    private IEnumerator FillImageTimer(Image image, float timer)
    {
        while (timer >= 0)
        {
            timer -= Time.deltaTime;
            image.fillAmount -= (1 / fillImageTmer) * Time.deltaTime;
            yield return null;
        }
        image.gameObject.SetActive(false);
        Icons.SetActive(true);
    }


    /// <summary>
    /// Clears the restore flag first, so quitting after death does not bring back a lost board. It
    /// then counts the game over, reports the score, decides on ads and shows the game-over screen.
    /// </summary>
    public void GameOver()
    {
        PlayerPrefs.SetInt("ShouldGamePlayBeRestored", 0);
        ContinuePlaying.SetActive(false);
        GetOneMoreChance.SetActive(false);
        Icons.SetActive(false);

        SetNoAdsButtons();
        NumberOfTimesGamePlayedCountForInterstitialAD++;
        NumberOfTimesGamePlayedCountForKetchappAD++;

        Social.ReportScore(currentScore, leaderboardID, success =>
        {
            if (success)
            {
                Log("Score saved");
            }
            // handle success or failure
        });

        // A flag set on a promo game over makes the next game over fetch a fresh square.
        if (PlayerPrefs.GetInt("ShouldFetchCrossPromo") == 1)
        {
            KetchappPromo.FetchKetchappSquare();
            PlayerPrefs.SetInt("ShouldFetchCrossPromo", 0);
        }
        if (NumberOfTimesGamePlayedCountForKetchappAD != 0 && NumberOfTimesGamePlayedCountForKetchappAD % 3 == 0)
        {
            if (!IsNoAdsInAppPurchased())
            {
                KetchappPromo.ShowKetchappSquare(20f, 60f);
            }
               
            PlayerPrefs.SetInt("ShouldFetchCrossPromo", 1);

        }


        // The interstitial runs on even counts. Count 1 goes straight to the continue screen;
        // count 2 shows the ad, and the continue screen appears on hide, failure or fetch failure.
        if (NumberOfTimesGamePlayedCountForInterstitialAD != 0 && NumberOfTimesGamePlayedCountForInterstitialAD % 2 == 0 && !IsNoAdsInAppPurchased())
        {
            ShowHeyzapInterstitialAD();

            VideoCoinObject.SetActive(true);
        }
        else
        {

            ShowContinueGameOverScreen();
            VideoCoinObject.SetActive(false);
        }

        isDead = true;

        AudioEffectSource.PlayOneShot(GameOverSound, 1f);

        GameOverScreen.SetActive(true);
        numberOfCoins = PlayerPrefs.GetInt("savedNumberOfCoins");
        GameOverScreenCoinsText.text = "" + numberOfCoins;

        // Drops the ball to the floor so a revive or a later save starts from there.
        FirstBall.transform.position = new Vector3(FirstBall.transform.position.x, -7.2f, FirstBall.transform.position.z);
    }

    /// <summary>
    /// Offers one continue per game through a stored flag. Random.Range(0, 10) returns 0–9, so
    /// values 6–9 (4 in 10) pick GetOneMoreChance and 0–5 (6 in 10) pick ContinuePlaying.
    /// </summary>
    public void ShowContinueGameOverScreen()
    {
        if (PlayerPrefs.GetInt("rewardedVideoAdOnlyOnce") == 0)
        {
            Log("rewardedVideoAdOnlyOnce == 0");
            // first time only
            TimerOneMoreChance.PlayDelayed(0.5f);
            if (UnityEngine.Random.Range(0, 10) > 5)
            {

                GetOneMoreChance.SetActive(true);
                GetOneMoreChance.GetComponent<Image>().fillAmount = 1f;
                StartCoroutine(FillImageTimer(GetOneMoreChance.GetComponent<Image>(), fillImageTmer));

            }
            else
            {

                ContinuePlaying.SetActive(true);
                ContinuePlaying.GetComponent<Image>().fillAmount = 1f;
                StartCoroutine(FillImageTimer(ContinuePlaying.GetComponent<Image>(), fillImageTmer));
            }

            PlayerPrefs.SetInt("rewardedVideoAdOnlyOnce", 1);
        }
        else
        {
            Icons.SetActive(true);

            Log(" showing interstitial add case rewardedVideoAdOnlyOnce != 0");

        }

    }
    /// <summary>
    /// Show is called before the listener is set. The continue screen is reached through the hide,
    /// failed and fetch_failed events.
    /// </summary>
    public void ShowHeyzapInterstitialAD()
    {
        if (!IsNoAdsInAppPurchased())
        {
            Log("no ads not purchased, showing interstitial");
            HZInterstitialAd.Show();
            HZInterstitialAd.AdDisplayListener listener = delegate (
            string adState, string adTag)
            {
                if (adState.Equals("show"))
                {
                    // ad displayed
                }
                if (adState.Equals("hide"))
                {
                    ShowContinueGameOverScreen();

                    VideoCoinObject.SetActive(false);
                    //ad closed
                }
                if (adState.Equals("click"))
                {
                    // ad clicked
                }
                if (adState.Equals("failed"))
                {
                    // ad show failed
                    ShowContinueGameOverScreen();

                    VideoCoinObject.SetActive(false);
                }
                if (adState.Equals("available"))
                {
                    // another interstitial is available
                }
                if (adState.Equals("fetch_failed"))
                {
                    // attempt to fetch another interstitial failed
                    ShowContinueGameOverScreen();

                    VideoCoinObject.SetActive(false);
                }
                if (adState.Equals("audio_starting"))
                {
                    // video interstitial needs to mute your app's audio, prepare to mute here
                }
                if (adState.Equals("audio_finished"))
                {
                    // video interstitial has finished, un-mute your app's audio here
                }
            };
            HZInterstitialAd.SetDisplayListener(listener);


        }
    }

    /// <summary>
    /// While dead this does nothing. A call that arrives while lowering is disarmed spawns nothing
    /// and only re-arms, so the next call spawns.
    /// </summary>
    public void InstantiateAndLowerPrefabs()
    {
        if (!isDead)
        {
            if (shouldLowerRows)
            {
                shouldLowerRows = false;
                InstantiateAtInitialPosition();
                LowerAllRowPrefabs();
            }
            else
            {
                shouldLowerRows = true;
            }
        }
    }

    /// <summary>
    /// Ties also update the high score. The score rises before the row spawns, so the spawned row
    /// belongs to the new score.
    /// </summary>
    public void IncreaseScore()
    {
        currentScore++;
        CurrentScoreTextInGameOver.text = currentScoreText.text = "" + currentScore;
        if (currentScore >= highScore)
        {
            highScore = currentScore;
            PlayerPrefs.SetInt("highScore", highScore);
            PlayerPrefs.SetInt("savedHighScore", highScore);
            HighScoreText.text = "" + highScore;
            HighScoreTextInGameOver.text = "BEST " + highScore;
        }

        //Instantiate and lower block pattern
        InstantiateAndLowerPrefabs();


    }

    public void IncreaseBallCount()
    {
        numberOfBalls++;
        collectedNumberOfPickUpBalls++;

        PlayThisAudio(BallPlusSound, NumberOfCoinsBallPlusAudioSource, 1f);
    }

    /// <summary>
    /// Divides the drag value by 500 and clamps it to 0–0.6, then spaces the dots at 0.3 + value. A
    /// value of 150 gives 0.3, so dot i sits at x = -2.25 - 0.6i. Scale becomes 0.3 + previous ×
    /// value, which settles at 0.3 / (1 - value), about 0.43 for 0.3.
    /// </summary>
    public void SetPathInArrow(float value)
    {
        // Runs only at normal speed, so the aim path stays frozen while paused or fast-forwarded.
        if (Time.timeScale == 1f)
        {
            value /= 500f;
            value = Mathf.Clamp(value, 0, 0.6f);
            PathInArrow[0].transform.localPosition = Vector3.left * 2.25f;

            for (int i = 1; i < PathInArrow.Length; i++)
            {

                PathInArrow[i].transform.localPosition = new Vector3(PathInArrow[i - 1].transform.localPosition.x - 0.3f - value, PathInArrow[i].transform.localPosition.y, PathInArrow[i].transform.localPosition.z);

            }

            for (int i = 0; i < PathInArrow.Length; i++)
            {
                PathInArrow[i].transform.localScale = Vector3.one * 0.3f + (PathInArrow[i].transform.localScale * value);
            }
        }
    }

    void OnApplicationQuit()
    {
        DeleteAllInstantiatedRows();
    }

    public void HelpScroll()
    {
        if (HowToPlayScroll.horizontalNormalizedPosition > 0.5f)
        {
            HelpPage2.color = Color.white;
            HelpPage1.color = Color.gray;
        }
        else
        {
            HelpPage1.color = Color.white;
            HelpPage2.color = Color.gray;
        }
    }
    /// <summary>
    /// Keeps the count label at or below -6 by snapping it to -6.3 and blanking its text. Escape
    /// closes the shop, quits from the menu, or otherwise reloads unless a restore is running.
    /// Holding R reloads on every frame it is down.
    /// </summary>
    void Update()
    {
        if (OnlyNumberOfTextUsed != null)
        {
            if (OnlyNumberOfTextUsed.transform.position.y > -6f)
            {
                OnlyNumberOfTextUsed.transform.position = new Vector3(OnlyNumberOfTextUsed.transform.position.x, -6.3f, OnlyNumberOfTextUsed.transform.position.z);
                if (OnlyNumberOfTextUsed.GetComponent<TextMesh>().text != "")
                {
                    OnlyNumberOfTextUsed.GetComponent<TextMesh>().text = "";
                }
            }
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (ShopScreen.activeInHierarchy)
                CloseShopScreen();
            else if (MainMenu.activeInHierarchy)
                Application.Quit();
            else if (ShouldGamePlayBeRestored == 0)
                ReloadLevel();
        }
        if (Input.GetKey(KeyCode.R))
        {
            ReloadLevel();
        }
    }

    /// <summary>
    /// Clears the save and sets reloadGame, so the reloaded scene starts a new game without passing
    /// through the menu.
    /// </summary>
    public void ReloadGamePlay()
    {
        //Cross Promo Remove
        KetchappPromo.RemoveKetchappSquare();

        reloadGame = true;
        ClearSavedGameState();
        DeleteAllInstantiatedRows();
        SceneManager.LoadScene(0);

    }

    /// <summary>
    /// Saves the board when alive, or drops the save when dead, then reloads the scene into the
    /// main menu because reloadGame is false.
    /// </summary>
    public void ReloadLevel()
    {
        reloadGame = false;
        if (!isDead)
            SaveStateOfGamePlay();
        else
            ClearSavedGameState();
        SceneManager.LoadScene(0);
    }


    /// <summary>
    /// Any call clears didStartGame. Pausing sets time scale to 0, which also stops WaitForSeconds
    /// coroutines and blocks saves until play resumes.
    /// </summary>
    public void TogglePauseAndPlay()
    {
        didStartGame = false;
        PlayThisAudio(ButtonClickSound, AudioEffectSource, 0.3f);
        if (Time.timeScale != 0f)
        {
            GamePlayScreen.SetActive(false);
            PauseScreen.SetActive(true);


            Time.timeScale = 0f;
        }
        else if (Time.timeScale == 0f)
        {
            Time.timeScale = 1f;
            GamePlayScreen.SetActive(true);

            PauseScreen.SetActive(false);

        }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays fixed during the loop and
    /// every child is reached.
    /// </summary>
    public void DeleteAllInstantiatedRows()
    {

        if (InstantiatedRowsParent != null)
        {
            for (int i = 0; i < InstantiatedRowsParent.transform.childCount; i++)
            {
                if (InstantiatedRowsParent.transform.GetChild(i).gameObject != null)
                {
                    Destroy(InstantiatedRowsParent.transform.GetChild(i).gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Clears every selection marker, both the ShopSet highlights and the share-reward markers,
    /// before a new one is set.
    /// </summary>
    public void ResetSelectedInShopScreen()
    {
        for (int i = 0; i < ShopSets.Length; i++)
        {
            ShopSets[i].GetComponent<ShopSet>().Selected.enabled = false;
        }

        for (int i = 0; i < instance.SelectedInShare.Length; i++)
        {
            instance.SelectedInShare[i].SetActive(false);
        }
    }



    public void Share()
    {
        highScore = PlayerPrefs.GetInt("savedHighScore");

        textToShare = "Playing Ballz. It is awesome. My best score is " + highScore + ". Can you beat my score? Get Ballz here market://details?id=YOUR_APP_ID";

        OnShareTextWithImage();
    }

    /// <summary>
    /// Writes tempTexture as a PNG to persistentDataPath. Outside the editor it then sends an
    /// Android ACTION_SEND intent with that file URI and textToShare. tempTexture must already hold
    /// a capture from TakeScreenshot.
    /// </summary>
    public void OnShareTextWithImage()
    {
        Debug.Log("Media Share");

        byte[] bytes = tempTexture.EncodeToPNG();

        string destination = Application.persistentDataPath + "/screenshot.png";

        File.WriteAllBytes(destination, bytes);

        string screenshotFilename = "screenshot.png";


        StartCoroutine(ScreenshotHandler.Save(screenshotFilename, textToShare, true));




        if (!Application.isEditor)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);

            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), textToShare);

            intentObject.Call<AndroidJavaObject>("setType", "image/png");

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intentObject);

        }

    }

    IEnumerator SaveAndShare()
    {
        yield return null;
    }
    public void TwitterShare()
    {

        highScore = PlayerPrefs.GetInt("savedHighScore");
        textToShare = "Playing Ballz. It is awesome. My best score is" + highScore + "Can you beat my score?";
    }
    public void Rate()
    {
        Application.OpenURL("market://details?id=YOUR_APP_ID");

    }

    /// <summary>
    /// Loads the disabled icon from Resources and applies it to all three no-ads buttons once the
    /// purchase flag is set.
    /// </summary>
    public void SetNoAdsButtons()
    {
        if (PlayerPrefs.GetInt("NoAdsInAppBought") == 0)
        {
            NoAdsIconInTitleScreen.SetActive(true);
            NoAdsInGameOver.SetActive(true);
            NoAdsInPauseScreen.SetActive(true);
        }
        else
        {
            Debug.Log("Setting no ads");
            noAdsDisabledSprite = Resources.Load<Sprite>("NO_ADS_disabled");
            NoAdsIconInTitleScreen.GetComponent<Image>().sprite = noAdsDisabledSprite;
            NoAdsInGameOver.GetComponent<Image>().sprite = noAdsDisabledSprite;
            NoAdsInPauseScreen.GetComponent<Image>().sprite = noAdsDisabledSprite;
        }
    }
    /// <summary>
    /// Sets the flag before removing the banner, so every later IsNoAdsInAppPurchased check skips
    /// ads.
    /// </summary>
    public void NoAds()
    {
        PlayerPrefs.SetInt("NoAdsInAppBought", 1);
        HZBannerAd.Destroy();
        SetNoAdsButtons();
    }

    /// <summary>
    /// Selects a reward color by offset from the tail of BallColors. With 10 colors and 2 rewards,
    /// num 0 selects 8 and num 1 selects 9.
    /// </summary>
    public void SetSelectedColorAfterShare(int num)
    {
        ResetSelectedInShopScreen();

        PlayerPrefs.SetInt("selectedColor", BallColors.Length - ColorObtainedAfterSharing.Length + num);
    }


    public void EnableThis(GameObject obj)
    {
        obj.SetActive(true);
    }
    public void DisableThis(GameObject obj)
    {
        obj.SetActive(false);
    }

    /// <summary>
    /// The reward is granted one second later through Invoke, whatever happens with the page.
    /// </summary>
    public void KetchappFacebook()
    {
        Invoke("DoThisForKetchappFacebook", 1f);
        DisableThis(KetchappFacebookObject);

        OpenKetchappFacebookPage();
    }
    /// <summary>
    /// Tries the app link first. If no application pause arrives within one second, leftApp is
    /// still false and the web page opens instead.
    /// </summary>
    IEnumerator OpenFacebookPage()
    {
        leftApp = false;
        Application.OpenURL("fb://page/100000000000000");
        yield return new WaitForSeconds(1f);
        if (leftApp)
        {
            leftApp = false;
        }
        else
        {
            Application.OpenURL("https://www.facebook.com/examplestudio/");
        }
    }

    /// <summary>
    /// Any pause event sets leftApp, which tells the Facebook and Twitter coroutines that the app
    /// link opened. It also shows the Facebook button again.
    /// </summary>
    void OnApplicationPause()
    {
        leftApp = true;
        EnableThis(KetchappFacebookObject);
    }

    public void OpenKetchappFacebookPage()
    {
        StartCoroutine(OpenFacebookPage());
    }


    /// <summary>
    /// Stores the share flag, then selects and marks the first reward color.
    /// </summary>
    public void DoThisForKetchappFacebook()
    {
        ResetSelectedInShopScreen();

        PlayerPrefs.SetInt("isKetchappFBShared", 1);

        SetSelectedColorAfterShare(0);

        BallInShare[0].SetActive(true);
        SelectedInShare[0].SetActive(true);
    }

    public void KetchappTwitter()
    {
        Invoke("DoThisForKetchappTwitter", 1f);
        StartCoroutine(OpenTwitterPage());
    }

    IEnumerator OpenTwitterPage()
    {
        leftApp = false;
        Application.OpenURL("twitter://user?user_id=1000000000");
        yield return new WaitForSeconds(1f);
        if (leftApp)
        {
            leftApp = false;
        }
        else
        {
            Application.OpenURL("https://twitter.com/examplestudio");
        }
    }

    public void DoThisForKetchappTwitter()
    {
        ResetSelectedInShopScreen();

        PlayerPrefs.SetInt("isKetchappTWITTERShared", 1);
        SetSelectedColorAfterShare(1);
        BallInShare[1].SetActive(true);

        SelectedInShare[1].SetActive(true);
    }


    /// <summary>
    /// Grants unlock-all directly, without a store transaction, and reopens the shop to show the
    /// result.
    /// </summary>
    public void UnlockAllInAppPurchase()
    {
        UnlockAllInAppSuccessful();
        OpenShopScreen();

    }

    /// <summary>
    /// Unlocks every set and both share rewards. Each reward call selects its own color, so
    /// selectedColor is set back to 0 afterwards.
    /// </summary>
    public void UnlockAllInAppSuccessful()
    {
        for (int i = 0; i < ShopSets.Length; i++)
        {
            ShopSets[i].GetComponent<ShopSet>().Unlock();
        }

        DoThisForKetchappFacebook();



        DoThisForKetchappTwitter();


        PlayerPrefs.SetInt("selectedColor", 0);

        PlayerPrefs.SetInt("UnlockAllInAppBought", 1);
    }

    /// <summary>
    /// Uses reward index 2, so BallColors, SelectedInShare and BallInShare need at least three
    /// reward entries.
    /// </summary>
    public void DoThisForRensaRixFacebook()
    {
        ResetSelectedInShopScreen();

        PlayerPrefs.SetInt("isRensaRixFBShared", 1);
        SetSelectedColorAfterShare(2);
        BallInShare[2].SetActive(true);

        SelectedInShare[2].SetActive(true);
    }


    /// <summary>
    /// Rebuilds the first ball on the floor at the old ball's x, or at the origin's x if slot 0 is
    /// empty. It keeps numberOfBalls, destroys the row slot after the one that fell, and saves
    /// without it.
    /// </summary>
    public void ContinueGamePlayAfterDeath()
    {
        KetchappPromo.RemoveKetchappSquare();
        FFButton.SetActive(false);
        FFLabel.SetActive(false);

        GameOverScreen.SetActive(false);
        isDead = false;
        Vector3 temp = Vector3.zero;
        // Unity's object-to-bool conversion is false for both null and destroyed objects.
        if (InstantiatedBallsInDragAndRelease[0])
            temp = new Vector3(InstantiatedBallsInDragAndRelease[0].transform.position.x, -7.2f, InstantiatedBallsInDragAndRelease[0].transform.position.z);
        canDragAndRelease = true;
        isrowMoving = false;
        PickUpballActive = false;
        if (CollectedBallTextObject != null)
        {
            isCollectedBallCoroutineRunning = false;
            Destroy(CollectedBallTextObject);
        }

        PlayerPrefs.SetInt("rewardedVideoAdOnlyOnce", 1);

        for (int i = 0; i < InstantiatedBallsInDragAndRelease.Length; i++)
        {
            if (InstantiatedBallsInDragAndRelease[i] != null)
            {
                Destroy(InstantiatedBallsInDragAndRelease[i]);
            }
        }

        isDead = false;
        canDeletePowerUpsNow = false;
        InstantiatedBallsInDragAndRelease[0] = Instantiate(BallPrefab, temp, Quaternion.identity);
        InstantiatedBallsInDragAndRelease[0].transform.parent = BallsParent.transform;
        FirstBall = InstantiatedBallsInDragAndRelease[0];
        FirstBall.GetComponent<Ball>().isFirstBall = true;
        InstantiatedBallsInDragAndRelease[0] = FirstBall;

        if (OnlyNumberOfTextUsed == null)
        {
            OnlyNumberOfTextUsed = Instantiate(NumberOfTextPrefab, Vector3.zero, Quaternion.identity);
        }
        OnlyNumberOfTextUsed.transform.parent = FirstBall.transform;
        OnlyNumberOfTextUsed.transform.localPosition = new Vector3(-0.3f, 0.9f, 0f);

        rewardedVideoAdOnlyOnce = true;
        InstantiatedBallsInDragAndRelease[0].transform.position = new Vector3(InstantiatedBallsInDragAndRelease[0].transform.position.x, -7.2f, InstantiatedBallsInDragAndRelease[0].transform.position.z);


        tempNumberOfBalls = numberOfBalls;
        OnlyNumberOfTextUsed.GetComponent<TextMesh>().text = "x" + tempNumberOfBalls.ToString();
        // rowToDeleteAfterContinue makes the next save skip this slot, because Destroy is deferred
        // and the object still counts as present this frame.
        if (InstantiatedRowPrefabs[DisableThisRowAfterRevive] != null)
        {
            rowToDeleteAfterContinue = DisableThisRowAfterRevive;
            Destroy(InstantiatedRowPrefabs[DisableThisRowAfterRevive]);
            SaveStateOfGamePlay();
        }
    }

    public void FacebookShare()
    {

        highScore = PlayerPrefs.GetInt("savedHighScore");
        textToShare = "Playing Ballz It is awesome. My best score is " + highScore + ". Can you beat my score?";
    }


    public void OnHideUnity()
    {
        Debug.Log("OnHideUnityCalled");
    }
    #region screenShotStuff


    public void ScreenshotWithDelay()
    {
        print("screenshot");
        StartCoroutine(TakeScreenshot());
    }

    /// <summary>
    /// Waits for end of frame so ReadPixels reads the finished render. The previous capture is
    /// destroyed before it is replaced, so only one texture is kept.
    /// </summary>
    IEnumerator TakeScreenshot()
    {

        yield return new WaitForEndOfFrame();
        if (!isDead)
        {
            int width = Screen.width, height = Screen.height;
            Texture2D tempText = new Texture2D(width, height, TextureFormat.RGB24, false);

            tempText.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tempText.Apply();

            Destroy(tempTexture);
            tempTexture = tempText;
            takeScreenshot = false;
        }
    }

    IEnumerator ShareScreenshotOnFB()
    {
        yield return null;



        WWWForm wwwForm = new WWWForm();
        screenshot = tempTexture.EncodeToPNG();
        wwwForm.AddBinaryData("image", screenshot, "Screenshot.png");
        wwwForm.AddField("message", textToShare);
    }

    #endregion
    #region SaveLoadState
    /// <summary>
    /// Reads the scalars, then, when a restore is due with fewer than 7 saved rows, fills RowData
    /// 0..SavedNumberOfRows. Keys follow "RowData" + row + field + cell, for example
    /// RowData2ValueOfObstacle5. Each row has seven cells.
    /// </summary>
    public void RetrieveStateOfGamePlay()
    {
        currentScore = PlayerPrefs.GetInt("savedCurrentScore");
        highScore = PlayerPrefs.GetInt("savedHighScore");
        numberOfCoins = PlayerPrefs.GetInt("savedNumberOfCoins");
        numberOfBalls = PlayerPrefs.GetInt("savedNumberOfBalls");
        ShouldGamePlayBeRestored = PlayerPrefs.GetInt("ShouldGamePlayBeRestored");
        SavedNumberOfRows = PlayerPrefs.GetInt("SavedNumberOfRows");
        print("SavedNumberOfRows" + SavedNumberOfRows);

        if (ShouldGamePlayBeRestored == 1 && SavedNumberOfRows < 7)
        {
            for (int i = 0; i <= SavedNumberOfRows; i++)
            {
                // Only empty slots are loaded. At Start no rows have spawned yet, so every saved
                // index is read.
                if (InstantiatedRowPrefabs[i] == null)
                {
                    for (int j = 0; j < 7; j++)
                    {
                        RowData[i].ObstaclesObject[j] = PlayerPrefs.GetInt("RowData" + i + "ObstaclesObject" + j);
                        RowData[i].ObstaclesTypeOfObject[j] = PlayerPrefs.GetInt("RowData" + i + "ObstaclesTypeOfObject" + j);

                        RowData[i].IsObstacleActive[j] = PlayerPrefs.GetInt("RowData" + i + "IsObstacleActive" + j);
                        RowData[i].ValueOfObstacle[j] = PlayerPrefs.GetInt("RowData" + i + "ValueOfObstacle" + j);
                    }
                    RowData[i].currentYPositionNumber = PlayerPrefs.GetInt("RowData" + i + "currentYPositionNumber");
                }
            }





        }
    }


    /// <summary>
    /// Saves only when alive, input is enabled, no restore or row move is running and time scale is
    /// 1; otherwise it retries every 0.2 seconds. Rows are written compacted: with slot 0 empty and
    /// slots 1 and 2 active, they are saved as 0 and 1, and SavedNumberOfRows becomes 1.
    /// </summary>
    public void SaveStateOfGamePlay()
    {
        if (!isDead && canDragAndRelease && ShouldGamePlayBeRestored == 0 && !isrowMoving && Time.timeScale == 1f)
        {
            // Cancelling first leaves at most one retry pending.
            CancelInvoke("SaveStateOfGamePlay");


            PlayerPrefs.SetInt("savedCurrentScore", currentScore);
            PlayerPrefs.SetInt("savedHighScore", highScore);
            PlayerPrefs.SetInt("savedNumberOfCoins", numberOfCoins);
            PlayerPrefs.SetInt("savedNumberOfBalls", numberOfBalls);
            PlayerPrefs.SetInt("ShouldGamePlayBeRestored", 1);
            if (InstantiatedBallsInDragAndRelease[0] != null)
            {
                PlayerPrefs.SetFloat("BallPosX", InstantiatedBallsInDragAndRelease[0].transform.position.x);
                PlayerPrefs.SetFloat("BallPosY", InstantiatedBallsInDragAndRelease[0].transform.position.y);
                PlayerPrefs.SetFloat("BallPosZ", InstantiatedBallsInDragAndRelease[0].transform.position.z);


            }

            int trueNumberTillNow = 0;
            for (int i = 0; i < InstantiatedRowPrefabs.Length; i++)
            {
                if (InstantiatedRowPrefabs[i] != null)
                {
                    // Skips the slot destroyed by a revive once, then clears the marker.
                    if (i == rowToDeleteAfterContinue)
                    {
                        rowToDeleteAfterContinue = -100;
                    }

                    else if (InstantiatedRowPrefabs[i].activeInHierarchy)
                    {
                        for (int j = 0; j < 7; j++)
                        {
                            PlayerPrefs.SetInt("RowData" + trueNumberTillNow + "ObstaclesObject" + j, InstantiatedRowPrefabs[i].GetComponent<Row>().TypeOfObjectInRow[j].Object);
                            PlayerPrefs.SetInt("RowData" + trueNumberTillNow + "ObstaclesTypeOfObject" + j, InstantiatedRowPrefabs[i].GetComponent<Row>().TypeOfObjectInRow[j].TypeOfObject);
                            RowData[trueNumberTillNow].ObstaclesObject[j] = InstantiatedRowPrefabs[i].GetComponent<Row>().TypeOfObjectInRow[j].Object;
                            RowData[trueNumberTillNow].ObstaclesTypeOfObject[j] = InstantiatedRowPrefabs[i].GetComponent<Row>().TypeOfObjectInRow[j].TypeOfObject;

                            PlayerPrefs.SetInt("RowData" + trueNumberTillNow + "IsObstacleActive" + j, InstantiatedRowPrefabs[i].GetComponent<Row>().IsObstacleActive[j]);
                            PlayerPrefs.SetInt("RowData" + trueNumberTillNow + "ValueOfObstacle" + j, InstantiatedRowPrefabs[i].GetComponent<Row>().ValueOfObstacle[j]);
                            RowData[trueNumberTillNow].IsObstacleActive[j] = InstantiatedRowPrefabs[i].GetComponent<Row>().IsObstacleActive[j];
                            RowData[trueNumberTillNow].ValueOfObstacle[j] = InstantiatedRowPrefabs[i].GetComponent<Row>().ValueOfObstacle[j];
                        }
                        PlayerPrefs.SetInt("RowData" + trueNumberTillNow + "currentYPositionNumber", InstantiatedRowPrefabs[i].GetComponent<Row>().currentYPositionNumber);
                        RowData[trueNumberTillNow].currentYPositionNumber = InstantiatedRowPrefabs[i].GetComponent<Row>().currentYPositionNumber;

                        // Rewritten for each saved row, so it ends as the last index written. If
                        // no row is active, the previous value stays.
                        PlayerPrefs.SetInt("SavedNumberOfRows", trueNumberTillNow);
                        trueNumberTillNow++;
                    }
                }
            }
            Debug.Log("Save state of play ");
        }
        else
        {
            CancelInvoke("SaveStateOfGamePlay");
            Invoke("SaveStateOfGamePlay", 0.2f);
        }

    }






    public void ClearSavedGameState()
    {
        PlayerPrefs.SetInt("ShouldGamePlayBeRestored", 0);
    }


    /// <summary>
    /// Rebuilds rows 0..SavedNumberOfRows from RowData at the spawn point with each slot set one
    /// below its saved value. The single lowering step then moves them into place at restore speed.
    /// A saved slot of 3 is set to 2, moved to yPositions[3] and incremented to 3.
    /// </summary>
    public void InstantiateAccordingly()
    {
        bool shouldSetRemainingToMinus2 = false;
        for (int i = 0; i <= SavedNumberOfRows; i++)
        {
            if (!isDead)
            {
                InstantiatedRowPrefabs[numberOfInstantiatedRowPrefabs] = Instantiate(RowPrefab, InitialPosition, Quaternion.identity);
                InstantiatedRowPrefabs[numberOfInstantiatedRowPrefabs].transform.SetParent(InstantiatedRowsParent.transform);
                InstantiatedRowPrefabs[numberOfInstantiatedRowPrefabs].name = "" + InstantiatedRowPrefabs[numberOfInstantiatedRowPrefabs].name + " : " + numberOfInstantiatedRowPrefabs;


                for (int j = 0; j < 7; j++)
                {
                    InstantiatedRowPrefabs[numberOfInstantiatedRowPrefabs].GetComponent<Row>().TypeOfObjectInRow[j].Object = RowData[numberOfInstantiatedRowPrefabs].ObstaclesObject[j];
                    InstantiatedRowPrefabs[numberOfInstantiatedRowPrefabs].GetComponent<Row>().TypeOfObjectInRow[j].TypeOfObject = RowData[numberOfInstantiatedRowPrefabs].ObstaclesTypeOfObject[j];
                    InstantiatedRowPrefabs[numberOfInstantiatedRowPrefabs].GetComponent<Row>().IsObstacleActive[j] = RowData[numberOfInstantiatedRowPrefabs].IsObstacleActive[j];
                    InstantiatedRowPrefabs[numberOfInstantiatedRowPrefabs].GetComponent<Row>().ValueOfObstacle[j] = RowData[numberOfInstantiatedRowPrefabs].ValueOfObstacle[j];
                }
                InstantiatedRowPrefabs[numberOfInstantiatedRowPrefabs].GetComponent<Row>().currentYPositionNumber = RowData[numberOfInstantiatedRowPrefabs].currentYPositionNumber - 1;
                InstantiatedRowPrefabs[numberOfInstantiatedRowPrefabs].GetComponent<Row>().shouldRestoreData = true;
                InstantiatedRowPrefabs[numberOfInstantiatedRowPrefabs].SetActive(true);

                // -2 comes from a saved slot of -1.
                if (InstantiatedRowPrefabs[numberOfInstantiatedRowPrefabs].GetComponent<Row>().currentYPositionNumber == -2)
                {
                    shouldSetRemainingToMinus2 = true;
                }

                numberOfInstantiatedRowPrefabs++;

                if (numberOfInstantiatedRowPrefabs == InstantiatedRowPrefabs.Length)
                    numberOfInstantiatedRowPrefabs = 0;
            }

        }
        // Walks from the highest index down, starting from a previous value of -2, and raises any
        // row equal to the previous value by one. With SavedNumberOfRows 1, a row 1 at -2 becomes
        // -1 and a row 0 at 3 stays 3.
        if (shouldSetRemainingToMinus2)
        {
            int previousYPositionNumber = -2;
            int trueIndex = SavedNumberOfRows;
            for (int i = 0; i <= SavedNumberOfRows; i++)
            {
                if (InstantiatedRowPrefabs[trueIndex].GetComponent<Row>().currentYPositionNumber == previousYPositionNumber)
                {
                    InstantiatedRowPrefabs[trueIndex].GetComponent<Row>().currentYPositionNumber = InstantiatedRowPrefabs[trueIndex].GetComponent<Row>().currentYPositionNumber + 1;
                }
                previousYPositionNumber = InstantiatedRowPrefabs[trueIndex].GetComponent<Row>().currentYPositionNumber;
                trueIndex--;
            }
        }



        ReloadingSavedRows = true;
        LowerAllRowPrefabs();

        // After one second the restore flag is cleared and row speed returns to 6.
        Invoke("ResetTargetSpeed", 1f);
    }

    public void ResetTargetSpeed()
    {
        ShouldGamePlayBeRestored = 0;
        isrowMoving = false;
        targetSpeed = 6f;

    }
    #endregion


    public void DisableSplashScreen()
    {
        SplashScreenFake.SetActive(false);
        OnlyOnceSplashScreen = true;
    }





    /// <summary>
    /// Flips only between volumes of exactly 0 and 1, updates both buttons and stores the choice
    /// under SoundOff for Start.
    /// </summary>
    public void ToggleSound()
    {
        PlayThisAudio(ButtonClickSound, AudioEffectSource, 0.3f);
        if (AudioListener.volume == 0)
        {
            AudioListener.volume = 1;
            SoundButton.sprite = SoundOn;
            SoundButton1.sprite = SoundOn;
            SoundButton.color = Color.white;
            SoundButton1.color = Color.white;

            MusicOffLineObj.enabled = false;
            MusicOffLineObj1.enabled = false;
            PlayerPrefs.SetInt("SoundOff", 0);
        }
        else if (AudioListener.volume == 1)
        {
            AudioListener.volume = 0;
            SoundButton.sprite = SoundOff;
            SoundButton1.sprite = SoundOff;
            SoundButton.color = Color.grey;
            SoundButton1.color = Color.grey;

            PlayerPrefs.SetInt("SoundOff", 1);
        }
    }

    /// <summary>
    /// Replaces the source's clip, so a new sound cuts off the previous one on the same source. The
    /// volume set here stays on the source for later plays.
    /// </summary>
    public void PlayThisAudio(AudioClip audio, AudioSource source, float value = .3f)
    {
        source.clip = audio;
        source.volume = value;
        source.Play();
    }

    public bool IsNoAdsInAppPurchased()
    {
        if (PlayerPrefs.GetInt("NoAdsInAppBought") == 0)
            return false;
        return true;
    }

    public bool IsUnlockAllInAppPurchased()
    {
        if (PlayerPrefs.GetInt("UnlockAllInAppBought") == 0)
            return false;
        return true;
    }

    /// <summary>
    /// Joins the items with a tab after each one, so the output has a trailing tab. A null item
    /// throws NullReferenceException from ToString.
    /// </summary>
    public static string Log(params object[] data)
    {
        var sb = new System.Text.StringBuilder();
        for (var i = 0; i < data.Length; i++)
        {
            sb.Append(data[i].ToString());
            sb.Append("\t");
        }

        var logString = sb.ToString();
        Debug.Log(logString);
        return logString;
    }




    /// <summary>
    /// Holds only one target. A second call before the first Invoke fires replaces it, and both
    /// pending calls then act on the newer object.
    /// </summary>
    public void DestroyThis(GameObject obj, float time)
    {
        destroyThisObj = obj;
        Invoke("DestroyNow", time);
    }
    public void DestroyNow()
    {
        if (destroyThisObj != null)
        {
            Destroy(destroyThisObj);
        }
    }

    /// <summary>
    /// Repeats through InvokeRepeating from OpenShopScreen and stops itself once the shop is
    /// closed.
    /// </summary>
    public void CheckAndDestroyAd()
    {
        if (ShopScreen.activeInHierarchy)
        {
            HZBannerAd.Destroy();
        }
        else
        {
            CancelInvoke("CheckAndDestroyAd");
        }
    }
    #endregion
    #endregion
}
