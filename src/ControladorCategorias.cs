/*
 * Runs the category selection screen: it builds a scrollable column of category blocks from
 * RecuperarDatos, scrolls it with one finger and inertia, and loads a category's questions when
 * its block is tapped. OnEnable sends inicializar, which builds the blocks only when none tagged
 * BloqueCategoria exist, and imprimirBloquesCategorias places them and sets the scroll limits.
 * cargarPreguntas stores the chosen category in GameManager, destroys every block and asks for the
 * questions, so the next visit builds the column again. comenzarJuego hides the loading indicator
 * and moves to the game screen.
 */
using UnityEngine;
using System.Collections;

public class ControladorCategorias : MonoBehaviour {

	public GameObject referenciaBottom;
	public GameObject contenedorMovible;
	public AudioClip sonido;
	public Sprite[] extras = new Sprite[2];
	public Color[] coloresPorcentaje = new Color[2];

	/// <summary>
	/// Set while a category is being opened; it blocks new touch starts and a second
	/// cargarPreguntas.
	/// </summary>
	bool botonApretado;
	GameObject cargando;
	GameObject botonPresionado;
	/// <summary>
	/// Blocks in list order; cargarPreguntas destroys all of them.
	/// </summary>
	GameObject[] bloquesCategoria;
	GUIText titulo;

	int touchID;
	GameObject enlace;

	/// <summary>
	/// Total height of the column: block height plus 0.1 of spacing, for each category.
	/// </summary>
	float altoContenedorCategorias;

	GameObject fondoTitulo;

	/// <summary>
	/// Screen position where the touch began; it is compared with the release point to tell a tap
	/// from a drag.
	/// </summary>
	Vector2 posTemp;

	//scroll
	float topY;
	float bottomY;
	float posicionPrimerTouch;
	float ultimoToque;
	float posicionContenedorCategorias;
	float velocidadBloqueCategorias;
	float ultimaPosicion;

	GameObject fondoNegro;
	Vector3 medidasBloque;
	/// <summary>
	/// Local y of the first block's centre, half a block below the container's origin.
	/// </summary>
	float posicionPrimerBloque;

	void Awake () {
		
		// The loading indicator is created once, hidden, and placed on the levels screen.
		cargando = Instantiate(Resources.Load("CargandoGrande"),new Vector3(ControladorCamara.POSICION_NIVELES,1),Quaternion.identity) as GameObject;
		cargando.SetActive(false);
		titulo = null;
	}
	
	void OnEnable () {
		
		if(GameManager.start){
			botonApretado = false;
			Camera.main.SendMessage("inicializar");
			Camera.main.SendMessage("resetearBonus");
			// Puts the column back at its starting height on every visit.
			contenedorMovible.transform.localPosition = new Vector3(0,4,0);
			HeaderPrincipal.habilitar();
			HeaderPrincipal.setTexto("Seleccione el género");
		}
		
	}
	
	
	void inicializar(){

		
		GameObject [] categorias = GameObject.FindGameObjectsWithTag("BloqueCategoria");
		transform.position = new Vector3(ControladorCamara.POSICION_NIVELES,0,0);
		
		// Blocks are built only on the first visit or after cargarPreguntas has destroyed them.
		if(categorias.Length == 0){
			mostrarCargando();
			StartCoroutine(imprimirBloquesCategorias());
		}else{
			ocultarCargando();
		}
	}

