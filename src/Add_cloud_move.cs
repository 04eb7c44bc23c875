using UnityEngine;

public class Add_cloud_move : MonoBehaviour
{
    //开始坐标
    Vector3 star;
    //结束坐标
    Vector3 end;
    //当前坐标
    Vector3 cur_pos = Vector3.zero;

    //移动速度
    float move_speed = 0.1f;

	// Use this for initialization
	void Start () {
        //开始坐标
        star = new Vector3(-10,this.gameObject.transform.position.y,0);
        //结束坐标
        end = new Vector3(10, this.gameObject.transform.position.y,0);

	}
	
	// Update is called once per frame
	void Update () {
        // Mirror of the bird: drifts left to right from x=-10 toward x=10.
        this.gameObject.transform.position = Vector3.MoveTowards(this.gameObject.transform.position, end, move_speed * Time.deltaTime);

        cur_pos = this.gameObject.transform.position - end;
        // Wraps back to the start once within 1 unit of the end, picking a new speed between 0.1
        // and 0.3.
        if (cur_pos.magnitude <= 1) 
        {
            //开始设置随机速度运动
            move_speed = Random.Range(0.1f,0.3f);
            //回到开始坐标
            this.gameObject.transform.position = star;
        }

	}
}
