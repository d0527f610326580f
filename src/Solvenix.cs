/*
 * Loads the scene named Main when iniciar runs.
 */
using UnityEngine;

public class Solvenix : MonoBehaviour {

	void iniciar() {
		Application.LoadLevel ("Main");
	}
}
