using UnityEngine;

/// <summary>
/// Guarda el texto de la respuesta que muestra el bloque; ControladorJuego lo compara con la
/// respuesta correcta.
/// </summary>
public class BloqueRespuesta : MonoBehaviour {
	public string textoRespuesta;
}
