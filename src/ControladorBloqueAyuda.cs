/*
 * Drives the help button: a single touch that begins on a BloqueAyuda object while a game is
 * running spends one help and starts ControladorJuego.crearAyuda on the Juego object.
 * determinarEstado runs at start and after each use; it shows the remaining count and turns the
 * button's collider and colour on or off.
 */
using UnityEngine;

public class ControladorBloqueAyuda : MonoBehaviour {
	
	public AudioClip sonidoError;
	public AudioClip sonidoAyuda;
	public Color colorDeshabilitado;
	
	private GameObject moduloJuego;
	private bool botonAutorizado;
	private bool habilitado;
	private TextMesh cantidad;
	
	// Use this for initialization
	void Awake () {
		moduloJuego = GameObject.Find("Juego");
		cantidad = transform.FindChild("cantidadAyudas").GetComponent<TextMesh>();
	}

	void Start () {
		botonAutorizado = true;
		determinarEstado();
	}
	
	// Update is called once per frame
	void Update () {
		
		if(Input.touchCount == 1){

			Touch touch = Input.GetTouch(0);	
			RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(touch.position), Vector3.zero);

			// A collider must be under the finger and clicks must be enabled globally; only the
			// Began phase with botonAutorizado set counts, so one press triggers once.
			if(hit.collider && GameManager.clickHabilitado){
				GameObject o = hit.collider.gameObject;
				if(touch.phase == TouchPhase.Began && botonAutorizado){
				switch(o.tag){
				case "BloqueAyuda":
					if(GameManager.jugando && botonAutorizado){
					accionarAyuda(o);
					}
					break;
				}
			}
		}
	}
}
	
	void accionarAyuda (GameObject bloque){
		if(GameManager.ayudas > 0){

			if(GameManager.jugando){
				// botonAutorizado is cleared while the help is being used and is set back by
				// determinarEstado at the end.
				botonAutorizado = false;
				GameManager.ayudas--;
				ReproducirSonido.sonido(sonidoAyuda, transform.position);
				bloque.GetComponent<Animation>().Play();
				StartCoroutine(moduloJuego.GetComponent<ControladorJuego>().crearAyuda());

				determinarEstado();
			}
		}else{
			ReproducirSonido.sonido(sonidoError, transform.position);
		}
	}

	/// <summary>
	/// Public so the count can be refreshed from elsewhere; with zero helps the collider is turned
	/// off, so the raycast in Update no longer hits the button.
	/// </summary>
	public void determinarEstado(){
		if(GameManager.ayudas > 0){
			habilitar();
		}else{
			deshabilitar();
		}

		botonAutorizado = true;
	}

	void habilitar(){
		GetComponent<BoxCollider2D>().enabled = true;
		GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);
		cantidad.text = "(" + GameManager.ayudas + ")";
	}
	
	void deshabilitar(){
		GetComponent<BoxCollider2D>().enabled = false;
		GetComponent<SpriteRenderer>().color = colorDeshabilitado;
		cantidad.text = "(0)";
	}
}
