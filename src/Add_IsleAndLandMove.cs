/*
 * While the shared input flag is set, moves the object down at the Stone_speed of Manager's
 * Add_Scene121 as long as local y is above 0. Below 0 it slides toward a bottom corner on its own
 * side, (7.5, -5) or (-7, -5). On reaching y -5 it is put back at its starting x and y 6.
 */
using UnityEngine;

public class Add_IsleAndLandMove : MonoBehaviour
{
    GameObject manager;

    //设置拉回的坐标
    private float f_x;
	// Use this for initialization
	void Start()
	{
        
        

	    // The starting local x is kept so each recycle returns the object to its original column.
	    f_x =transform.localPosition.x;

        

        manager = GameObject.Find("Manager");
	}

	// Update is called once per frame
	void Update()
	{

        //如果输入
        if (MelsatroGameManager.getInstance().ephemeralData.b_input)
        {
            if (transform.localPosition.y > 0)
            {

                transform.Translate(Vector3.down * manager.GetComponent<Add_Scene121>().Stone_speed * Time.deltaTime);

              
            }
            else if (transform.localPosition.y < 0)
            {
                if (transform.localPosition.x > 0)
                {
                    transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(7.5f, -5, 0), manager.GetComponent<Add_Scene121>().Stone_speed * Time.deltaTime);
                }
                else if (transform.localPosition.x < 0)
                {
                    transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(-7f, -5, 0), manager.GetComponent<Add_Scene121>().Stone_speed * Time.deltaTime);
                }
            }

            if (transform.localPosition.y <= -5)
            {
                transform.SetLocalPositionX(f_x);
                transform.SetLocalPositionY(6);
            }

        }



	}
}
