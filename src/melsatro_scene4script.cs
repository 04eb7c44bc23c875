/*
 * Runs a number-matching scene in which the player drags number tags onto wood pieces. On each
 * mouse release, Update snaps any unlocked tag that lies within its Distance1 radius of the
 * same-indexed wood, locks it there and starts TagRemake. TagRemake slides the unplaced tags from
 * that index on two units left and reveals one more tag while TagID is at most 9. Once tags 1 to 9
 * are all locked, Win runs once and signals scene completion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Melsatro_Scene4Script : MonoBehaviour
{
    //放置数字精灵节点数组
    public Transform[] NumTag;
    //放置数字转动点数组
    public List<Transform> NumTagPoint;
    public List<Transform> Woods;

    public GameObject Panel;



    [Header("两个距离之间满足要求")]
    public float[] Distance1;

    [Header("返回速度")]
    public float BackSpeed;
    [Header("数字精灵移动速度")]
    public float TagMoveSpeed;
    public Animator Image;

    public AudioSource Error_Audio;
    public AudioSource true_Audio;

    //判断是否完成
    public bool isPass;


    //放置数字精灵id
    private int TagID;

    void Start()
    {
        // Tags before index 7 start visible. Each placement reveals the next one, up to index 9.
        TagID = 7;
    }

    /// <summary>
    /// isPass is set first so that the release check cannot start Win again during the two-second
    /// wait.
    /// </summary>
    IEnumerator Win()
    {
        isPass = true;
        Woods[0].GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(2);
        Melsatro_ScenesManage.isDone = true;
        Image.Play("ScheduleImageAnimationOut");
    }

    /// <summary>
    /// Panel and Melsatro_clickmove.isMove stay on until the shift ends. Tags with an enabled
    /// collider, from index through TagID, move left in turn, each finishing its two units before
    /// the next starts. For example, placing tag 3 with TagID 7 shifts tags 4 to 7, reveals tag 7
    /// and leaves TagID at 8.
    /// </summary>
    IEnumerator TagRemake(int index)
    {

        Panel.SetActive(true);
        for (int t = index; t <= 9; t++)
        {
            if (NumTag[t].gameObject.activeSelf == true)
            {
                NumTag[t].gameObject.GetComponent<Melsatro_clickmove>().RemakePos(new Vector3(-2, 0f, 0));
            }
        }
        for (int i = index; i <= TagID; i++)
        {
            Vector3 S = NumTag[i].position - new Vector3(2, 0f, 0);
            Melsatro_clickmove.isMove = true;
            if (NumTag[i].gameObject.GetComponent<CircleCollider2D>().enabled)
            {
                while (NumTag[i].position.x >= S.x)
                {
                    NumTag[i].Translate(Vector2.left * TagMoveSpeed * Time.deltaTime);
                    yield return null;
                }
            }
        }

        // TagID passes 9 after the last reveal, which also stops Update from starting more shifts.
        if (TagID <= 9)
        {
            NumTag[TagID++].gameObject.SetActive(true);
        }
        Panel.SetActive(false);
        Melsatro_clickmove.isMove = false;
    }

    public void setEnabled(int i, bool isEn)
    {
        NumTag[i].gameObject.GetComponent<Melsatro_clickmove>().enabled = isEn;
    }

    void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            for (int a = 1; a <= 9; a++)
            {
                //距离判断
                if (Vector2.Distance(NumTag[a].position, Woods[a].position) < Distance1[a] && NumTag[a].gameObject.GetComponent<CircleCollider2D>().enabled)
                {
                    // An enabled collider marks a tag as not yet locked. Disabling the collider
                    // and the drag component, then parenting the tag to the wood, keeps it fixed
                    // on the wood.
                    true_Audio.Play();        
                    NumTag[a].gameObject.GetComponent<CircleCollider2D>().enabled = false;
                    NumTag[a].gameObject.GetComponent<Melsatro_clickmove>().enabled = false;
                    NumTag[a].position = Woods[a].position;
                    NumTag[a].parent = Woods[a];

                    MelsatroGameManager.getInstance().PlayParticle(rightparticle, Woods[a].position);

                    if (TagID <= 9)
                    {
                        StartCoroutine(TagRemake(a));
                    }
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // The loop breaks at the first tag still unlocked, so the i == 9 check is reached only
            // when all of tags 1 to 9 are locked.
            for (int i = 1; i <= 9; i++)
            {
                if (NumTag[i].gameObject.GetComponent<CircleCollider2D>().enabled == true)
                {
                    break;
                }

                if (i == 9 && !isPass)
                {                  
                    StartCoroutine(Win());
                }
            }
        }
    }
    public GameObject rightparticle;
}
