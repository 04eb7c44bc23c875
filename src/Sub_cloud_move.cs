/*
 * Drifts a cloud toward x = 10 at its own height. Once within 1 unit it jumps back to x = -10 with
 * a new random speed between 0.1 and 0.3 units per second. At the starting 0.1, the 19-unit trip
 * takes about 190 seconds.
 */
using UnityEngine;

public class Sub_cloud_move : MonoBehaviour {
    private Vector3 star;
    private Vector3 end;
    private Vector3 cur_pos=Vector3.zero;
    private float move_speed=0.1f;
	// Use this for initialization
	void Start () {
        star = new Vector3(-10,this.gameObject.transform.position.y,0);
        end = new Vector3(10, this.gameObject.transform.position.y, 0);
	}
	
    void Update()
    {
        this.gameObject.transform.position= Vector3.MoveTowards(this.gameObject.transform.position, end , move_speed*Time.deltaTime);
        cur_pos = this.gameObject.transform.position - end;
        // The target and restart points have z = 0, so the object is pulled onto z = 0 as it moves
        // and when it is reset.
        if(cur_pos.magnitude<=1)
        {
            move_speed = Random.Range(0.1f, 0.3f);
           
            this.gameObject.transform.position = star;
        }
    }

}
