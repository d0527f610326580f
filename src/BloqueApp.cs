using UnityEngine;

/// <summary>
/// Guarda la dirección de la app que muestra el bloque; ControladorApps la abre al tocarlo.
/// </summary>
public class BloqueApp : MonoBehaviour {
	public string url;
}
