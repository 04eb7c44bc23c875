/*
 * Builds an addition or subtraction whose result is a given number and shows its two operands with
 * digit sprites. RandomDivisor(i_num) picks the operator, splits or extends i_num into operands
 * and redraws them. Geti_vaule recomputes the result from the operands, and SetVaule shows and
 * stores a separate entered value. Difficulty is not read here; the caller chooses i_num.
 */
using UnityEngine;

public class ASC_formula143_2 : MonoBehaviour {

    //左数
    public GameObject divisor_l;
    //运算符号
    public GameObject AddorSub;
    //右数
    public GameObject divisor_r;
    //等于符号
    public GameObject DenYu;

    //输入框数
    public GameObject Vaule;

    public Sprite addSprite;
    public Sprite subSprite;

    public Sprite[] NumSprites = new Sprite[10];

    private int i_divisorL;
    private int i_divisorR;
    private int i_vaule;
    private int i_AddorSubNum;

    /// <summary>
    /// For a sum, the left is a random r from 0 to i_num - 1 and the right is i_num - r, so the
    /// right is at least 1: with i_num 5 and r 2 this gives 2 + 3. For a difference, the right is r
    /// and the left is r + i_num, giving 7 - 2. Both results equal i_num.
    /// </summary>
    public void RandomDivisor(int i_num)
    {
        int i_rand = 0;
        RandomAddorSub();
        if (i_AddorSubNum == 0)
        {
            i_rand = Random.Range(0, i_num);
            i_divisorL = i_rand;
            i_divisorR = i_num - i_rand;
        }
        else if (i_AddorSubNum == 1)
        {
            i_rand = Random.Range(0, i_num);
            i_divisorR = i_rand;
            i_divisorL = i_rand + i_num;
        }
        UpdateDivisorSprite();
    }

    /// <summary>
    /// Recomputes from the operands, overwriting whatever SetVaule stored; after RandomDivisor(n)
    /// this returns n.
    /// </summary>
    public int Geti_vaule()
    {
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


    /// <summary>
    /// 输入位数
    /// </summary>
    /// <param name="_vaule"></param>
    public void SetVaule(int _vaule)
    {
        i_vaule = _vaule;
        string s_vaule = i_vaule.ToString();
        // Two-digit values put the tens on the root and the ones on child 0; negative values are
        // drawn as 0, and single digits hide the child.
        if (i_vaule > 9)
        {
            //显示十位
            Vaule.GetComponent<SpriteRenderer>().sprite = NumSprites[MyExtension.GetInt(s_vaule[0])];
            //显示个位
            Vaule.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = NumSprites[MyExtension.GetInt(s_vaule[1])];
            Vaule.transform.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            if (i_vaule < 0)
            {
                Vaule.GetComponent<SpriteRenderer>().sprite = NumSprites[0];
            }
            else
            {
                Vaule.GetComponent<SpriteRenderer>().sprite = NumSprites[i_vaule];
            }
            Vaule.transform.GetChild(0).gameObject.SetActive(false);
        }
        Vaule.SetActive(true);
    }

    void UpdateDivisorSprite()
    {
        string s_divisorL = i_divisorL.ToString();
        string s_divisorR = i_divisorR.ToString();

        #region 大于10的设置精灵
        // Here child 0 always carries the ones digit and child 1 the tens; a one-digit number
        // clears child 1's sprite rather than hiding the child.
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
        // For the right operand, the ones child moves to local x 0.6 when a tens digit is present
        // and back to 0 otherwise; the left operand's children are never moved.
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
    /// 符号排布
    /// </summary>
    void RandomAddorSub()
    {
        // 0 selects addition and 1 subtraction, and the sprite change is the whole operator
        // display.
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
}
