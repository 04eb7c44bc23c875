/*
 * Runs a steering minigame. Stones spawn above the boat while the player drags the rudder left or
 * right. Init plays a voice, shows the hand hint, enables input, starts the life-icon watcher and
 * allows spawning. Update spawns a stone whenever b_Creat is true, lives remain and b_Stop is
 * false. CreatStone clears b_Creat for CreatWaittime seconds, so stones come one per interval.
 * Once b_Stop is set, the next spawn cycle raises b_next, and Update sends that through GoNext to
 * End, which moves the boat away and loads Add_Scene122.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DragonBones;
using UnityEngine.UI;
public class Add_Scene121 : MonoBehaviour
{
    public GameObject game;
    /// <summary>
    /// The last prefab in this array always spawns at the last creation point; every other prefab
    /// picks one of the three points at random.
    /// </summary>
    public GameObject[] stonePrefabs = new GameObject[4];
    public int boatlifeNum = 3;
    /// <summary>
    /// Three spawn points at y = 6 in the local space of game, filled in by Start.
    /// </summary>
    private Vector3[] CreatPoss = new Vector3[3];
    public GameObject boat;
    public GameObject HandPath;
    public Button[] boatlifeIcons;
    public float Stone_speed = 1;
    public float CreatWaittime = 4;
    public float offsetTime = 0.01f;
    public bool b_Stop = false;
    bool b_next = false;
    public bool b_Creat = false;
    public GameObject cur_obj;
    private Vector2 lastPos;
    private Vector2 currentPos;
    public Vector2 cur_direct = Vector2.zero;
    private float timer;
    public float speed;
    public GameObject clickparticle;
    public AudioSource clickaudio1;
    public AudioSource clickaudio2;
    public AudioSource RudderRoate_audio;
    public AudioSource boatHitaudio;
    public AudioSource boatIcondeath_a;
    public AudioSource Loseaudio;
    public AudioClip aVoice35;
    public AudioClip aVoice39;

    // Use this for initialization
    void Start()
    {
        CreatPoss[0] = new Vector3(-3, 6, 0);
        CreatPoss[1] = new Vector3(1.5f, 6, 0);
        CreatPoss[2] = new Vector3(0, 6, 0);
        StartCoroutine(Init());
    }

    // Update is called once per frame
    void Update()
    {

        if (MelsatroGameManager.getInstance().ephemeralData.b_input)
        {
            // CreatStone clears b_Creat on its first step, so only one spawn coroutine starts per
            // interval.
            if (b_Creat && boatlifeNum != 0 && !b_Stop)
            {
                StartCoroutine(CreatStone());
            }
            // GoNext clears b_next on its first step, so End starts only once.
            if (b_next)
            {
                StartCoroutine(GoNext());
            }
            if (Input.GetMouseButtonDown(0))
            {
                cur_obj = MelsatroGameManager.getInstance().RayCast_obj();
                // Any press hides the hand hint, even one that misses the rudder.
                HandPath.SetActive(false);
                if (cur_obj != null)
                {

                    if (cur_obj.name == "rudder")
                    {
                        MelsatroSoundManager.Instance.PlaySound(clickaudio1);
                        MelsatroGameManager.getInstance().PlayParticle(clickparticle);
                        // lastPos and currentPos start equal, so the first sample has no movement.
                        lastPos = MelsatroGameManager.getInstance().Getmouspos();
                        currentPos = MelsatroGameManager.getInstance().Getmouspos();
                        timer = 0;
                    }
                }
            }
            else if (Input.GetMouseButton(0))
            {
                if (cur_obj != null)
                {
                    if (cur_obj.name == "rudder")
                    {
                        currentPos = MelsatroGameManager.getInstance().Getmouspos();
                        timer += Time.deltaTime;
                        // Samples only once at least offsetTime seconds have gathered since the
                        // last accepted sample.
                        if (timer > offsetTime)
                        {
                            // Angle in degrees (0 to 180) between the two positions taken as
                            // vectors from the origin, e.g. (1,0) and (0,1) give 90; here it only
                            // decides whether the rudder sound plays.
                            speed = Vector2.Angle(lastPos, currentPos);
                            if (speed != 0)
                            {
                                if (!MelsatroSoundManager.Instance.GetsoundAudioSource().isPlaying)
                                {
                                    MelsatroSoundManager.Instance.PlaySound(RudderRoate_audio);
                                }
                            }

                            // The direction comes only from horizontal movement; equal x values
                            // change neither branch.
                            if (currentPos.x < lastPos.x)
                            {
                                if (cur_direct == Vector2.left)
                                {
                                    // An unchanged direction returns before lastPos and timer
                                    // reset. The anchor stays where the direction was set.
                                    // Example: dragging x 0→1 sets right and moves lastPos to 1;
                                    // moving to 2 keeps lastPos at 1, so going back to 0.5 still
                                    // reads as left.
                                    return;
                                }
                                cur_direct = Vector2.left;
                            }
                            if (currentPos.x > lastPos.x)
                            {
                                if (cur_direct == Vector2.right)
                                {
                                    return;
                                }
                                cur_direct = Vector2.right;
                            }

                            lastPos = currentPos;
                            timer = 0;
                        }
                    }                  
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (cur_obj != null)
                {
                    // Stops the shared sound source, which also cuts the rudder sound, but only
                    // when the press had hit an object.
                    MelsatroSoundManager.Instance.GetsoundAudioSource().Stop();
                }
                // Releasing always zeroes speed and direction, so the steering state never
                // outlives the drag.
                speed = 0;
                cur_direct=Vector2.zero;
                cur_obj = null;
            }
        }
    }

    IEnumerator boatIconUpdate()
    {
        while (true)
        {
            // Each frame disables the icon at index boatlifeNum; with 3 lives none changes, at 2
            // icons[2] is disabled, and icons already disabled stay so as the count drops.
            if (boatlifeNum < 3)
                boatlifeIcons[boatlifeNum].interactable = false;
            yield return 0;
        }
    }

    IEnumerator Init()
    {
        MelsatroSoundManager.Instance.PlayVoice(aVoice35);
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("aVoice35"));
        HandPath.SetActive(true);
        MelsatroGameManager.getInstance().ephemeralData.b_input = true;
        StartCoroutine(boatIconUpdate());
        b_Creat = true;
    }

    IEnumerator CreatStone()
    {
        b_Creat = false;
        // The integer Random.Range excludes its upper bound, so any prefab index can be picked.
        int stone_i = Random.Range(0, stonePrefabs.Length);
        GameObject cur_stone = Instantiate(stonePrefabs[stone_i]);
        cur_stone.transform.SetParent(game.transform);
        if (stone_i == stonePrefabs.Length - 1)
        {
            cur_stone.transform.localPosition = CreatPoss[CreatPoss.Length - 1];
        }
        else
        {
            cur_stone.transform.localPosition = CreatPoss[Random.Range(0, CreatPoss.Length)];

        }
        // b_Creat is raised again before b_Stop is checked, but Update's !b_Stop test stops
        // further spawns once stopping.
        yield return new WaitForSeconds(CreatWaittime);
        b_Creat = true;
        if (b_Stop)
        {
            // A 3-second gap after the last interval before the scene exit begins.
            yield return new WaitForSeconds(3);
            b_next = true;
        }
    }

    IEnumerator End()
    {
        b_next = false;
        speed = 0;
        cur_direct = Vector2.zero;
        cur_obj = null;
        // Input is turned off before the boat leaves, so rudder drags have no effect during the
        // exit.
        MelsatroGameManager.getInstance().ephemeralData.b_input = false;
        // Moves the boat to x = 0 and 5 units above its current y, and waits for the move to
        // finish before the ad and the scene load.
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(boat, new Vector3(0, boat.transform.position.y + 5, 0), 1, true));
        AdManager.Instance.LoadPopAd();
        yield return new WaitForSeconds(1);
        StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("Add_Scene122",0));
    }

    IEnumerator GoNext()
    {
        b_next = false;
        yield return StartCoroutine(End());
    }
}
