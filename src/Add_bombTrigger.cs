/*
 * Shrinks the bomb toward scale 0.1 from Start. One second after spawning, it creates
 * waterbombparticle at its x and y and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class Add_bombTrigger :MonoBehaviour
{
    //定时关闭该组件
    const float timeMax = 1;
    float cur_time;

    public GameObject splashPrefab;
    public GameObject waterbombparticle;
    float scaleSpeed = 2.0f;
    bool b_timer = true;//是否可以计时

    Vector3 destVector = new Vector3(0.1f, 0.1f, 0);

	// Use this for initialization
	void Start () {
        StartCoroutine(Scaling());
	}
	
	// Update is called once per frame
	void Update () {
        if (b_timer)
        {
            cur_time += Time.deltaTime;

            if (cur_time >= timeMax)
            {
                b_timer = false;
                GameObject go = GameObject.Instantiate(waterbombparticle);
                go.transform.SetPositionXY(this.transform.position.x, this.transform.position.y);
                Destroy(gameObject);
            }
        }
	}

    IEnumerator Scaling()
    {
        // Vector2.Lerp drops z, so the scale's z becomes 0, matching destVector. If the
        // approximate equality is never reached, the coroutine ends when the object is destroyed
        // at one second.
        while(transform.localScale != destVector)
        {
            transform.localScale = Vector2.Lerp(transform.localScale, destVector, scaleSpeed * Time.deltaTime);
            yield return 0;
        }
    }
}
