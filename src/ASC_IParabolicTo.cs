/*
 * Moves an object along a parabolic arc from its current position to a target in a set time, using
 * a coroutine. Horizontal and vertical travel are linearly interpolated toward the target, and a
 * height offset from y = v·t + g·t²/2 is added on top. IsAct blocks a second arc from starting
 * while one runs.
 */
using UnityEngine;
using System.Collections;

public class ASC_IParabolicTo : MonoBehaviour
{
    //抛物线的目标位置
    public Vector2 m_TargetPosition;

    //动画时间(oldpose->top position->targetpose )
    public float m_Time = 0.5f;

    //是否在开始时播放
    public bool m_PlayOnStart;

    //是否正在播放抛物线动画
    private bool m_IsAct;

    //是否正在播放抛物线动画
    public bool IsAct { get { return m_IsAct; } }

    //重力系数
    public float m_Gravity = -10;

    //播放抛物线动画
    public void Play()
    {
        ParabolicTo(m_TargetPosition, m_Time, m_Gravity);
    }

    //抛物线动画
    public void ParabolicTo(Vector2 p_TargetPosition, float p_Time, float p_Gravity)
    {
        // A call made while an arc is running is dropped, not queued.
        if (m_IsAct) { return; }
        StartCoroutine(_ParabolicTo(p_TargetPosition, p_Time, p_Gravity));
    }

    private IEnumerator _ParabolicTo(Vector2 p_TargetPosition, float p_Time, float p_Gravity)
    {
        m_IsAct = true;

        //竖直速度
        float l_VerticalVelocity = -p_Gravity * p_Time / 2;

        //抛体运动的时间
        float l_Time = ParabolicTime(l_VerticalVelocity, p_Gravity);
        float l_Timer = 0;

        //Z固定值 
        float l_PosZ = transform.position.z;

        //保存抛体运动开始的坐标
        Vector2 l_oldPos = transform.position;

        //在抛体运动时间内逐帧更新位置
        while (l_Timer < l_Time)
        {
            //timer++
            l_Timer += Time.deltaTime;

            //更新位置
            Vector3 l_NewPos = Vector2.Lerp(l_oldPos, p_TargetPosition, l_Timer / l_Time);
            l_NewPos.z = l_PosZ;
            l_NewPos.y += ParabolicCurve(l_VerticalVelocity, p_Gravity, l_Timer);
            transform.position = l_NewPos;
            yield return null;
        }
        m_IsAct = false;
    }

    //抛物线公式  y = v * t + 0.5 * g * t * t
    private float ParabolicCurve(float p_Velocity, float p_Gravity, float p_TimeLine)
    {
        // Past the flight time the offset is zero, which puts the final frame exactly on the
        // target.
        if (p_TimeLine >= ParabolicTime(p_Velocity, p_Gravity)) { return 0; }
        float y = p_Velocity * p_TimeLine + 0.5f * p_Gravity * p_TimeLine * p_TimeLine;

        return y;
    }

    //抛物线运动时间公式 竖直方向 时间t= |v/g|*2
    private float ParabolicTime(float p_Velocity, float p_Gravity)
    {
        //速度与重力同向时物体不会回落
        if (p_Velocity * p_Gravity > 0) { return float.PositiveInfinity; }

        //取v绝对值
        float v = Mathf.Abs(p_Velocity / p_Gravity);

        float time = 2 * v;

        return time;
    }

    void Start()
    {
        //播放动画
        if (m_PlayOnStart)
        {
            ParabolicTo(m_TargetPosition, m_Time, m_Gravity);
        }
    }

    void Update()
    {

    }
}
