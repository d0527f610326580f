using UnityEngine;

/// <summary>
/// Endless scrolling strip: each time the newest copy has moved far enough left, a copy is spawned
/// directly to its right.
/// </summary>
public class Slider : MonoBehaviour {

	public GameObject img;
	public float velocidad;

	private Vector3 sizeImg;
	private float[] posicionCamara = new float[2];

	// Use this for initialization
	void Start () {
		//para que setee el tamaño de la imagen cuando la escala sea 1
		sizeImg = img.GetComponent<SpriteRenderer>().bounds.size;
		
		float heightCamera = Camera.main.orthographicSize * 2f;
		float widthCamera = heightCamera / Screen.height * Screen.width;
		posicionCamara [0] = -widthCamera / 2;
		posicionCamara [1] = widthCamera / 2;

		//instancio la imagen desde la primer posicion en la que debe aparecer.
		img = (GameObject) Instantiate (img);
		img.transform.parent = this.transform;
		img.transform.position = new Vector3(posicionCamara[0], img.transform.position.y, img.transform.position.z);
		img.name = "Slider";
	}

	void Update () {
		//si el objeto que escupe en su izquierda la camara, entonces escupo uno en su derecha
		if (img.transform.position.x <= posicionCamara[1] - sizeImg.x) {
			//tengo que usar esto porque a partir del objeto que ya existe instancio otro y lo posiciono de manera embebida
			//la posicion vendra a ser en si la posicion vieja pero movida un lugar igual al tamaño del objeto.
			Vector3 o = img.transform.position;
			// Cloning the newest copy keeps its y and z and offsets x by exactly one image width,
			// so the copies tile with no gap.
			img = Instantiate(img, new Vector3(o.x+sizeImg.x,o.y,o.z), Quaternion.identity) as GameObject;
			img.transform.parent = this.transform;
			img.name = "Slider";
			// Clones get their SliderHandler enabled explicitly; the first copy keeps whatever
			// state the prefab has.
			img.GetComponent<SliderHandler>().enabled = true;
		}
	}
}
