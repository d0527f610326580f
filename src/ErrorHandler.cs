/*
 * Shows an error popup whose close button, touched alone and tagged CerrarError, plays a click
 * sound and a time-scale-adjusted press animation, then starts cerrarError by name. That moves the
 * camera back to the presentation position, plays the popup's opening clip in reverse and destroys
 * the popup once it ends.
 */
using UnityEngine;
using System.Collections;

public class ErrorHandler : MonoBehaviour {
		public AudioClip sonidoGenerico;
		bool botonApretado;

		void Start () {
			botonApretado = false;
		}
	
		// Update is called once per frame
		void Update () {
				if (Input.touchCount == 1) {//solo detecta un toque a la vez
						Touch mitoque = Input.GetTouch (0); 
						RaycastHit2D hit = Physics2D.Raycast (Camera.main.ScreenToWorldPoint (mitoque.position), Vector2.zero);
						if (hit.collider) {
								GameObject o = hit.collider.gameObject;
								if (mitoque.phase == TouchPhase.Began && !botonApretado) {
										switch (o.tag) {
										case "CerrarError":
												StartCoroutine (boton (o, "cerrarError"));
												break;
										}
								}
						} 
				}
		}
		
		IEnumerator boton (GameObject o, string funcion) {
				botonApretado=true;
				ReproducirSonido.sonido(sonidoGenerico,transform.position);
				// Divides the clip's current speed by timeScale and multiplies the wait by it, so
				// the press lasts about its real-time length when the game is slowed.
				o.GetComponent<Animation>()["boton"].speed/=Time.timeScale;
				o.GetComponent<Animation>().Play("boton");
				yield return new WaitForSeconds(o.GetComponent<Animation>()["boton"].length*Time.timeScale);
				if ( funcion !=null ) {
				StartCoroutine(funcion);
				}
				botonApretado=false;
		}
		
		IEnumerator cerrarError () {
				Camera.main.SendMessage ("cambiarCamara", ControladorCamara.POSICION_PRESENTACION);
				GetComponent<Animation> () ["popupError"].speed = -1;
				GetComponent<Animation> () ["popupError"].normalizedTime = 1;
				GetComponent<Animation> ().Play ("popupError");
				
				yield return new WaitForSeconds (GetComponent<Animation> () ["popupError"].length);
				
				Destroy (gameObject);
		}
}
