/*
 * Slides the object left at its own height from x 10 toward x -10. Once it is within 1 unit of the
 * end, it jumps back to x 10 with a new random speed.
 */
using UnityEngine;

public class Add_BerdMove : MonoBehaviour
{
    //开始坐标
    Vector3 star;
    //结束坐标
    Vector3 end;
    //当前坐标
    Vector3 cur_pos = Vector3.zero;

    //移动速度
    float move_speed = 0.5f;

	// Use this for initialization
	void Start () {
        star = new Vector3(10,this.gameObject.transform.position.y,0);
        end = new Vector3(-10, this.gameObject.transform.position.y,0);

	}
	
	// Update is called once per frame
	void Update () {
        this.gameObject.transform.position = Vector3.MoveTowards(this.gameObject.transform.position, end, move_speed * Time.deltaTime);

        cur_pos = this.gameObject.transform.position - end;
        if (cur_pos.magnitude <= 1) 
        {
            // The random draw replaces any speed added through SetMoveSpeed, so a boost lasts only
            // until the next wrap.
            move_speed = Random.Range(0.1f,0.3f);
            this.gameObject.transform.position = star;
        }

	}


    /// <summary>
    /// 设置移动速度
    /// </summary>
    public void SetMoveSpeed(float sp = 0.1f)
    {
        move_speed += sp;
    }
}
