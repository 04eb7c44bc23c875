/*
 * Returns to the MelsatroHome scene when Escape is pressed or HomeScene is called, the same way
 * the back button returns to selection. b_esc keeps each instance to at most one load.
 */
using UnityEngine;
using UnityEngine.UI;

public class MelsatroButtonHome : MonoBehaviour {
    private bool b_esc = true;
    private void Update()
    {
        if (b_esc)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                b_esc = false;
                Debug.Log("ESC");
                MelsatroGameManager.getInstance().LoadScene("MelsatroHome");
            }
        }
    }
    public void HomeScene()
    {
        // Needs the shared b_buttonBackState flag to be set. It clears that flag and b_input
        // first, then plays this object's AudioSource and loads the scene.
        if (MelsatroGameManager.getInstance().ephemeralData.b_buttonBackState)
        {
            Debug.Log("b_buttonBackState");
            MelsatroGameManager.getInstance().ephemeralData.b_buttonBackState = false;
            MelsatroGameManager.getInstance().ephemeralData.b_input = false;
            MelsatroSoundManager.Instance.PlaySound(GetComponent<AudioSource>(), 1f);
            if (b_esc)
            {
                b_esc = false;

                MelsatroGameManager.getInstance().LoadScene("MelsatroHome");
               Debug.Log("返回主页页面");
            }
        }
    }
}
