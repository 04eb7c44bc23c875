/*
 * Moves the object along a parabola to a target point. A coroutine lerps x and y from start to
 * target over the flight time, adds a vertical arc offset and keeps z. Play or m_PlayOnStart
 * launches it, and while m_IsAct is set any further launch is ignored.
 */
using UnityEngine;
using System.Collections;

/*
 * 抛物线运动的脚本，直接丢到物体上，设置好参数，播放即可
 * 
 * */
public class Add_IParabolicTo : MonoBehaviour {

    public Vector2 m_TargetPosition;
    public bool m_PlayOnStart;

    public bool IsAct
    {
        get { return this.m_IsAct; }
    }

    private bool m_IsAct;

    //运动时间
    public float m_Time = 0.5f;

    //重力
    public float m_Gravity = -10f;

    public void Play()
    {
        this.ParabolicTo(m_TargetPosition, m_Time, m_Gravity);
    }

    public void ParabolicTo(Vector2 p_TargetPosition, float p_Time, float p_Gravity)
    {
        if (this.m_IsAct)
        {
            return;
        }

        this.m_IsAct = true;
        StartCoroutine(_ParabolicTo(p_TargetPosition, p_Time, p_Gravity));
    }

    IEnumerator _ParabolicTo(Vector2 p_TargetPosition, float p_Time, float p_Gravity)
    {
        // The upward speed is chosen so the arc returns to height zero after exactly p_Time. With
        // p_Time 0.5 and gravity -10, v is 2.5, and 2.5*0.5 - 5*0.25 = 0.
        var l_VerticalVelocity = -p_Gravity * p_Time / 2f;

        // Equals p_Time for any non-zero gravity; zero gravity gives NaN, so the loop below does not
        // run.
        var l_Time = this.ParabolicTime(l_VerticalVelocity, p_Gravity);
        float l_Timer = 0f;

        var l_PosZ = this.transform.position.z;
        Vector2 l_oldPos = this.transform.position;

        while (l_Timer < l_Time)
        {
            l_Timer += Time.deltaTime;

            // Vector2.Lerp clamps the factor to 1, so the last frame lands on the target even when
            // l_Timer overshoots l_Time.
            Vector3 l_NewPos = Vector2.Lerp(l_oldPos, p_TargetPosition, l_Timer / l_Time);
            l_NewPos.z = l_PosZ;
            l_NewPos.y += this.ParabolicCurve(l_VerticalVelocity, p_Gravity, l_Timer);

            this.transform.position = l_NewPos;

            yield return null;
        }
        this.m_IsAct = false;
    }
    /// <summary>
    /// 抛物线到某目标点，计算在本质上那个时间轴上所处的位置
    /// </summary>
    float ParabolicCurve(float p_Velocity, float p_Gravity, float p_TimeLine)
    {
        // Past the flight time the offset is forced to 0, so an overshooting last frame ends at
        // the target height.
        if (p_TimeLine >= this.ParabolicTime(p_Velocity, p_Gravity))
        {
            return 0;
        }
        var l_Height = p_Velocity * p_TimeLine + 0.5f * p_Gravity * p_TimeLine * p_TimeLine;
        return l_Height;
    }
    /// <summary>
    /// 求出抛物线运动经历的时间
    /// </summary>
    float ParabolicTime(float p_Velocity, float p_Gravity)
    {
        // When velocity and gravity share a sign the object never comes back down, so the duration
        // is infinite.
        if (p_Velocity * p_Gravity > 0)
        {
            return float.PositiveInfinity;
        }
        var t = Mathf.Abs(p_Velocity / p_Gravity);
        return 2 * t;
    }


    void Start()
    {
        if (m_PlayOnStart)
        {
            this.ParabolicTo(this.m_TargetPosition, this.m_Time, this.m_Gravity);
        }
    }

    void Update()
    {
    }
}
