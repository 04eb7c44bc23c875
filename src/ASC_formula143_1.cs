/*
 * Builds a random one-step addition or subtraction for the current difficulty and shows it with
 * digit sprites, then holds an entered value and compares it with the true result. RandomDivisor
 * picks the operator first, because the operand ranges depend on it, then rolls both operands and
 * redraws them. SetVaule shows and stores a value, GetVaule stores and returns the true result,
 * and isRight compares what is stored against the operands. All three read shared fields, so they
 * act on the most recent RandomDivisor.
 */
using UnityEngine;

public class ASC_formula143_1 : MonoBehaviour {
    //左数
    public GameObject divisor_l;
    //运算符号
    public GameObject AddorSub;
    //右数
    public GameObject divisor_r;
    //等于符号
    public GameObject DenYu;
    //计算结果/填写结果
    public GameObject Vaule;
    public Sprite addSprite;
    public Sprite subSprite;
    /// <summary>
    /// Sprites for digits 0 to 9, looked up by digit value.
    /// </summary>
    public Sprite [] NumSprites = new Sprite[10];
    private int i_divisorL;
    private int i_divisorR;
    /// <summary>
    /// Holds either the value shown by SetVaule or the result written by GetVaule, whichever ran
    /// last; isRight compares against it.
    /// </summary>
    private int i_vaule ;
    /// <summary>
    /// 0 means addition and 1 subtraction, set by RandomAddorSub.
    /// </summary>
    private int i_AddorSubNum;

	void Update () {
    }

    /// <summary>
    /// 随机算式，算符
    /// </summary>
    public void RandomDivisor()
    {
        RandomAddorSub();
        // Unity's integer Random.Range excludes its upper bound. Simple addition uses 1 to 3 on
        // both sides, giving sums of 2 to 6; subtraction takes a left of 1 to 5 and a right below
        // it, so results run from 1 to 5 and are never negative.
        if (ASC_DifficultyChoice.cur_difficulty == Difficulty.Simple)
        {
            if (i_AddorSubNum == 0)
            {
                i_divisorL = Random.Range(1, 4);
                i_divisorR = Random.Range(1, 4);
            }
            else if (i_AddorSubNum == 1)
            {
                var temp = Random.Range(1, 6);
                //右数比左数小
                i_divisorL = temp;
                i_divisorR = Random.Range(0, temp);
            }
        }
        else if (ASC_DifficultyChoice.cur_difficulty == Difficulty.Medium)
        {
            // Medium: addition of 3–5 and 2–5 gives 5 to 10; subtraction takes 6 to 9 on the left
            // and a smaller right, giving results of 1 to 9.
            if (i_AddorSubNum == 0)
            {
                i_divisorL = Random.Range(3, 6);
                i_divisorR = Random.Range(2, 6);
            }
            else if (i_AddorSubNum == 1)
            {
                var temp = Random.Range(6, 10);
                i_divisorL = temp;
                i_divisorR = Random.Range(0, temp);
            }
        }
        else if (ASC_DifficultyChoice.cur_difficulty == Difficulty.Troubles)
        {
            // Troubles: addition of 5–10 and 5–10 gives 10 to 20; subtraction takes 10 to 20 on
            // the left and a smaller right, giving results of 1 to 20.
            if (i_AddorSubNum == 0)
            {
                i_divisorL = Random.Range(5, 11);
                i_divisorR = Random.Range(5, 11);
            }
            else if (i_AddorSubNum == 1)
            {
                var temp = Random.Range(10, 21);
                i_divisorL = temp;
                i_divisorR = Random.Range(0, temp);
            }
        }
        UpdateDivisorSprite();
    }

    /// <summary>
    /// 输入框底数
    /// </summary>
    /// <param name="_vaule"></param>
    public void SetVaule(int _vaule)
    {
        i_vaule = _vaule;
        string s_vaule = i_vaule.ToString();
        // A two-digit value shows its tens on the Vaule object and its ones on the first child;
        // each digit character goes through MyExtension.GetInt to pick its sprite.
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
            // A negative value is drawn as 0, while the stored value stays negative.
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

    /// <summary>
    /// 获取算式结果
    /// </summary>
    /// <returns></returns>
    public int GetVaule()
    {
        // Writes the true result into i_vaule, replacing any value set by SetVaule, so an isRight
        // call right after this returns true.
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
    /// 判断算式是否相等
    /// </summary>
    /// <returns><c>true</c> if this instance is right; otherwise, <c>false</c>.</returns>
    public bool isRight()
    {
        // Any operator value other than 0 is checked as subtraction.
        if (i_AddorSubNum == 0)
        {
            if (i_vaule == (i_divisorL + i_divisorR))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            if (i_vaule == (i_divisorL - i_divisorR))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// 随机符号
    /// </summary>
    void RandomAddorSub()
    {
        // Picks 0 or 1 with equal odds and swaps the operator sprite to match.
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

    void UpdateDivisorSprite()
    {
        string s_divisorL = i_divisorL.ToString();
        string s_divisorR = i_divisorR.ToString();

        #region 大于10的设置精灵
        // A two-digit left operand shows tens on the root sprite and ones on child 0, and the
        // number moves to x = -2 to make room; a single digit moves back to -1.45 and hides the
        // child.
        if (i_divisorL > 9)
        {
            divisor_l.transform.SetLocalPositionX(-2);//换布局
            divisor_l.transform.GetChild(0).gameObject.SetActive(true);//显示个位
            divisor_l.GetComponent<SpriteRenderer>().sprite = NumSprites[MyExtension.GetInt(s_divisorL[0])];
            divisor_l.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = NumSprites[MyExtension.GetInt(s_divisorL[1])];
        }
        #endregion

        #region 小于10的设置精灵
        else
        {
            divisor_l.transform.SetLocalPositionX(-1.45f);//换布局
            divisor_l.transform.GetChild(0).gameObject.SetActive(false);//隐藏个位
            divisor_l.GetComponent<SpriteRenderer>().sprite = NumSprites[i_divisorL];
        }
        #endregion

        #region 大于10的设置精灵
        // A two-digit right operand pushes the equals sign and the answer right, to 1.35 and 2.1,
        // instead of 0.75 and 1.5 for one digit.
        if (i_divisorR > 9)
        {
            //换布局
            DenYu.transform.SetLocalPositionX(1.35f);
            Vaule.transform.SetLocalPositionX(2.1f);             
            divisor_r.transform.GetChild(0).gameObject.SetActive(true);//显示个位   
            divisor_r.GetComponent<SpriteRenderer>().sprite = NumSprites[MyExtension.GetInt(s_divisorR[0])];
            divisor_r.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = NumSprites[MyExtension.GetInt(s_divisorR[1])];
        }
        #endregion

        #region 小于10的设置精灵
        else
        {
            DenYu.transform.SetLocalPositionX(0.75f);//换布局
            Vaule.transform.SetLocalPositionX(1.5f);//换布局
            divisor_r.transform.GetChild(0).gameObject.SetActive(false);//隐藏个位          
            divisor_r.GetComponent<SpriteRenderer>().sprite = NumSprites[i_divisorR];
        }
        #endregion
    }
}
