/*
 * Runs the in-game store popup, where coins are exchanged for helps. Awake caches child objects,
 * lifts their text onto the SuperGUI sorting layer and requests a rewarded ad. Update refreshes
 * the balance every frame and routes touches by tag to a press coroutine that starts canjear or
 * cerrarStore by name, while the back key closes directly. Closing reverses the open clip,
 * notifies the game and the banner, clears the shared popup and click flags, refreshes the help
 * block and destroys the store.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ControladorStore : MonoBehaviour {
	
	public AudioClip sonidoMonedas;
	public AudioClip sonidoError;
	
	bool botonApretado;
	GameObject botonPresionado;
	GameObject saldoDisponible;
	GameObject mensaje;
	public TextMesh monedasNecesarias;
	public TextMesh textoTienda;
	GameObject botonVideo;
	string textoMensaje;
	ControladorBloqueAyuda cba;

		void Awake() {
		
				saldoDisponible = transform.FindChild ("saldoDisponible").gameObject;
				mensaje = transform.FindChild ("mensaje").gameObject;
				mensaje.SetActive (false);

				cba = GameObject.Find ("Ayuda").GetComponent<ControladorBloqueAyuda> ();
				
				textoTienda.GetComponent<Renderer>().sortingLayerName = "SuperGUI";
				textoTienda.GetComponent<Renderer>().sortingOrder = 1;
				
				saldoDisponible.GetComponent<Renderer>().sortingLayerName = "SuperGUI";
				saldoDisponible.GetComponent<Renderer>().sortingOrder = 1;

				mensaje.GetComponent<Renderer>().sortingLayerName = "SuperGUI";
				mensaje.GetComponent<Renderer>().sortingOrder = 1;

				monedasNecesarias.GetComponent<Renderer>().sortingLayerName = "SuperGUI";
				// Order 3 draws the price above the other store texts, which use order 1 on the
				// same layer.
				monedasNecesarias.GetComponent<Renderer>().sortingOrder = 3;

				botonVideo=transform.FindChild("Canvas").FindChild("Button").gameObject;
				
				determinarBotonVideo();
				// Requests a rewarded ad up front; PlayVideo later asks the same ad singleton to
				// play one.
				AdColonyAds.Instancia().RequestRewardedAd();
		}
		
		void determinarBotonVideo () {
		}
		
		// Use this for initialization
		void Start () {
				botonApretado = false;
				monedasNecesarias.text = GameManager.PRECIO_AYUDAS.ToString ();
				setearSaldo ();
		}
		
		public void PlayVideo () {
				AdColonyAds.Instancia().PlayAd();
		}
		
		// Update is called once per frame
		void Update () {
				setearSaldo ();
				//detecta el boton de back del celular
				if (Input.GetKeyDown (KeyCode.Escape)) {
						// The back key skips the press animation and the botonApretado check, so
						// it can close the store even mid-press.
						StartCoroutine ("cerrarStore");
				}
				if (Input.touchCount == 1) {//solo detecta un toque a la vez
						Touch mitoque = Input.GetTouch (0); 
						RaycastHit2D hit = Physics2D.Raycast (Camera.main.ScreenToWorldPoint (mitoque.position), Vector2.zero);
						if (hit.collider) {
								GameObject o = hit.collider.gameObject;
								if (mitoque.phase == TouchPhase.Began && !botonApretado) {
										switch (o.tag) {
										case "BotonCanjear":
												StartCoroutine (boton (o, "canjear"));
												break;
										case "CerrarStore":
												StartCoroutine (boton (o, "cerrarStore"));
												break;
										}
								}
						} 
				}				
		}


		
		IEnumerator boton (GameObject o, string funcion) {
				botonPresionado=o;
		
				botonApretado = true;

				if ( o.GetComponent<Animation>() ) {
					// Example: at timeScale 0.5 the clip runs at speed 2, and the scaled wait of
					// length × 0.5 ends after about length real seconds.
					o.GetComponent<Animation>()["boton"].speed=1/Time.timeScale;
					o.GetComponent<Animation>().Play("boton");

					yield return new WaitForSeconds(o.GetComponent<Animation>()["boton"].length*Time.timeScale);
				}
				
				if ( funcion !=null ) {
						StartCoroutine (funcion);
				}
				botonApretado = false;
		}
		
		IEnumerator canjear () {
				// Example: with a price of 100, 130 coins buy one help and leave 30; 90 coins only
				// play the error sound and message, changing nothing.
				if ( GameManager.monedas >= GameManager.PRECIO_AYUDAS ) {
						GameManager.ayudas++;
						ReproducirSonido.sonido(sonidoMonedas,transform.position);
						StartCoroutine(mostrarMensaje("Canje realizado!"));
						GameManager.monedas-=GameManager.PRECIO_AYUDAS;
						setearSaldo();
				} else {
						ReproducirSonido.sonido(sonidoError,transform.position);
						StartCoroutine(mostrarMensaje("No tienes suficientes monedas"));
				}
				botonApretado = false;
				yield return null;
		}
		
		IEnumerator cerrarStore () {
				GetComponent<Animation> () ["abrirStore"].speed = -1;
				GetComponent<Animation> () ["abrirStore"].normalizedTime = 1;
				GetComponent<Animation> ().Play ("abrirStore");
				
				yield return new WaitForSeconds (GetComponent<Animation> () ["abrirStore"].length);
				
				// Runs after the reversed open clip has ended, so the game's action sign and the
				// banner move back only once the store is closed.
				GameObject.Find ("Juego").SendMessage ("switchCartelAccion");
				
				//animar banner
				GameObject banner = GameObject.Find ("BannerStore");
				banner.GetComponent<Animation> () ["moverBannerStore"].speed = -1;
				banner.GetComponent<Animation> () ["moverBannerStore"].normalizedTime = 1;
				banner.GetComponent<Animation> ().Play ("moverBannerStore");
				GameManager.popup = false;
				GameManager.clickHabilitado = true;
				cba.determinarEstado ();
				Destroy (gameObject);
		}
		
		void setearSaldo() {
				saldoDisponible.GetComponent<TextMesh>().text="Tienes "+GameManager.monedas+" monedas";
		}
		
		IEnumerator mostrarMensaje(string texto) {
				TextMesh tm = mensaje.GetComponent<TextMesh> ();
				mensaje.SetActive (true);
				tm.text = texto;
				// The text stays for 2 seconds of scaled game time before it is cleared and
				// hidden.
				yield return new WaitForSeconds (2);
				
				tm.text=string.Empty;
				mensaje.SetActive (false);		
		}
		
		/// <summary>
		/// Static, so callers can store the help count under ayudas without a store instance;
		/// canjear itself does not save it.
		/// </summary>
		public static void guardarAyudas() {
				PlayerPrefs.SetInt ("ayudas", GameManager.ayudas);
		}
}
