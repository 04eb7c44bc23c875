/*
 * Spawns a random bubble prefab at a random spawn point every 3 seconds while b_creat is true. The
 * first spawn comes 3 seconds after Start.
 */
using UnityEngine;

public class Sub_BubbleCreat : MonoBehaviour {
    public GameObject[] bubblePrefabS;
    public Transform[] CreatPosS;
    private float f_time;
    public bool b_creat=true;
    private readonly float timeMax = 3.0f;
	// Use this for initialization
	void Start () {
        f_time = timeMax;
	}
	
	// Update is called once per frame
	void Update () {
        if (b_creat == true)
        {
            f_time -= Time.deltaTime;
            if (f_time <= 0.0f)
            {
                //重置时间..
                f_time = timeMax;
                // The int overload of Random.Range excludes the length, so every prefab and every
                // spawn point can be chosen.
                GameObject temp = Instantiate(bubblePrefabS[Random.Range(0, bubblePrefabS.Length)]);
                temp.transform.position = CreatPosS[Random.Range(0, CreatPosS.Length)].position;

            }
        }
	}
}
