using UnityEngine;

/// <summary>
/// Guarda los datos de la categoría que muestra el bloque; ControladorCategorias los lee al tocarlo.
/// </summary>
public class BloqueCategoria : MonoBehaviour {
	public string id;
	public string nombre;
	public string puntaje;
	public int i;
	public int habilitada;
}
