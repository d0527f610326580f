/*
 * Handles the title screen's buttons. A single touch that begins on a named button plays a click
 * sound and the button's animation, waits, then starts the coroutine named for that button, which
 * moves the main camera to the levels or apps position or toggles the sidebar. A flag blocks new
 * presses while one is running.
 */
using UnityEngine;
using System.Collections;

public class ControladorPresentacion : MonoBehaviour {
	public AudioClip sonidoGenerico;
	public 	GameObject musica;
	public 	GameObject botonLogin;

	bool botonApretado;
	GameObject botonJugar;
	GameObject fondoHeader;

	void Start () {
		botonApretado = false;
	}

	void pedirLogueo () {
			botonLogin.transform.FindChild ("boton").gameObject.SendMessage("determinarAccion");
	}

	void OnEnable() {
		// The header is re-enabled each time this object becomes active, but only once the game's
		// start flag is set.
		if ( GameManager.start ) {
			HeaderPrincipal.habilitar ();
		}
	}
	
	void Update () {
			if ( Input.touchCount == 1){//solo detecta un toque a la vez
				Touch mitoque=Input.GetTouch(0);
				RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(mitoque.position),Vector2.zero);
				if ( hit.collider ) {
						GameObject o = hit.collider.gameObject;
						if ( mitoque.phase==TouchPhase.Began && !botonApretado) {
							switch (o.name) {
                            case "BotonJugar":
                                StartCoroutine(boton(o,"mostrarPantallaNiveles"));
                                break;
							case "BotonMasJuegos":
								StartCoroutine(boton(o,"mostrarApps"));
								break;
							case "BotonSettings":
								StartCoroutine(boton(o,"mostrarSidebar"));
								break;
							}
						}
				}
			}
	}
	
	IEnumerator boton (GameObject o, string funcion) {
		botonApretado=true;	
		ReproducirSonido.sonido(sonidoGenerico,transform.position);

		if ( o.GetComponent<Animation>() ) {
			o.GetComponent<Animation>().Play("boton");

			// The wait is twice the press clip length; objects without an Animation skip both the
			// press and the wait.
			yield return new WaitForSeconds(o.GetComponent<Animation>()["boton"].length*2f);
		}
		if ( funcion !=null ) {
			// The action is started by name, so the string must match a method of this class.
			StartCoroutine(funcion);
		}
		botonApretado=false;
	}
	
	IEnumerator mostrarSidebar() {
			GameManager.sidebar.GetComponent<ControladorSidebar>().switchSidebar();
			print ("sidebar cargada");
			yield return null;
	}
	
	void mostrarApps() {
		Camera.main.SendMessage("cambiarCamara",ControladorCamara.POSICION_APPS);
	}

	IEnumerator mostrarPantallaNiveles () {
        Camera.main.SendMessage("cambiarCamara", ControladorCamara.POSICION_NIVELES);

		return null;
	}
	
	IEnumerator cerrarJuego () {
		Application.Quit ();
		yield return null;
	}

	void activarBotonJugar () {
		botonJugar.SetActive(true);
		// Speed 1 from normalizedTime 0 replays the appear clip forward from its start.
		botonJugar.GetComponent<Animation>()["botonJugar"].speed=1;
		botonJugar.GetComponent<Animation>()["botonJugar"].normalizedTime=0;
		botonJugar.GetComponent<Animation>().Play("botonJugar");
	}
	
	void desactivarBotonJugar () {
		botonJugar.SetActive(false);
	}
}
