/*
 * Runs a sawing minigame in which the player moves a saw along guide lines to cut wood pieces.
 * Update checks the saw against pairs of start and end points in Points, and Index selects the
 * stage: 0 is a horizontal cut, 1 a vertical cut, 2 waits for animations, 3 covers the final two
 * cuts and 4 is finished. Finishing a cut starts coroutines that slide the cut pieces, move the
 * guide lines and hints, and advance Index and Conet. Conet walks the piece pairs (1,2), (3,4) and
 * (5,6) in completes, then counts the last two cuts up to 9. SawAnimation runs at the end of every
 * Update to clamp the saw and drive its sprite, sound pitch and click particle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Melsatro_Scene3Script : MonoBehaviour
{
    [Tooltip("木料")]
    public SpriteRenderer[] completes;
    [Tooltip("木料动画数组")]
    public GameObject[] completesC;
    [Tooltip("点击粒子放置数组,0：提示木料；1:提示锯料")]
    public GameObject[] HintParticle;

    [Header("锯齿")]
    public SpriteRenderer Saw;
    public Sprite[] SawSprite;
    /// <summary>
    /// Idle sprite, shown whenever Melsatro_Touch.isTouch is false.
    /// </summary>
    public Sprite SameSprite;
    [Header("X指定图片")]
    public Transform complete;
    [Header("X线段")]
    public Transform Line1X;
    [Header("Y线段")]
    public Transform Line2Y;
    public Transform Line3Y;

    [Header("指向木料坐标点")]
    public Transform[] Points;
    /// <summary>
    /// Raised to sortingOrder 6 during the last cut, then set back to 3, with the last entry set to
    /// 4, when that cut ends.
    /// </summary>
    public SpriteRenderer[] HintSprite;

    [Header("X的距离")]
    public float DistanceX;
    [Header("Y的距离")]
    public float DistanceY;
    [Header("锯齿图片切换速度")]
    public float Sleep;
    [Header("计时器")]
    public float time;
    [Header("索引")]
    public int Index;
    [Header("第几关")]
    public int Conet;

    /// <summary>
    /// Set after the first of the two final cuts; it switches stage 3 from the Points[3] cut to the
    /// Points[5] cut.
    /// </summary>
    private bool isDone;
    private bool isMove;
    /// <summary>
    /// True from the moment the saw reaches a cut's start point until that cut ends; while true,
    /// the saw sound plays at the lower pitch.
    /// </summary>
    private bool isSaw;

   

    /// <summary>
    /// Set when a vertical cut finishes and cleared at the end of CompleteAnimation, so stage 0 and
    /// stage 3 input waits until the pieces have settled.
    /// </summary>
    private bool isAnim = false; 

    [Header("音频")]
    public AudioSource SawAudio;
    /// <summary>
    /// One-shot sound played each time a cut is completed.
    /// </summary>
    public AudioSource Audio;

    public ParticleSystem clickParticle;

    void Start()
    {
        Conet = 1;
    }
    public  void SawAnimation()
    {
      

        //限制锯子移动区域
        if (Saw.gameObject.transform.position.x <= -7.5f)
        {
            // Because the checks form one else-if chain, only one bound is corrected per call. A
            // saw outside on both axes is pulled back on x this frame and on y the next.
            Saw.gameObject.transform.position = new Vector3(-7.5f, Saw.gameObject.transform.position.y, Saw.gameObject.transform.position.z);
        }
        else if (Saw.gameObject.transform.position.x >= 8.1f)
        {
            Saw.gameObject.transform.position = new Vector3(8.1f, Saw.gameObject.transform.position.y, Saw.gameObject.transform.position.z);
        }
        else if (Saw.gameObject.transform.position.y <= -2.5f)
        {
            Saw.gameObject.transform.position = new Vector3(Saw.gameObject.transform.position.x, -2.5f, Saw.gameObject.transform.position.z);
        }
        else if (Saw.gameObject.transform.position.y >= 5.3f)
        {
            Saw.gameObject.transform.position = new Vector3(Saw.gameObject.transform.position.x, 5.3f, Saw.gameObject.transform.position.z);
        }

        if (Melsatro_Touch.isTouch)
        {
            
            // Sleep is the saw's frames per second, so at Sleep = 10 and 0.35 s the index is 3 %
            // Length. The modulo keeps it inside the array.
            Saw.sprite = SawSprite[(int)(Time.time * Sleep) % SawSprite.Length];

            // 0.3 while a cut is in progress, 0.9 while the saw moves freely.
            if (isSaw)
            {
                SawAudio.pitch = 0.3f;
            }
            else
            {
                SawAudio.pitch = 0.9f;
            }

            // Play is called only when nothing is playing, so running this every frame does not
            // restart the clip from its start.
            if (!SawAudio.isPlaying)
            {
                SawAudio.Play();
            }

            if (Input.GetMouseButtonDown(0) && clickParticle != null)
            {
                // Stopping first lets the burst restart at the new click point instead of
                // continuing at the old one.
                clickParticle.Stop();
                // The cast to Vector2 drops the z from ScreenToWorldPoint, so the particle sits at
                // z 0.
                clickParticle.transform.position = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
                clickParticle.Play();
            }
        }
        else
        {
            Saw.sprite = SameSprite;
            SawAudio.Stop();
        }
    }
    IEnumerator SawMove()
    {
        time += Time.deltaTime;

        while (time <= 1) 
        {
            yield return null;              
        }
        time = 0;
    }
    /// <summary>
    /// Runs after a vertical cut. After one second it shows the animations for pieces conts and
    /// conts+1; after another second it returns to stage 0 and starts CompleteAnimation. Update
    /// passes Conet++ as conts, so Conet is already conts+1 here and the increment below adds a
    /// second step. Starting at 1, the rounds use pairs (1,2), (3,4) and (5,6), and Conet ends at
    /// 3, 5 and then 7.
    /// </summary>
    IEnumerator LineEvent(int conts)
    {
        yield return new WaitForSeconds(1f);


        completesC[conts].SetActive(true);
        completesC[conts + 1].SetActive(true);

        yield return new WaitForSeconds(1f);

        Index = 0;
        StartCoroutine(CompleteAnimation(conts));

        // Conet is 2 or 4 here, one past the first piece just cut; these offsets shift the
        // vertical guide before the next round.
        if (Conet == 2)
        {
            Line2Y.position += new Vector3(-0.6f, -0.8f, 0);
        }

        if (Conet == 4)
        {
            Line2Y.position += new Vector3(-0.15f, -0.8f, 0);
            Line1X.position += new Vector3(0, -0.13f, 0);
        }

        Conet++;

        // After the third round Conet is 7, so the final stage begins: end points 5 and 6 appear,
        // the horizontal guide is hidden and Index becomes 3.
        if (Conet >= 7)
        {
            Line2Y.position += new Vector3(-2.3f, -0.8f, 0);
            Points[5].gameObject.SetActive(true);
            Points[6].gameObject.SetActive(true);

            Line1X.gameObject.SetActive(false);
            Index = 3;
        }      
    }

    /// <summary>
    /// Called after each final cut with Conet already advanced. The call with 8 only waits one
    /// second and returns; the call with 9 finishes the scene.
    /// </summary>
    IEnumerator LineEventOver(int conts)
    {
        yield return new WaitForSeconds(1f);
        if (conts >= 9)
        {
            completesC[8].SetActive(true);

            yield return new WaitForSeconds(1f);
            Index = 4;
            // This is the same completion flag the other scene scripts set when they finish.
            Melsatro_ScenesManage.isDone = true;
            completesC[0].GetComponent<Animator>().Play("ScheduleImageAnimationOut");
        }
    }

    /// <summary>
    /// Slides the two halves of piece index apart at one unit per second until the left one has
    /// moved 0.5 units, about half a second. For index 7 and above, a third piece (index+2) moves
    /// right at twice the speed, so the final call with 7 moves pieces 7, 8 and 9.
    /// </summary>
    IEnumerator WoodXAnimation(int index)
    {
        Vector3 S = completes[index].transform.position - new Vector3(0.5f, 0, 0);
        while (completes[index].transform.position.x >= S.x)
        {
            completes[index].transform.Translate(Vector3.left * Time.deltaTime * 1);
            completes[index + 1].transform.Translate(Vector3.right * Time.deltaTime * 1);
            if (index >= 7)
            {
                completes[index + 2].transform.Translate(Vector3.right * Time.deltaTime * 2);
            }

            yield return null;
        }
    }
    /// <summary>
    /// Lifts pieces index and index+1, together with the vertical guide, at two units per second
    /// until the piece's y passes a target chosen by Conet. The target is 3 for round 1, 2 for
    /// round 3 and 1 for round 5, and 0 for any other value.
    /// </summary>
    IEnumerator WoodYAnimation(int index)
    {
        float ftmp = 0;
        if(Conet == 1)
        {
            ftmp = 3;
        }
        else if(Conet == 3)
        {
            ftmp = 2;
        }
        else if (Conet == 5)
        {
            ftmp = 1;
        }
        while (completes[index].transform.position.y <= ftmp)
        {
            completes[index].transform.Translate(Vector3.up * Time.deltaTime * 2);
            completes[index+1].transform.Translate(Vector3.up * Time.deltaTime * 2);
            Line2Y.Translate(Vector3.up * Time.deltaTime * 2);
            yield return null;
        }

        // The guide is shown only after the lift. It is then placed for rounds 3 and 5, and the
        // saw hint is turned on.
        Line2Y.gameObject.SetActive(true);

        if (Conet == 3)
        {
            Line2Y.position += new Vector3(0, -1.2f, 0);
        }else if (Conet == 5)
        {
            Line2Y.position = new Vector3(-0.0357f, 1, 0);
        }
        HintParticle[1].SetActive(true);
    }

    /// <summary>
    /// Started by LineEvent once the cut pieces' animations are on. It raises the marker, hides the
    /// two cut pieces, shows the next guide and hint, and finally clears isAnim.
    /// </summary>
    IEnumerator CompleteAnimation(int cur_conts)
    {
        // Conet is read here before LineEvent's increment, so it is 2, 4 or 6. The marker rises
        // 0.5 units after the first two rounds and 2.8 after the third.
        Vector3 S = complete.position + new Vector3(0, Conet != 6 ? 0.5f : 2.8f, 0);
        while (complete.position.y <= S.y)
        {
            complete.Translate(Vector3.up * Time.deltaTime * 2);
            yield return null;
        }

        completes[cur_conts].gameObject.SetActive(false);
        completes[cur_conts + 1].gameObject.SetActive(false);

        //清零
        if (Conet <= 6)
        {
            if (Conet == 4)
            {
                Line1X.position = new Vector3(-0.15f, -1.1f, 0);
            }
            else
            {
                Line1X.position += new Vector3(0, -1.37f, 0);
            }
            Line1X.gameObject.SetActive(true);

            HintParticle[0].SetActive(true);

        }
        else
        {
            Line2Y.gameObject.SetActive(true);
            HintParticle[1].SetActive(true);
        }
        isAnim = false;
    }

    void Update()
    {
        

        //第一块木料位置判定
        if (Index == 0 && isAnim == false)
        {
            // Reaching Points[1] starts the horizontal cut. Each frame the saw stays near that
            // point, its y is held one unit below the point's y while its x is kept, and
            // Melsatro_Touch.isX records that the start was reached.
            if (Vector2.Distance(Saw.gameObject.transform.position, Points[1].position) < DistanceX)
            {
                Saw.gameObject.transform.SetPositionAndRotation(new Vector3(Saw.gameObject.transform.position.x, Points[1].transform.position.y - 1f, Saw.gameObject.transform.position.z), Quaternion.identity);
                Melsatro_Touch.isX = true;
                isSaw = true;
                completes[Conet].sortingOrder = 5;
                completes[Conet + 1].sortingOrder = 5;

                HintParticle[0].SetActive(false);
            }
            else if (Vector2.Distance(Saw.gameObject.transform.position, Points[2].position) < DistanceX
                && Melsatro_Touch.isX)
            {
                // The cut completes at Points[2] only if isX was set at Points[1] first. Finishing
                // hands the pair to WoodYAnimation and moves on to stage 1.
                Melsatro_Touch.isX = false;
                completes[Conet].sortingOrder = 2;
                completes[Conet + 1].sortingOrder = 2;
                StartCoroutine(WoodYAnimation(Conet));

                //锯完后将上一组锯置顶
                if (Conet > 1)
                {
                    // From the second round on, the previous pair (Conet-1 and Conet-2) is lifted
                    // 0.8 units.
                    completes[Conet - 1].transform.position += new Vector3(0, 0.8f, 0);
                    completes[Conet - 2].transform.position += new Vector3(0, 0.8f, 0);
                }

                Index = 1;
                Line1X.gameObject.SetActive(false);

                isSaw = false;
                Audio.Play();
            }
        }

        //第二块木料位置判定
        if (Index == 1)
        {
            // Stage 1 is the vertical cut from Points[3] to Points[4], and it mirrors stage 0 on
            // the other axis.
            if (Vector2.Distance(Saw.gameObject.transform.position, Points[3].position) < DistanceY)
            {
                Melsatro_Touch.isY = true;
                isSaw = true;
                completes[Conet].sortingOrder = 5;

                HintParticle[1].SetActive(false);

                // The Vector2 position keeps the saw's y, locks its x to Points[3] and sets its z
                // to 0.
                Saw.gameObject.transform.SetPositionAndRotation(new Vector2(Points[3].position.x, Saw.gameObject.transform.position.y), Quaternion.identity);
            }
            else if (Vector2.Distance(Saw.gameObject.transform.position, Points[4].position) < DistanceY
                && Melsatro_Touch.isY)
            {
                Melsatro_Touch.isY = false;
                completes[Conet].sortingOrder = 2;
                // Update has no branch for Index 2, so saw positions are ignored until LineEvent
                // sets Index back to 0 or to 3.
                Index = 2;
                StartCoroutine(WoodXAnimation(Conet));
               
                // Passes the current Conet and increments it at once; LineEvent then increments it
                // again.
                StartCoroutine(LineEvent(Conet++));
                Line2Y.gameObject.SetActive(false);

                isSaw = false;
                Audio.Play();
                isAnim = true;
            }               
        }


        //合并
        if (Index == 3 && isAnim == false)
        {
            Line2Y.SetPositionY(0.8f);

                // First final cut, from Points[3] to Points[4]. It is allowed only while isDone is
                // false, lifts piece 7 and locks the saw's x as in stage 1.
                if (Vector2.Distance(Saw.gameObject.transform.position, Points[3].position) < DistanceY && !isDone)
                {
                    Melsatro_Touch.isY = true;
                    isSaw = true;
                    completes[7].sortingOrder = 5;

                HintParticle[1].SetActive(false);

                Saw.gameObject.transform.SetPositionAndRotation(new Vector2(Points[3].position.x, Saw.gameObject.transform.position.y), Quaternion.identity);
                    

                }
                else if (Vector2.Distance(Saw.gameObject.transform.position, Points[4].position) < DistanceY
                    && Melsatro_Touch.isY)
                {
                    // Ending this cut raises Conet from 7 to 8. WoodXAnimation therefore does not
                    // start yet, LineEventOver(8) does nothing, and Line3Y becomes the guide for
                    // the last cut.
                    Melsatro_Touch.isY = false;
                    completes[7].sortingOrder = 2;
                completesC[7].SetActive(true);
                    Conet++;
                    isDone = true;

                    if (Conet >= 9)
                    {
                        StartCoroutine(WoodXAnimation(7));
                    }

                    Line2Y.gameObject.SetActive(false);
                StartCoroutine(LineEventOver(Conet));
                    isSaw = false;
                    Audio.Play();
                    Line3Y.gameObject.SetActive(true);

                }

                // The last cut, from Points[5] to Points[6], opens only after isDone is set.
                if (Vector2.Distance(Saw.gameObject.transform.position, Points[5].position) < DistanceY
                && isDone)
                {
                    for (int t = 0; t < HintSprite.Length; t++)
                    {
                        HintSprite[t].sortingOrder = 6;
                    }

                    Melsatro_Touch.isY = true;
                    isSaw = true;
                completes[8].sortingOrder = 5;

                HintParticle[2].SetActive(false);

                Saw.gameObject.transform.SetPositionAndRotation(new Vector2(Points[5].position.x, Saw.gameObject.transform.position.y), Quaternion.identity);
                }
                else if (Vector2.Distance(Saw.gameObject.transform.position, Points[6].position) < DistanceY
                    && Melsatro_Touch.isY)
                {
                    // Conet reaches 9 here, so pieces 7 to 9 slide apart and LineEventOver(9) ends
                    // the scene.
                    Melsatro_Touch.isY = false;
                    isSaw = false;
                    completes[8].sortingOrder = 2;
                completesC[9].SetActive(true);
                    Conet++;
                    if (Conet >= 9)
                    {
                        StartCoroutine(WoodXAnimation(7));
                    }

                    Line3Y.gameObject.SetActive(false);
                StartCoroutine(LineEventOver(Conet));
                    Audio.Play();

                for (int z = 0; z< HintSprite.Length - 1; z++)
                {
                    HintSprite[z].sortingOrder = 3;
                }

                HintSprite[HintSprite.Length - 1].sortingOrder = 4;
            }
        }

        // Runs after the stage checks, so the clamp and sprite work on the saw position as it was
        // snapped in this frame.
        SawAnimation();
    }
}
