using UnityEngine;

/// <summary>
/// Selection state of a tappable card (Sub_Scene133_3's crabs): 0 unselected, 1 selected. The scene
/// script toggles it on each tap and counts the selected ones.
/// </summary>
public class MelsatroState : MonoBehaviour {
    public int I_State = 0;
}
