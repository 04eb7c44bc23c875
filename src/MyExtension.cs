using UnityEngine;

/// <summary>
/// 扩展方法: set one or two parts of a transform's position, scale or angle, and read digits out
/// of names. A single value given to an XY method sets both parts.
/// </summary>
public static class MyExtension {
    public static void SetPositionX(this Transform t, float x)
    {
        Vector3 v = t.position; v.x = x; t.position = v;
    }
    public static void SetPositionY(this Transform t, float y)
    {
        Vector3 v = t.position; v.y = y; t.position = v;
    }
    public static void SetPositionZ(this Transform t, float z)
    {
        Vector3 v = t.position; v.z = z; t.position = v;
    }
    public static void SetPositionXY(this Transform t, float x, float y)
    {
        Vector3 v = t.position; v.x = x; v.y = y; t.position = v;
    }
    public static void SetLocalPositionX(this Transform t, float x = 0f)
    {
        Vector3 v = t.localPosition; v.x = x; t.localPosition = v;
    }
    public static void SetLocalPositionY(this Transform t, float y)
    {
        Vector3 v = t.localPosition; v.y = y; t.localPosition = v;
    }
    public static void SetLocalPositionZ(this Transform t, float z)
    {
        Vector3 v = t.localPosition; v.z = z; t.localPosition = v;
    }
    public static void SetLocalPositionXY(this Transform t, float xy = 0f)
    {
        Vector3 v = t.localPosition; v.x = xy; v.y = xy; t.localPosition = v;
    }
    public static void SetLocalScaleX(this Transform t, float x)
    {
        Vector3 v = t.localScale; v.x = x; t.localScale = v;
    }
    public static void SetLocalScaleY(this Transform t, float y)
    {
        Vector3 v = t.localScale; v.y = y; t.localScale = v;
    }
    public static void SetLocalScaleZ(this Transform t, float z)
    {
        Vector3 v = t.localScale; v.z = z; t.localScale = v;
    }
    public static void SetLocalScaleXY(this Transform t, float xy)
    {
        Vector3 v = t.localScale; v.x = xy; v.y = xy; t.localScale = v;
    }
    public static void SetlocalEulerAnglesZ(this Transform t, float z)
    {
        Vector3 v = t.localEulerAngles; v.z = z; t.localEulerAngles = v;
    }
    public static void SetColorAlpha(this SpriteRenderer s, float a)
    {
        Color c = s.color; c.a = a; s.color = c;
    }
    /// <summary>
    /// The value of a digit character.
    /// </summary>
    public static int GetInt(this char c)
    {
        return c - '0';
    }
    /// <summary>
    /// The last character of the string.
    /// </summary>
    public static char GetLastIndexofStr(string s)
    {
        return s[s.Length - 1];
    }
}
