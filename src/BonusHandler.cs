using UnityEngine;
using System.Collections;

/// <summary>
/// Destruye su cartel de bonus ControladorBonus.DURACION_BONUS segundos después de aparecer.
/// </summary>
public class BonusHandler : MonoBehaviour {

	void Start () {
		StartCoroutine (destruir ());
	}

	IEnumerator destruir () {
		yield return new WaitForSeconds (ControladorBonus.DURACION_BONUS);
		Destroy (gameObject);
	}
}
