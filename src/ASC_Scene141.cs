/*
 * Runs a slingshot mini-game in two stages. Init walks the dog in and plays its lines. In stage
 * one, a tap on wood1 runs Scene1Control, which slides the wood away, swaps Scene1 for Scene2 and
 * starts Scene2Control. In stage two the player drags wood1 onto slingshot_x, then drags
 * slingshot6, slingshot5 and slingshot4 on in turn, each appearing only after the previous one is
 * placed. Pulling the band, which LateUpdate stretches and aims, then fires stones. The shared
 * b_input flag gates all input: coroutines clear it while voices play. End restores Scene1 and
 * loads ASC_Scene140.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DragonBones;

public class ASC_Scene141 : MonoBehaviour
{
    public GameObject Dog;

    public GameObject Dog_z;

    /// <summary>
    /// Target the dog walks to in Init.
    /// </summary>
    Vector3 dogFirstPos = new Vector3(-1.98f, -3.52f, 0);

    public GameObject HandPoint;

    public GameObject HandPath1;

    public GameObject HandPath2;

    public GameObject wood1;

    public GameObject Scene1;

    public GameObject Scene2;

    /// <summary>
    /// First stop of the wood in Scene1Control. The second stop, woodPos2, is reached at twice the
    /// speed, and Scene2Control puts the hand pointer there.
    /// </summary>
    Vector3 woodPos1 = new Vector3(-0.81f, -2.52f, 0);

    Vector3 woodPos2 = new Vector3(5.3f,-1.5f, 0);

    /// <summary>
    /// Passed to MoveToPositionOnLine; Scene1Control doubles it for the wood's second leg.
    /// </summary>
    float speed = 2f;

    UnityArmatureComponent DogArmature;

    GameObject Cur_obj;

    public GameObject[] Coconuts;

    public GameObject slingshot_x;
    /// <summary>
    /// These are filled in Start from slingshot_x: its parent, which rotates when aiming; its first
    /// child; that child's first child, where a stone is loaded; and its second child, a line shown
    /// while a stone is loaded.
    /// </summary>
    GameObject slingshot_xParent;
    GameObject slingshot_xPj;
    GameObject CreatStonePos;
    GameObject line;

    public GameObject slingshot4;

    public GameObject slingshot5;

    public GameObject slingshot6;

    public GameObject stoneprefab;

    /// <summary>
    /// The stone currently loaded. It is created on press when CreatStonePos is empty and launched
    /// on release.
    /// </summary>
    GameObject cur_Bullet;

    /// <summary>
    /// b_scene1 enables the tap on wood1 and b_scene2 enables dragging it. Only Scene2Control
    /// switches them, so at most one is true at a time.
    /// </summary>
    bool b_scene1 = true, b_scene2;

    /// <summary>
    /// Vector3.zero means no previous sample, so the first LateUpdate of a drag only records the
    /// pointer. Each release resets it.
    /// </summary>
    Vector3 lastMousePosition = Vector3.zero;

    /// <summary>
    /// Set when a draggable object is pressed and cleared on every release; LateUpdate moves things
    /// only while it is true.
    /// </summary>
    bool ismove = false;

    public GameObject clickparticle;
    public GameObject rightparticle;

    public GameObject coconutsDown;

    public AudioSource clickaudio;
    public AudioSource stonemoveaudio;
    public AudioSource rightaudio;
    public AudioSource attackcoconuts;

    public AudioClip asVoice2;
    public AudioClip asVoice3;
    public AudioClip asVoice4;
    public AudioClip asVoice5;
    public AudioClip asVoice6;
    public AudioClip asVoice7;
    public AudioClip[] asVoice8to16;
    public AudioClip asVoice17;
    public AudioClip asVoice18;
    public AudioClip asVoice19;
    public AudioClip asVoice20_2;

    /// <summary>
    /// Each entry needs a first child with a UnityArmatureComponent that has an animation named
    /// after the object plus "_nothing0", which End plays.
    /// </summary>
    public GameObject[] coconutsArmatureCompoent = new GameObject[3];
    /// <summary>
    /// Hint round for Voicehint, starting at 1. It indexes asVoice8to16[i_bout - 1], so it must
    /// stay within that array's length.
    /// </summary>
    public int i_bout = 1;
    // Use this for initialization
    void Start()
    {
        DogArmature = Dog.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        // These lookups depend on slingshot_x's child order: child 0, then that child's children 0
        // and 1.
        slingshot_xParent = slingshot_x.transform.parent.gameObject;
        slingshot_xPj = slingshot_x.transform.GetChild(0).gameObject;
        CreatStonePos = slingshot_x.transform.GetChild(0).GetChild(0).gameObject;
        line = slingshot_x.transform.GetChild(0).GetChild(1).gameObject;
        StartCoroutine(Init());
    }

    // Update is called once per frame
    void Update()
    {
        if (MelsatroGameManager.getInstance().ephemeralData.b_input)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // The pressed object stays in Cur_obj, which LateUpdate's drag and the release
                // checks both use.
                Cur_obj = Melsatro_RayCast._instance.Getfirst();
                if(Cur_obj != null)
                {
                    MelsatroGameManager.getInstance().PlayParticle(clickparticle);
                    MelsatroSoundManager.Instance.PlaySound(clickaudio, 1);
                    // In stage two, pressing wood1 starts a drag and hides both hints. In stage
                    // one, pressing wood1 starts no drag; only the release acts.
                    if (b_scene2 && Cur_obj.name == "wood1")
                    {
                        ismove = true;
                        HandPoint.SetActive(false);
                        HandPath2.SetActive(false);
                    }
                    else if (Cur_obj.name == "slingshot6" || Cur_obj.name == "slingshot5" || Cur_obj.name ==
                        "slingshot4")
                    {
                        // The three parts only start a drag here; whether they landed is checked
                        // on release.
                        ismove = true;
                    }
                    else if (Cur_obj.transform.parent.name == "slingshot_x")
                    {
                        if (HandPath1.activeSelf)
                            HandPath1.SetActive(false);
                        ismove = true;
                        // A stone is created only when none is loaded, so repeated pulls reuse the
                        // loaded stone until it is fired.
                        if(CreatStonePos.transform.childCount == 0)
                        {
                            cur_Bullet = Instantiate(stoneprefab);
                            cur_Bullet.transform.SetParent(CreatStonePos.transform);
                            cur_Bullet.transform.SetLocalPositionXY(0);
                            line.SetActive(true);
                        }

                    }
                }
            } else if (Input.GetMouseButtonUp(0))
            {
                if(Cur_obj != null)
                {
                    // The stage-one tap disables wood1's collider until Scene2Control enables it
                    // again.
                    if (b_scene1 && Cur_obj.name == "wood1")
                    {
                        HandPoint.SetActive(false);
                        Cur_obj.GetComponent<BoxCollider2D>().enabled = false;
                        StartCoroutine(Scene1Control());
                    }
                    else if (b_scene2 && Cur_obj.name == "wood1")
                    {
                        // If this check fails, the wood stays where the drag left it, because
                        // LateUpdate has already moved its transform.
                        if (MelsatroGameManager.getInstance().GetTwoObjLenth(Cur_obj, slingshot_x, 3f))
                        {
                            slingshot_x.SetActive(true);
                            Destroy(Cur_obj);
                            StartCoroutine(slingShot_XControl());
                        }
                    }
                    else if (Cur_obj.name == "slingshot6" && MelsatroGameManager.getInstance().GetTwoObjLenth(Cur_obj, slingshot_x, 2.5f))
                    {
                        // Placing slingshot6 reveals the child named slingshot3 and then shows
                        // slingshot5, which in turn leads to slingshot4.
                        for (int i = 0; i < slingshot_x.transform.childCount; ++i)
                        {
                            if (slingshot_x.transform.GetChild(i).name == "slingshot3")
                            {
                                slingshot_x.transform.GetChild(i).gameObject.SetActive(true);
                                Destroy(Cur_obj);
                                break;
                            }
                        }
                        slingshot5.SetActive(true);
                    }
                    else if (Cur_obj.name == "slingshot5" && MelsatroGameManager.getInstance().GetTwoObjLenth(Cur_obj, slingshot_x, 2.5f))
                    {
                        for (int i = 0; i < slingshot_x.transform.childCount; ++i)
                        {
                            if (slingshot_x.transform.GetChild(i).name == "slingshot2")
                            {
                                slingshot_x.transform.GetChild(i).gameObject.SetActive(true);
                                Destroy(Cur_obj);
                                break;
                            }
                        }
                        slingshot4.SetActive(true);
                    }
                    else if(Cur_obj.name == "slingshot4" && MelsatroGameManager.getInstance().GetTwoObjLenth(Cur_obj, slingshot_x, 2.5f))
                    {
                        for (int i = 0; i < slingshot_x.transform.childCount; ++i)
                        {
                            if (slingshot_x.transform.GetChild(i).name == "slingshot1")
                            {
                                slingshot_x.transform.GetChild(i).gameObject.SetActive(true);
                                Destroy(Cur_obj);
                                break;
                            }
                        }
                        // The last part completes the slingshot. Success feedback plays at the
                        // parent, and Voicehint's first round gives the opening hint and shows
                        // HandPath1.
                        MelsatroGameManager.getInstance().PlayParticle(rightparticle, slingshot_xParent);
                        MelsatroSoundManager.Instance.PlaySound(rightaudio, 1);
                        StartCoroutine(Voicehint());
                    }
                    else if (Cur_obj.transform.parent.name == "slingshot_x")
                    {
                        // A stone is fired only if one is loaded. Input stays off after firing
                        // until ASC_BulletMove's miss or the hint after a hit turns it back on.
                        if (CreatStonePos.transform.childCount == 1)
                        {
                            MelsatroGameManager.getInstance().ephemeralData.b_input = false;
                            // Unparenting empties CreatStonePos, so the next press loads a new
                            // stone.
                            cur_Bullet.transform.parent = null;
                            // The stone flies from CreatStonePos toward slingshot_xPj, so the aim
                            // set by rotating slingshot_xParent in LateUpdate decides its path.
                            Vector3 cur_direct = slingshot_xPj.transform.position - CreatStonePos.transform.position;
                            cur_Bullet.GetComponent<ASC_BulletMove>().ismove = true;
                            cur_Bullet.GetComponent<ASC_BulletMove>().cur_direct = cur_direct.normalized;
                            MelsatroSoundManager.Instance.PlaySound(stonemoveaudio, 1);
                        }
                        // On every band release, whether or not a stone was loaded, the band snaps
                        // back to a 0.6 scale, its first child returns to local (0, -1.81) and the
                        // line is hidden.
                        Cur_obj.transform.SetLocalScaleY(0.6f);
                        Cur_obj.transform.GetChild(0).SetLocalPositionY(-1.81f);
                        Cur_obj.transform.GetChild(0).SetLocalPositionX(0);
                        line.SetActive(false);
                    }
                }
                // Reset on every release, whatever was held, which ends any drag.
                ismove = false;
                lastMousePosition = Vector3.zero;
                Cur_obj = null;
            }
        }
    }

    void LateUpdate()
    {
        if (ismove)
        {
            if (lastMousePosition != Vector3.zero)
            {
                // The pointer's world-space movement since the last frame, so dragged parts move
                // exactly with it.
                Vector3 offset = Camera.main.ScreenToWorldPoint(Input.mousePosition) - lastMousePosition;
                if (Cur_obj != null) {
                    if (Cur_obj.name == "slingshot6" || Cur_obj.name == "slingshot5" || Cur_obj.name == "slingshot4" ||
                        Cur_obj.name == "wood1")
                        Cur_obj.transform.position = Cur_obj.transform.position + offset;
                    else if (Cur_obj.transform.parent.name == "slingshot_x")
                    {
                        // Pulling down stretches the band. Moving the pointer 0.2 down adds 0.2 to
                        // the scale, so 0.7 becomes 0.9, and the result is clamped to 0.6–1.1.
                        Cur_obj.transform.SetLocalScaleY((Cur_obj.transform.localScale.y - offset.y));
                        if(Cur_obj.transform.localScale.y > 1.1f)
                        {
                            Cur_obj.transform.SetLocalScaleY(1.1f);
                        }else if(Cur_obj.transform.localScale.y < 0.6f)
                        {
                            Cur_obj.transform.SetLocalScaleY(0.6f);
                        }
                        Vector3 mousepos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        // The aim runs from slingshot_xParent to the pointer. It is flattened to
                        // the XY plane because ScreenToWorldPoint keeps a depth in z.
                        Vector3 dirc = mousepos - slingshot_xParent.transform.position;
                        dirc.Set(dirc.x, dirc.y ,0);
                        dirc.Normalize();
                        if(offset.magnitude != 0)
                        {
                            // Turns the parent so its up axis points at the pointer, but only in
                            // frames where the pointer moved.
                            slingshot_xParent.transform.rotation = Quaternion.LookRotation(Vector3.forward , dirc);                                
                        }
                        // The angle to world left limits the aim. Within 30° of left, the Z angle
                        // is forced to 50; at 140° or more it is forced to -50. A pointer straight
                        // to the right gives 180°, so -50.
                        var angle = Vector3.Angle(dirc, Vector3.left);
                        if (angle <= 30)
                        {
                            slingshot_xParent.transform.SetlocalEulerAnglesZ(50);
                        }
                        else if (angle >= 140)
                        {
                            slingshot_xParent.transform.SetlocalEulerAnglesZ(-50);
                        }
                    }
                }
            }
            // Records the pointer in every frame of a drag, including the first.
            lastMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
    }

    IEnumerator Init()
    {
        DogArmature.animation.Play("walk", -1);
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Dog, dogFirstPos, speed));
        DogArmature.animation.Play("talk4", -1);
        yield return 0;
        // Waits out talk4 by its total time, read one frame after Play.
        yield return new WaitForSeconds(DogArmature.animation.lastAnimationState.totalTime);
        DogArmature.animation.Play("talk01", -1);
        MelsatroSoundManager.Instance.PlayVoice(asVoice2, 1);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice2"));
        DogArmature.animation.Play("talk3", -1);
        MelsatroSoundManager.Instance.PlayVoice(asVoice3, 1);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice3"));
        DogArmature.animation.Play("stand2", -1);
        HandPoint.SetActive(true);
        // Input opens only after the intro voices.
        MelsatroGameManager.getInstance().ephemeralData.b_input = true;
    }

    IEnumerator Scene1Control()
    {
        // Input stays off through the wood's moves, the voice and the scene swap; Scene2Control
        // turns it back on.
        MelsatroGameManager.getInstance().ephemeralData.b_input = false;
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(wood1, woodPos1,speed));
        DogArmature.animation.Play("talk02", -1);
        MelsatroSoundManager.Instance.PlayVoice(asVoice4, 1);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice4"));
        DogArmature.animation.Play("stand2", -1);
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(wood1, woodPos2, speed * 2));
        Dog.SetActive(false);
        Scene1.SetActive(false);
        Scene2.SetActive(true);
        // Once Scene2 is active, each coconut's sorting order is raised by one.
        for (int i = 0; i < Coconuts.Length; ++i)
        {
            SpriteRenderer sr = Coconuts[i].GetComponent<SpriteRenderer>();
            sr.sortingOrder += 1;
        }
        // Scene2Control is started, not awaited, so Scene1Control ends here.
        StartCoroutine(Scene2Control());
    }

    IEnumerator Scene2Control()
    {
        MelsatroSoundManager.Instance.PlayVoice(asVoice5, 1);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice5"));
        HandPath2.SetActive(true);
        // The pointer marks woodPos2, where Scene1Control left the wood.
        HandPoint.transform.SetPositionXY(woodPos2.x, woodPos2.y);
        HandPoint.SetActive(true);
        // Restores the collider the stage-one tap turned off, so wood1 can be picked for dragging.
        wood1.GetComponent<BoxCollider2D>().enabled = true;
        // The flags change only here, so the stage-one tap can happen only once.
        b_scene1 = false;
        b_scene2 = true;
        MelsatroGameManager.getInstance().ephemeralData.b_input = true;
    }

    IEnumerator slingShot_XControl()
    {
        MelsatroGameManager.getInstance().ephemeralData.b_input = false;
        MelsatroSoundManager.Instance.PlayVoice(asVoice6, 1);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice6"));
        // slingshot6 appears only after this voice, which starts the part chain handled on release
        // in Update.
        slingshot6.SetActive(true);
        MelsatroGameManager.getInstance().ephemeralData.b_input = true;
    }

    /// <summary>
    /// Plays the current round's hint and advances i_bout, with input off until the voices end.
    /// Round 1 plays asVoice7 and then asVoice8to16[0], moves to round 2 and shows HandPath1. Later
    /// rounds play asVoice8to16[i_bout - 1], plus asVoice18 on even rounds. So round 2 plays index
    /// 1 and then asVoice18, while round 3 plays only index 2.
    /// </summary>
    public IEnumerator Voicehint()
    {
        MelsatroGameManager.getInstance().ephemeralData.b_input = false;
        if (i_bout == 1)
        {
            MelsatroSoundManager.Instance.PlayVoice(asVoice7, 1);
            yield return 0;
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice7"));
            MelsatroSoundManager.Instance.PlayVoice(asVoice8to16[i_bout - 1], 1);
            yield return 0;
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth(asVoice8to16[i_bout - 1].name));
            i_bout += 1;
            HandPath1.SetActive(true);
        } else
        {
            MelsatroSoundManager.Instance.PlayVoice(asVoice8to16[i_bout - 1], 1);
            yield return 0;
            yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth(asVoice8to16[i_bout - 1].name));
            if (i_bout % 2 == 0)
            {
                MelsatroSoundManager.Instance.PlayVoice(asVoice18, 1);
                yield return 0;
                yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("asVoice18"));
            }
            i_bout += 1;
        }
        MelsatroGameManager.getInstance().ephemeralData.b_input = true;
    }

    public IEnumerator End()
    {
        // Stores this scene's name so that ASC_Scene140's Init takes its return branch.
        MelsatroGameManager.getInstance().ephemeralData.LastSceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        yield return 0;
        for(int i = 0; i < coconutsArmatureCompoent.Length; ++i)
        {
            // Each coconut plays the animation named after its object; an object named "c1" would
            // play "c1_nothing0".
            string name = coconutsArmatureCompoent[i].name + "_nothing0";
            coconutsArmatureCompoent[i].transform.GetChild(0).GetComponent<UnityArmatureComponent>().animation.Play(name, -1);
        }
        Scene1.SetActive(true);
        Scene2.SetActive(false);
        Dog_z.SetActive(true);
        // Scene1 and the sitting dog show for 3 s before the dog starts talking.
        yield return new WaitForSeconds(3);
        Dog_z.transform.GetChild(0).GetComponent<UnityArmatureComponent>().animation.Play("sit_eat_talk", -1);
        yield return 0;
        MelsatroSoundManager.Instance.PlayVoice(asVoice20_2, 1);
        // This wait uses the clip's own length instead of the sound manager's lookup by name.
        yield return new WaitForSeconds(asVoice20_2.length);
        Dog_z.transform.GetChild(0).GetComponent<UnityArmatureComponent>().animation.Play("sit", -1);
        yield return new WaitForSeconds(2);
        // The pop ad is requested 1 s before ASC_Scene140 starts loading.
        AdManager.Instance.LoadPopAd();
        yield return new WaitForSeconds(1);
        StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("ASC_Scene140"));
    }
}
