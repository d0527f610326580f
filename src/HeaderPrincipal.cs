/*
 * Builds the top header bar and handles its buttons. Awake stretches the fondo sprite to screen
 * width and altoHeader height, pins it to the top of the view and stores its width in anchoHeader.
 * Start then uses that width to size and place the navigation button at the left edge and the
 * login and share buttons at the right. Update dispatches single touches on tagged colliders to
 * the navigation or share coroutine, keeps the status text in place and hides the container while
 * GameManager.modulo is "jugar2".
 */
using UnityEngine;
using System.Collections;

public class HeaderPrincipal : MonoBehaviour {

	public GameObject fondo;
	public Sprite[] imgNavegacion = new Sprite[2];
	public GameObject botonNavegacion;
	public GameObject botonLogin;
	public GameObject botonShare;
	public float altoHeader;
	public static GameObject textoEstado;
	public static GameObject contenedorHeader;

	private float anchoHeader;
	private bool botonApretado;
	private GameObject moduloApps;
	private GameObject moduloJuego;
	private Vector3 posicionTextoEstado;

	// Use this for initialization
	void Awake () {
		moduloJuego = GameObject.Find ("Juego");
		moduloApps = GameObject.Find ("Apps");
		contenedorHeader = GameObject.Find ("ContenedorHeaderPrincipal");
		textoEstado = contenedorHeader.transform.FindChild ("textoEstado").gameObject;
		posicionTextoEstado = textoEstado.transform.position;
		botonApretado = false;

		// X scale is reset to 1 so the bounds below give the native width; y scale is kept because
		// adjustedHeigth is computed from it.
		fondo.transform.localScale = new Vector3(1f,fondo.transform.localScale.y,1f);
		
		float width = fondo.GetComponent<Renderer>().bounds.size.x;

		float worldScreenHeight = Camera.main.orthographicSize * 2f; //Tamaño de la camara en unidades
		float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

		// The ratio of current scale to current height gives the scale for height altoHeader:
		// altoHeader 1.5, scale y 1 and bounds height 0.5 give 3.
		float adjustedHeigth = altoHeader*fondo.transform.localScale.y / fondo.GetComponent<Renderer>().bounds.size.y;
		
		fondo.transform.localScale = new Vector3( worldScreenWidth / width, adjustedHeigth, 1);
		anchoHeader = fondo.GetComponent<Renderer>().bounds.size.x;

		// Top edge minus half the header: orthographicSize 5 and altoHeader 1 give 10/2 - 0.5 =
		// 4.5.
		float posY = worldScreenHeight / 2 - altoHeader / 2;
		fondo.transform.position = new Vector3(0, posY, 0);
	}

	void Start() {
		crearBotonNavegacion();
		crearBotonLogin();
	}

	public static void setTexto(string texto) {
		textoEstado.GetComponent<GUIText>().text = texto;
	}

	public static void unsetTexto() {
		textoEstado.GetComponent<GUIText>().text = string.Empty;
	}

	public static void deshabilitar() {
		contenedorHeader.SetActive(false);
	}

	public static void habilitar() {
		contenedorHeader.SetActive(true);
	}

	/// <summary>
	/// Sizes the share button to 15% of the header width and places it just left of the login
	/// button, whose measured width arrives as medida.
	/// </summary>
	void crearBotonShare(float medida) {
		GameObject child = botonShare.transform.FindChild("fondoNegro").gameObject;
		GameObject child2 = botonShare.transform.FindChild("boton").gameObject;
		
		float width = child.GetComponent<Renderer>().bounds.size.x;
		float adjustedWidth = anchoHeader / width * 0.15f;
		float adjustedHeigth = altoHeader*child.transform.localScale.y / child.GetComponent<Renderer>().bounds.size.y;
		
		child.transform.localScale = new Vector3( adjustedWidth, adjustedHeigth, 1);
		width = child.GetComponent<Renderer>().bounds.size.x;
		
		child.transform.position = new Vector3((anchoHeader / 2) - width / 2 - medida, fondo.transform.position.y, 1);
		child2.transform.position = child.transform.position;
	}

	void crearBotonLogin() {
		GameObject child = botonLogin.transform.FindChild("fondoNegro").gameObject;
		GameObject child2 = botonLogin.transform.FindChild("boton").gameObject;

		float width = child.GetComponent<Renderer>().bounds.size.x;
		// The login button takes a quarter of the header width and sits flush with the right edge.
		float adjustedWidth = anchoHeader / width * 0.25f;
		float adjustedHeigth = altoHeader*child.transform.localScale.y / child.GetComponent<Renderer>().bounds.size.y;
		
		child.transform.localScale = new Vector3( adjustedWidth, adjustedHeigth, 1);
		width = child.GetComponent<Renderer>().bounds.size.x;
		
		child.transform.position = new Vector3((anchoHeader / 2) - width / 2, fondo.transform.position.y, 1);
		child2.transform.position = child.transform.position;

		// Width here is measured after rescaling, so share lines up against the login button's
		// left edge.
		crearBotonShare(width);
	}

