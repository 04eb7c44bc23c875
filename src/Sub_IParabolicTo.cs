using UnityEngine;
using System.Collections;

/// <summary>
/// Moves along a parabola to m_TargetPosition. x and y are interpolated in a straight line, and an
/// arc offset is added on top.
/// </summary>
public class Sub_IParabolicTo  : MonoBehaviour{

    /// <summary>
    /// 目标坐标
    /// </summary>
    public Vector2 m_TargetPosition;
    /// <summary>
    /// 开始自动播放
    /// </summary>
    public bool m_PlayOnStart;

    public bool IsAct { get { return m_IsAct; } }
    /// <summary>
    /// 是否已经执行
    /// </summary>
    bool m_IsAct;
    /// <summary>
    /// 运行时间
    /// </summary>
    public float m_Time = 0.5f;
    /// <summary>
    /// 重力系数
    /// </summary>
    public float m_Gravity = -10;
    /// <summary>
    /// 播放
    /// </summary>
    public void Play()
    {
        ParabolicTo(m_TargetPosition, m_Time, m_Gravity);
    }
    /// <summary>
    /// 抛物线到某个位置
    /// </summary>
    /// <param name="p_TargetPosition"></param>
    /// <param name="p_Time"></param>
    /// <param name="p_Gravity"></param>
    public void ParabolicTo(Vector2 p_TargetPosition, float p_Time,float p_Gravity)
    {
        // A second call while the arc is still running is ignored.
        if (m_IsAct)
            return;
        m_IsAct = true;
        StartCoroutine( _ParabolicTo(p_TargetPosition, p_Time, p_Gravity));
    }

    IEnumerator _ParabolicTo(Vector2 p_TargetPosition, float p_Time, float p_Gravity)
    {
        //初速度 = 重力系数 * 时间 / 2 
        float l_VerticalVelocity = -p_Gravity * p_Time / 2;
        //落地的时间
        float l_Time = ParabolicTime(l_VerticalVelocity, p_Gravity);
        //计时器
        float l_Timer = 0;
        //运动开始时的z坐标
        float l_PosZ = transform.position.z;
        //运动开始时的x,y坐标
        Vector2 l_oldPos = transform.position;
        //计时器是否小于预期时间
        while (l_Timer < l_Time)
        {
            //计时器增加
            l_Timer += Time.deltaTime;
            //寻找当前帧在哪个x坐标
            Vector3 l_NewPos = Vector2.Lerp(l_oldPos, p_TargetPosition, l_Timer / l_Time); 
            //z坐标保持不变
            l_NewPos.z = l_PosZ;
            //寻找抛物线y坐标
            l_NewPos.y += ParabolicCurve(l_VerticalVelocity, p_Gravity, l_Timer);
            //设置y坐标
            transform.position = l_NewPos;
            //等待一帧
            yield return null;
        }
       
        m_IsAct = false;
    }
    /// <summary>
    /// 抛物线曲率
    /// </summary>
    /// <param name="p_Velocity">初速度</param>
    /// <param name="p_Gravity">重力系数</param>
    /// <param name="p_TimeLine">当前运行时间</param>
    /// <returns>当前帧的抛物线Y坐标</returns>
    float ParabolicCurve(float p_Velocity, float p_Gravity, float p_TimeLine)
    {
        //运行时间大于落地时间
        if (p_TimeLine >= ParabolicTime(p_Velocity, p_Gravity))
            return 0;
        //寻找y坐标 公式:  y = 初速度 * 当前时间 + 二分之一重力速度 * 当前时间 的 平方;
        float l_Y = p_Velocity * p_TimeLine +
            0.5f * p_Gravity * p_TimeLine * p_TimeLine;
        //返回y坐标
        return l_Y;
    }
    /// <summary>
    /// 落地时间计算
    /// </summary>
    /// <param name="p_Velocity">初速度</param>
    /// <param name="p_Gravity">重力系数</param>
    /// <returns>时间</returns>
    float ParabolicTime(float p_Velocity, float p_Gravity)
    {
        // If velocity and gravity have the same sign, the object never comes back, so the time is
        // infinite. With zero gravity, the division gives infinity or NaN.
        if (p_Velocity * p_Gravity > 0)
            return float.PositiveInfinity;
        float l_Tsingle = Mathf.Abs(p_Velocity / p_Gravity);
        return 2 * l_Tsingle;
    }

	// Use this for initialization
	void Start () {
        if (m_PlayOnStart)
        {
            ParabolicTo(m_TargetPosition, m_Time, m_Gravity);
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

 
}
