/*
 * Runs one ball's drag-to-aim input, its launch, its hits on pickups and obstacles, and its return
 * to the bottom row. Only the ball flagged isFirstBall reads the mouse. A press records the start
 * point, a drag turns GameManager's Arrow, and a release fires the ball opposite the drag and
 * starts GameManager's coroutine that spawns the rest. A ball that hits an object tagged "Down"
 * slides to the first landed ball's x at y -7.2. Once the landed count equals
 * tempLastReleasedNumberOfBalls, NextFirstBall is promoted to FirstBall and the turn resets. All
 * shared state sits on GameManager.instance, and the timer and glow loops re-schedule themselves
 * with Invoke.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ball : MonoBehaviour
{
    public Rigidbody2D rigid;
    public bool isFirstBall; // check for first ball
    public bool timerIsRunning;
    public bool didReachBottom;

    private float maxValue = -2;
    /// <summary>
    /// Length of the launch force: the normalized direction is multiplied by this, so AddForce
    /// always gets a vector of exactly this magnitude.
    /// </summary>
    public float maxSpeed = 0.09f;
    private int numberOfBalls;
    private int collectedNumberOfPickUpBalls;

    [HideInInspector]
    public GameObject NumberOfNewBallsText;

    /// <summary>
    /// Flipped between 1 and 0.4 by each GlowTextAnimation call to make the fast-forward label
    /// blink.
    /// </summary>
    private float alphaComponent = 1f;

    private Vector3 beginPos;
    private Vector3 currentPos;
    private Vector3 diff;
    private Vector3 rotation;
    private int tempCount;
    private int tempNumberOfBalls;
    private Vector3 startPositionForBallPrefab;

    /// <summary>
    /// Passed on to GameManager's InstantiateAndGiveforceInDirection along with the direction and
    /// launch point.
    /// </summary>
    public float waitTime;
    private int lastCountOfnumberOfBalls;
    /// <summary>
    /// Set to 0 when this ball is promoted to FirstBall, matching its slot in
    /// InstantiatedBallsInDragAndRelease.
    /// </summary>
    public int PositionInArray;

    // Use this for initialization
    void Start()
    {
        // Tints the sprite with the entry of BallColors chosen by selectedColor.
        GetComponent<SpriteRenderer>().color = GameManager.instance.BallColors[GameManager.instance.selectedColor];
        GetComponent<SpriteRenderer>().enabled = true;
        // Only the ball that is already GameManager's FirstBall turns on dragging and shows the
        // count text when it starts.
        if (GameManager.instance.FirstBall == gameObject)
        {
            GameManager.instance.canDragAndRelease = true;
            GameManager.instance.OnlyNumberOfTextUsed.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Spawns one "+N" label half a unit above the count text, where N is the pickups collected. It
    /// does this only when N is above zero, the show flag is set and no label exists yet. The null
    /// check keeps a second label from stacking, and GameManager's coroutine animates the one it
    /// makes.
    /// </summary>
    public void SetTextAsCollectedPickUpBalls()
    {
        collectedNumberOfPickUpBalls = GameManager.instance.collectedNumberOfPickUpBalls;
        if (GameManager.instance.OnlyNumberOfTextUsed != null && collectedNumberOfPickUpBalls > 0 &&
            GameManager.instance.canShowPickUpBallTextValue)
        {
            var _positionOfNumberText = GameManager.instance.OnlyNumberOfTextUsed.transform.position;
            if (GameManager.instance.CollectedBallTextObject == null)
            {
                GameManager.instance.CollectedBallTextObject = Instantiate(NumberOfNewBallsText,
                    _positionOfNumberText + Vector3.up * 0.5f, Quaternion.identity);
                GameManager.instance.CollectedBallTextObject.GetComponent<TextMesh>().text =
                    "+" + collectedNumberOfPickUpBalls;
                StartCoroutine(GameManager.instance.CollectedBallsText(GameManager.instance.CollectedBallTextObject));
            }
        }
    }

    /// <summary>
    /// Writes the ball count as "x" plus the number, so 12 balls shows "x12", then tries to add the
    /// pickup label.
    /// </summary>
    public void SetText()
    {
        numberOfBalls = GameManager.instance.numberOfBalls;

        if (GameManager.instance.OnlyNumberOfTextUsed != null)
        {
            Debug.Log("setting text");
            GameManager.instance.OnlyNumberOfTextUsed.GetComponent<TextMesh>().color = Color.white;
            GameManager.instance.OnlyNumberOfTextUsed.GetComponent<TextMesh>().text = "x" + numberOfBalls;

            SetTextAsCollectedPickUpBalls();
        }
        else
            Debug.Log("not setting text");
    }

    // Update is called once per frame
    void Update()
    {
        
        // After death every ball deactivates itself, which also stops its own Update from running
        // again.
        if (GameManager.instance.isDead)
        {
            gameObject.SetActive(false);
        }


        // Input is read only by the first ball and only while Time.timeScale is exactly 1.
        if (isFirstBall && Time.timeScale == 1)
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (GameManager.instance.canDragAndRelease)
                {
                    beginPos = Input.mousePosition;
                    GameManager.instance.canDeletePowerUpsNow = false;
                    GameManager.instance.Arrow.transform.position = GameManager.instance.FirstBall.transform.position;
                }
            }


            // Clearing slot 1 when it repeats slot 0 lets the release check below, which needs
            // slot 1 to be null, pass. It also keeps the cleanup loop, which starts at index 1,
            // from destroying the first ball.
            if (Input.GetMouseButton(0))
            {
                //making sure first ball reference is never deleted by accident
                if (GameManager.instance.InstantiatedBallsInDragAndRelease[1] ==
                    GameManager.instance.InstantiatedBallsInDragAndRelease[0])
                    GameManager.instance.InstantiatedBallsInDragAndRelease[1] = null;
                //making sure first ball reference is never deleted by accident
            }


            if (Input.GetMouseButton(0) && GameManager.instance.canDragAndRelease == true &&
                GameManager.instance.PickUpballActive == false)
            {
                currentPos = Input.mousePosition;
                // Drag vector in screen pixels from the press point to the current mouse position.
                diff = currentPos - beginPos;
                GameManager.instance.Arrow.transform.position = GameManager.instance.FirstBall.transform.position;
                GameManager.instance.SetPathInArrow(diff.magnitude);
                // Aims only once the drag has moved more than 20 pixels downward. The arrow's z
                // rotation is the drag angle, so a straight-down drag gives -90 degrees.
                if (diff.y < -20)
                {
                    GameManager.instance.Arrow.SetActive(true);

                    var angle = Mathf.Atan2(currentPos.y - beginPos.y,
                                    currentPos.x - beginPos.x) * Mathf.Rad2Deg;
                    rotation.z = angle;
                    GameManager.instance.Arrow.transform.eulerAngles = rotation;
                 }
                else
                {
                    GameManager.instance.Arrow.SetActive(false);
                }

            }

            if (Input.GetMouseButtonUp(0))
            {
                GameManager.instance.Arrow.SetActive(false);

            }

            // A release fires only if dragging is allowed, no spawned ball is left in slot 1, rows
            // are not moving and no pickup ball is active.
            if (Input.GetMouseButtonUp(0) && GameManager.instance.canDragAndRelease == true &&
                GameManager.instance.InstantiatedBallsInDragAndRelease[1] == null &&
                GameManager.instance.isrowMoving == false && GameManager.instance.PickUpballActive == false)
            {
                if (GameManager.instance.isDead == false)
                {
                    // Uses the same 20-pixel downward threshold as the arrow, so a release while
                    // the arrow was hidden fires nothing; diff still holds the last drag value.
                    if (diff.y < -20)
                    {
                        //destroying additional text and balls which are detached
                        for (int i = 1; i < GameManager.instance.InstantiatedBallsInDragAndRelease.Length; i++)
                        {
                            if (GameManager.instance.InstantiatedBallsInDragAndRelease[i] != null)
                            {
                                if (GameManager.instance.InstantiatedBallsInDragAndRelease[i] !=
                                    GameManager.instance.FirstBall)
                                {
                                    if (GameManager.instance.OnlyNumberOfTextUsed.transform.parent !=
                                        GameManager.instance.InstantiatedBallsInDragAndRelease[i].transform)
                                        Destroy(GameManager.instance.InstantiatedBallsInDragAndRelease[i]);
                                    else
                                    {
                                        GameManager.instance.OnlyNumberOfTextUsed.transform.parent = null;
                                        Destroy(GameManager.instance.InstantiatedBallsInDragAndRelease[i]);
                                    }
                                }
                            }
                        }

                        //destroying additional text and balls which are detached

                        tempNumberOfBalls = GameManager.instance.numberOfBalls;
                        GameManager.instance.canDragAndRelease = false;
                        GameManager.instance.canDeletePowerUpsNow = false;


                        // The count fired this turn. MoveTowardsNewXPosition compares returned
                        // balls against it to know when the turn is over.
                        GameManager.instance.tempLastReleasedNumberOfBalls = tempNumberOfBalls;
                        // Resets the pickup tally both here and on GameManager so the next "+N"
                        // label counts only this turn.
                        GameManager.instance.collectedNumberOfPickUpBalls = collectedNumberOfPickUpBalls = 0;
                        // Fires opposite to the drag. A drag of (-30,-40) normalizes to
                        // (-0.6,-0.8), and with maxSpeed 0.09 the force is (0.054,0.072), up and
                        // to the right.
                        Vector2 dir = -diff.normalized * maxSpeed;
                        ApplyForce(dir);
                        // Zeroing the landed count makes the first ball that lands this turn
                        // become NextFirstBall in MoveTowardsNewXPosition.
                        GameManager.instance.ReachedBackToDownAfterRelease = 0;

                        if (isFirstBall)
                        {
                            DetachNumberText();
                        }

                        // The launch point is stored so the other balls spawn from where this one
                        // left.
                        startPositionForBallPrefab = transform.position;
                        GameManager.instance.SaveStateOfGamePlay();
                        didReachBottom = false;

                        GameManager.instance.elapsedTimeSinceBallFired = 0;

                        //make glow text only if fast forward is not active
                        if (!GameManager.instance.FFButton.activeSelf && !timerIsRunning)
                        {
                            CancelInvoke("IncreaseTimer");
                            IncreaseTimer();

                            CancelInvoke("GlowTextAnimation");
                            GlowTextAnimation();
                        }

                        StartInstantiating(dir);
                    }
                }

            }
        }
    }

    /// <summary>
    /// Adds one second per call and usually re-invokes itself one second later. If dragging is
    /// allowed again, it hides the fast-forward button and label and stops. If the button is
    /// already shown, the timer stops and hides it when under 15 seconds. Past 14 seconds it shows
    /// the button unless the balls are down. Trace: elapsed is 0 at launch, the first call makes it
    /// 1, and the call about 14 s later makes it 15, which is above 14, so the button appears.
    /// </summary>
    private void IncreaseTimer()
    {
        timerIsRunning = true;
        GameManager.instance.elapsedTimeSinceBallFired += 1f;

        //possessing multiple mouse presses before the fast forward button(after 15s) appears
        if (GameManager.instance.canDragAndRelease)
        {
            GameManager.instance.FFButton.SetActive(false);
            GameManager.instance.FFLabel.SetActive(false);
            timerIsRunning = false;
            CancelInvoke("GlowTextAnimation");
            CancelInvoke("IncreaseTimer");
        }

        //preventing multiple shooting to directly enable the fast forward button
        else if (GameManager.instance.FFButton.activeSelf)
        {
            CancelInvoke("IncreaseTimer");
            timerIsRunning = false;
            if (GameManager.instance.elapsedTimeSinceBallFired < 15f)
            {
                GameManager.instance.FFButton.SetActive(false);
                GameManager.instance.FFLabel.SetActive(false);
            }
        }

        else if (GameManager.instance.elapsedTimeSinceBallFired > 14f)
        {
            if (didReachBottom)
            {
                GameManager.instance.FFButton.SetActive(false);
                GameManager.instance.FFLabel.SetActive(false);
                CancelInvoke("GlowTextAnimation");
                CancelInvoke("IncreaseTimer");
                timerIsRunning = false;
            }
            else
            {
                GameManager.instance.FFButton.SetActive(true);
                // The hint label appears unless this PlayerPrefs key holds 1; GetInt returns 0 for
                // a missing key.
                if(PlayerPrefs.GetInt("DidShowFastForwardMessage") != 1)
                GameManager.instance.FFLabel.SetActive(true);

                CancelInvoke("IncreaseTimer");
                Invoke("IncreaseTimer", 1f);
            }

            timerIsRunning = false;
        }

        else
        {
            CancelInvoke("IncreaseTimer");
            Invoke("IncreaseTimer", 1f);
        }

    }

    /// <summary>
    /// The alpha is changed before the stop check, so the last call still flips the label once. The
    /// chain repeats every second until the balls reach the bottom or dragging is allowed again.
    /// </summary>
    private void GlowTextAnimation()
    {
        if (alphaComponent == 1f)
            alphaComponent = 0.4f;
        else
            alphaComponent = 1f;

        GameManager.instance.FFLabel.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, alphaComponent);

        if (didReachBottom || GameManager.instance.canDragAndRelease)
        {
            CancelInvoke("GlowTextAnimation");
            return;
        }

        CancelInvoke("GlowTextAnimation");
        Invoke("GlowTextAnimation", 1);

    }

    /// <summary>
    /// Only the first ball with an empty slot 1 starts the spawn coroutine, so one release spawns
    /// one batch.
    /// </summary>
    public void StartInstantiating(Vector2 dir)
    {
        //checking only for if its the first ball so that this method is only invoked once
        if (isFirstBall)
        {
            if (GameManager.instance.InstantiatedBallsInDragAndRelease[1] == null)
            {
                Debug.Log("Start instantiating balls in drage and release");

                GameManager.instance.nowPickUpBallMovesToMainBall = false;
                GameManager.instance.canDragAndRelease = false;
                StopCoroutine(GameManager.instance.InstantiateAndGiveforceInDirection(dir, waitTime, startPositionForBallPrefab)); // to avoid multiple instantiation
                StartCoroutine(
                    GameManager.instance.InstantiateAndGiveforceInDirection(dir, waitTime,
                        startPositionForBallPrefab));
            }
        }
    }

    public void DetachNumberText()
    {
        GameManager.instance.OnlyNumberOfTextUsed.transform.parent = null;
    }

    /// <summary>
    /// Turns the collider back on, since landing turns it off, and then pushes the ball with
    /// AddForce's default force mode.
    /// </summary>
    public void ApplyForce(Vector2 dir)
    {
        gameObject.GetComponent<CircleCollider2D>().enabled = true; //make collider true
        rigid.AddForce(dir);
    }

    /// <summary>
    /// Gathers a landed ball at the leader's x on the floor line y -7.2, then waits for the whole
    /// turn to finish. Its collider is switched off and its velocity zeroed first so it stops
    /// taking part in physics.
    /// </summary>
    private IEnumerator MoveTowardsNewXPosition(GameObject obj)
    {
        gameObject.GetComponent<CircleCollider2D>().enabled = false;
        rigid.velocity = Vector2.zero;
        // While the landed count is still 0, this ball is the first down. It becomes NextFirstBall
        // and sets the x that every later ball slides to. The text is attached here only when the
        // fired count is also 0.
        if (GameManager.instance.ReachedBackToDownAfterRelease == 0)
        {
            GameManager.instance.NextFirstBall = obj;
            GameManager.instance.CurrentXPositionForMonster = obj.transform.position.x;
            if (GameManager.instance.tempLastReleasedNumberOfBalls == GameManager.instance.ReachedBackToDownAfterRelease)
            {
                GameManager.instance.OnlyNumberOfTextUsed.transform.parent = GameManager.instance.NextFirstBall.transform;
                GameManager.instance.OnlyNumberOfTextUsed.transform.localPosition = new Vector3(-0.3f, 0.9f, 0f);
            }
        }



        // Moves 25 units per second. MoveTowards lands exactly on the target, so the exact float
        // comparison ends the loop.
        while (obj.transform.position.x != GameManager.instance.CurrentXPositionForMonster ||
               obj.transform.position.y != -7.2f)
        {
            obj.transform.position = Vector3.MoveTowards(obj.transform.position,
                new Vector3(GameManager.instance.CurrentXPositionForMonster, -7.2f, obj.transform.position.z), 25f * Time.deltaTime);

            yield return null;
        }


        //after reaching
        if (GameManager.instance.tempLastReleasedNumberOfBalls != GameManager.instance.ReachedBackToDownAfterRelease)
        {
            int landedBallCount = 0;
            for (int i = 0; i < GameManager.instance.BallsParent.transform.childCount; i++)
            {
                if (GameManager.instance.BallsParent.transform.GetChild(i).position.y < -7.198f)
                    landedBallCount += 1;
            }
            GameManager.instance.ReachedBackToDownAfterRelease = landedBallCount;
        }


        // Every ball except the leader is hidden once it arrives, and is destroyed further down.
        if (GameManager.instance.NextFirstBall != obj)
        {
            obj.GetComponent<SpriteRenderer>().enabled = false;
        }


        // Waits frame by frame until the landed count, which other balls update in their own
        // copies of this coroutine, equals the number fired, or until dragging is allowed again.
        while (GameManager.instance.ReachedBackToDownAfterRelease !=
            GameManager.instance.tempLastReleasedNumberOfBalls && GameManager.instance.canDragAndRelease == false)
        {
            yield return null;
        }

        yield return null;

        // End of turn: the timers stop and time scale returns to 1. The leader becomes FirstBall
        // in slot 0 with isFirstBall set, power-ups may be deleted, the landed count resets and
        // the score rises.
        if (GameManager.instance.tempLastReleasedNumberOfBalls == GameManager.instance.ReachedBackToDownAfterRelease)
        {
            Debug.Log("All balls reached back down");
            didReachBottom = true;
            CancelInvoke("IncreaseTimer");
            CancelInvoke("GlowTextAnimation");

            timerIsRunning = false;

            Time.timeScale = 1;
            GameManager.instance.elapsedTimeSinceBallFired = 0;
            GameManager.instance.FFButton.SetActive(false);
            GameManager.instance.FFLabel.SetActive(false);

            GameManager.instance.FirstBall = GameManager.instance.NextFirstBall;
            GameManager.instance.FirstBall.GetComponent<Ball>().PositionInArray = 0;

            GameManager.instance.InstantiatedBallsInDragAndRelease[0] = GameManager.instance.FirstBall;

            GameManager.instance.FirstBall.GetComponent<Ball>().isFirstBall = true;


            GameManager.instance.canDeletePowerUpsNow = true;
            GameManager.instance.ReachedBackToDownAfterRelease = 0;
            GameManager.instance.IncreaseScore();
        }
        // Each finishing coroutine refreshes the count text through the current FirstBall.
        GameManager.instance.FirstBall.GetComponent<Ball>().SetText();

        // A non-leader ball destroys itself, detaching the shared count text first so it is not
        // destroyed with it.
        if (obj != GameManager.instance.NextFirstBall)
        {
            if (GameManager.instance.OnlyNumberOfTextUsed.transform.parent != obj.transform)
                Destroy(obj);
            else
            {
                GameManager.instance.OnlyNumberOfTextUsed.transform.parent = null;
                Destroy(obj);
            }
        }

        // Removes any ball still held in slots 1 and up unless it is the slot 0 ball.
        for (int i = 1; i < GameManager.instance.InstantiatedBallsInDragAndRelease.Length; i++)
        {
            if (GameManager.instance.InstantiatedBallsInDragAndRelease[i] != null)
            {
                if (GameManager.instance.InstantiatedBallsInDragAndRelease[i] !=
                    GameManager.instance.InstantiatedBallsInDragAndRelease[0])
                    Destroy(GameManager.instance.InstantiatedBallsInDragAndRelease[i]);
            }
        }


    }


    /// <summary>
    /// Sends trigger hits to the Break component of the touched object according to its tag.
    /// Ball-plus items and coins are disabled at once and add to GameManager's counts.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "BallPlus")
        {
            Debug.Log("Ball plus");
            col.gameObject.GetComponent<Break>().DisableThisItem();

            GameManager.instance.IncreaseBallCount();
        }
        else if (col.gameObject.tag == "VerticalBreak")
        {
            col.gameObject.GetComponent<Break>().VerticalBreak();
        }
        else if (col.gameObject.tag == "HorizontalBreak")
        {
            col.gameObject.GetComponent<Break>().HorizontalBreak();
        }
        else if (col.gameObject.tag == "Coin")
        {
            col.gameObject.GetComponent<Break>().DisableThisItem();
            GameManager.instance.IncreaseNumberOfCoins();
        }
        else if (col.gameObject.tag == "SpreadBall")
        {
            Debug.Log("SpreadBall");
            col.gameObject.GetComponent<Break>().CheckForDeleting();
            // A spread item schedules its own removal and throws this ball in a random upward
            // direction.
            RandomizeDirectionSpeed();

            GameManager.instance.PlayThisAudio(GameManager.instance.SpreadBallHitSound, GameManager.instance.SpreadBallAudioEffectSource, 0.285f);

        }
    }

    /// <summary>
    /// The x component is random in [-2.5, 2.5] and y is fixed at 1, so the ball always heads
    /// upward. An x of 0 gives (0, 0.09), while an x of 2.5 gives a direction about 22 degrees
    /// above horizontal.
    /// </summary>
    public void RandomizeDirectionSpeed()
    {
        rigid.velocity = Vector2.zero;
        diff = new Vector3(Random.Range(-2.5f, 2.5f), 1, 0);
        Vector2 dir = diff.normalized * maxSpeed;
        rigid.AddForce(dir);
    }

    /// <summary>
    /// Touching the "Down" object starts the gathering coroutine; any other collision except with
    /// "Boundary" plays the hit sound.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag == "Down")
        {
            // When GameManager's tempNumberOfBalls is 0, the count text is put back at its fixed
            // offset of (-0.3, 0.9) from its parent.
            if (GameManager.instance.tempNumberOfBalls == 0)
            {
                GameManager.instance.OnlyNumberOfTextUsed.transform.localPosition = new Vector3(-0.3f, 0.9f, 0f);

            }

            StartCoroutine(MoveTowardsNewXPosition(gameObject));
        }
        else if (col.gameObject.tag != "Boundary")
        {
            GameManager.instance.PlayThisAudio(GameManager.instance.BallObjectHitSound, GameManager.instance.AudioEffectSource, 0.45f);
        }

    }
}
