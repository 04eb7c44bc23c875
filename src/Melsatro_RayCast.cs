/*
 * Records every 2D collider under the mouse on each press, so other scripts can read them later in
 * the frame through the static _instance. The list keeps the last press's hits until the next
 * press.
 */
using System.Collections.Generic;
using UnityEngine;
public class Melsatro_RayCast : MonoBehaviour {
	public static Melsatro_RayCast _instance;
	List<GameObject> CastList = new List<GameObject>();
	void Awake()
	{
		_instance = this;
	}
	// Update is called once per frame
	private void Update () {
		if (Input.GetMouseButtonDown(0))
		{
			RaycastHit2D[] hits = Physics2D.RaycastAll(Getmouspos(), Vector2.zero);
			CastList.Clear();
			if (hits != null && hits.Length > 0)
			{
				for (int i = 0; i < hits.Length; i++)
				{
					CastList.Add(hits[i].collider.gameObject);
				}
			}
		}
	}
	public GameObject Getfirst()
	{
		if (CastList.Count == 0)
			return null;
		return CastList[0];
	}
	public GameObject[] GetAll()
	{
		// Both getters return null, not an empty result, when the last press hit nothing.
		if (CastList.Count == 0)
			return null;
		return CastList.ToArray();
	}
	private Vector2 Getmouspos() {
		Vector3 v = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		return new Vector2(v.x, v.y);
	}
}
