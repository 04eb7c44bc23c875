/*
 * Builds a random addition or subtraction equal to a number taken from the scene's ASC_Scene143_5
 * component and shows its operands with digit sprites; GetVaule returns that number by recomputing
 * it from the operands. Awake fetches the target from the GameObject named Manager, at the index
 * that component holds at that moment, and Start then rolls the expression, relying on Unity
 * running Awake before Start.
 */
using UnityEngine;

public class ASC_formula143_5 : MonoBehaviour {     //吸铁门

    //左数
    public GameObject divisor_l;
    //符号
    public GameObject AddorSub;
    //右数
    public GameObject divisor_r;

    public Sprite addSprite;
    public Sprite subSprite;

    public Sprite[] NumSprites = new Sprite[10];

    private int i_divisorL, i_divisorR, i_AddorSubNum;

    //地门的硬编码等于的值，主要给i_divisorL赋值
    private int i_num = -1;

    private GameObject manager;

    void Start ()
    {
        RandomDivisor();
    }

    void Awake()
    {
        // GameObject.Find matches the object by its exact name, and that object must carry
        // ASC_Scene143_5.
        manager = GameObject.Find("Manager");
        i_num = manager.GetComponent<ASC_Scene143_5>().Out_iDoorNums[manager.GetComponent<ASC_Scene143_5>()._index];

    }

    /// <summary>
    /// 随机生成左右数
    /// </summary>
    public void RandomDivisor()
    {
        RandomAddorSub();
        int i_rand = 0;
        // Troubles draws r from 6 to i_num - 1, and the other levels from 1. A sum becomes r +
        // (i_num - r) and a difference (r + i_num) - r, both equal to i_num: with i_num 10 and r
        // 7, this gives 7 + 3 or 17 - 7.
        if (ASC_DifficultyChoice.cur_difficulty == Difficulty.Troubles)
        {
            if (i_AddorSubNum == 0)
            {
                i_rand = Random.Range(6, i_num);
                i_divisorL = i_rand;
                i_divisorR = i_num - i_rand;
            }
            else if (i_AddorSubNum == 1)
            {
                i_rand = Random.Range(6, i_num);
                i_divisorR = i_rand;
                i_divisorL = i_rand + i_num;
            }
        }
        else
        {
            if (i_AddorSubNum == 0)
            {
                i_rand = Random.Range(1, i_num);
                i_divisorL = i_rand;
                i_divisorR = i_num - i_rand;
            }
            else if (i_AddorSubNum == 1)
            {
                i_rand = Random.Range(1, i_num);
                i_divisorR = i_rand;
                i_divisorL = i_rand + i_num;
            }
        }
        UpdateDivisorSprite();
    }

    /// <summary>
    /// 生成算式左右数
    /// </summary>
    void UpdateDivisorSprite()
    {
        string s_divisorL = i_divisorL.ToString();
        string s_divisorR = i_divisorR.ToString();

        #region 大于10的设置精灵
        // Child 0 holds the ones digit and child 1 the tens; one-digit numbers clear child 1's
        // sprite instead of hiding the child.
        if (i_divisorL > 9)
        {
            divisor_l.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = NumSprites[MyExtension.GetInt(s_divisorL[1])];
            divisor_l.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = NumSprites[MyExtension.GetInt(s_divisorL[0])];
        }
        #endregion

        #region 小于10的设置精灵
        else
        {
            divisor_l.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = NumSprites[MyExtension.GetInt(s_divisorL[0])];
            divisor_l.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = null;
        }
        #endregion

        #region 大于10的设置精灵
        // Only the right operand's ones child is moved: to 0.6 with a tens digit, and back to 0
        // without one.
        if (i_divisorR > 9)
        {
            divisor_r.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = NumSprites[MyExtension.GetInt(s_divisorR[1])];
            divisor_r.transform.GetChild(0).SetLocalPositionX(0.6f);
            divisor_r.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = NumSprites[MyExtension.GetInt(s_divisorR[0])];
        }
        #endregion

        #region 小于10的设置精灵
        else
        {
            divisor_r.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = NumSprites[MyExtension.GetInt(s_divisorR[0])];
            divisor_r.transform.GetChild(0).SetLocalPositionX(0);
            divisor_r.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = null;
        }
        #endregion
    }

    /// <summary>
    /// 随机符号
    /// </summary>
    void RandomAddorSub()
    {
        i_AddorSubNum = Random.Range(0, 2);
        if (i_AddorSubNum == 0)
        {
            AddorSub.GetComponent<SpriteRenderer>().sprite = addSprite;
        }
        else if (i_AddorSubNum == 1)
        {
            AddorSub.GetComponent<SpriteRenderer>().sprite = subSprite;
        }
    }

    /// <summary>
    /// 获取算式结果
    /// </summary>
    /// <returns></returns>
    public int GetVaule()
    {
        // Recomputed from the operands, so after RandomDivisor this equals i_num.
        int i_vaule = 0;
        if (i_AddorSubNum == 0)
        {
            i_vaule = i_divisorL + i_divisorR;
        }
        else if (i_AddorSubNum == 1)
        {
            i_vaule = i_divisorL - i_divisorR;
        }
        return i_vaule;
    }
}
