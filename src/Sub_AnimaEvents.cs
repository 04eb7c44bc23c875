using UnityEngine;

/// <summary>
/// Animation-event receiver. It expects a GameObject named "Manager" that carries Sub_Scene130 (for
/// FailPanelButton) or Sub_Scene131_2 (for SetRightButtonState).
/// </summary>
public class Sub_AnimaEvents : MonoBehaviour {
    GameObject manager;
	// Use this for initialization
	void Start () {
        manager = GameObject.Find("Manager");
	}
    public void FailPanelButton(string _name)
    {
         MelsatroSoundManager.Instance.GetvoiceAudioSource().Stop();
         MelsatroSoundManager.Instance.PlaySound(manager.GetComponent<Sub_Scene130>().click2_audio, 1.0f);
       this.gameObject.GetComponent<Animator>().SetTrigger("Exit");
       StartCoroutine(MelsatroGameManager.getInstance().LoadSceneAsync(_name, 1.0f));
    }
    public void DestoryThis()
    {
        Destroy(this.gameObject);
    }
    /// <summary>
    /// 1 shows the right button and 0 hides it. Other values leave it unchanged.
    /// </summary>
    public void SetRightButtonState(int cur_i)
    {
        if (cur_i == 1)
        {
            manager.GetComponent<Sub_Scene131_2>().RightButton.SetActive(true);
        }
        if (cur_i == 0)
        {
            manager.GetComponent<Sub_Scene131_2>().RightButton.SetActive(false);
        }
    }
}
