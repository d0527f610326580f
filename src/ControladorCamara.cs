/*
 * Moves the camera sideways between screens, each one an x position given by the POSICION_
 * constants, and activates only the module for the screen being shown. cambiarCamara records the
 * target and swaps the modules, and Update then slides x toward the target. Start sets
 * GameManager.start, which the modules check in OnEnable so they do nothing during scene load.
 */
using UnityEngine;

public class ControladorCamara : MonoBehaviour {

	public const int POSICION_APPS = -10;
	public const int POSICION_PRESENTACION = 0;
	public const int POSICION_NIVELES = 10;
	public const int POSICION_JUEGO = 20;

	public GameObject moduloPresentacion;
	public GameObject moduloCategorias;
	public GameObject moduloJuego;
	public GameObject moduloApps;
	public GameObject fondo;
	public GameObject headerPrincipal;

	public Color negro;
	public Color blanco;

	bool cambiarPosicion;
	float posXActual;
	float posXDestino;
	float t;
	float velocidadCamara;

	AndroidJavaClass androidClass;

	/// <summary>
	/// Only the presentation module stays active at launch.
	/// </summary>
	void Awake(){

		GameManager.checkFontSize();
	
		POSICION_ACTUAL = POSICION_PRESENTACION;
		
		moduloCategorias.SetActive(false);
		moduloJuego.SetActive(false);
		moduloApps.SetActive(false);
	}
	
	// Use this for initialization
	void Start () {
		cambiarPosicion = false;
		velocidadCamara = 300;
		t = 0;
		GameManager.start = true;
	
	}
	
	// Update is called once per frame
	void Update () {
	
		if(cambiarPosicion) {			
			
			// x is taken before t grows, and the snap below runs in the same frame; with
			// velocidadCamara at 300 and 60 frames per second, t jumps to 5, so the move finishes
			// in a single frame.
			float x = Mathf.Lerp(posXActual,posXDestino,t);
			t += velocidadCamara * Time.deltaTime;
		
			transform.position = new Vector3(x,transform.position.y,transform.position.z);
		
			if(t >= 1){
				transform.position = new Vector3(posXDestino,transform.position.y,transform.position.z);
				cambiarPosicion = false;
				t = 0;
			}
		}
	}
	
	/// <summary>
	/// Activating a module runs its OnEnable; a position that matches no constant leaves every
	/// module inactive.
	/// </summary>
	public void cambiarCamara(int posicion){
		
		cambiarPosicion = true;
		posXActual = transform.position.x;
		posXDestino = posicion;
		POSICION_ACTUAL = posicion;
		
		desactivarModulos();
		
		if(posicion == POSICION_PRESENTACION){
			moduloPresentacion.SetActive(true);
			HeaderPrincipal.unsetTexto();
		}else if(posicion == POSICION_NIVELES){
			moduloCategorias.SetActive(true);
		}else if(posicion == POSICION_JUEGO){
			moduloJuego.SetActive(true);
		}else if(posicion == POSICION_APPS){
			moduloApps.SetActive(true);
		}
		
		headerPrincipal.SendMessage("determinarNavegacion");
	}
	
	public void desactivarModulos(){
		moduloPresentacion.SetActive(false);
		moduloCategorias.SetActive(false);
		moduloJuego.SetActive(false);
		moduloApps.SetActive(false);
	}

	/// <summary>
	/// Static so other controllers, such as ControladorCategorias, can tell which screen is
	/// showing.
	/// </summary>
	public static int POSICION_ACTUAL = POSICION_PRESENTACION;
}
