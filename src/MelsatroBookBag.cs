/*
 * Shows a bag that opens into a book of arithmetic pages and lets the player flip through them.
 * Start splits the inspector list into two addition pages and two subtraction pages. It then shows
 * the first page of the set chosen by the active scene's name. The flip buttons start the Flip
 * coroutine, which plays the page animation and then calls SetArithmetics to swap the visible
 * page. Opening the bag shows the book and turns shared input off through the game manager;
 * closing it turns input back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
/// <summary>
/// Closing is also the starting state, and OpenBag switches between the two values on each call.
/// </summary>
public enum BagState
{
    Closing = 1,
    Opening = 0
};
public class MelsatroBookBag : MonoBehaviour {
    public AudioSource Openaudio;
    public AudioSource clickaudio;
    public Sprite BagOpeningS;
    public Sprite BagClosingS;
    public GameObject flipAnima;
    private Image BagImage;
    public GameObject Book;
    /// <summary>
    /// Needs at least four entries: Start copies entries 0 and 1 into AddList and entries 2 and 3
    /// into SubList, while "ASC" scenes page through the whole array.
    /// </summary>
    public GameObject[] arithmeticsList;
    /// <summary>
    /// Only ever read, never changed, so Start always shows the first page of the chosen list.
    /// </summary>
    private int cur_index = 0;
    private BagState cur_State = BagState.Closing;

    private GameObject[] AddList = new GameObject[2];
    private GameObject[] SubList = new GameObject[2];
    /// <summary>
    /// Cleared while a flip is running so that a second click cannot start an overlapping flip.
    /// </summary>
    private bool b_flip = true;
    private string Cur_Scenename = string.Empty;
	void Start()
	{
        BagImage = gameObject.GetComponent<Image>();
        for (int i = 0; i < AddList.Length; i++)
        {
            AddList[i] = arithmeticsList[i];
            // With a Length of 2, i = 0 takes entries 0 and 2, and i = 1 takes entries 1 and 3.
            SubList[i] = arithmeticsList[i + AddList.Length];
        }
        Cur_Scenename = SceneManager.GetActiveScene().name;
        // Checked in this order, so a scene name containing both "Add" and "Sub" counts as
        // addition. A name matching none of them shows no page, and later flips then change
        // nothing.
        if (SceneManager.GetActiveScene().name.Contains("Add"))
       {           
            AddList[cur_index].SetActive(true);
        }
       else if (SceneManager.GetActiveScene().name.Contains("Sub"))
       {
            SubList[cur_index].SetActive(true);
       }
       else if(SceneManager.GetActiveScene().name.Contains("ASC"))
       {
            arithmeticsList[cur_index].SetActive(true);
		}
	}

    public BagState GetBagCurState()
    {
        return cur_State;
    }
	public void OpenBag()
	{
        // The sound plays on every call; the current state then decides whether the bag opens or
        // closes.
        MelsatroSoundManager.Instance.PlaySound(Openaudio, 1);
        if (cur_State == BagState.Closing)
        {
            BagImage.sprite = BagOpeningS;
            cur_State = BagState.Opening;
            Book.SetActive(true);
            GetComponent<Animator>().enabled = false;
            // Opening blocks the shared b_input flag and closing restores it, so scripts that read
            // it ignore taps while the book is shown.
            MelsatroGameManager.getInstance().ephemeralData.b_input = false;
        }
        else if(cur_State==BagState.Opening)
        {
            BagImage.sprite = BagClosingS;
            cur_State = BagState.Closing;
            Book.SetActive(false);
            GetComponent<Animator>().enabled = true;
            MelsatroGameManager.getInstance().ephemeralData.b_input = true;
        }
    }


    public void flipButtonLast()
    {
        MelsatroSoundManager.Instance.PlaySound(clickaudio, 1);
        // The click sound plays even while a flip is running; only the new flip is skipped.
        if (b_flip)
            StartCoroutine(Flip("last"));
    }

    public void flipButtonNext()
    {
        MelsatroSoundManager.Instance.PlaySound(clickaudio, 1);
        if (b_flip)
            StartCoroutine(Flip("next"));
    }

    /// <summary>
    /// "last" moves to the page before and "next" to the page after; the name also chooses which
    /// animation trigger fires.
    /// </summary>
    IEnumerator Flip(string name)
    {
        b_flip = false;
        flipAnima.GetComponent<Animator>().SetTrigger(name);
        // Waits one frame so the Animator has entered the triggered state before its length is
        // read.
        yield return 0;
        yield return new WaitForSeconds(flipAnima.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);        
        // The page switches only once the animation has finished. A further 0.2 s passes before
        // b_flip allows another flip.
        SetArithmetics(name == "last" ? -1 : 1);
        yield return new WaitForSeconds(0.2f);
        b_flip = true;
    }

    /// <summary>
    /// Hides the active page and shows the one step away, wrapping round at either end. When no
    /// page is active, nothing changes.
    /// </summary>
    private void SetArithmetics(int step)
    {
        // Uses the name cached in Start, so the list chosen here is the same one Start showed a
        // page from.
        if (Cur_Scenename.Contains("Add"))
        {
            for (int i = 0; i < AddList.Length; i++)
            {
                if (AddList[i].activeSelf)
                {
                    AddList[i].SetActive(false);
                    // Adding Length keeps the index positive when stepping back from page 0.
                    AddList[(i + step + AddList.Length) % AddList.Length].SetActive(true);
                    break;
                }
            }
        }
        else if (Cur_Scenename.Contains("Sub"))
        {
            for (int i = 0; i < SubList.Length; i++)
            {
                if (SubList[i].activeSelf)
                {
                    SubList[i].SetActive(false);
                    SubList[(i + step + SubList.Length) % SubList.Length].SetActive(true);
                    break;
                }
            }
        }
        else if (Cur_Scenename.Contains("ASC"))
        {
            for (int i = 0; i < arithmeticsList.Length; i++)
            {
                if (arithmeticsList[i].activeSelf)
                {
                    arithmeticsList[i].SetActive(false);
                    // With four pages, stepping next from index 3 gives (3 + 1 + 4) % 4 = 0, back
                    // to the first page.
                    arithmeticsList[(i + step + arithmeticsList.Length) % arithmeticsList.Length].SetActive(true);
                    break;
                }
            }
        }


    }

}
