/*
 * Runs one ball-colour tile in the shop, backed by PlayerPrefs. The key "is" + colour number +
 * "unlocked" holds 1 once the colour is owned, and "selectedColor" holds the chosen colour. Colour
 * 0 needs no unlock. Start shows the price and lock for a locked colour, selecting works only for
 * colour 0 or an unlocked colour, and a failed purchase pulses the lock.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ShopSet : MonoBehaviour 
{
	public Image BallColor;
	public Image Selected;
	public Text NumberOfCoinsRequiredToUnlockText;
	public GameObject LockedObject;
	public int numberOfBallColor;
	public int NumberOfCoinsRequiredToUnlock;
	// Use this for initialization
	public void Start () 
	{
		BallColor.color = GameManager.instance.BallColors[numberOfBallColor];

		if(numberOfBallColor != 0)
		{
			

			// A missing key reads as 0, so a colour counts as locked until its key is written.
			if(PlayerPrefs.GetInt("is" + numberOfBallColor + "unlocked") == 0)
			{
				NumberOfCoinsRequiredToUnlockText.text = string.Empty + NumberOfCoinsRequiredToUnlock;
				if(LockedObject != null)
					LockedObject.SetActive(true);

				if(Selected != null)
				{
					Selected.enabled = false;
				}
			}
		}
	}

	public void SelectThisBall()
	{
		Debug.Log("Ball Selected");
		if(numberOfBallColor == 0)
		{
			GameManager.instance.ResetSelectedInShopScreen();
			Selected.enabled = true;
			PlayerPrefs.SetInt("selectedColor",numberOfBallColor);
		}
		else
		if(PlayerPrefs.GetInt("is" + numberOfBallColor + "unlocked") == 1)
		{
			GameManager.instance.ResetSelectedInShopScreen();
			LockedObject.SetActive(false);
			Selected.enabled = true;
			PlayerPrefs.SetInt("selectedColor",numberOfBallColor);
		}
	}

	/// <summary>
	/// Grants and selects this colour without charging any coins.
	/// </summary>
	public void Unlock()
	{
		GameManager.instance.allowIncreaseCoinsAnim = false;
		GameManager.instance.ResetSelectedInShopScreen();
		PlayerPrefs.SetInt("selectedColor",numberOfBallColor);
		PlayerPrefs.SetInt("is" + numberOfBallColor + "unlocked",1);
		if(LockedObject != null)
			LockedObject.SetActive(false);

		if(Selected != null)
		{
			Selected.enabled = true;
		}
	}

	/// <summary>
	/// A purchase subtracts the price, saves the new balance under savedNumberOfCoins, updates the
	/// shop's coin text, stores the unlock and selects the colour. Too few coins, or a colour
	/// already unlocked, pulses the lock instead.
	/// </summary>
	public void UnlockThisBall()
	{
		Debug.Log("Unlock this ball");
		if(PlayerPrefs.GetInt("is" + numberOfBallColor + "unlocked") == 0)
		{
			if(GameManager.instance.numberOfCoins >= NumberOfCoinsRequiredToUnlock)
			{
				GameManager.instance.allowIncreaseCoinsAnim = false;
				GameManager.instance.ResetSelectedInShopScreen();
				GameManager.instance.numberOfCoins -= NumberOfCoinsRequiredToUnlock;
				PlayerPrefs.SetInt("savedNumberOfCoins",GameManager.instance.numberOfCoins);
				GameManager.instance.ShopScreenNumberOfCoinsText.text = string.Empty + GameManager.instance.numberOfCoins;
				PlayerPrefs.SetInt("is" + numberOfBallColor + "unlocked",1);
				if(LockedObject != null)
					LockedObject.SetActive(false);

				if(Selected != null)
				{
					Selected.enabled = true;
				}
				PlayerPrefs.SetInt("selectedColor",numberOfBallColor);
			}
			else
			{
				ScaleLock(1.2f);
			}
		}
		else
		{
			ScaleLock(1.2f);
		}
		
		

	}

	private float targetScaleValue;
	private IEnumerator scaling;

	/// <summary>
	/// Any running scale coroutine is stopped first, so quick repeated taps don't fight over the
	/// lock's scale.
	/// </summary>
	public void ScaleLock(float value)
	{
		targetScaleValue = value;
		if(scaling != null)
			StopCoroutine(scaling);
		scaling = ScaleObject();
		StartCoroutine(scaling);
	}
	/// <summary>
	/// Grows the lock toward the target at 8 units per second of vector length, then calls
	/// ScaleLock(1) to shrink it back. Going from 1 to 1.2 covers about 0.35, near 0.04 s.
	/// </summary>
	IEnumerator ScaleObject()
	{
		while(LockedObject.transform.localScale.x != targetScaleValue)
		{
			LockedObject.transform.localScale = Vector3.MoveTowards(LockedObject.transform.localScale,Vector3.one * targetScaleValue,8f * Time.deltaTime);
			yield return null;
		}
		yield return null;
		if(LockedObject.transform.localScale.x != 1f)
		{
			ScaleLock(1f);
		}
	}

	// Update is called once per frame
	void Update () 
	{
	
	}
}
