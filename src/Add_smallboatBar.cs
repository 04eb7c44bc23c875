/*
 * Moves the first child's icon upward each frame at one tenth of the Stone_speed of Add_Scene121
 * on the object named Manager, until its local y reaches 1.8; it then sets b_Stop there once and
 * stops moving.
 */
using UnityEngine;

public class Add_smallboatBar : MonoBehaviour
{
    GameObject smallboatIcon;
    GameObject manager;

    Vector3 destpos = new Vector3(0, 1.8f, 0);
    bool bj = true; //能否移动

    void Start()
    {
        manager = GameObject.Find("Manager");
        smallboatIcon = gameObject.transform.GetChild(0).gameObject;
    }

    void Update()
    {
        if (bj)
        {
            if (smallboatIcon.transform.localPosition.y >= destpos.y)
            {
                bj = false;
                manager.GetComponent<Add_Scene121>().b_Stop = true;
            }
            else
            {
                smallboatIcon.transform.Translate(Vector3.up * manager.GetComponent<Add_Scene121>().Stone_speed * 0.1f * Time.deltaTime);
            }
        }

    }
}
