/*
 * Keeps this object turned with a dog's head. Start finds the head bone under the dog, and each
 * frame Update passes that head's world Z angle to SetlocalEulerAnglesZ on this transform.
 */
using DragonBones;
using UnityEngine;
using UnityEngine.UI;

public class Add_RudderRoate1 : MonoBehaviour
{
    public GameObject dog;
    GameObject doghead;
    void Start()
    {
        doghead = dog.transform.GetChild(0).GetChild(0).gameObject;
        // If no child is named "head", doghead stays the dog's first grandchild.
        for (int i = 0; i < doghead.transform.childCount; i++)
        {
            if (doghead.transform.GetChild(i).name == "head")
            {
                doghead = doghead.transform.GetChild(i).gameObject;
                break;
            }
        }

    }

    // Update is called once per frame
    void Update()
    {
        transform.SetlocalEulerAnglesZ(doghead.transform.eulerAngles.z);
    }
}
