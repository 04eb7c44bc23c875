/*
 * Runs a nine-round counting game, then a boat-departure ending. Start plays the intro voice,
 * enables touch, and unlocks the first item's button after the first prompt. Each click goes
 * through ButtonSetect, which counts the item and starts InBag to fly that object into the bag.
 * When a round's count reaches zero, InBag swaps to the next group in Things. After the last
 * group, Next saves progress and shows the panel and buttons. PlayAnimation then runs
 * StartAnimation, whose isAnim and isEnd flags drive the movement in Update; it finally sets the
 * static Melsatro_ScenesManage.isDone to leave the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DragonBones;

public class Melsatro_Scene8Script : MonoBehaviour {

    public Animator Boat;
    public Image Anchor;
    public Image NumImage;
    public Image Image;
    public Text NumText;

    public float Speed;
    private bool isAnim = false;
    private bool isEnd = false;

    public float BrakSpeed;

    public GameObject Panel;
    public GameObject []Things;
    public AudioClip[] VoiceClips;
    public AudioClip[] AudioClips;
    private AudioSource audioSource;
    public AudioSource ClickAudio;
    public AudioSource bagAudio;

    /// <summary>
    /// Index of the round on show in Things, also used for its prompt in AudioClips. Values 0 to 8
    /// are live rounds, and 9 means all rounds are done.
    /// </summary>
    private int ThingsID = 0;
    /// <summary>
    /// Items still to be clicked in the current round. InBag resets it to ThingsID+1, so round k
    /// holds k+1 items (round 0 has 1, round 8 has 9).
    /// </summary>
    private int Cur_NumMax = 1;

    public Transform Bag;
    public RectTransform Panels;

    public GameObject HintParticle;

    public static GameObject ClickGameObject;
    public ParticleSystem clickParticle;

    public Sprite[] NumSprites;

    public UnityArmatureComponent Player;
    public UnityArmatureComponent Player2;

    public Button Buttons;

    public Melsatro_Touch TouchEvent;

    public AudioClip[] NumVoices;

    /// <summary>
    /// Picks the next clip in NumVoices for each click and is reset to 0 at each new round. Round 8
    /// needs NumVoices entries 0 to 8.
    /// </summary>
    private int voiceIndex = 0;
	// Use this for initialization
    void Start () {

        Cur_NumMax = 1;
        audioSource = GetComponent<AudioSource>();
        StartCoroutine(startAudio());
    }

    public IEnumerator startAudio()
    {
        audioSource.clip = VoiceClips[0];
        audioSource.Play();


        while (audioSource.isPlaying)
        {
            yield return null;
        }

        // Touch is only enabled after the intro voice ends, and the first item's button only after
        // the first prompt's full length, so clicks cannot overlap the narration.
        TouchEvent.enabled = true;
        audioSource.clip = AudioClips[0];
        audioSource.Play();

        yield return 0;

        yield return new WaitForSeconds(AudioClips[0].length);
        Things[0].transform.GetChild(0).gameObject.GetComponent<Button>().enabled = true;
    }

    public IEnumerator StartAnimation()
    {
        isAnim = true;

        HintParticle.SetActive(false);
        Player.animation.Play("03_1", -1);

        yield return new WaitForSeconds(5.0f);
        isAnim = false;

        Player.animation.Play("02", -1);
        audioSource.clip = VoiceClips[2];
        audioSource.Play();
        while (audioSource.isPlaying)
        {
            yield return null;
        }

        Boat.Play("BoatOutAnimation");
        Player.gameObject.SetActive(false);
        Player2.gameObject.SetActive(true);
        Player2.animation.Play("run", -1);

        isEnd = true;
        yield return new WaitForSeconds(2.0f);
        isEnd = false;

        Melsatro_ScenesManage.isDone = true;

    }

    public void PlayAnimation()
    {
        StopCoroutine(Next());
        StartCoroutine(StartAnimation());
    }
	
    public void ButtonSetect(bool isSetects)
    {

        // The clicked object is taken from the EventSystem's current selection, so this must be
        // called from the item's own Button.
        GameObject curTarget = EventSystem.current.currentSelectedGameObject;

        // The count drops at click time, not on arrival, so fast clicks still hit zero exactly
        // once per round.
        Cur_NumMax--;
        MelsatroSoundManager.Instance.PlayVoice(NumVoices[voiceIndex], 1f);
        voiceIndex++;
        ClickAudio.Play();

        if (clickParticle != null) {
            clickParticle.Stop();
            // The cast to Vector2 drops the camera-derived z, so the particle sits at z = 0.
            clickParticle.transform.position = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
            clickParticle.Play();
        }
		

        StartCoroutine(InBag(curTarget));
    }
    private IEnumerator InBag(GameObject things)
    {

        // The item is reparented to Panels before moving and its Button is disabled, so it cannot
        // be counted twice.
        things.transform.SetParent(Panels.transform);
        things.GetComponent<Button>().enabled = false;
        while (Vector2.Distance(things.transform.position,Bag.position) > 0.1f)
        {
            things.transform.position = Vector3.MoveTowards(things.transform.position, Bag.position, BrakSpeed * Time.deltaTime);
            // The scale shrinks by 0.01 per frame, not per second, so the final size depends on
            // how many frames the flight takes.
            things.transform.localScale = things.transform.localScale - new Vector3(0.01f,0.01f,0.0f);
            yield return null;
        }

        bagAudio.Play();
        Bag.GetComponent<Animator>().Play("BagButtonAnimationOut");
        things.gameObject.SetActive(false);

        // Example: in round 0 one click takes Cur_NumMax from 1 to 0. Things[0] is then hidden,
        // ThingsID becomes 1, Cur_NumMax becomes 2, and NumSprites[2] is shown. Things and
        // AudioClips need 9 entries and NumSprites needs 10.
        if (Cur_NumMax == 0 && ThingsID <= 8)
        {
            Things[ThingsID++].SetActive(false);
            if (ThingsID < 9)
            {
                Things[ThingsID].SetActive(true);
                Cur_NumMax = ThingsID+1;
                voiceIndex = 0;
                NumImage.sprite = NumSprites[Cur_NumMax];
				
                audioSource.clip = AudioClips[ThingsID];
                audioSource.Play();
                yield return 0;
                yield return new WaitForSeconds(audioSource.clip.length);

            }
            else if (ThingsID == 9)
            {
                // ThingsID reaches 9 only after Things[8] is hidden, so Next runs once, after the
                // ninth round.
                StartCoroutine(Next());
            }
            
        }
    }

    private IEnumerator Next()
    {

        // Marks the addition activity as finished in the persistent data and writes it to disk
        // before the ending UI appears.
        if (!MelsatroGameManager.getInstance().ephemeralData.permanentData.b_Addition)
        {
            MelsatroGameManager.getInstance().ephemeralData.permanentData.b_Addition = true;
        }
        MelsatroGameManager.getInstance().SaveData(Application.persistentDataPath);

        Image.GetComponent<Animator>().Play("ScheduleImageAnimationOut");
        yield return new WaitForSeconds(2.0f);
        Panel.SetActive(true);
        Image.GetComponent<Animator>().Play("ScheduleImageAnimation");
        Player.animation.Play("02",-1);
        yield return new WaitForSeconds(2.0f);
        HintParticle.SetActive(true);
        audioSource.clip = VoiceClips[1];
        audioSource.Play();
        Player.animation.Play("smile_talk", -1);
        while (audioSource.isPlaying)
        {
            yield return null;
        }
        Buttons.gameObject.SetActive(true);
        Player.animation.Play("stand", -1);

    }

    // Update is called once per frame
	void Update () {
	
        // While isAnim is set (5 s of StartAnimation), the anchor rises at Speed*0.56 per second
        // and its fill drains at Speed*0.1. With Speed 1 that is 2.8 units up and 0.5 of fill.
        if (isAnim)
        {
            Anchor.transform.Translate(Vector2.up * Speed * Time.deltaTime*0.56f);
            Anchor.fillAmount -= Speed*Time.deltaTime*0.1f;
        }

        if (isEnd)
        {
            // While isEnd is set (2 s), Player2 moves 10 units per second along its local negative
            // x, for about 20 units.
            Player2.gameObject.transform.Translate(new Vector2(-10.0f * Time.deltaTime,0.0f));
        }
	}
}
