/*
 * Rolls a random addition or subtraction whose operand ranges follow the difficulty stored in
 * ASC_DifficultyChoice, draws both operands with digit sprites, and returns the result through
 * GetVaule. RandomDivisor must run before GetVaule, which only combines the stored operands.
 */
using UnityEngine;

public class ASC_formula143_4 : MonoBehaviour {

    //左数
    public GameObject divisor_l;
    //符号
    public GameObject AddorSub;
    //右数
    public GameObject divisor_r;

    public Sprite addSprite;
    public Sprite subSprite;

    public Sprite[] NumSprites = new Sprite[10];

    private int i_divisorL,  i_divisorR,  i_AddorSubNum;

    /// <summary>
    /// 随机生成左右数
    /// </summary>
    public void RandomDivisor()
    {
        RandomAddorSub();
        int i_rand = 0;
        // Unity's integer Random.Range excludes the upper bound. Simple addition: the left is 1 to
        // 3 and the right runs from 1 up to one less than the left, so sums are at most 5. Simple
        // subtraction: the left is 1 to 5 and the right runs from 0 up to and including the left,
        // so a result of 0 is possible.
        if (ASC_DifficultyChoice.cur_difficulty == Difficulty.Simple)
        {
            if (i_AddorSubNum == 0)
            {
                i_rand = Random.Range(1, 4);
                i_divisorL = i_rand;
                i_divisorR = Random.Range(1, i_rand);
            }
            else if (i_AddorSubNum == 1)
            {
                i_rand = Random.Range(1, 6);
                i_divisorL = i_rand;
                i_divisorR = Random.Range(0, i_rand + 1);
            }
        }
        else if (ASC_DifficultyChoice.cur_difficulty == Difficulty.Medium)
        {
            // Medium addition: the left is 4 or 5 and the right 1 up to one less, giving sums of 5
            // to 9. Medium subtraction: the left is 6 to 9 and the right 0 up to the left
            // inclusive, giving results of 0 to 9.
            if (i_AddorSubNum == 0)
            {
                i_rand = Random.Range(4, 6);
                i_divisorL = i_rand;
                i_divisorR = Random.Range(1, i_rand);
            }
            else if (i_AddorSubNum == 1)
            {
                i_rand = Random.Range(6, 10);
                i_divisorL = i_rand;
                i_divisorR = Random.Range(0, i_rand + 1);
            }
        }
        else if (ASC_DifficultyChoice.cur_difficulty == Difficulty.Troubles)
        {
            // Troubles addition uses the same ranges as Medium.
            if (i_AddorSubNum == 0)
            {
                i_rand = Random.Range(4, 6);
                i_divisorL = i_rand;
                i_divisorR = Random.Range(1, i_rand);
            }
            else if (i_AddorSubNum == 1)
            {
                // The left is 10 to 19 and the right runs from the left's ones digit plus one up
                // to one less than the left, so the difference is always 1 to 9. With a left of
                // 14, the right is 5 to 13.
                i_rand = Random.Range(10, 20);
                i_divisorL = i_rand;
                i_divisorR = Random.Range(i_rand % 10 + 1, i_rand);
            }
        }
        UpdateDivisorSprite();
    }

    /// <summary>
    /// 生成算式右数、左数
    /// </summary>
    void UpdateDivisorSprite()
    {
        string s_divisorL = i_divisorL.ToString();
        string s_divisorR = i_divisorR.ToString();

        #region 大于10的设置精灵
        // Child 0 always shows the ones digit and child 1 the tens; a one-digit number clears
        // child 1's sprite.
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
        // Only the right operand's ones child is shifted, to x 0.6, when it has a tens digit.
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
        // Combines the operands left by the last RandomDivisor, using the operator it stored.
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
