using UnityEngine;

/// <summary>
/// Holds a GUIText reference only; no behaviour of its own.
/// </summary>
public class PluginController : MonoBehaviour {
	public GUIText texto;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}
}
