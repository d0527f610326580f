using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the header: redraws score and question count only when the GameManager values change, and
/// counts down the answer time each frame while a question is live.
/// </summary>
public class ControladorHeader : MonoBehaviour {

	// VARIABLES
	private int puntajeActual;
	private int numeroPreguntaActual;

	private GUIText textoPuntaje;
	private GameObject moduloJuego;

	// PUBLICAS	
	public GameObject puntaje;
	public GameObject preguntasRealizadas;
	public GameObject contador;
	/// <summary>
	/// Static so ControladorJuego can reset it when a question loads; it is seconds left as a
	/// float, shown rounded up.
	/// </summary>
	public static float contadorActual;

	void Awake () {
		moduloJuego = transform.parent.gameObject;
	}
	
	// Método heredado de MonoBehaviour
	void OnEnable () {
		// Si se inició el juego
		if (GameManager.start) {
			// Guardamos los puntos y número de pregunta actual
			puntajeActual = PlayerPrefs.GetInt("puntaje");
			numeroPreguntaActual = 0;
		
			// Inicializamos el puntaje
			textoPuntaje = puntaje.GetComponent<GUIText>();
			textoPuntaje.text = GameManager.puntaje.ToString() + " pts";

			// Obtenemos el valor de contador actual de la pregunta
			contadorActual = GameManager.tiempoRespuesta;
		}
	}

	// Método heredado de MonoBehaviour
	void Update () {
		// Si el puntaje guardado difiere del actual, actualizamos el GUIText
		if (GameManager.puntaje != puntajeActual) {
			textoPuntaje.text = GameManager.puntaje.ToString() + " pts";
			puntajeActual = GameManager.puntaje;
		}
		// Si el número de pregunta es distinto al guardado, actualizamos el GUIText
		if (GameManager.numeroPregunta != numeroPreguntaActual) {
			// numeroPreguntaActual is never updated, so this text is rewritten every frame once
			// the count differs from zero.
			preguntasRealizadas.GetComponent<GUIText>().text = GameManager.numeroPregunta.ToString() + "/" + GameManager.PREGUNTAS_POR_RONDA;
		}

		// Control de tiempo para responder
		if (GameManager.jugando && GameManager.tiempoRespuesta > 0) {
			// Descontamos al contador el tiempo entre frames (para tener precisión)
			contadorActual -= Time.deltaTime;
			// Mostramos el número sin decimales
			int x = Mathf.Clamp (Mathf.CeilToInt (contadorActual), 0, GameManager.tiempoRespuesta);
			contador.GetComponent<GUIText>().text = x.ToString();

			// Si se terminó el tiempo, avisamos al módulo de juego
			if (x == 0) {
				// Zeroing tiempoRespuesta stops this branch from firing again next frame and tells
				// mostrarCartel the round ended by timeout rather than a wrong answer.
				GameManager.tiempoRespuesta = 0;
				// SendMessage calls the private tiempoCompleto on the parent game module.
				moduloJuego.SendMessage ("tiempoCompleto");
			}
		}
	}

	// Resetear contador a vacío
	public void resetearContador () {
		contador.GetComponent<GUIText>().text = string.Empty;
	}
}
