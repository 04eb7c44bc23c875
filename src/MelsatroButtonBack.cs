/*
 * Returns to the MelsatroSelect scene when Escape is pressed or when BackScene is called. b_esc
 * keeps each instance of this component to at most one load.
 */
using UnityEngine;
using UnityEngine.UI;
public class MelsatroButtonBack : MonoBehaviour {
    private bool b_esc = true;
    private void Update()
    {
        if (b_esc)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                b_esc = false;
                Debug.Log("ESC");
                MelsatroGameManager.getInstance().LoadScene("MelsatroSelect");
            }
        }
    }
    public void BackScene()
    {
        // Runs only while the shared flag is set. It clears that flag and blocks input before the
        // click sound plays and the load starts.
        if (MelsatroGameManager.getInstance().ephemeralData.b_buttonBackState)
        {
            MelsatroGameManager.getInstance().ephemeralData.b_buttonBackState = false;
            MelsatroGameManager.getInstance().ephemeralData.b_input = false;
            MelsatroSoundManager.Instance.PlaySound(GetComponent<AudioSource>(), 1f);
            if (b_esc)
            {
                b_esc = false;
                MelsatroGameManager.getInstance().LoadScene("MelsatroSelect");
                Debug.Log("返回选关页面");
            }
        }
    }
}
