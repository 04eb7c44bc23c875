/*
 * Runs a timed storm minigame. After an opening lightning strike and voice line, a 30-second
 * countdown drains a bar while small octopuses climb onto one side of the boat and tilt it, and
 * the player taps each octopus three times to knock it off. Init enables input and starts
 * BoatRoateUpdate, which owns the countdown, the tilt check and both endings. Update spawns
 * octopuses through small_OctopusAttack and routes taps to Small_OctopusClick. The coroutines
 * coordinate only through shared flags: b_CreatOctopus requests a spawn, b_OctopusLoop keeps the
 * current tilt running, and ephemeralData.b_input gates taps. Tilting past 20 degrees sinks the
 * boat and shows FailPanel, while outlasting the countdown runs BoatBolting, which loads
 * Sub_Transition.
 */
using UnityEngine;
using UnityEngine.UI;
using DragonBones;
using System.Collections;
using System.Collections.Generic;
public class Sub_Scene130 : MonoBehaviour {
    public GameObject Boat;
    public GameObject rainStormpariticle;
    public GameObject FailPanel;
    public GameObject bolt;
    public GameObject boltMask;
    public GameObject MaskBlack;
    public GameObject panel;
    public GameObject bar;
    private Image barImage;
    private UnityArmatureComponent BoatArmature;
    private GameObject cur_obj;
    public GameObject small_OctopusPrefab;
    private bool b_CreatOctopus;
    public GameObject SlotsBoat;
    private GameObject cur_octopus;
    /// <summary>
    /// Side the current octopus attacks from: 0 spawns it on the right and tilts the boat toward
    /// Vector3.forward, 1 spawns it on the left and tilts toward Vector3.back.
    /// </summary>
    private int i_random;
    private UnityArmatureComponent small_OctopusArmature;
    /// <summary>
    /// Taps on the current octopus, reset to 0 for each new octopus; the third tap knocks it off.
    /// </summary>
    private int clickNum;
    /// <summary>
    /// Degrees per second of tilt passed to Transform.Rotate, so going from upright to the
    /// 20-degree limit takes about 6.7 seconds of uninterrupted pulling.
    /// </summary>
    private float r_speed=3f;
    private float f_time;
    /// <summary>
    /// Keeps the tilt loop in small_OctopusAttack running; cleared on the third tap, on failure and
    /// on timeout.
    /// </summary>
    private bool b_OctopusLoop=true;
    private readonly float timeMax=30f;
    private readonly float DeleteBoatAngle=20f;
    private float f_RandomBolt;
    /// <summary>
    /// Starts true, so the random-bolt timer in Update already runs before Init finishes.
    /// </summary>
    private bool b_RandomBolt=true;
    public GameObject Clickparticle;
    public AudioSource click2_audio;
    public AudioSource sae_audio;
    public AudioSource Sub_bgm1_audio;
    public AudioSource Sub_thunder_audio;
    public AudioSource watorclick_audio;
    public AudioClip sVoice60;
    public AudioClip sVoice85;
    public AudioClip sVoice86;
    public AudioClip aVoice36;
    public GameObject Handpoint;
    /// <summary>
    /// Ensures the sVoice60 and sVoice86 pair plays only for the first octopus.
    /// </summary>
    private bool b_sVoice60=true;
    void Start(){
        StartCoroutine(MelsatroSoundManager.Instance.PlaySaeMusic(sae_audio,0.3f));
        StartCoroutine(MelsatroSoundManager.Instance.PlayBackMusic(Sub_bgm1_audio,0.5f));
        BoatArmature=Boat.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        barImage=bar.GetComponent<Image>();
        StartCoroutine(Init());
    }
    void Update(){
        // About every 10 seconds a bolt fires; RandomBolt clears b_RandomBolt before its first
        // yield, so later frames cannot start a second one until its thunder ends.
        if(b_RandomBolt){
            f_RandomBolt+=Time.deltaTime;
            if(f_RandomBolt>=10)
                StartCoroutine(RandomBolt());
        }
        // Octopuses spawn only while more than 2 seconds of the countdown remain, and clearing the
        // flag here keeps it to one spawn per request.
        if(f_time>2f&&b_CreatOctopus){
            b_CreatOctopus=false;
            StartCoroutine(small_OctopusAttack());
        }
        // Any hit on press gets the splash particle and sound, but only a release whose pressed
        // object is the live octopus counts as a tap; the release uses the object found at press
        // time and does not cast again.
        if(MelsatroGameManager.getInstance().ephemeralData.b_input){
            if(Input.GetMouseButtonDown(0)){
                cur_obj=Melsatro_RayCast._instance.Getfirst();
                if(cur_obj!=null){
                    MelsatroGameManager.getInstance().PlayParticle(Clickparticle);
                    MelsatroSoundManager.Instance.PlaySound(watorclick_audio,1f);
                }
            }else if(Input.GetMouseButtonUp(0)){
                // The collider is switched off before the click coroutine runs and turned back on
                // at its end, so taps during the pull or hit animation are ignored.
                if(cur_obj!=null&&cur_obj.name=="cur_octopus"){
                    if(cur_octopus!=null&&cur_octopus.GetComponent<BoxCollider2D>().enabled){
                        cur_octopus.GetComponent<BoxCollider2D>().enabled=false;
                        StartCoroutine(Small_OctopusClick());    
                    }
                }
                cur_obj=null;
            }
        }
    }
    /// <summary>
    /// Moves the bolt to a random x between -4 and 5, fires the mask animation and thunder, then
    /// re-arms the timer only after the thunder clip's length has passed.
    /// </summary>
    IEnumerator RandomBolt(){
        b_RandomBolt=false;
        f_RandomBolt=0;
        bolt.transform.SetLocalPositionX(Random.Range(-4f,5f));
        boltMask.GetComponent<Animator>().SetTrigger("bolting");
        yield return 0;
        MelsatroSoundManager.Instance.PlayOther(Sub_thunder_audio);
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("Sub_thunder"));
        b_RandomBolt=true;
    }
    /// <summary>
    /// Intro sequence: after 1 second a first bolt and thunder, then voice 85. Only after both
    /// finish does the rain start, the countdown begin and input open.
    /// </summary>
    IEnumerator Init(){
        yield return new WaitForSeconds(1f);
        bolt.transform.SetLocalPositionX(Random.Range(-4f,5f));
        boltMask.SetActive(true);
        yield return 0;
        MelsatroSoundManager.Instance.PlayOther(Sub_thunder_audio);
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("Sub_thunder"));
        MelsatroSoundManager.Instance.PlayVoice(sVoice85);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("sVoice85"));
        rainStormpariticle.SetActive(true);
        b_RandomBolt=true;
        BoatArmature.animation.Play("normal");
        StartCoroutine(BoatRoateUpdate());
        MelsatroGameManager.getInstance().ephemeralData.b_input=true;
    }
    /// <summary>
    /// Owns the round. It first fills the bar, then each frame lowers f_time and checks the boat's
    /// tilt, exiting through exactly one of the two endings below.
    /// </summary>
    IEnumerator BoatRoateUpdate(){
        f_time=timeMax;
        // Adds deltaTime per frame, so filling from empty takes about 1 second; the octopus spawn
        // is requested only once the bar is full.
        while(barImage.fillAmount<1f){
            barImage.fillAmount+=Time.deltaTime;
            yield return 0;
        }
        b_CreatOctopus=true;
        while(true){
            f_time-=Time.deltaTime;
            if(f_time>0){
               // For a rotation about z, the quaternion's z equals sin(angle/2), so the limit for
               // 20 degrees is sin(10°) ≈ 0.174, and the absolute value applies it to both tilt
               // directions.
               float cur_f=Mathf.Abs(Boat.transform.localRotation.z);
               float cur_fMax=Quaternion.AngleAxis(DeleteBoatAngle,Vector3.forward).z;
               if(cur_f>cur_fMax){
                    cur_octopus.SetActive(false);
                    MelsatroGameManager.getInstance().ephemeralData.b_input=false;
                    yield return StartCoroutine(MelsatroGameManager.
                    getInstance().MoveToPositionOnLine(Boat,
                    new Vector3(Boat.transform.position.x,Boat.transform.position.y-3f,0),2f));
                    b_OctopusLoop=false;
                    Handpoint.SetActive(false);
                    Destroy(Boat);
                    FailPanel.GetComponent<Animator>().enabled=true;
                    MelsatroSoundManager.Instance.PlayVoice(aVoice36);
                    yield return new WaitForSeconds(aVoice36.length);
                    AdManager.Instance.LoadPopAd();//广告
                    yield return new WaitForSeconds(1f);
                    break;
               }
               // Drains the bar in step with time left, e.g. 15 of 30 seconds leaves it half full.
               barImage.fillAmount=f_time/timeMax;
            }else if(f_time<=0){
                barImage.fillAmount=0;
                panel.SetActive(false);
                b_OctopusLoop=false;
                if(cur_octopus!=null){
                    cur_octopus.GetComponent<BoxCollider2D>().enabled=false;
                }
                Destroy(cur_octopus);
                Handpoint.SetActive(false);
                Boat.transform.SetlocalEulerAnglesZ(0);
                StartCoroutine(BoatBolting());
                break;
            }
            yield return 0;
        }
    }
    /// <summary>
    /// Builds a new octopus under SlotsBoat on the side chosen by i_random. It climbs in two moves,
    /// becomes tappable with the hand hint, then tilts the boat every frame until b_OctopusLoop is
    /// cleared.
    /// </summary>
    IEnumerator small_OctopusAttack(){
        clickNum=0;
        i_random=Random.Range(0,2);
        cur_octopus=Instantiate(small_OctopusPrefab);
        cur_octopus.name="cur_octopus";
        cur_octopus.transform.SetParent(SlotsBoat.transform);
        cur_octopus.transform.SetLocalPositionX(i_random==0?7.5f:-7.5f);
        cur_octopus.transform.SetLocalPositionY(5f);
        small_OctopusArmature=cur_octopus.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(cur_octopus,
        new Vector3(i_random==0?3:-3f,1.72f,0),3f));
        small_OctopusArmature.animation.Play("2stick");
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(cur_octopus,
        new Vector3(i_random==0?1.5f:-1.5f,2.6f,0),3f));
        small_OctopusArmature.animation.Play("3pull");
        cur_octopus.GetComponent<BoxCollider2D>().enabled=true;
        Handpoint.transform.position=cur_octopus.transform.position+new Vector3(-0.1f,1f,0);
        Handpoint.SetActive(true);
        // While the first voice plays, this loop waits on the audio, so the boat tilts only one
        // frame's step during that time.
        while(b_OctopusLoop){
            if(i_random==0){
                Boat.transform.Rotate(Vector3.forward*r_speed*Time.deltaTime);
            }else if(i_random==1){
                Boat.transform.Rotate(Vector3.back*r_speed*Time.deltaTime);
            }
            if(b_sVoice60){
                MelsatroSoundManager.Instance.PlayVoice(sVoice60);
                yield return 0;
                yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("sVoice60"));
                MelsatroSoundManager.Instance.PlayVoice(sVoice86);
                b_sVoice60=false;
            }else{
                yield return 0;
            }
        }
    }
    /// <summary>
    /// Lightning ending: input closes and the rain stops. After 2 seconds a bolt strikes at a fixed
    /// x while the boat plays its shock animation once; the boat then sinks 3 units and is
    /// destroyed, the black mask fades in, and Sub_Transition loads.
    /// </summary>
    IEnumerator BoatBolting(){
        MelsatroGameManager.getInstance().ephemeralData.b_input=false;
        rainStormpariticle.SetActive(false);
        yield return new WaitForSeconds(2f);
        bolt.transform.SetLocalPositionX(0.87f);
        boltMask.GetComponent<Animator>().SetTrigger("bolting");
        yield return 0;
        MelsatroSoundManager.Instance.PlayOther(Sub_thunder_audio);
        BoatArmature.animation.Play("shock",1);
        yield return 0;
        yield return new WaitForSeconds(BoatArmature.animation.lastAnimationState.totalTime);
        yield return StartCoroutine(MelsatroGameManager.getInstance().
        MoveToPositionOnLine(Boat,new Vector3(Boat.transform.position.x,
        Boat.transform.position.y-3,0),2f));
        Destroy(Boat);
        MaskBlack.GetComponent<Animator>().enabled=true;
        yield return new WaitForSeconds(1f);
        StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("Sub_Transition"));
    }
    /// <summary>
    /// Runs once per accepted tap; Update has already disabled the octopus collider.
    /// </summary>
    IEnumerator Small_OctopusClick(){
        clickNum++;
        // Third tap: ends the tilt loop, plays the hit, drops the octopus 3 units and destroys it.
        // After 1 to 3 seconds it levels the boat and requests the next octopus through
        // b_CreatOctopus.
        if(clickNum==3){
            b_OctopusLoop=false;
            Handpoint.SetActive(false);
            small_OctopusArmature.animation.Play("5hit");
            yield return 0;
            yield return new WaitForSeconds(small_OctopusArmature.animation.lastAnimationState.totalTime);
            // The countdown may have ended during the hit and destroyed the octopus already.
            if(cur_octopus==null) yield break;
            cur_octopus.transform.parent=null;
            yield return StartCoroutine(MelsatroGameManager.getInstance().
            MoveToPositionOnLine(cur_octopus,new Vector3(cur_octopus.transform.position.x,
            cur_octopus.transform.position.y-3,0),3f));
            Destroy(cur_octopus);
            cur_octopus=null;
            yield return new WaitForSeconds(Random.Range(1f,3f));
            Boat.transform.SetlocalEulerAnglesZ(0);
            b_CreatOctopus=true;
            b_OctopusLoop=true;
        }else if(clickNum<3){
            // Taps one and two play 4pull once, then return to whichever animation was running
            // before it.
            string _name=small_OctopusArmature.animation.lastAnimationName;
            small_OctopusArmature.animation.Play("4pull");
            yield return 0;
            yield return new WaitForSeconds(small_OctopusArmature.animation.lastAnimationState.totalTime);
            small_OctopusArmature.animation.Play(_name);
        }
        // After the third tap cur_octopus is null, so no collider is re-enabled here; the next
        // octopus enables its own in small_OctopusAttack.
        if(cur_octopus!=null){
            cur_octopus.GetComponent<BoxCollider2D>().enabled=true;
        }
    }
}
