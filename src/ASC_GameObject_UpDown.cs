/*
 * Moves an object back and forth along local X or Y at constant speed, forever, between its start
 * position and a point range units away.
 */
using UnityEngine;

public class ASC_GameObject_UpDown : MonoBehaviour {

    //物体向上或者向右移动的速率 moveSpeed >0  
    public float moveSpeed;

    // 物体移动的距离 （X,Y轴）
    public float range;

    /// <summary>
    /// 物体移动方向  0：上下移动  1：左右移动
    /// </summary>
    public float direction;

    //物体应该到达的目标位置
    private Vector2 destPose;

    //指向物体的向量
    private Vector2 vector;

    void Start()
    {
        // Zero counts as unset: range falls back to 0.5 and speed to a random value from 0.5 to 1
        // per second.
        if (range == 0)
        {
            range = 0.5f;
        }
        if (moveSpeed == 0)
        {
            moveSpeed = Random.Range(0.5f, 1f);
        }

        // Any direction other than 0 or 1 leaves vector at zero, so the object never moves.
        if (direction == 0)
        {
            vector = new Vector2(0, range);
        }
        else if (direction == 1)
        {
            vector = new Vector2(range, 0);

        }

        // The path runs from the start to start plus vector, not symmetrically around it; with
        // range 0.5 upward the object swings between y and y + 0.5.
        destPose = (Vector2)transform.localPosition + vector;
    }
    void Update()
    {

        //当物体移动到最高或最低点时反向

        //判断标准是当前位置与目标位置相等
        if ((Vector2)transform.localPosition == destPose)
        {
            vector = -vector; //向量相反
            destPose += vector; // 设置终点位置
        }
        //移动物体
        gameObject.transform.localPosition = Vector2.MoveTowards(transform.localPosition, destPose, moveSpeed * Time.deltaTime);

    }

}
