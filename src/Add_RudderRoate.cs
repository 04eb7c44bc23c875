/*
 * Spins the rudder counter-clockwise while Manager's Add_Scene121 steers left and clockwise while
 * it steers right, at three times that scene's speed in degrees per second. Any other direction
 * leaves the rudder still.
 */
using UnityEngine;

public class Add_RudderRoate : MonoBehaviour
{

    GameObject manager;

	// Use this for initialization
	void Start () {
        manager = GameObject.Find("Manager");
	}
	
	// Update is called once per frame
	void Update () {

        if (manager.GetComponent<Add_Scene121>().cur_direct == Vector2.left)
        {
            gameObject.transform.Rotate(Vector3.forward * manager.GetComponent<Add_Scene121>().speed * 3 * Time.deltaTime);
        }
        else if (manager.GetComponent<Add_Scene121>().cur_direct == Vector2.right)
        {
            gameObject.transform.Rotate(Vector3.back * manager.GetComponent<Add_Scene121>().speed * 3 * Time.deltaTime);
        }
	}
}
