/*
 * Stretches this sprite to fill the camera view at the current camera position and plays its
 * animation on Start. cerrar replays the "fondoNegro" clip backwards, and destruir removes the
 * object only after cerrar has set reversa.
 */
using UnityEngine;

public class FondoNegro : MonoBehaviour {

	bool reversa;

	// Use this for initialization
	void Start () {
		ResizeSpriteToScreen ();
		mostrar ();
	}

	void ResizeSpriteToScreen() {
		// Reset to unit scale so the bounds below give the sprite's native size.
		transform.localScale = new Vector3(1f, 1f, 1f);
		
		float width = GetComponent<Renderer>().bounds.size.x;
		float heigth    = GetComponent<Renderer>().bounds.size.y;
		
		float worldScreenHeight = Camera.main.orthographicSize * 2f; //Tamaño de la camara en unidades
		// A view 10 units high on a 1920x1080 screen is 10/1080*1920 ≈ 17.78 units wide.
		float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;
		
		transform.localScale = new Vector3( worldScreenWidth / width, worldScreenHeight / heigth, 1);

		//posicion
		transform.position = new Vector3 (ControladorCamara.POSICION_ACTUAL, 0);
	}
	
	void mostrar () {
		GetComponent<Animation>().Play ();
	}
	
	public void cerrar () {
		reversa = true;
		// Starting at the end with speed -1 runs the clip from its last frame back to its first.
		GetComponent<Animation>()["fondoNegro"].normalizedTime = 1;
		GetComponent<Animation>()["fondoNegro"].speed = -1 ;
		GetComponent<Animation>().Play ("fondoNegro");
	}	
	
	public void destruir() {
		if (reversa)
			GameObject.Destroy (gameObject);
	}
}
