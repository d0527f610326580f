using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Login toggle button: switches its sprite between login and logout and blocks taps while its
/// press animation runs.
/// </summary>
public class ControladorLogin : MonoBehaviour {
	
	// VARIABLES
	private GameObject botonJugar;
	private GameObject botonMasJuegos;

	private bool clickAutorizado;

	// Sprites
	public Sprite spriteLogin;
	public Sprite spriteLogout;

	// Públicas
	public GameObject moduloPresentacion;

	void Awake () {
		// Obtenemos gameobjects
		botonJugar = GameObject.Find ("BotonJugar");
		botonMasJuegos = GameObject.Find ("BotonMasJuegos");
	}

	// Método heredado de MonoBehaviour
	void Start () {
		// On first launch the player is marked as accepting login, so determinarAccion shows the
		// login.
		if (!PlayerPrefs.HasKey ("aceptaLogueo")) {
			PlayerPrefs.SetInt ("aceptaLogueo", 1);
		}

		// Damos un sprite en base al estado de login
		determinarEstado ();

		clickAutorizado = true;
	}

	// Método heredado de MonoBehaviour
	void Update () {
		// Verificamos si se hizo un click válido
        if (Input.touchCount == 1) {
            Touch t = Input.GetTouch (0);
            RaycastHit2D hitInfo = Physics2D.Raycast (Camera.main.ScreenToWorldPoint (t.position), Vector3.zero);
			
			// Detectamos si fue hecho un click
			if (hitInfo.collider && t.phase == TouchPhase.Began && clickAutorizado) {

				GameObject o = hitInfo.collider.gameObject;
				
				// Si es este botón
				if (o == this.gameObject) {
					StartCoroutine("cambiarEstadoLogin");
				}
			}
        }
	}


	// En base al login, cambiar el modo del logueo
	public void determinarEstado () {
		if (GameManager.logueado) {
			GetComponent<SpriteRenderer>().sprite = spriteLogout;
		} else {
			GetComponent<SpriteRenderer> ().sprite = spriteLogin;
		}
	}

	// Iniciado al hacer click sobre el botón, cambia de un estado a otro el logueo
	private IEnumerator cambiarEstadoLogin () {
		// Taps are blocked until the animation and state change finish, so a quick double tap
		// toggles once.
		clickAutorizado = false;

		GetComponent<Animation>().Play ("boton");
		yield return new WaitForSeconds (GetComponent<Animation>()["boton"].length);

		if (GameManager.logueado) {
			GameManager.logueado = false;
			// Logging out also stores that the player declined login, so determinarAccion will not
			// prompt again.
			PlayerPrefs.SetInt ("aceptaLogueo", 0);
			determinarEstado ();
		} else {
			mostrarLogueo ();
		}
		clickAutorizado = true;
	}

	// Mostrar logueo en base a si no ha aceptado y no está logueado
	public void determinarAccion () {
		// Prompts only when the player is logged out and still accepts login; otherwise the play
		// button animates.
		if (!GameManager.logueado && PlayerPrefs.GetInt ("aceptaLogueo") == 1) {
			mostrarLogueo ();
		} else {
			botonJugar.GetComponent<Animation>().Play ("botonJugar");
		}
	}

	// Reproduce la animación del botón jugar
	public void mostrarLogueo () {
        botonJugar.GetComponent<Animation>().Play("botonJugar");
	}

	// Función para resetear texto de header a por defecto
	private void resetearTexto () {
		HeaderPrincipal.unsetTexto();
	}
}
