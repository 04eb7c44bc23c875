/*
 * Runs a tap scene: after an opening voice, input turns on and a hand hint points at the boat,
 * which tilts every 10 seconds until tapped. Tapping a bird plays its click animation and sets its
 * speed; tapping the boat saves a progress flag, plays its click animation, moves it left and
 * loads MelsatroSelect. A press picks the object and the release acts on it, and each tap target
 * is gated by its own BoxCollider2D.
 */
using System.Collections;
using DragonBones;
using UnityEngine;

public class Add_Scene127 : MonoBehaviour
{
    public GameObject Boat;
    private UnityArmatureComponent BoatArmature;
    private GameObject cur_obj;
    private float f_time;

    /// <summary>
    /// The boat's exit point: x -8.7 at the boat's starting y, set in Start.
    /// </summary>
    private Vector3 destpos = Vector3.zero;
    private readonly float timerMax = 10f;
    public GameObject clickparticle;
    public GameObject Handpoint;
    //音效
    public AudioSource click1_audio;
    public AudioSource berdvoice_audio;


    public AudioClip aVoice55;

    void Start()
    {
        BoatArmature = Boat.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        destpos = new Vector3(-8.7f, Boat.transform.position.y, 0);
        StartCoroutine(Init());
    }

    void Update()
    {
        if (MelsatroGameManager.getInstance().ephemeralData.b_input)
        {
            if (Input.GetMouseButtonDown(0))
            {
                cur_obj = Melsatro_RayCast._instance.Getfirst();
                if (cur_obj != null)
                {
                    MelsatroGameManager.getInstance().PlayParticle(clickparticle);
                    MelsatroSoundManager.Instance.PlaySound(click1_audio);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (cur_obj != null)
                {
                    // A boat or bird whose collider is off is ignored, so a tap during its
                    // animation does nothing.
                    if (cur_obj.name == "Boat_6" && cur_obj.GetComponent<BoxCollider2D>().enabled)
                    {
                        Handpoint.SetActive(false);
                        StartCoroutine(PlayBoatClick());
                    }
                    else if (cur_obj.GetComponent<BoxCollider2D>().enabled)
                    {
                        if (cur_obj.name == "Berd_7" || cur_obj.name == "Berd_8")
                        {
                            StartCoroutine(PlayBerdClick(cur_obj));
                        }
                    }
                }

                // Cleared on every release, even when the press hit nothing.
                cur_obj = null;
            }
        }
    }

    IEnumerator Init()
    {

        MelsatroSoundManager.Instance.PlayVoice(aVoice55);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice55"));
        MelsatroGameManager.getInstance().ephemeralData.b_input = true;
        Handpoint.SetActive(true);

        StartCoroutine(Freewinds());
    }

    /// <summary>
    /// Plays the boat's "tilt" every 10 seconds until the boat is tapped; this loop never ends
    /// and stops only with the scene.
    /// </summary>
    IEnumerator Freewinds()
    {
        while (true)
        {
            // Time builds up every frame; reaching 10 with the collider on plays tilt and restarts
            // the count.
            f_time += Time.deltaTime;
            if (f_time >= timerMax && Boat.GetComponent<BoxCollider2D>().enabled)
            {
                f_time = 0;
                BoatArmature.animation.Play("tilt");
            }
            yield return 0;
        }
    }

    IEnumerator PlayBoatClick()
    {
        // The flag is written to storage as soon as the boat is tapped, before any animation.
        if (!MelsatroGameManager.getInstance().ephemeralData.permanentData.b_Subtraction)
        {
            MelsatroGameManager.getInstance().ephemeralData.permanentData.b_Subtraction = true;
        }

        MelsatroGameManager.getInstance().SaveData(Application.persistentDataPath);

        // Turning the collider off ignores further taps and stops Freewinds from tilting.
        Boat.GetComponent<BoxCollider2D>().enabled = false;
        BoatArmature.animation.Play("click");

        yield return 0;

        // One frame passes so lastAnimationState is the click animation, then its full time is
        // waited out.
        yield return new WaitForSeconds(BoatArmature.animation.lastAnimationState.totalTime);
        BoatArmature.animation.Play("normal");
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Boat, destpos, 1f));
        StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("MelsatroSelect"));
    }

    /// <summary>
    /// The collider is off while the click animation plays, then the bird flies on 0.1 faster.
    /// </summary>
    IEnumerator PlayBerdClick(GameObject cur_berd)
    {
        cur_berd.GetComponent<BoxCollider2D>().enabled = false;

        UnityArmatureComponent BerdArmature = cur_berd.transform.GetChild(0).GetComponent<UnityArmatureComponent>();

        BerdArmature.animation.Play("flying_click");
        MelsatroSoundManager.Instance.PlayVoice(berdvoice_audio);

        yield return 0;

        yield return new WaitForSeconds(BerdArmature.animation.lastAnimationState.totalTime);
        BerdArmature.animation.Play("flying");
        cur_berd.GetComponent<BoxCollider2D>().enabled = true;
        cur_berd.GetComponent<Add_BerdMove>().SetMoveSpeed(0.1f);

    }
}
