/*
 * Runs a drop-to-place scene. On mouse release, if the dragged Melsatro_clickmove.target lies
 * within Distance of the point its tag names, the object is destroyed and its counterpart in
 * GameOb is shown. The tag must parse as an integer index into both Points and GameOb. After five
 * placements, Win shows particles and plays cVoice18, then sets the scene-done flag once the clip
 * ends, at least two seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Melsatro_Scene6Script : MonoBehaviour
{
    public Transform[] Points;
    public GameObject[] GameOb;

    [Header("两个距离之间满足要求")]
    public float Distance;

    //判断物品个数
    private int ThingsNum;

    public GameObject Particles;

    public AudioClip cVoice18;
    public AudioSource true_Audio;
    private AudioSource Win_Audio;

    private void Start()
    {
        Win_Audio = GetComponent<AudioSource>();
    }

    IEnumerator Win()
    {
        Particles.SetActive(true);
        Win_Audio.clip = cVoice18;
        Win_Audio.Play();
        yield return new WaitForSeconds(2.0f);

        while (Win_Audio.isPlaying)
        {
            yield return null;
        }

        Melsatro_ScenesManage.isDone = true;
    }

    void Update()
    {
        if (Melsatro_clickmove.target != null && Vector2.Distance(Melsatro_clickmove.target.transform.position, Points[int.Parse(Melsatro_clickmove.target.tag)].position) < Distance && Input.GetMouseButtonUp(0))
        {
            true_Audio.Play();
             ThingsNum++;
            // Destroy is deferred to the end of the frame, so the tag can still be read on the
            // next line.
            Destroy(Melsatro_clickmove.target);
            GameOb[int.Parse(Melsatro_clickmove.target.tag)].SetActive(true);
        }

        if (ThingsNum >= 5)
        {           
            // Resetting the count keeps Win from starting again on every frame.
            ThingsNum = 0;
            StartCoroutine(Win());
        }
    }
}
