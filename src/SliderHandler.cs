using UnityEngine;

/// <summary>
/// Mueve su copia de la franja hacia la izquierda a la velocidad del Slider padre y la destruye
/// cuando sale de la vista de la cámara por la izquierda.
/// </summary>
public class SliderHandler : MonoBehaviour {

	void Update () {
		float velocidad = transform.parent.GetComponent<Slider>().velocidad;
		transform.position = new Vector3(transform.position.x - velocidad * Time.deltaTime, transform.position.y, transform.position.z);

		//el borde izquierdo de la camara, calculado como en Slider
		float heightCamera = Camera.main.orthographicSize * 2f;
		float widthCamera = heightCamera / Screen.height * Screen.width;
		if (GetComponent<SpriteRenderer>().bounds.max.x < -widthCamera / 2) {
			Destroy (gameObject);
		}
	}
}
