/*
 * Unity component whose Start and Update callbacks are both empty.
 */
using UnityEngine;

public class SphereTransform : MonoBehaviour {
		void Start () {
		}
		
		void Update () {
		
		}
}
