/*
 * Drives an exit confirmation popup. On start it blocks clicks elsewhere, dims the background
 * during play and hides the game's answer text. A touch on continue or exit presses that button,
 * plays the popup's clip backwards, fades the dim layer and restores the answer text. Exit also
 * returns the game to categories and resets score, bonus counter and module, and either choice
 * then releases the shared popup and click flags and destroys the popup.
 */
using UnityEngine;
using System.Collections;

public class ControladorPopupSalir : MonoBehaviour
{
		 GameObject moduloJuego;
		
		/// <summary>
		/// Set on the first button press and never cleared, because the popup destroys itself at
		/// the end of that press, so later touches are ignored.
		/// </summary>
		bool botonApretado;
		GameObject fondoNegro;
		
		void Awake ()
		{
				moduloJuego = GameObject.Find ("Juego");
		}
		
		void Start ()
		{
				GameManager.clickHabilitado = false;
				if (GameManager.jugando) {
						// Only created during play; when it stays null the fade step in boton is
						// skipped.
						fondoNegro = Instantiate (Resources.Load ("fondoNegro")) as GameObject;
				}
				
				moduloJuego.SendMessage ("ocultarTextoRespuestas");
		}
		
		void Update ()
		{
				if (Input.touchCount == 1) {//solo detecta un toque a la vez
						Touch mitoque = Input.GetTouch (0); 
						RaycastHit2D hit = Physics2D.Raycast (Camera.main.ScreenToWorldPoint (mitoque.position), Vector2.zero);
						if (hit.collider) {
								GameObject o = hit.collider.gameObject;
								if (mitoque.phase == TouchPhase.Began && !botonApretado) {
										switch (o.name) {
										case "botonContinuar":
												StartCoroutine (boton (o, "continuar"));
												break;
										case "botonSalir":
												StartCoroutine (boton (o, "salir"));
												break;
										}
								}
						} 
				}
		}
		
		IEnumerator boton (GameObject o, string accion)
		{
				
				if (!botonApretado) {
						botonApretado = true;
						o.GetComponent<Animation> ().Play ();
						yield return new WaitForSeconds (o.GetComponent<Animation> () ["boton"].length);
						
						// Speed -1 with normalizedTime 1 plays the opening clip from its end back
						// to its start, which closes the popup.
						GetComponent<Animation> () ["popupSalir"].speed = -1;
						GetComponent<Animation> () ["popupSalir"].normalizedTime = 1;
						GetComponent<Animation> ().Play ("popupSalir");
						
						//Desvanecer el fondo Negro
						if (fondoNegro != null) {
								fondoNegro.GetComponent<FondoNegro> ().cerrar ();
						}
						yield return new WaitForSeconds (GetComponent<Animation> () ["popupSalir"].length);
						
						//Si sigo jugando levanto el feedback de texto
						moduloJuego.SendMessage ("mostrarTextoRespuestas");
						
						switch (accion) {
						case "salir":
								moduloJuego.SendMessage ("volverCategorias");
								// Restores the in-memory score to the value saved under puntaje.
								GameManager.puntaje = PlayerPrefs.GetInt ("puntaje");
								ControladorBonus.contador = 0;
								GameManager.modulo = string.Empty;								
								break;
						}
		
						//cierro el poopup
						GameManager.popup = false;
						GameManager.clickHabilitado = true;
						Destroy (gameObject);
				}
		}
}
