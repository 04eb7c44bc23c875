/*
 * Moves the object straight down at speed units per second and destroys it once f_time seconds
 * have counted down to zero.
 */
using UnityEngine;

public class ASC_StoneMove : MonoBehaviour
{

    public float speed = 3;
    public float f_time = 3;

    // Update is called once per frame
    void Update()
    {
        f_time -= Time.deltaTime;

        if (f_time <= 0)
        {
            Destroy(gameObject);
        }
        transform.Translate(Vector3.down * speed * Time.deltaTime);
    }
}
