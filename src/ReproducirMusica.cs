/*
 * Keeps the attached AudioSource in line with GameManager.musica every frame. It plays when musica
 * is 1 and bloqueoTemporal is off, pauses while bloqueoTemporal is set, and stops otherwise.
 */
using UnityEngine;

public class ReproducirMusica : MonoBehaviour {

	public static bool bloqueoTemporal;

	// Use this for initialization
	void Start () {
		bloqueoTemporal = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (bloqueoTemporal) {
			GetComponent<AudioSource>().Pause();
		}

		if (GameManager.musica == 1) {
			if ((!GetComponent<AudioSource>().isPlaying) && (!bloqueoTemporal))
				GetComponent<AudioSource>().Play();
		} else {
			if (GetComponent<AudioSource>().isPlaying)
				GetComponent<AudioSource>().Stop();
		}
	}
}
