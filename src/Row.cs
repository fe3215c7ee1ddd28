/*
 * Row drives both a spawned row of blocks and each block inside it. A row of type Instantiate
 * fills its Positions slots with block prefabs, hides some at random and drops pickup items into
 * the gaps. Every other type is a single block that counts down hits from the ball. Blocks find
 * their row through Parent and their slot through myIndexInParent, and they write their state back
 * into the row's per-slot arrays IsObstacleActive, ValueOfObstacle and TypeOfObjectInRow. A
 * restored row rebuilds itself from those arrays, and once its last block is gone the row is
 * disabled and, after a short delay, destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Row : MonoBehaviour 
{
	public GameObject Parent;
	public RowType type;
	public TextMesh NumberText;
	public GameObject[] ObjectsInRow;
	public GameObject[] Positions;
	public GameObject[] InstantiatedObjectsInRow;
	public int HitsLeft;
	public int myIndexInParent;
	public SpriteRenderer SpriteColor;
	public ParticleSystem particle;
	public int currentYPositionNumber;

	public GameObject[] Items;
	public GameObject[] InstantiatedItems;

	/// <summary>
	/// Per-slot flags kept on the row: 1 for a filled slot and -1 for an empty one; a restore
	/// rebuilds only the slots marked 1.
	/// </summary>
	public int[] IsObstacleActive;
	/// <summary>
	/// Per-slot hit counts, written by each block whenever its HitsLeft changes and read back as
	/// the starting count when the row is restored.
	/// </summary>
	public int[] ValueOfObstacle;
	/// <summary>
	/// When set on a row, OnEnable rebuilds its blocks from the saved slot arrays instead of
	/// rolling new ones; each block checks its row's flag to choose its starting count.
	/// </summary>
	public bool shouldRestoreData;
	private int numberOfObjectsInRowInstantiated;
	private int randomSelectedObject;


	private int InstantiatedItemsnumber;

	/// <summary>
	/// Set on a hidden block whose slot has already received an item, so later item passes skip it.
	/// </summary>
	public bool positionUsedByItem;
	public bool isMovingDownNow;

	public enum RowType
	{
		None,
		Square,
		TriUpRight,
		TriUpLeft,
		TriDownRight,
		TriDownLeft,
		Instantiate,



	}

	private int randColorNum;
	public int Nextcolor;



	/// <summary>
	/// TypeOfObject is 0 for a block, 1 for an item and -1 for an empty slot; Object is the index
	/// into ObjectsInRow or Items for that kind.
	/// </summary>
	[System.Serializable]
	public struct Obstacles
	{
		public int TypeOfObject;
		public int Object;
	}

	public Obstacles[] TypeOfObjectInRow;

	/// <summary>
	/// Value tied to the current colour band; a hit subtracts the new HitsLeft from it to set how
	/// far the block fades toward Nextcolor.
	/// </summary>
	private int divisions;

	void OnEnable()
	{
		isMovingDownNow = false;
		if(type == Row.RowType.Instantiate)
		{
			if(!shouldRestoreData)
			{
				// A new row starts with no y slot (-1), so currentYPositionNumber must be assigned
				// before SetYPos runs.
				currentYPositionNumber = -1;
				InstantiateObjectsInRow();
				ManageDifficulty();
			}
			else
			{
				RestoreStateOfThisRow();
			}
			
		}
		else
		{
			// One second later HitsLeft is parsed back from NumberText; int.Parse accepts the
			// padding spaces added below.
			Invoke("GetNumberOfHits",1f);
			if(Parent.GetComponent<Row>().shouldRestoreData)
			{
				// A restored block takes the count saved for its slot.
				tempValueOfObstacle = HitsLeft = Parent.GetComponent<Row>().ValueOfObstacle[myIndexInParent];
			}
			else
			{
				tempValueOfObstacle = HitsLeft = GameManager.instance.currentScore;
				// Range(0,10) > 7 holds only for 8 or 9, so two blocks in ten start at double the
				// score; for example, 12 becomes 24.
				if(Random.Range(0,10) > 7)
				{
					tempValueOfObstacle = HitsLeft *= 2;
				}
			}

			SetColorOfObstacle();
			NumberText.gameObject.SetActive(false);
			
  			if(NumberText != null)
  			{
  				// Squares show the bare number. Right-pointing triangles add a trailing space
  				// under 10. All other shapes get two leading spaces under 10 and one otherwise, so
  				// 7 on a TriUpLeft block shows as "  7".
  				if(type == Row.RowType.Square)
  				{
  					NumberText.text = string.Empty + HitsLeft;
  				}
  				else if(type == Row.RowType.TriUpRight || type == Row.RowType.TriDownRight)
  				{
  					if(HitsLeft < 10)
	  				{
	  					NumberText.text = string.Empty + HitsLeft + " ";
	  				}
	  				
	  				else
	  				{
	  					NumberText.text = string.Empty + HitsLeft;
	  				}
  				}
  				else
	  			if(HitsLeft < 10)
	  			{
	  				NumberText.text = "  " + HitsLeft;
	  			}
	  			else
	  			{
	  				NumberText.text = " " + HitsLeft;
	  			}
  			}
  			// The starting count is written at once, so the row's slot holds it even before the
  			// first hit.
  			Parent.GetComponent<Row>().ValueOfObstacle[myIndexInParent] = HitsLeft;
  			
			SetColorOfObstacle();
			Invoke("SetColorOfObstacle",0.02f);

			Obstacle.enabled = true;
			NumberText.gameObject.SetActive(true);
		}
	}

	public SpriteRenderer Obstacle;
	public void GetNumberOfHits()
	{
		HitsLeft = int.Parse(NumberText.text);

	}
	int randNum;

	int tempValueOfObstacle;

	public void CheckAndSetPosition()
	{
		SetYPos();
	}
	/// <summary>
	/// Snaps a row to x 0, z -10 and the y in GameManager.yPositions at currentYPositionNumber
	/// whenever its y differs; blocks are left alone.
	/// </summary>
	public void SetYPos()
	{

		if(type == Row.RowType.Instantiate)
		{
			if(this.transform.position.y != GameManager.instance.yPositions[currentYPositionNumber])
			{
				print("SetPosForcefully");
				this.transform.position = new Vector3(0f,GameManager.instance.yPositions[currentYPositionNumber],-10f);

			}
			print("Called");
		}

	}

	/// <summary>
	/// Picks a colour band from HitsLeft: up to 5 uses colour 4, 6-12 colour 3, 13-30 colour 0,
	/// 31-49 colour 1, 50-70 colour 2, and 71 or more colour 5. Each band above 5 also sets
	/// Nextcolor to the band below it and sets divisions. The lowest band keeps whatever Nextcolor
	/// and divisions were set before. For example, 20 hits gives colour 0, next colour 3 and
	/// divisions 25.
	/// </summary>
	public void SetColorOfObstacle()
	{
		if(HitsLeft <= 5)
		{
			randColorNum = 4;
		}
		else
		if(HitsLeft >= 6 && HitsLeft <= 12)
		{
			randColorNum = 3;
			Nextcolor = 4;
			divisions = 15;
		}
		else
		if(HitsLeft >= 13 && HitsLeft <= 30)
		{
			randColorNum = 0;
			Nextcolor = 3;
			divisions = 25;
		}
		else
		if(HitsLeft >= 31 && HitsLeft <= 49)
		{
			randColorNum = 1;
			Nextcolor = 0;
			divisions = 45;
		}
		else
		if(HitsLeft >= 50 && HitsLeft <= 70)
		{
			randColorNum = 2;
			Nextcolor = 1;
			divisions = 65;
		}
		else
		if(HitsLeft >= 71)
		{
			randColorNum = 5;
			Nextcolor = 2;
			divisions = 80;
		}
		
		Obstacle.color = GameManager.instance.StartColors[randColorNum];

		NumberText.color = GameManager.instance.NumberTextColors[randColorNum];

		// Hidden blocks carry index -1 and have no slot to write into.
		if(myIndexInParent >= 0)
		{
			Parent.GetComponent<Row>().ValueOfObstacle[myIndexInParent] = HitsLeft;
		}

	}

	/// <summary>
	/// Fills every slot with a block. Both branches end with index 0, so each slot starts from
	/// ObjectsInRow[0] and is recorded as type 0, object 0.
	/// </summary>
	public void InstantiateObjectsInRow()
	{
		for(int i = 0;i<Positions.Length;i++)
		{
			


			if(Random.Range(0,10) > 4)
			{
				randomSelectedObject = 0;
				InstantiatedObjectsInRow[i] = Instantiate(ObjectsInRow[randomSelectedObject],Positions[i].transform.position,Quaternion.identity);
			}
			else
			{
				randomSelectedObject = Random.Range(0,ObjectsInRow.Length);
				randomSelectedObject = 0;
				InstantiatedObjectsInRow[i] = Instantiate(ObjectsInRow[randomSelectedObject],Positions[i].transform.position,Quaternion.identity);
			}
			IsObstacleActive[i] = 1;
			InstantiatedObjectsInRow[i].transform.parent = this.gameObject.transform;
			// Parent and slot index are set before activation because the block's OnEnable writes
			// its count into the row at that index.
			InstantiatedObjectsInRow[i].GetComponent<Row>().Parent = this.gameObject;
			InstantiatedObjectsInRow[i].GetComponent<Row>().myIndexInParent = i;
			InstantiatedObjectsInRow[i].SetActive(true);
			TypeOfObjectInRow[i].TypeOfObject = 0;
			TypeOfObjectInRow[i].Object = randomSelectedObject;

			numberOfObjectsInRowInstantiated++;
		}
	}

	/// <summary>
	/// Hides blocks to make gaps. Six times in ten it makes 4 to 6 tries (Range(4,7)), otherwise 1
	/// to 5. Each try picks a random slot and, if that slot is already hidden, tries one other
	/// slot, so fewer gaps than randNum may result. A hidden block keeps its GameObject, but its
	/// slot is marked empty and its index set to -1; SetItems then fills some of the gaps.
	/// </summary>
	public void ManageDifficulty()
	{
		if(Random.Range(0,10) >= 4)
		{
			randNum = Random.Range(4,7);
		}
		else
		{
			randNum = Random.Range(1,6);
		}

		for(int i = 0;i<randNum;i++)
		{
			int ranNum = Random.Range(0,InstantiatedObjectsInRow.Length);
			if(InstantiatedObjectsInRow[ranNum].activeInHierarchy)
			{
				InstantiatedObjectsInRow[ranNum].SetActive(false);
				IsObstacleActive[ranNum] = -1;
				InstantiatedObjectsInRow[ranNum].GetComponent<Row>().myIndexInParent = -1;
				TypeOfObjectInRow[ranNum].TypeOfObject = -1;
				TypeOfObjectInRow[ranNum].Object = -1;
				numberOfObjectsInRowInstantiated--;
			}
			else
			{
				ranNum = Random.Range(0,InstantiatedObjectsInRow.Length);
				if(InstantiatedObjectsInRow[ranNum].activeInHierarchy)
				{
					InstantiatedObjectsInRow[ranNum].SetActive(false);
					IsObstacleActive[ranNum] = -1;
					InstantiatedObjectsInRow[ranNum].GetComponent<Row>().myIndexInParent = -1;
					TypeOfObjectInRow[ranNum].TypeOfObject = -1;
					TypeOfObjectInRow[ranNum].Object = -1;
					numberOfObjectsInRowInstantiated--;
				}
			}
		}
		SetItems();
	}

	/// <summary>
	/// Turns hidden block slots into items. A slot qualifies only if its object's name contains
	/// Obstacle, it is inactive and it has no item yet. Each item replaces the block in
	/// InstantiatedObjectsInRow, takes the slot index and is recorded as type 1.
	/// InstantiatedItemsnumber is the next free index in InstantiatedItems and only grows.
	/// </summary>
	public void SetItems()
	{
		// Once the score exceeds the ball count, one Items[0] goes into the first free gap. The
		// scan runs from the left four times in ten (values 6-9) and from the right otherwise.
		if(GameManager.instance.currentScore > GameManager.instance.numberOfBalls)
		{
			if(Random.Range(0,10) > 5)
			{
				for(int i = 0;i<InstantiatedObjectsInRow.Length;i++)
				{
					if(InstantiatedObjectsInRow[i].name.Contains("Obstacle"))
					{

						if(!InstantiatedObjectsInRow[i].GetComponent<Row>().positionUsedByItem && !InstantiatedObjectsInRow[i].activeInHierarchy)
						{
							randomSelectedObject = 0;
							InstantiatedObjectsInRow[i].GetComponent<Row>().positionUsedByItem = true;
							InstantiatedItems[InstantiatedItemsnumber] = Instantiate(Items[randomSelectedObject],InstantiatedObjectsInRow[i].transform.position,Quaternion.identity);
							InstantiatedItems[InstantiatedItemsnumber].GetComponent<Break>().Parent = this.gameObject;
							InstantiatedItems[InstantiatedItemsnumber].transform.parent = this.gameObject.transform;
							InstantiatedItems[InstantiatedItemsnumber].SetActive(true);

							IsObstacleActive[i] = 1;
							InstantiatedObjectsInRow[i] = InstantiatedItems[InstantiatedItemsnumber];
							InstantiatedObjectsInRow[i].GetComponent<Break>().myIndexInParent = i;
							TypeOfObjectInRow[i].TypeOfObject = 1;
							TypeOfObjectInRow[i].Object = randomSelectedObject;

							InstantiatedItemsnumber++;
							break;
						}
					}
				}
			}
			else
			{
				for(int i = InstantiatedObjectsInRow.Length-1;i>=0;i--)
				{
					if(InstantiatedObjectsInRow[i].name.Contains("Obstacle"))
					{

						if(!InstantiatedObjectsInRow[i].GetComponent<Row>().positionUsedByItem && !InstantiatedObjectsInRow[i].activeInHierarchy)
						{
							randomSelectedObject = 0;
							InstantiatedObjectsInRow[i].GetComponent<Row>().positionUsedByItem = true;
							InstantiatedItems[InstantiatedItemsnumber] = Instantiate(Items[randomSelectedObject],InstantiatedObjectsInRow[i].transform.position,Quaternion.identity);
							InstantiatedItems[InstantiatedItemsnumber].GetComponent<Break>().Parent = this.gameObject;
							InstantiatedItems[InstantiatedItemsnumber].transform.parent = this.gameObject.transform;
							InstantiatedItems[InstantiatedItemsnumber].SetActive(true);

							IsObstacleActive[i] = 1;
							InstantiatedObjectsInRow[i] = InstantiatedItems[InstantiatedItemsnumber];
							InstantiatedObjectsInRow[i].GetComponent<Break>().myIndexInParent = i;
							TypeOfObjectInRow[i].TypeOfObject = 1;
							TypeOfObjectInRow[i].Object = randomSelectedObject;

							InstantiatedItemsnumber++;
							break;
						}
					}
				}
			}
			// Then, half the time, one Items[Items.Length - 1] is placed the same way, with a coin
			// flip choosing the scan direction.
			if(Random.Range(0,10) >= 5)
			{
				if(Random.Range(0,10) >= 5)
				{
					for(int i = 0;i<InstantiatedObjectsInRow.Length;i++)
					{
						if(InstantiatedObjectsInRow[i].name.Contains("Obstacle"))
						{

							if(!InstantiatedObjectsInRow[i].GetComponent<Row>().positionUsedByItem && !InstantiatedObjectsInRow[i].activeInHierarchy)
							{
								randomSelectedObject = Items.Length - 1;
								InstantiatedObjectsInRow[i].GetComponent<Row>().positionUsedByItem = true;
								InstantiatedItems[InstantiatedItemsnumber] = Instantiate(Items[randomSelectedObject],InstantiatedObjectsInRow[i].transform.position,Quaternion.identity);
								InstantiatedItems[InstantiatedItemsnumber].GetComponent<Break>().Parent = this.gameObject;
								InstantiatedItems[InstantiatedItemsnumber].transform.parent = this.gameObject.transform;
								InstantiatedItems[InstantiatedItemsnumber].SetActive(true);

								IsObstacleActive[i] = 1;
								InstantiatedObjectsInRow[i] = InstantiatedItems[InstantiatedItemsnumber];
								InstantiatedObjectsInRow[i].GetComponent<Break>().myIndexInParent = i;
								TypeOfObjectInRow[i].TypeOfObject = 1;
								TypeOfObjectInRow[i].Object = randomSelectedObject;

								InstantiatedItemsnumber++;
								break;
							}
						}
					}
				}
				else
				{
					for(int i = InstantiatedObjectsInRow.Length-1;i>=0;i--)
					{
						if(InstantiatedObjectsInRow[i].name.Contains("Obstacle"))
						{

							if(!InstantiatedObjectsInRow[i].GetComponent<Row>().positionUsedByItem && !InstantiatedObjectsInRow[i].activeInHierarchy)
							{
								randomSelectedObject = Items.Length - 1;
								InstantiatedObjectsInRow[i].GetComponent<Row>().positionUsedByItem = true;
								InstantiatedItems[InstantiatedItemsnumber] = Instantiate(Items[randomSelectedObject],InstantiatedObjectsInRow[i].transform.position,Quaternion.identity);
								InstantiatedItems[InstantiatedItemsnumber].GetComponent<Break>().Parent = this.gameObject;
								InstantiatedItems[InstantiatedItemsnumber].transform.parent = this.gameObject.transform;
								InstantiatedItems[InstantiatedItemsnumber].SetActive(true);

								IsObstacleActive[i] = 1;
								InstantiatedObjectsInRow[i] = InstantiatedItems[InstantiatedItemsnumber];
								InstantiatedObjectsInRow[i].GetComponent<Break>().myIndexInParent = i;
								TypeOfObjectInRow[i].TypeOfObject = 1;
								TypeOfObjectInRow[i].Object = randomSelectedObject;

								InstantiatedItemsnumber++;
								break;
							}
						}
					}
				}
			}
		}
	


			

		// Past score 2, six times in ten the first six slots are scanned. Up to three gaps get an
		// item whose index runs from 1 to Items.Length - 2, each one distinct.
		if(GameManager.instance.currentScore > 2)
		{
			if(Random.Range(0,10) >= 4)
			{
				// position counts the items placed in this pass and is also ReturnUniqueNum's
				// write index into usedUpnums.
				position = 0;

				// The fixed bound of six requires the row to have at least six slots.
				for(int i = 0;i<6;i++)
				{
					if(InstantiatedObjectsInRow[i].name.Contains("Obstacle"))
					{

						if(!InstantiatedObjectsInRow[i].GetComponent<Row>().positionUsedByItem && !InstantiatedObjectsInRow[i].activeInHierarchy && position < 3)
						{
							randomSelectedObject = ReturnUniqueNum(1,Items.Length - 1);
							InstantiatedObjectsInRow[i].GetComponent<Row>().positionUsedByItem = true;
							InstantiatedItems[InstantiatedItemsnumber] = Instantiate(Items[randomSelectedObject],InstantiatedObjectsInRow[i].transform.position,Quaternion.identity);
							InstantiatedItems[InstantiatedItemsnumber].transform.parent = this.gameObject.transform;
							InstantiatedItems[InstantiatedItemsnumber].GetComponent<Break>().Parent = this.gameObject;
							InstantiatedItems[InstantiatedItemsnumber].SetActive(true);

							IsObstacleActive[i] = 1;
							InstantiatedObjectsInRow[i] = InstantiatedItems[InstantiatedItemsnumber];
							InstantiatedObjectsInRow[i].GetComponent<Break>().myIndexInParent = i;
							TypeOfObjectInRow[i].TypeOfObject = 1;
							TypeOfObjectInRow[i].Object = randomSelectedObject;
							InstantiatedItemsnumber++;
						}
					}
				}
			}
		}

	}

	public int[] usedUpnums;
	private int position;
	private int uniqueNum;

	/// <summary>
	/// Draws from Random.Range(min, max), whose upper bound is exclusive, and rerolls until the
	/// value differs from the first three usedUpnums entries. It then stores the value at
	/// usedUpnums[position] and advances position. usedUpnums needs at least three entries, and the
	/// range must contain a value not yet stored or the loop never ends. For example, with min 1,
	/// max 4 and 1 and 2 stored, only 3 can be returned.
	/// </summary>
	public int ReturnUniqueNum(int min,int max)
	{
		uniqueNum = Random.Range(min,max);
		while(uniqueNum == usedUpnums[0] || uniqueNum == usedUpnums[1] || uniqueNum == usedUpnums[2])
		{
			uniqueNum = Random.Range(min,max);
		}
		usedUpnums[position] = uniqueNum;
		position++;
		return uniqueNum;
	}

	/// <summary>
	/// Rebuilds only the slots flagged 1 at Positions[i]: a block (type 0) with its saved count, or
	/// an item (type 1). Rebuilt objects are packed into InstantiatedObjectsInRow by k while
	/// keeping slot i as their index, so flags [1,-1,1] fill array entries 0 and 1 with indices 0
	/// and 2.
	/// </summary>
	public void RestoreStateOfThisRow()
	{
		if(shouldRestoreData)
		{
			int k = 0;
			for(int i = 0;i<IsObstacleActive.Length;i++)
			{
				if(IsObstacleActive[i] == 1)
				{
					if(TypeOfObjectInRow[i].TypeOfObject == 0)
					{
						InstantiatedObjectsInRow[k] = Instantiate(ObjectsInRow[TypeOfObjectInRow[i].Object],Positions[i].transform.position,Quaternion.identity);
						InstantiatedObjectsInRow[k].GetComponent<Row>().HitsLeft = ValueOfObstacle[i];
						InstantiatedObjectsInRow[k].transform.parent = this.gameObject.transform;
						InstantiatedObjectsInRow[k].GetComponent<Row>().Parent = this.gameObject;
						InstantiatedObjectsInRow[k].GetComponent<Row>().myIndexInParent = i;

						InstantiatedObjectsInRow[k].SetActive(true);

						
						InstantiatedObjectsInRow[k].GetComponent<Row>().SetHitsLeftText();
					}
					else
					if(TypeOfObjectInRow[i].TypeOfObject == 1)
					{
						InstantiatedObjectsInRow[k] = Instantiate(Items[TypeOfObjectInRow[i].Object],Positions[i].transform.position,Quaternion.identity);
						InstantiatedObjectsInRow[k].transform.parent = this.gameObject.transform;
						InstantiatedObjectsInRow[k].GetComponent<Break>().Parent = this.gameObject;
						InstantiatedObjectsInRow[k].GetComponent<Break>().myIndexInParent = i;
						InstantiatedObjectsInRow[k].SetActive(true);
					}
					k++;
				}
			}
		}
	}

	/// <summary>
	/// Debounces the destroy check: each call cancels any pending check and schedules a new one
	/// 0.15 s out, so blocks breaking together cause a single check.
	/// </summary>
	public void CheckAndDestroy()
	{
		CancelInvoke("CheckNowToDestroy");
		Invoke("CheckNowToDestroy",0.15f);
	}

	private int tempCount;

	/// <summary>
	/// Destroys the row once none of its tracked objects is active; null entries count as gone.
	/// </summary>
	public void CheckNowToDestroy()
	{
		tempCount = 0;
		if(type == Row.RowType.Instantiate)
		{
			for(int i = 0;i<InstantiatedObjectsInRow.Length;i++)
			{
				if(InstantiatedObjectsInRow[i] != null && InstantiatedObjectsInRow[i].activeInHierarchy)
				{
					tempCount++;
				}
			}

			if(tempCount == 0)
			{
				Destroy(this.gameObject);
			}
			else
			{
				tempCount = 0;
			}
		}

			
	}

	/// <summary>
	/// Uses the same padding rules as OnEnable. At zero hits the text is left unchanged, so it
	/// still shows the last count of 1 or more.
	/// </summary>
	public void SetHitsLeftText()
	{
		if(NumberText != null)
		{
			if(HitsLeft >= 1)
			{
				if(type == Row.RowType.Square)
  				{
  					NumberText.text = string.Empty + HitsLeft;
  				}
  				else if(type == Row.RowType.TriUpRight || type == Row.RowType.TriDownRight)
  				{
  					if(HitsLeft < 10)
	  				{
	  					NumberText.text = string.Empty + HitsLeft + " ";
	  				}
	  				
	  				else
	  				{
	  					NumberText.text = string.Empty + HitsLeft;
	  				}
  				}
  				else
				if(HitsLeft < 10)
				{
					NumberText.text = "  " + HitsLeft;
				}
				else
				{
					NumberText.text = " " + HitsLeft;
				}
			}
			
		}
	}

	/// <summary>
	/// Deactivates the row when no object in its array is active. This runs from DecrementHits
	/// while the hit block is still active, so that block counts itself.
	/// </summary>
	public void CheckAndDisableParent()
	{
		int activeCount = 0;
		if(Parent != null)
		{
			for(int i = 0;i<Parent.GetComponent<Row>().InstantiatedObjectsInRow.Length;i++)
			{
				if(Parent.GetComponent<Row>().InstantiatedObjectsInRow[i] != null && Parent.GetComponent<Row>().InstantiatedObjectsInRow[i].activeInHierarchy)
				{
					activeCount++;
				}
			}
		}
		if(activeCount == 0)
		{
			Parent.SetActive(false);
		}
	}

	public void DecrementHits()
	{
		// HitsLeft never drops below 0.
		if(HitsLeft > 0)
		{
			HitsLeft--;
		}
		Parent.GetComponent<Row>().ValueOfObstacle[myIndexInParent] = HitsLeft;
		SetHitsLeftText();
		CheckAndDisableParent();
		// A block that is already shrinking away has its sprite hidden and is not destroyed again.
		if(HitsLeft <= 0 && SpriteColor.gameObject.activeSelf)
		{
			StartCoroutine(DestroyAnim());
		}
	}

	/// <summary>
	/// Hides the sprite, then shrinks the block toward zero scale at 15 units per second of vector
	/// length. From scale (1,1,1) that takes about 1.73/15, roughly 0.12 s, and because MoveTowards
	/// lands exactly on zero, the equality test ends the loop.
	/// </summary>
	IEnumerator DestroyAnim()
	{
		EnableParticleSystem();
		while(transform.localScale.x != 0f)
		{
			transform.localScale = Vector3.MoveTowards(transform.localScale,Vector3.zero,15f * Time.deltaTime);
			yield return null;
		}
		yield return null;
		// The row check runs 0.15 s later, so by then Disable below has deactivated this block and
		// it is not counted.
		Parent.GetComponent<Row>().CheckAndDestroy();
		
		Disable();
	}

	/// <summary>
	/// Shows the particle effect in place of the sprite and gives the hidden sprite the particle's
	/// start colour.
	/// </summary>
	public void EnableParticleSystem()
	{
		SpriteColor.gameObject.SetActive(false);
		SpriteColor.color = particle.startColor;
		particle.gameObject.SetActive(true);
	}

	/// <summary>
	/// Marks the slot empty (flag, type and object all -1) so saves and restores skip it, then
	/// deactivates the block.
	/// </summary>
	public void Disable()
	{
		Parent.GetComponent<Row>().IsObstacleActive[myIndexInParent] = -1;
  		Parent.GetComponent<Row>().TypeOfObjectInRow[myIndexInParent].TypeOfObject = -1;
  		Parent.GetComponent<Row>().TypeOfObjectInRow[myIndexInParent].Object = -1;
		this.gameObject.SetActive(false);

	}

	private float changeValue;
	/// <summary>
	/// Only collisions with objects tagged PlayerBall count.
	/// </summary>
	void OnCollisionEnter2D(Collision2D colliderObject)
	{
		if(colliderObject.gameObject.tag == "PlayerBall")
		{
			// A hit at 1 plays the explode sound because this hit takes the block to 0.
			if(HitsLeft == 1)
			{
				GameManager.instance.AudioEffectSource.PlayOneShot(GameManager.instance.ExplodeSound,1f);
			}


			// At 9 or more hits, a count that matches an entry in scoreSets re-picks the colour
			// band before the decrement.
			if(HitsLeft >= 9)
			{
				for(int i = 0;i<GameManager.instance.scoreSets.Length;i++)
				{
					if(GameManager.instance.scoreSets[i] == HitsLeft)
					{
						SetColorOfObstacle();
					}
				}
			}

			DecrementHits();
			// The fade amount is divisions minus the new count, times the frame time. With 20 hits
			// (divisions 25), a hit leaves 19, giving 6 × 0.0167 ≈ 0.1 at 60 fps, a tenth of the
			// way toward the next colour.
			changeValue = divisions - HitsLeft;
			Obstacle.color = Color.Lerp(Obstacle.color,GameManager.instance.StartColors[Nextcolor],changeValue * Time.deltaTime);
			
		}
	}


	
}
