/*
 * Drives one row item, either an obstacle or a pickup. It animates the ring on ball-plus items and
 * flashes a horizontal or vertical break object when hit. Removal works in two steps: a 1.2 scale
 * pulse, then polling every 0.2 s until GameManager allows deletion, after which the item shrinks
 * to zero. At zero it spawns an optional pickup ball, marks its slot in the parent Row as -1 and
 * deactivates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Break : MonoBehaviour
{
    public enum BreakType
    {
        None,
        Horizontal,
        Vertical
    }

    public BreakType breaktype;

    private Vector3 startScale;
    float disableTime;
    public GameObject PickUpBall;
    public GameObject ObjectBreak;
    public GameObject Parent;
    /// <summary>
    /// Raised by one on each horizontal or vertical break hit.
    /// </summary>
    public int disableCount; //checks the count
    public int targetDisableCount;

    //to be manually set , if the obstacle lies in the center, then is is index is 4, bei default, that position is activeted and is index set to 4 
    public int myIndexInParent;
    public GameObject Ring;
    float targetScaleValue;
    private float minScale = 0.65f;
    private float maxScale = 0.8f;

    // Use this for initialization
    void Start()
    {
        // A break flash stays visible for 0.05 seconds before DisableObjectBreak hides it.
        disableTime = 0.05f;
        disableCount = 0;

        if (gameObject.tag == "BallPlus")
        {
            Ring = transform.GetChild(0).gameObject;
            StartCoroutine(RingAnimation());
        }

        if (gameObject.tag == "Coin")
        {
            transform.localScale = Vector3.one * 0.6f;
        }

        // The flash's original scale is captured before DisableObjectBreak uses it to restore the
        // scale.
        if (ObjectBreak != null)
        {
            startScale = ObjectBreak.transform.localScale;
        }

        DisableObjectBreak();
        // Taken from GameManager's current score when the item starts.
        targetDisableCount = GameManager.instance.currentScore;
    }

    IEnumerator RingAnimation()
    {
        Debug.Log("Ring Animation");
        // Pulses the ring between 0.65 and 0.8 scale at 2 units per second for as long as the
        // object exists.
        while (gameObject)
        {
            while (Ring.transform.localScale != Vector3.one * minScale)
            {
                Ring.transform.localScale = Vector3.MoveTowards(Ring.transform.localScale, Vector3.one * minScale,
                    2f * Time.deltaTime);
                yield return null;
            }

            while (Ring.transform.localScale != Vector3.one * maxScale)
            {
                Ring.transform.localScale = Vector3.MoveTowards(Ring.transform.localScale, Vector3.one * maxScale,
                    2f * Time.deltaTime);
                yield return null;
            }
            yield return null;
        }
    }



    /// <summary>
    /// Places the flash at x 0 at this item's height. It is then unparented, so it stays in world
    /// space while shown, and is re-attached when hidden.
    /// </summary>
    public void HorizontalBreak()
    {
       
        ObjectBreak.transform.parent = null;
        ObjectBreak.transform.position = new Vector3(0, gameObject.transform.position.y, 0);
        ObjectBreak.transform.parent = gameObject.transform;

        GameManager.instance.PlayThisAudio(GameManager.instance.Laser, GameManager.instance.LaserAudioEffectSource, 0.125f);


        disableCount++;
        ObjectBreak.transform.parent = null;
        CheckForDeleting();
        ObjectBreak.SetActive(true);
        Invoke("DisableObjectBreak", disableTime);
    }



    /// <summary>
    /// Places the flash at this item's x and world y 0, raised by one unit, then unparents it the
    /// same way as the horizontal break.
    /// </summary>
    public void VerticalBreak()
    {
        ObjectBreak.transform.parent = null;
        ObjectBreak.transform.position = new Vector3(gameObject.transform.position.x, 0, 0);
        ObjectBreak.transform.parent = gameObject.transform;
        ObjectBreak.transform.position += 1f * Vector3.up;
        GameManager.instance.PlayThisAudio(GameManager.instance.Laser, GameManager.instance.LaserAudioEffectSource, 0.125f);
        disableCount++;
        ObjectBreak.transform.parent = null;
        CheckForDeleting();
        ObjectBreak.SetActive(true);
        Invoke("DisableObjectBreak", disableTime);
    }

    /// <summary>
    /// StopAllCoroutines also ends RingAnimation and any earlier scale, so only one ScaleObject
    /// runs at a time.
    /// </summary>
    public void Scale(float value)
    {
        targetScaleValue = value;
        StopAllCoroutines();
        StartCoroutine(ScaleObject());

    }

    /// <summary>
    /// Moves toward the target at 8 units per second. A target of 0 disables the item; any other
    /// target then heads back to 1, so the 1.2 pulse settles to normal size.
    /// </summary>
    IEnumerator ScaleObject()
    {
        while (transform.localScale.x != targetScaleValue)
        {
            transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.one * targetScaleValue, 8f * Time.deltaTime);
            yield return null;
        }

        yield return null;
        if (transform.localScale.x == 0)
            DisableThisItem();
        else
        {
            Scale(1);
        }

    }

    /// <summary>
    /// Spawns the pickup ball if one is set, marks this slot -1 in Row's IsObstacleActive, lets the
    /// Row check whether it can be destroyed, then deactivates this item.
    /// </summary>
    public void DisableThisItem()
    {
        if (PickUpBall != null)
        {
            Instantiate(PickUpBall, transform.position, Quaternion.identity);
        }
        Parent.GetComponent<Row>().IsObstacleActive[myIndexInParent] = -1;
        Parent.GetComponent<Row>().CheckAndDestroy();

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Pulses to 1.2 scale, then calls Disable every 0.2 seconds after a one-second delay; any
    /// older polling is cancelled first so only one runs.
    /// </summary>
    public void CheckForDeleting()
    {
        Scale(1.2f);
        CancelInvoke("Disable");
        InvokeRepeating("Disable", 1, 0.2f);
    }

    /// <summary>
    /// Waits until GameManager allows deletion, then shrinks the item to zero and stops polling.
    /// </summary>
    public void Disable()
    {

        if (GameManager.instance.canDeletePowerUpsNow)
        {
            Scale(0);
            CancelInvoke("Disable");
        }
    }

    /// <summary>
    /// Re-attaches the flash, restores its original scale and hides it.
    /// </summary>
    public void DisableObjectBreak()
    {
        if (ObjectBreak != null)
        {
            ObjectBreak.transform.parent = gameObject.transform;
            ObjectBreak.transform.localScale = startScale;
            ObjectBreak.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
