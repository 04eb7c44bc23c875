/*
 * Public handlers for a panel or effect object. They stop or play its optional AudioSource, play
 * sounds and particles taken from the scene script on Manager, load scenes through
 * MelsatroGameManager, or destroy the object.
 */
using UnityEngine;

public class Add_animaEvents : MonoBehaviour {

    private GameObject manager;

	// Use this for initialization
	void Start () {
        manager = GameObject.Find("Manager");
	}


    //加载场景事件
    public void FailePanelLoadSceneEvent()
    {
        StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("Add_Scene121"));
    }


    public void FailPanelButtonYes()
    {
        if (GetComponent<AudioSource>() != null)
        {
            GetComponent<AudioSource>().Stop();
        }
        MelsatroSoundManager.Instance.PlaySound(manager.GetComponent<Add_Scene121>().clickaudio2);
        // Yes loads nothing itself; it only fires the Animator's Exit trigger.
        gameObject.GetComponent<Animator>().SetTrigger("Exit");
    }

    public void FailPanelButtonNo()
    {
        if (GetComponent<AudioSource>() != null)
        {
            GetComponent<AudioSource>().Stop();
        }
        MelsatroSoundManager.Instance.PlaySound(manager.GetComponent<Add_Scene121>().clickaudio2);
        StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync("MelsatroSelect"));
    }
    
    //播放音效
    public void PlayVoice()
    {
        if (GetComponent<AudioSource>() != null)
        {
            GetComponent<AudioSource>().Play();
        }
    }

    //销毁这个物体事件
    public void DeleteThis()
    {
        Destroy(gameObject);
    }

    //粒子效果销毁事件
    public void DeletePariticle()
    {
        // This handler and playHammerSound need an Add_Scene126 on Manager, while the fail-panel
        // handlers read Add_Scene121.
        MelsatroGameManager.getInstance().PlayParticle(manager.GetComponent<Add_Scene126>().ClearParticle,gameObject);
    }

    //敲钉子的音效
    public void playHammerSound()
    {
        MelsatroSoundManager.Instance.PlayVoice(manager.GetComponent<Add_Scene126>().HammerHitNail_audio);
    }
}
