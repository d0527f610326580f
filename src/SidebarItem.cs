/*
 * Lays out one sidebar entry, placing the icon and text left to right inside the background from
 * the inspector values. A background collider is toggled to enable or disable touches, and a cross
 * over the icon is shown by desactivar and hidden by activar.
 */
using UnityEngine;

public class SidebarItem : MonoBehaviour {

	public string texto;
	public int fontSize = 30;
	public string metodo;
	public Sprite icono;

	private GameObject textoItem;
	private GameObject fondoItem;
	private GameObject iconoItem;
	private GameObject cruzItem;
	private float margen;

	void Awake() {
		textoItem = transform.FindChild("TextoItem").gameObject;
		fondoItem = transform.FindChild("FondoItem").gameObject;
		iconoItem = transform.FindChild("IconoItem").gameObject;
		cruzItem = iconoItem.transform.FindChild("CruzItem").gameObject;
	}
		
	// Use this for initialization
	void Start () {
	}

	public void inicializar() {
		margen = 0.3f;
		// One full background width left of the item origin plus a margin: width 4 gives -3.7.
		float posX = - fondoItem.GetComponent<Renderer>().bounds.size.x + margen;
		iconoItem.transform.localPosition = new Vector3 (posX, 0, 0);
		iconoItem.GetComponent<SpriteRenderer>().sprite = icono;

		textoItem.GetComponent<Renderer>().sortingLayerName = "SuperGUI";
		textoItem.GetComponent<Renderer>().sortingOrder = 2;
		textoItem.GetComponent<TextMesh>().fontSize = fontSize;
		textoItem.GetComponent<TextMesh>().text = texto;

		// Text starts after the icon and a second margin.
		posX = - fondoItem.GetComponent<Renderer>().bounds.size.x + margen + iconoItem.GetComponent<Renderer>().bounds.size.x + margen;
		textoItem.transform.localPosition = new Vector3 (posX, 0, 0);
	}

	public void deshabilitar() {
		fondoItem.GetComponent<BoxCollider2D>().enabled = false;
		// Sorting order 5 while disabled, 1 when enabled again.
		fondoItem.GetComponent<Renderer>().sortingOrder = 5;
	}

	public void habilitar() {
		fondoItem.GetComponent<BoxCollider2D>().enabled = true;
		fondoItem.GetComponent<Renderer>().sortingOrder = 1;
	}

	public void desactivar() {
		cruzItem.SetActive(true);
	}

	public void activar() {
		cruzItem.SetActive(false);
	}
}