	public void crearBotonNavegacion() {
		GameObject child = botonNavegacion.transform.FindChild("fondoNegro").gameObject;
		GameObject child2 = botonNavegacion.transform.FindChild("boton").gameObject;

		float width = child.GetComponent<Renderer>().bounds.size.x;
		// 15% of the header width, flush left; its sprite is then chosen by determinarNavegacion.
		float adjustedWidth = anchoHeader / width * 0.15f;
		float adjustedHeigth = altoHeader*child.transform.localScale.y / child.GetComponent<Renderer>().bounds.size.y;

		child.transform.localScale = new Vector3( adjustedWidth, adjustedHeigth, 1);
		width = child.GetComponent<Renderer>().bounds.size.x;
		
		child.transform.position = new Vector3((-anchoHeader / 2) + width / 2, fondo.transform.position.y, 1);
		child2.transform.position = child.transform.position;
		determinarNavegacion();
	}

	/// <summary>
	/// Needs two sprites in imgNavegacion: index 0 on the presentation screen, index 1 at every
	/// other camera position.
	/// </summary>
	public void determinarNavegacion() {
		GameObject child2 = botonNavegacion.transform.FindChild("boton").gameObject;
		if (ControladorCamara.POSICION_ACTUAL == ControladorCamara.POSICION_PRESENTACION) {
			child2.GetComponent<SpriteRenderer>().sprite = imgNavegacion [0];
		} else{
			child2.GetComponent<SpriteRenderer>().sprite = imgNavegacion [1];
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.touchCount == 1) {
			Touch myTouch = Input.GetTouch(0);
			// A zero direction makes the raycast a point test of whatever 2D collider lies under
			// the touch.
			RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(myTouch.position), Vector3.zero);
			
			if (hit.collider) {
				GameObject objetoTocado = hit.collider.gameObject;
				// Only the first frame of a touch counts, and not while boton is running; share
				// does not set botonApretado, so it is not blocked by it.
				if (myTouch.phase == TouchPhase.Began && !botonApretado) {
					switch(objetoTocado.tag){
					case "Navegacion":
						if (!GameManager.popup) {
							StartCoroutine (boton (objetoTocado));
						}
						break;
					case "Share":
						StartCoroutine (share (objetoTocado));
						break;
					}
				}
			}
		}

		// Puts the status text back at the position captured in Awake whenever it has moved while
		// the header is shown.
		if (contenedorHeader.activeInHierarchy && textoEstado.transform.position != posicionTextoEstado) {
			textoEstado.transform.position = posicionTextoEstado;
		}

		// Checked every frame: the container is hidden while modulo is "jugar2" and shown in any
		// other state.
		if (GameManager.modulo == "jugar2") {
			if (contenedorHeader.activeInHierarchy)
				contenedorHeader.SetActive (false);
		} else {
			if (!contenedorHeader.activeInHierarchy)
				contenedorHeader.SetActive (true);
		}
	}

	/// <summary>
	/// Plays the button's "boton" clip and waits twice its length before acting on the current
	/// camera position; without an Animation it acts at once.
	/// </summary>
	IEnumerator boton(GameObject o){
		botonApretado = true;
		if (o.GetComponent<Animation>()) {
			o.GetComponent<Animation>().Play ("boton");
			yield return new WaitForSeconds(o.GetComponent<Animation>()["boton"].length*2);
		}

		//Navegacion
		if (ControladorCamara.POSICION_ACTUAL == ControladorCamara.POSICION_NIVELES) {
			if (!GameManager.cargando) {
				Camera.main.SendMessage ("cambiarCamara", ControladorCamara.POSICION_PRESENTACION);
			}
		} else if (ControladorCamara.POSICION_ACTUAL == ControladorCamara.POSICION_PRESENTACION) {
			Application.Quit();
		} else if (ControladorCamara.POSICION_ACTUAL == ControladorCamara.POSICION_APPS) {
			Camera.main.SendMessage("cambiarCamara",ControladorCamara.POSICION_PRESENTACION);	
			moduloApps.GetComponent<ControladorApps>().salir();	
		} else if (ControladorCamara.POSICION_ACTUAL == ControladorCamara.POSICION_JUEGO) {
			moduloJuego.SendMessage("mostrarPopupSalir");
		}

		// Cleared last so further navigation touches stay ignored until the action above has been
		// issued.
		botonApretado = false;
		yield return null;
	}

	/// <summary>
	/// Opens Android's share chooser with a plain-text ACTION_SEND intent carrying the game name as
	/// subject and the store link as text, started from Unity's current activity.
	/// </summary>
	IEnumerator share(GameObject o){
		if (o.GetComponent<Animation>()) {
			o.GetComponent<Animation>().Play ("boton");
			yield return new WaitForSeconds(o.GetComponent<Animation>()["boton"].length*2);
		}

		//Share
		AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");
		intentObject.Call<AndroidJavaObject> ("setAction", 
		                                      intentClass.GetStatic<string> ("ACTION_SEND"));

		AndroidJavaClass uriClass = new AndroidJavaClass ("android.net.Uri");
		
		intentObject.Call<AndroidJavaObject> ("putExtra", 
		                                      intentClass.GetStatic<string> ("EXTRA_SUBJECT"),
		                                      GameManager.NOMBRE_JUEGO);
		intentObject.Call<AndroidJavaObject> ("putExtra", 
		                                      intentClass.GetStatic<string> ("EXTRA_TEXT"),
		                                      "Descarga gratis la aplicacion en : " + GameManager.urlAndroidStore);
		intentObject.Call<AndroidJavaObject> ("setType", "text/plain");
		
		AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject> ("currentActivity");
		
		AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject> ("createChooser", intentObject, "Comparte con tus amigos!");
		currentActivity.Call ("startActivity", jChooser);
		yield return null;
	}
}
