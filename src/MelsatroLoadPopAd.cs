using UnityEngine;

/// <summary>
/// Asks AdManager to load its pop-up ad when this object starts.
/// </summary>
public class MelsatroLoadPopAd : MonoBehaviour {
	// Use this for initialization
	void Start () {
        AdManager.Instance.LoadPopAd();
    }
}
