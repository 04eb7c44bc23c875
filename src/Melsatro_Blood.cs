using UnityEngine;

/// <summary>
/// The captain's health bar (ASC_Scene144). It starts hidden; child 0 is the fill, scaled along x
/// to the part of the health left (1 full, 0 empty).
/// </summary>
public class Melsatro_Blood : MonoBehaviour {
    /// <summary>
    /// Shows the bar, full.
    /// </summary>
    public void CreatBlood()
    {
        gameObject.SetActive(true);
        SetBlood(1);
    }
    public void SetBlood(float value)
    {
        transform.GetChild(0).SetLocalScaleX(value);
    }
    /// <summary>
    /// Hides the bar once the captain is beaten.
    /// </summary>
    public void DeleteBlood()
    {
        gameObject.SetActive(false);
    }
}
