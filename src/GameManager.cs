/*
 * Holds game-wide settings and state as static fields that other scripts read and write directly.
 * Awake resets per-session values and loads ayudas, puntaje and monedas from PlayerPrefs.
 * guardarPuntaje writes puntaje and monedas back.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {

	public const int DURACION_CARTEL = 2;
	public const int PREGUNTAS_POR_RONDA = 10;
	public const int CANTIDAD_MAXIMA_PREGUNTAS_REPETIDAS = 300;
	public const int PORCENTAJE_REQUERIDO = 70;
	public const int MONEDAS_POR_PREGUNTA = 10;
	public const string NOMBRE_JUEGO = "Adivina la Cancion!";
	public const int PRECIO_AYUDAS = 50;

	public static int vibracion;
	public static int musica;
	public static int sonidos;
	public static int puntaje;
	public static int monedas;
	public static int numeroPregunta;
	public static int tiempoRespuesta;
	public static int respuestasCorrectas;
	public static int ayudas = 0;
	public static int indiceCategoria;
	public static string categoriaActual;
	public static string nombreCategoriaActual;
	public static string urlMp3;
	public static string respuestaCorrecta;
	public static string pista;
	public static string urlWebServer;
	public static string puntajePregunta;
	public static string imagenPregunta;
	public static string urlAndroidStore;
	public static string nombreJuego;
	public static string modulo;
	public static bool start = false;
	public static bool jugando = false;
	public static bool logueado = false;
	public static bool clickHabilitado = true;
	public static string[] opciones = new string[4];
	public static AudioClip cancionActual;
	public static string tablaClasificacion = string.Empty;
	public static bool popup;
	public static GameObject sidebar;
	public static bool cargando;

	void Awake() {
		ayudas = PlayerPrefs.GetInt("ayudas");
		sidebar = GameObject.Find("Sidebar");
		cargando = false;
		// Wrapped in literal double quotes for display.
		nombreJuego = "\"" + NOMBRE_JUEGO + "\"";
		urlWebServer = "http://www.tellelin.example/apps/triviacancion/";
		urlAndroidStore = "https://play.google.com/store/apps/details?id=com.selrabex.AdivinaLaCancion";
		start = false;
		categoriaActual = string.Empty;
		numeroPregunta = 0;
		respuestasCorrectas = 0;
		// Clamped to 0..1,000,000 on load, as guardarPuntaje does on save, so a stored -5 comes
		// back as 0.
		puntaje = Mathf.Clamp(PlayerPrefs.GetInt("puntaje"),0,1000000);
		monedas = PlayerPrefs.GetInt("monedas");
		logueado = false;
		clickHabilitado = true;
	}
	
	// Use this for initialization
	void Start () {
		jugando = false;
	}
	
	public static void guardarPuntaje() {
		PlayerPrefs.SetInt("puntaje",Mathf.Clamp(puntaje,0,1000000));
		PlayerPrefs.SetInt ("monedas", monedas);
	}

	/// <summary>
	/// Rescales every GUIText in the scene from sizes meant for an 800-pixel-wide screen.
	/// </summary>
	public static void checkFontSize() {
		GUIText[] objetos = GameObject.FindObjectsOfType <GUIText> ();
		foreach (GUIText objeto in objetos){
			// Integer math, multiplying before dividing: size 30 at width 1080 gives 32400/800 =
			// 40. The result replaces fontSize, so the factor applies to whatever size is current.
			objeto.fontSize = Screen.width * objeto.fontSize / 800;
		}
	}
}
