using UnityEngine;
using System.Collections;

/// <summary>
/// Pantalla de fin de ronda: muestra las respuestas correctas, su porcentaje y el puntaje, guarda lo
/// ganado en la ronda y vuelve a las categorías con su botón.
/// </summary>
public class ControladorStats : MonoBehaviour {

	public AudioClip sonidoBoton;
	public TextMesh textoRespuestas;
	public TextMesh textoPorcentaje;
	public TextMesh textoPuntaje;

	bool botonApretado;

	void Start () {
		botonApretado = false;
		int porcentaje = GameManager.respuestasCorrectas * 100 / GameManager.PREGUNTAS_POR_RONDA;

		textoRespuestas.text = GameManager.respuestasCorrectas + " de " + GameManager.PREGUNTAS_POR_RONDA + " correctas";
		textoPorcentaje.text = porcentaje + "%";
		textoPuntaje.text = GameManager.puntaje + " pts";

		// Guardamos el puntaje, las monedas, las ayudas y el porcentaje de la categoría
		GameManager.guardarPuntaje ();
		ControladorStore.guardarAyudas ();
		PlayerPrefs.SetInt ("porcentaje_categoria_" + GameManager.categoriaActual, porcentaje);
	}

	void Update () {
		if (Input.touchCount == 1) {//solo detecta un toque a la vez
			Touch mitoque = Input.GetTouch (0);
			RaycastHit2D hit = Physics2D.Raycast (Camera.main.ScreenToWorldPoint (mitoque.position), Vector2.zero);
			if (hit.collider && hit.collider.name == "BotonVolver" && mitoque.phase == TouchPhase.Began && !botonApretado) {
				StartCoroutine (volver (hit.collider.gameObject));
			}
		}
	}

	IEnumerator volver (GameObject o) {
		botonApretado = true;
		ReproducirSonido.sonido (sonidoBoton, transform.position);
		o.GetComponent<Animation> ().Play ("boton");
		yield return new WaitForSeconds (o.GetComponent<Animation> () ["boton"].length);

		// Sin módulo el header vuelve a mostrarse
		GameManager.modulo = string.Empty;
		Camera.main.SendMessage ("cambiarCamara", ControladorCamara.POSICION_NIVELES);
		Destroy (gameObject);
	}
}
