/*
 * Removes its own GameObject two seconds after Start, using a coroutine that waits and then calls
 * Destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DragonBones;

public class Add_waterbombparticle : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        StartCoroutine(DestoryThis());
    }
    private IEnumerator DestoryThis()
    {
        yield return new WaitForSeconds(2);
        Destroy(gameObject);
    }
 
}
