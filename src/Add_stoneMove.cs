/*
 * Moves this object at the Stone_speed of Add_Scene121 on the object named Manager: straight down
 * while above local y 0, then below it towards (4, -5) when x is positive, towards (-4, -5) when x
 * is negative, or straight down at x 0. It is destroyed once local y reaches -5; for example, a
 * stone at (1, -1) slides towards (4, -5) and is removed there.
 */
using UnityEngine;

public class Add_stoneMove : MonoBehaviour
{
    GameObject manager;

    void Start()
    {
        manager = GameObject.Find("Manager");
    }

    void Update()
    {
        if (transform.localPosition.y > 0)
        {
            transform.Translate(Vector3.down * manager.GetComponent<Add_Scene121>().Stone_speed * Time.deltaTime);
        }
        else if (transform.localPosition.y < 0)
        {
            if (transform.localPosition.x > 0)
            {
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(4, -5, 0), manager.GetComponent<Add_Scene121>().Stone_speed * Time.deltaTime);
            }
            else if (transform.localPosition.x < 0)
            {
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(-4, -5, 0), manager.GetComponent<Add_Scene121>().Stone_speed * Time.deltaTime);
            }
            else
            {
                transform.Translate(Vector3.down * manager.GetComponent<Add_Scene121>().Stone_speed * Time.deltaTime);
            }
        }

        //超出屏幕 删除自身
        if (transform.localPosition.y <= -5f)
        {
            Destroy(gameObject);
        }
    }
}
