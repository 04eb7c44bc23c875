/*
 * Moves the aim by the direction Add_Joystick publishes and keeps the sprite's whole extent inside
 * x -6.4 to 6.4 and y -4.7 to 4.3.
 */
using UnityEngine;

public class Add_aim : MonoBehaviour { 
	//玩家属性
	private  float Width;
	private  float Height;
	//玩家的行动方向
	private Vector3 aimDirect = Vector3.zero;
	public float aimSpeed = 4;


	// Use this for initialization
	void Start()
	{
		Width =GetComponent<SpriteRenderer>().size.x;
		Height = GetComponent<SpriteRenderer>().size.y;
	}

	void Update()
	{
		aimDirect = new Vector3(Add_Joystick.x, Add_Joystick.y, 0);
		transform.Translate(aimDirect * aimSpeed * Time.deltaTime);

		// The half-size offset clamps the sprite's edge rather than its centre, so a width of 1
		// stops the centre at -5.9.
		if (transform.position.x - Width / 2 <= -6.4f)
		{
			transform.SetPositionXY(-6.4f + Width / 2, transform.position.y);
		}
		else if (transform.position.x + Width / 2 >= 6.4f)
		{
			transform.SetPositionXY(6.4f - Width / 2, transform.position.y);
		}

		if (transform.position.y - Height / 2 <= -4.7f)
		{
			transform.SetPositionXY(transform.position.x, -4.7f + Height / 2);
		}
		else if (transform.position.y + Height / 2 >= 4.3f)
		{
			transform.SetPositionXY(transform.position.x, 4.3f - Height / 2);
		}
	}
}
