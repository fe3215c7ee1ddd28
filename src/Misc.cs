/*
 * Controls a launched ball that flags a pickup ball as active in GameManager and pushes itself up
 * with a force of 500. A pickup ball that falls below y -7.2 is frozen on that line. Once
 * GameManager allows it and its first ball sits on the same line, it slides over to that ball,
 * takes the selected colour and destroys itself.
 */
using UnityEngine;

public class Misc : MonoBehaviour 
{
	public Rigidbody2D rb;
	public bool isPickupBall;
	public bool reachedAtBase;
	// Use this for initialization
	void Start () 
	{
		GameManager.instance.PickUpballActive = true;
		rb = this.gameObject.GetComponent<Rigidbody2D>();
		rb.AddForce(Vector2.up * 500f);
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(isPickupBall)
		{
			if(this.transform.position.y < -7.2f  && !reachedAtBase)
			{
				rb.isKinematic = true;
				rb.gravityScale = 0f;
				this.transform.position = new Vector3(this.transform.position.x,-7.2f,this.transform.position.z);
				reachedAtBase = true;
				Vector3 temp = rb.velocity;
				temp.y = 0f;
				rb.velocity = temp;
				Debug.Log("Reached base");
			}

			if(GameManager.instance.FirstBall != null && reachedAtBase && GameManager.instance.nowPickUpBallMovesToMainBall)
			{
				if(GameManager.instance.FirstBall.transform.position.y == -7.2f)
				{
					this.GetComponent<SpriteRenderer>().color = Color.Lerp(this.GetComponent<SpriteRenderer>().color,GameManager.instance.BallColors[GameManager.instance.selectedColor],15f * Time.deltaTime);
					this.transform.position = Vector3.MoveTowards(this.transform.position,GameManager.instance.FirstBall.transform.position,50f * Time.deltaTime);
					// MoveTowards lands exactly on its target, so this exact x match is eventually
					// reached.
					if(this.transform.position.x == GameManager.instance.FirstBall.transform.position.x)
					{
						Destroy(this.gameObject);
					}
				}
			}
		}
	}
}
