using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Empty behaviour; its Start and Update do nothing.
/// </summary>
public class MainScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