	void Update () {
		
		if(Input.GetKey(KeyCode.Escape)){
			// Back only applies while this screen is showing and nothing is loading.
			if(ControladorCamara.POSICION_ACTUAL == ControladorCamara.POSICION_NIVELES && !GameManager.cargando){
				Camera.main.SendMessage("cambiarCamara", ControladorCamara.POSICION_PRESENTACION);
			}
		}

		float newY = 0;
		float diferencia = 0;

		if(Input.touchCount == 1){

			Touch touch = Input.GetTouch(0);	

			// The start values are recorded on every touch, but the link and screen position only
			// when a collider is hit.
			if(touch.phase == TouchPhase.Began && !botonApretado){

				RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(touch.position), Vector3.zero);
				
				if (hit.collider) {
					touchID = touch.fingerId;		
					enlace = hit.collider.gameObject;
					posTemp = touch.position;
				}
				
				posicionPrimerTouch = Camera.main.ScreenToWorldPoint(touch.position).y;
				posicionContenedorCategorias = contenedorMovible.transform.position.y;

			}else if(touch.phase == TouchPhase.Moved){

				float posicionAhoraTemp = Camera.main.ScreenToWorldPoint(touch.position).y;
				diferencia = posicionAhoraTemp - posicionPrimerTouch;
				
				if(contenedorMovible.transform.position.y >= bottomY && contenedorMovible.transform.position.y <= topY){
					// The same drag as in ControladorApps: an offset from the touch start, kept
					// between bottomY and topY.
					newY = Mathf.Clamp(posicionContenedorCategorias + diferencia, bottomY, topY);
					contenedorMovible.transform.position = new Vector3(contenedorMovible.transform.position.x,newY, contenedorMovible.transform.position.z);	
					velocidadBloqueCategorias = ultimaPosicion - contenedorMovible.transform.position.y;
				}

			}else if(touch.phase == TouchPhase.Ended){

				RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(touch.position), Vector3.zero);
				bool posicionesIguales = false;

				if(hit.collider) {

					//obtengo la posicion en Y de ambos toques: primero y ultimo
					Vector3 posicionUltimoToqueEnY = Camera.main.ScreenToWorldPoint(touch.position);
					// posTemp is in screen coordinates, so it is converted here the same way as
					// the release point.
					Vector3 posicionPrimerToqueEnY = Camera.main.ScreenToWorldPoint(posTemp);

					//calculo si la diferencia entre los toques esta dentro de un rango de error del 0.5f
					if(posicionUltimoToqueEnY.y <= posicionPrimerToqueEnY.y + 0.5f 
					   && posicionUltimoToqueEnY.y >= posicionPrimerToqueEnY.y - 0.5f){
						posicionesIguales = true;
					}

					// All three must hold: little vertical movement, the same object as at the
					// start, and a category block.
					if(posicionesIguales && enlace == hit.collider.gameObject && hit.collider.tag == "BloqueCategoria"){
						StartCoroutine(cargarPreguntas(enlace));
					}
					
				}
			}

		}else if(velocidadBloqueCategorias != 0){
			
			// Inertia decays as in ControladorApps: capped at 0.6 per frame, then reduced by 0.4
			// per second toward zero.
			velocidadBloqueCategorias = Mathf.Clamp(velocidadBloqueCategorias, -0.6f,0.6f);
			
			if(velocidadBloqueCategorias > 0){
				velocidadBloqueCategorias = velocidadBloqueCategorias - 0.4f * Time.deltaTime;
				velocidadBloqueCategorias = Mathf.Clamp(velocidadBloqueCategorias, 0, 100);
			}else if(velocidadBloqueCategorias < 0){
				velocidadBloqueCategorias = velocidadBloqueCategorias + 0.4f * Time.deltaTime;
				velocidadBloqueCategorias = Mathf.Clamp(velocidadBloqueCategorias, -100, 0);
			}

			if(contenedorMovible.transform.position.y >= bottomY && contenedorMovible.transform.position.y <= topY){
				newY = Mathf.Clamp(contenedorMovible.transform.position.y - velocidadBloqueCategorias, bottomY, topY);
				contenedorMovible.transform.position = new Vector3(contenedorMovible.transform.position.x,newY, contenedorMovible.transform.position.z);
			}
		}
		
		// Baseline for the next frame's velocity.
		ultimaPosicion = contenedorMovible.transform.position.y;
	}

	IEnumerator imprimirBloquesCategorias(){

		ocultarCargando();
		IList categorias = Camera.main.GetComponent<RecuperarDatos>().categorias;
		
		float separacionEntreBloques = 0.1f;
		
		// Measured from a temporary instance, because the step between blocks depends on the
		// background sprite's height.
		GameObject referencia = Instantiate(Resources.Load("BloqueCategoria")) as GameObject;
		GameObject fondo = referencia.transform.FindChild("Contenedor").FindChild("FondoCategoria").gameObject;
		Bounds bounds = fondo.GetComponent<SpriteRenderer>().bounds;
		medidasBloque = bounds.size;
		Destroy(referencia);
		
		int i = 0;
		bloquesCategoria = new GameObject[Camera.main.GetComponent<RecuperarDatos>().categorias.Count];
		
		Transform padre = contenedorMovible.transform;
		// With blocks 1.2 high and 10 categories this is (1.2 + 0.1) × 10 = 13.
		altoContenedorCategorias = (medidasBloque.y + separacionEntreBloques) * categorias.Count;
		
		foreach(IDictionary categoria in categorias){

			int habilitada = 1;

			bloquesCategoria[i] = Instantiate(Resources.Load("BloqueCategoria")) as GameObject;

			if(i == 0){
				habilitada = 1;
				posicionPrimerBloque = 0 - medidasBloque.y/2;
			}
		
			bloquesCategoria[i].transform.parent = padre;
		
			float posX = 0;
			// Local y steps down by block height plus spacing; with a height of 1.2 the centres
			// are at -0.6, -1.9, -3.2 and so on.
			float posY =  posicionPrimerBloque - (medidasBloque.y + separacionEntreBloques) * i;
			
			// Assigning to a Vector2 drops z, so localPosition ends up with z at 0.
			Vector2 nuevaPosicion = new Vector3(posX,posY, bloquesCategoria[i].transform.position.z);
			
			bloquesCategoria[i].transform.localPosition = nuevaPosicion;

			bloquesCategoria[i].AddComponent<BloqueCategoria>();
			bloquesCategoria[i].GetComponent<BloqueCategoria>().id = categoria["id"].ToString();
			bloquesCategoria[i].GetComponent<BloqueCategoria>().nombre = categoria["nombre"].ToString();
			// The per-question score; cargarPreguntas copies it to GameManager.puntajePregunta,
			// where ControladorBonus reads it.
			bloquesCategoria[i].GetComponent<BloqueCategoria>().puntaje = categoria["puntaje_preguntas"].ToString();
			bloquesCategoria[i].GetComponent<BloqueCategoria>().i = i;
			bloquesCategoria[i].GetComponent<BloqueCategoria>().habilitada = habilitada;
			
			GameObject texto = bloquesCategoria[i].transform.FindChild("Contenedor").FindChild("Nombre").gameObject;
			texto.GetComponent<Renderer>().sortingLayerName = "Presentacion";
			texto.GetComponent<Renderer>().sortingOrder = 5;
			texto.GetComponent<TextMesh>().text = categoria["nombre"].ToString();

			GameObject textoPorcentaje = bloquesCategoria[i].transform.FindChild("Contenedor").FindChild("porcentajeCategoria").gameObject;
			GameObject fondoBlanco = bloquesCategoria[i].transform.FindChild("Contenedor").FindChild("fondoBlancoStats").gameObject;
			GameObject fondoVariable = fondoBlanco.transform.FindChild("fondoVariableStats").gameObject;
			GameObject extra = bloquesCategoria[i].transform.FindChild("Contenedor").FindChild("Extra").gameObject;

			string nombreCat = categoria["nombre"].ToString();

			// Names longer than 15 characters get a smaller font.
			if(nombreCat.Length > 15){
				texto.GetComponent<TextMesh>().fontSize = 30;
			}

			if(habilitada == 0){
				bloquesCategoria[i].transform.FindChild("Contenedor").FindChild("Candado").gameObject.SetActive(true);
				textoPorcentaje.SetActive(false);
				fondoBlanco.SetActive(false);
				extra.SetActive(false);
				texto.transform.localPosition = Vector3.zero;
			}else{

				bloquesCategoria[i].transform.FindChild("Contenedor").FindChild("Candado").gameObject.SetActive(false);
				// Stored completion percentage for this category; PlayerPrefs.GetInt returns 0
				// when the key is missing.
				int porcentaje = PlayerPrefs.GetInt("porcentaje_categoria_" + categoria["id"].ToString());

				// At or above the required percentage the first sprite and colour are used,
				// otherwise the second.
				if(porcentaje >= GameManager.PORCENTAJE_REQUERIDO){
					extra.GetComponent<SpriteRenderer>().sprite = extras[0];
					fondoVariable.GetComponent<SpriteRenderer>().color = coloresPorcentaje[0];
				}else{
					extra.GetComponent<SpriteRenderer>().sprite = extras[1];
					fondoVariable.GetComponent<SpriteRenderer>().color = coloresPorcentaje[1];
				}

				textoPorcentaje.GetComponent<TextMesh>().text = porcentaje + "%";

				float anchoBarra = fondoVariable.transform.localScale.x;
				// The bar is scaled from the prefab's width; a width of 2 at 45% becomes 0.9, and
				// the z scale is set to 0.
				float nuevoAncho = porcentaje * anchoBarra / 100;
				fondoVariable.transform.localScale = new Vector3(nuevoAncho, fondoVariable.transform.localScale.y, 0);

			}

			// Waits half the entry animation per block and plays a sound for each, so the blocks
			// appear one after another.
			yield return new WaitForSeconds(bloquesCategoria[i].GetComponent<Animation>()["bloqueCategoria"].length/2);
			
			ReproducirSonido.sonido(sonido, transform.position);

			i++;
		}

		// The container's height when building ends becomes the lower scroll limit.
		bottomY = contenedorMovible.transform.position.y;
		float temp = padre.position.y - referenciaBottom.transform.position.y;
		// The column can rise by its height minus the gap from the container down to
		// referenciaBottom; a bottomY of 4, a height of 13 and a gap of 6 give a topY of 11.
		topY = bottomY + altoContenedorCategorias - temp;

	}

	IEnumerator cargarPreguntas(GameObject o){

		// The tapped collider is two levels below the block root that holds BloqueCategoria.
		o = o.transform.parent.parent.gameObject;

		// Ignored for a locked block, while another category is opening, or while a popup is open.
		if(o.GetComponent<BloqueCategoria>().habilitada == 1 && !botonApretado && !GameManager.popup){

			ReproducirSonido.sonido(sonido, transform.position);
			
			botonApretado = true;
			botonPresionado = o;
			string categoria = o.GetComponent<BloqueCategoria>().id;
			string nombreCategoria = o.GetComponent<BloqueCategoria>().nombre;
			GameManager.puntajePregunta = botonPresionado.GetComponent<BloqueCategoria>().puntaje;
			// The block's position in the list, kept in GameManager alongside the score.
			GameManager.indiceCategoria = botonPresionado.GetComponent<BloqueCategoria>().i;
			
			botonPresionado.GetComponent<Animation>().Play("boton");
			yield return new WaitForSeconds(botonPresionado.GetComponent<Animation>()["boton"].length);

			foreach(GameObject bc in bloquesCategoria){
				// Plays the entry animation backwards at double speed from its end, waits half its
				// length, then destroys the block, one block at a time.
				bc.GetComponent<Animation>()["bloqueCategoria"].speed = -2;
				bc.GetComponent<Animation>()["bloqueCategoria"].normalizedTime = 1;
				bc.GetComponent<Animation>().Play("bloqueCategoria");
				yield return new WaitForSeconds(bc.GetComponent<Animation>()["bloqueCategoria"].length/2);
				Destroy(bc);
			}

			GameManager.categoriaActual = categoria;
			GameManager.nombreCategoriaActual = nombreCategoria;
			// The loading indicator shown below is hidden again by comenzarJuego.
			Camera.main.SendMessage("getPreguntas");
			botonApretado = false;
			mostrarCargando();
			
		}
	}

	/// <summary>
	/// Hides the loading indicator and moves the camera to the game screen.
	/// </summary>
	void comenzarJuego(){
		ocultarCargando();
		Camera.main.SendMessage("cambiarCamara", ControladorCamara.POSICION_JUEGO);
	}

	void mostrarCargando () {
		cargando.SetActive(true);
	}
	
	void ocultarCargando (){
		cargando.SetActive(false);
	}
}
