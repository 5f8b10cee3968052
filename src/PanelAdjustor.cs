using UnityEngine;

/// <summary>
/// Start and Update have empty bodies and do nothing.
/// </summary>
public class PanelAdjustor : MonoBehaviour {

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
