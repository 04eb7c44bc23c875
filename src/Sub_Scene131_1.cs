/*
 * Plays a scripted cutscene. The mermaid swims through three waypoints, pausing for a bubble
 * animation, the dog waking and talking, and her own line. The dog is then swapped for its
 * side-view Dog_Ce, and both swim off together, after which bubble spawning stops, an ad loads and
 * Sub_Scene131_2 starts. The sequence in Init runs by itself. Meanwhile Update lets the player tap
 * three named grass objects, which only play a reaction animation and never affect the sequence.
 */
using UnityEngine;
using DragonBones;
using System.Collections.Generic;
using System.Collections;
public class Sub_Scene131_1 : MonoBehaviour {
    public GameObject Mermaid;
    public GameObject Dog;
    public GameObject Dog_Ce;
    private GameObject cur_obj;
    private UnityArmatureComponent MermaidArmature;
    private UnityArmatureComponent DogArmature;
    private UnityArmatureComponent DogCeArmature;
    /// <summary>
    /// Waypoints in order: bubble stop, talking stop, hand-holding stop, and the exit point shared
    /// by the mermaid and Dog_Ce.
    /// </summary>
    private Vector3 MermaidDestpos=new Vector3(-2.3f,-2.8f,0);
    private Vector3 MermaidDestpos1=new Vector3(-0.5f,-2.8f,0);
    private Vector3 MermaidDestpos2=new Vector3(2.02f,-3.42f,0);
    private Vector3 MermaidDestpos3=new Vector3(7.5f,-2.6f,0);
    private float speed=2f;
    public GameObject clickparticle;
    public AudioSource watorclick_audio;
    public AudioClip sVoice61;
    public AudioClip octopusVoice1;
    public AudioClip MermaidBubble;
    void Start(){
        MermaidArmature=Mermaid.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        DogArmature=Dog.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        DogCeArmature=Dog_Ce.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        StartCoroutine(Init());
    }
    /// <summary>
    /// Taps are handled for the whole scene with no input gate. A release acts on the object found
    /// at press, and only if its BoxCollider2D is still enabled.
    /// </summary>
    void Update(){
        if(Input.GetMouseButtonDown(0)){
            cur_obj=Melsatro_RayCast._instance.Getfirst();
        }else if(Input.GetMouseButtonUp(0)){
            if(cur_obj!=null&&cur_obj.GetComponent<BoxCollider2D>().enabled){
                if(cur_obj.name=="grass2_2"||cur_obj.name=="grass3_3"||cur_obj.name=="grass1_8"){
                    StartCoroutine(ClickGrass(cur_obj));
                }
            }
            cur_obj=null;
        }
    }
    IEnumerator Init(){
        DogArmature.animation.Play("sit");
        MermaidArmature.animation.Play("swimming");
        yield return 0;
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Mermaid,MermaidDestpos,speed));
        // Playing once with play count 1 makes lastAnimationState.totalTime the length to wait for
        // before the dog wakes.
        MermaidArmature.animation.Play("bubble",1);
        yield return 0;
        MelsatroSoundManager.Instance.PlayVoice(MermaidBubble);
        yield return new WaitForSeconds(MermaidArmature.animation.lastAnimationState.totalTime);
        MermaidArmature.animation.Play("stand");
        DogArmature.animation.Play("sit_openeyes",1);
        yield return 0;
        yield return new WaitForSeconds(DogArmature.animation.lastAnimationState.totalTime);
        DogArmature.animation.Play("talk");
        MelsatroSoundManager.Instance.PlayVoice(sVoice61);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("sVoice61"));
        DogArmature.animation.Play("stand");
        MermaidArmature.animation.Play("swimming");
        yield return 0;
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Mermaid,MermaidDestpos1,speed));
        MermaidArmature.animation.Play("talk");
        MelsatroSoundManager.Instance.PlayVoice(octopusVoice1);
        yield return 0;
        yield return new WaitForSeconds(MelsatroSoundManager.Instance.GetAudioLenth("octopusVoice1"));
        MermaidArmature.animation.Play("swimming");
        yield return 0;
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Mermaid,MermaidDestpos2,speed));
        MermaidArmature.animation.Play("swimming_qianshou1");
        yield return 0;
        yield return new WaitForSeconds(MermaidArmature.animation.lastAnimationState.totalTime);
        // Replaces the sitting dog with Dog_Ce, scaled and placed next to the mermaid's third
        // waypoint, so both can swim away holding hands.
        Dog.SetActive(false);
        Dog_Ce.transform.SetLocalScaleX(0.8f);
        Dog_Ce.transform.SetPositionXY(1.23f,-3.09f);
        Dog_Ce.SetActive(true);
        DogCeArmature.animation.Play("swimming2");
        MermaidArmature.animation.Play("swimming_qianshou2");
        // Both moves start together at double the earlier value. The scene waits only on Dog_Ce's
        // move, so the next steps begin once the dog arrives.
        StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Mermaid,MermaidDestpos3,speed*2));
        yield return StartCoroutine(MelsatroGameManager.getInstance().MoveToPositionOnLine(Dog_Ce,MermaidDestpos3,speed*2));
        // Stops the bubble spawner on this same GameObject by clearing its b_creat flag before the
        // scene change.
        GetComponent<Sub_BubbleCreat>().b_creat=false;
        AdManager.Instance.LoadPopAd();//广告
        yield return new WaitForSeconds(1f);
        StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("Sub_Scene131_2"));
    }
    /// <summary>
    /// Each grass name maps to its own prefix, e.g. grass2_2 plays grass2_click once and then
    /// returns to the grass2 loop. Its collider stays off for the whole click animation, so
    /// repeated taps on the same grass are ignored until it is back in its loop.
    /// </summary>
    IEnumerator ClickGrass(GameObject cur_go){
        MelsatroGameManager.getInstance().PlayParticle(clickparticle);
        MelsatroSoundManager.Instance.PlaySound(watorclick_audio);
        cur_go.GetComponent<BoxCollider2D>().enabled=false;
        UnityArmatureComponent curarmature=cur_go.transform.GetChild(0).GetComponent<UnityArmatureComponent>();
        if(cur_go.name=="grass2_2"){
            curarmature.animation.Play("grass2_click");
            yield return 0;
            yield return new WaitForSeconds(curarmature.animation.lastAnimationState.totalTime);
            curarmature.animation.Play("grass2");
        }else if(cur_go.name=="grass3_3"){
            curarmature.animation.Play("grass3_click");
            yield return 0;
            yield return new WaitForSeconds(curarmature.animation.lastAnimationState.totalTime);
            curarmature.animation.Play("grass3");
        }else if(cur_go.name=="grass1_8"){
            curarmature.animation.Play("grass1_click");
            yield return 0;
            yield return new WaitForSeconds(curarmature.animation.lastAnimationState.totalTime);
            curarmature.animation.Play("grass1");
        }
        cur_go.GetComponent<BoxCollider2D>().enabled=true;
    }
}
