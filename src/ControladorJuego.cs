using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs a ten-question round: shows the action banner, loads each question, animates four answer
/// blocks, scores the tap or timeout, and schedules ads.
/// </summary>
public class ControladorJuego : MonoBehaviour {

	// VARIABLES
	private int contadorIntersticial;
	private bool adRequested;

	private bool botonApretado = false;
	/// <summary>
	/// Holds whether the last answer was right; mostrarCartel reads it to pick the green or red
	/// banner, so it must be set before that coroutine starts.
	/// </summary>
	private bool rc = false;		// variable para funciones de ayuda

	private GameObject cartel;
	private GameObject bannerStore;
	private GameObject fondoNegro;
	private Reproductor reproductor;
	
	// SONIDOS
	public AudioClip sonidoError;
	public AudioClip sonidoCorrecto;
	public AudioClip sonidoBoton;
	public AudioClip sonidoRespuestas;
	
	// PUBLICOS
	public Sprite cartelCorrecto;
	public Sprite cartelIncorrecto;
	public Sprite cartelTiempo;

	public Color[] colores = new Color[2];
	public Sprite[] spriteCartelAccion = new Sprite[2];
	public GameObject cartelAccion;
	public GameObject puntajeGanadoCartel;
	public GameObject header;
	public GameObject musica;
	public Vector3[] posicionTextoRespuestas = new Vector3[4];

	// PRIVADOS
	private GameObject[] bloquesRespuesta = new GameObject[4];

	void Awake () {
		cartel = GameObject.Find ("Cartel");
		bannerStore = GameObject.Find ("BannerStore");
		reproductor = GameObject.Find ("Reproductor").GetComponent<Reproductor>();
	}

	// Oculta textos en bloques de respuesta
	public void ocultarTextoRespuestas () {
		GameObject[] br = GameObject.FindGameObjectsWithTag ("BloqueRespuesta");
		if (br.Length>0) {
			foreach (GameObject bloque in br) {
				GameObject o = bloque.transform.FindChild ("Opcion").gameObject;
				Color c = o.GetComponent<GUIText>().color;
				o.GetComponent<GUIText>().color = new Color(c.r, c.g, c.b, 0);
			}
		}
	}
	// Muestra textos en bloques de respuesta
	public void mostrarTextoRespuestas () {
		GameObject[] br = GameObject.FindGameObjectsWithTag ("BloqueRespuesta");
		if (br.Length>0) {
			foreach (GameObject bloque in br) {
				GameObject o = bloque.transform.FindChild ("Opcion").gameObject;
				Color c = o.GetComponent<GUIText>().color;
				o.GetComponent<GUIText>().color = new Color(c.r, c.g, c.b, 1);
			}
		}
	}

	// Método heredado de MonoBehaviour
	void OnEnable () {
		// Si se ha iniciado el juego
		if (GameManager.start) {

			// Starts at 1 and is raised after each closed question, so the ad is requested after
			// the first question closes and played after the fourth.
			contadorIntersticial = 1;
			// Activando click
			GameManager.clickHabilitado = true;
			
			// Botón no apretado
			botonApretado = false;

			// No empezamos a jugar, ya que debe responder
			GameManager.jugando = false;
			// Must be zero before mostrarCartelAccion runs so it picks the first action sprite.
			GameManager.numeroPregunta = 0;

			// Lo primero que hacemos es reiniciar el juego
			reiniciarJuego ();

			// Mostramos el cartel
			StartCoroutine ("mostrarCartelAccion");

			// Colocamos el cartel de respuesta fuera de la visual de la cámara
			cartel.transform.localScale = new Vector3 (0f,0f,0f);

			// Actualizamos header
			HeaderPrincipal.unsetTexto();

			// Instanciamos el fondoNegro, se destruye al cerrar pregunta; si está, se destruye en el store
			GameObject[] fn = GameObject.FindGameObjectsWithTag ("FondoNegro");
		    // Any leftover dark backdrop is removed first so only one exists; fondoNegro must
		    // point at the new one because nuevaPregunta closes it.
		    if (fn.Length>0) {
				foreach (GameObject o in fn) {
					Destroy (o);
				}
			}

			fondoNegro = Instantiate (Resources.Load ("fondoNegro")) as GameObject;
		}
	}
	
	void Start () {
		// No comenzamos a jugar de inmediato
		GameManager.jugando = false;
		
		// Colocamos la capa del puntaje ganado en el cartel
		puntajeGanadoCartel.GetComponent<Renderer>().sortingLayerName = "SuperGUI";
		puntajeGanadoCartel.GetComponent<Renderer>().sortingOrder = 10;
	}

	// Método para reiniciar algunos datos y preparar el juego para el inicio
	private void reiniciarJuego () {
		// Reinicio de bonus
		ControladorBonus.contador = 0;

		// Reiniciando respuestas correctas
		GameManager.respuestasCorrectas = 0;

		// Destruímos los bloques de respuesta, si es que los hay
		if (bloquesRespuesta!=null) {
			foreach (GameObject bloque in bloquesRespuesta) {
				Destroy (bloque);
			}
		}
		// Ocultamos el GUI de juego
		GetComponent<Animation>()["mostrarGUIJuego"].speed = -1000;
		GetComponent<Animation>().Play ("mostrarGUIJuego");
	}

	// Método heredado de MonoBehaviour
	void Update () {
		// Si se apretó el botón de volver atrás, sale un popup para salir
		if (Input.GetKey (KeyCode.Escape) && !GameManager.popup) {
			mostrarPopupSalir ();
		}

		// Only single-finger touches count; multitouch is ignored.
		if (Input.touchCount == 1) {
			Touch t = Input.GetTouch (0);
			RaycastHit2D hitInfo = Physics2D.Raycast (Camera.main.ScreenToWorldPoint (t.position), Vector3.zero);
			// Detectamos si fue hecho un click
			if (hitInfo.collider && GameManager.clickHabilitado) {
				GameObject o = hitInfo.collider.gameObject;

				// Acting only on TouchPhase.Began keeps a held finger from firing the same button
				// every frame; botonApretado blocks taps while a transition coroutine runs.
				if (t.phase == TouchPhase.Began && !botonApretado) {
					switch (o.tag) {
						case "BloqueRespuesta":
							if (GameManager.jugando && !GameManager.popup) {
								// Click en bloque de respuesta
								StartCoroutine ("boton", o);
							}
						break;
						case "CartelAccion":
							// No importa si sea true o false la pregunta, en ambos casos se inicia el juego
							StartCoroutine ("nuevaPregunta");
						break;
						case "BannerStore":
							StartCoroutine ("mostrarStore");
						break;
					}
				}
			}
		}
	}	

	// Mostrar popup al presionar Escape
	public void mostrarPopupSalir () {
		// Mostramos el popup
		GameManager.popup = true;
		
		// Verificamos si no hay otro popup
		GameObject[] popup = GameObject.FindGameObjectsWithTag ("PopupSalir");
		if (popup.Length == 0) {
			Instantiate (Resources.Load ("PopupSalir"));
		}		
	}

	// Permite volver a las categorías
	private IEnumerator volverCategorias () {
		// Returns to the categories only when the camera is at position 20.
		if (ControladorCamara.POSICION_ACTUAL == ControladorCamara.POSICION_JUEGO) {
			Camera.main.SendMessage ("cambiarCamara", ControladorCamara.POSICION_PRESENTACION);
		}
		yield return null;
	}
	
	// Intercambiar entre mostrar categoria y Jugar!
	public void switchCartelAccion () {
		if (cartelAccion.activeInHierarchy) {
			cartelAccion.SetActive (false);
		} else {
			cartelAccion.SetActive (true);
		}
	}

	// Despliega el módulo de presentación
	private IEnumerator mostrarStore () {
		if (!botonApretado && !GameManager.popup) {
			// Mostramos el popup
			GameManager.popup = true;

			// Mostrando store
			botonApretado = true;
			switchCartelAccion ();
			ReproducirSonido.sonido (sonidoBoton, transform.position);
			bannerStore.GetComponent<Animation>().Play ("boton");
			// Waits for the press animation to finish before sliding the banner and opening the
			// store.
			yield return new WaitForSeconds (bannerStore.GetComponent<Animation>()["boton"].length);
			bannerStore.GetComponent<Animation>()["moverBannerStore"].speed = 1;
			bannerStore.GetComponent<Animation>()["moverBannerStore"].normalizedTime = 0;
			bannerStore.GetComponent<Animation>().Play ("moverBannerStore");
			Instantiate (Resources.Load ("Store"), new Vector3(ControladorCamara.POSICION_JUEGO, 0,0),Quaternion.identity);
			botonApretado = false;
			// Taps stay disabled while the store is open; the store placed at x = 20 is expected
			// to restore them.
			GameManager.clickHabilitado = false;
		}
	}

	// Muestra "Categorías" o "Jugar!"
	private IEnumerator mostrarCartelAccion () {

		// Mostramos BannerStore
		bannerStore.GetComponent<Animation>()["moverBannerStore"].speed = -1;
		bannerStore.GetComponent<Animation>()["moverBannerStore"].normalizedTime = 1;
		bannerStore.GetComponent<Animation>().Play ("moverBannerStore");
		
		cartelAccion.SetActive (true);

		// Definiendo la imagen del cartel de acción, cartel categorías para la categoria por defecto
		if (GameManager.numeroPregunta == 0) {
			cartelAccion.GetComponent<SpriteRenderer>().sprite = spriteCartelAccion[0];
		} else {
			cartelAccion.GetComponent<SpriteRenderer>().sprite = spriteCartelAccion[1];
		}

		yield return new WaitForSeconds (0.2f);

		// Invertimos la forma del cartel
		cartelAccion.GetComponent<Animation>()["cartelAccionAparecer"].normalizedTime = 0;
		cartelAccion.GetComponent<Animation>()["cartelAccionAparecer"].speed = 1;
		cartelAccion.GetComponent<Animation>().Play ("cartelAccionAparecer");

		// Records which screen is active; nuevaPregunta switches this to "jugar2".
		GameManager.modulo = "jugar1";
	}

	// Método que despliega una nueva pregunta
	private IEnumerator nuevaPregunta () {
		// Guards against a second tap or an open popup starting two questions at once.
		if (!botonApretado && !GameManager.popup) {
			GameManager.modulo = "jugar2";
			// Cerramos el fondo negro
			fondoNegro.GetComponent<FondoNegro>().cerrar ();
			botonApretado = true;
		
			// Efectuando sonido de nueva pregunta
			ReproducirSonido.sonido (sonidoBoton, transform.position);

			// Seteando a 0 a los segundos para la respuesta
			header.SendMessage ("resetearContador");

			// Ocultamos BannerStore
			bannerStore.GetComponent<Animation>()["moverBannerStore"].speed = 1;
			bannerStore.GetComponent<Animation>()["moverBannerStore"].normalizedTime = 0;
			bannerStore.GetComponent<Animation>().Play ("moverBannerStore");

			// CARTEL DE ACCION
			// Invertimos la forma del cartel
			cartelAccion.GetComponent<Animation>()["cartelAccionAparecer"].normalizedTime = 1;
			cartelAccion.GetComponent<Animation>()["cartelAccionAparecer"].speed = -1;
			cartelAccion.GetComponent<Animation>().Play ("cartelAccionAparecer");
			yield return new WaitForSeconds (cartelAccion.GetComponent<Animation>()["cartelAccionAparecer"].length);
			// Desactivamos el cartel de acción
			cartelAccion.SetActive (false);

			GetComponent<Animation>()["mostrarGUIJuego"].normalizedTime = 0;
			GetComponent<Animation>()["mostrarGUIJuego"].speed = 1;
			GetComponent<Animation>().Play ("mostrarGUIJuego");
		
			// Questions load only after the GUI reveal finishes, so answer blocks appear on a
			// visible board.
			yield return new WaitForSeconds (GetComponent<Animation>()["mostrarGUIJuego"].length);

			// Cargando preguntas
			cargarPregunta ();
			// Ya puede hacer click
			botonApretado = false;
		}
	}

	// Cargar pregunta
	private void cargarPregunta () {
		// Cargando recursos
		IList preguntas = Camera.main.GetComponent<RecuperarDatos>().preguntas;
		
		// Obtenemos la pregunta actual
		IDictionary pregunta = (IDictionary)preguntas[GameManager.numeroPregunta];

		// Capturando canción actual
		GameManager.cancionActual = Camera.main.GetComponent<RecuperarDatos>().canciones[GameManager.numeroPregunta];

		// Obtain values
		GameManager.opciones[0] = pregunta["respuesta"].ToString();
		GameManager.opciones[1] = pregunta["opcion2"].ToString();
		GameManager.opciones[2] = pregunta["opcion3"].ToString();
		GameManager.opciones[3] = pregunta["opcion4"].ToString();
		GameManager.respuestaCorrecta = pregunta["respuesta"].ToString();
		
		// Obtenemos el tiempo para responder
		GameManager.tiempoRespuesta = int.Parse (pregunta["tiempo_respuesta"].ToString());
		// Actualizamos el contador del header
		ControladorHeader.contadorActual = GameManager.tiempoRespuesta;

		// Reproducimos cancion
		reproductor.reproducirCancion();

		// Mostrando respuestas
		StartCoroutine("mostrarRespuestas");

		// Guardamos el la pregunta, para ser quitada cuando recargamos el juego
		string preg = PlayerPrefs.GetString ("preguntas_"+GameManager.categoriaActual);
		// Stores played question ids per category as a semicolon list, for example "12;7;30", so
		// they can be skipped when the game reloads.
		if (preg != string.Empty) {
			preg = preg + ";" + pregunta["id"].ToString ();
		} else {
			preg = pregunta["id"].ToString ();
		}
		PlayerPrefs.SetString ("preguntas_"+GameManager.categoriaActual, preg);

		// Aumentamos el número de pregunta
		GameManager.numeroPregunta++;

		// Bloqueamos temporalmente cambio de música
		ReproducirMusica.bloqueoTemporal = true;
	}

	// Cerrar pregunta
	private IEnumerator cerrarPregunta () {
		// Ocultamos el GUI de juego
		GetComponent<Animation>()["mostrarGUIJuego"].speed = -1;
		GetComponent<Animation>()["mostrarGUIJuego"].normalizedTime = 1;
		GetComponent<Animation>().Play ("mostrarGUIJuego");
		
		// Destruímos los bloques de respuesta, si es que los hay
		GameObject[] bloquesRespuesta = GameObject.FindGameObjectsWithTag ("BloqueRespuesta");
		if (bloquesRespuesta.Length > 0) {
			foreach (GameObject bloque in bloquesRespuesta) {
				Destroy (bloque);
			}
		}

		yield return new WaitForSeconds (GetComponent<Animation>()["mostrarGUIJuego"].length);

		// Verificamos que no se hayan terminado todas las preguntas
		if (GameManager.numeroPregunta < GameManager.PREGUNTAS_POR_RONDA) {
			// Mostramos el cartel acción
			StartCoroutine ("mostrarCartelAccion");
			
			// Mostramos el fondo negro para el cartel
			fondoNegro = Instantiate (Resources.Load ("fondoNegro")) as GameObject;
		} else {
			// Mostramos los stats del usuario
			mostrarStats ();
		}

		// Reanudamos las clickeadas
		botonApretado = false;

		contadorIntersticial++;

		// Permitimos el cambio de música
		ReproducirMusica.bloqueoTemporal = false;

		// Pedimos el anuncio con anticipación
		if (contadorIntersticial == 2 && !adRequested) {
			// adRequested stops a second request before the ad has played.
			adRequested = true;
			AdColonyAds.Instancia().RequestAd();
		}
		
		// Mostramos el anuncio
		if (contadorIntersticial == 5) {
			AdColonyAds.Instancia().PlayAd();
			// Cleared so a later round can request again; contadorIntersticial is reset only in
			// OnEnable.
			adRequested = false;
		}
	}
	
	// Término del juego
	private void mostrarStats () {
		Instantiate (Resources.Load ("Stats"));
	}

	// Al acabarse el tiempo para responder
	private void tiempoCompleto () {
		// No está jugando
		GameManager.jugando = false;
		// Respuesta incorrecta
		rc = false;

		// Restamos puntaje por respuesta incorrecta
		GameManager.puntaje -= int.Parse (GameManager.puntajePregunta);
		GameManager.puntaje = Mathf.Clamp (GameManager.puntaje, 0, 1000000);
	
		// Reseteamos el bonus
		ControladorBonus.contador = 0;

		// Mostramos los colores de las respuestas
		GameObject[] bloquesRespuesta = GameObject.FindGameObjectsWithTag ("BloqueRespuesta");

		// Mostramos puntaje ganado en cartel
		puntajeGanadoCartel.GetComponent<TextMesh>().text = "-"+GameManager.puntajePregunta;

		// Only the correct block turns green, showing the player the right answer.
		if (bloquesRespuesta.Length > 0) {
			foreach (GameObject bloque in bloquesRespuesta) {
				string respuestaBloque = bloque.GetComponent<BloqueRespuesta>().textoRespuesta;
				if (GameManager.respuestaCorrecta == respuestaBloque) {
					GameObject fv = bloque.transform.FindChild ("fondoVariable").gameObject;
					fv.GetComponent<Animation>().Play ("botonVerde");
				}
			}
		}		
		StartCoroutine ("mostrarCartel");
	}

	// Corrutina para mostrar el cartel de respuesta correcta o incorrecta
	private IEnumerator mostrarCartel () {
		// Establecemos el sprite en base a si fue correcta o incorrecta la respuesta
		GameObject mensaje = cartel.transform.FindChild ("Mensaje").gameObject;

		if (rc) {	// todo bien
			cartel.GetComponent<SpriteRenderer>().color = colores[0];
			mensaje.GetComponent<SpriteRenderer>().sprite = cartelCorrecto;
		} else {	// todo mal
			cartel.GetComponent<SpriteRenderer>().color = colores[1];
			// A zero tiempoRespuesta means the header ran out the clock, so the timeout sprite is
			// shown.
			if (GameManager.tiempoRespuesta == 0) {	// se acabó el tiempo
				mensaje.GetComponent<SpriteRenderer>().sprite = cartelTiempo;
			} else {								// respuesta incorrecta
				mensaje.GetComponent<SpriteRenderer>().sprite = cartelIncorrecto;
			}
		}
		cartel.GetComponent<Animation>()["cartel"].speed = 1;
		cartel.GetComponent<Animation>()["cartel"].normalizedTime = 0;
		cartel.GetComponent<Animation>().Play ("cartel");

		yield return new WaitForSeconds (cartel.GetComponent<Animation>()["cartel"].length);

		// Instanciando mensaje
		mensaje.GetComponent<Animation>()["mensajeRespuesta"].speed = 1;
		mensaje.GetComponent<Animation>()["mensajeRespuesta"].normalizedTime = 0;
		mensaje.GetComponent<Animation>().Play ("mensajeRespuesta");

		// The message stays up for two seconds before both animations run backwards.
		yield return new WaitForSeconds (GameManager.DURACION_CARTEL);
		
		mensaje.GetComponent<Animation>()["mensajeRespuesta"].speed = -1;
		mensaje.GetComponent<Animation>()["mensajeRespuesta"].normalizedTime = 1;
		mensaje.GetComponent<Animation>().Play ("mensajeRespuesta");
		
		cartel.GetComponent<Animation>()["cartel"].speed = -1;
		cartel.GetComponent<Animation>()["cartel"].normalizedTime = 1;
		cartel.GetComponent<Animation>().Play ("cartel");

		// cerrarPregunta hides the GUI, destroys the blocks and moves to the next question or the
		// stats.
		StartCoroutine (cerrarPregunta ());
	}

	// Método que determina si la respuesta es correcta o no
	private bool respuestaCorrecta (GameObject o) {
		// Obtenemos su opción
		string opcionRespuesta = o.GetComponent<BloqueRespuesta>().textoRespuesta;
		// Devolvemos si es correcta o no la respuesta
		if (GameManager.respuestaCorrecta == opcionRespuesta) {
			rc = true;
			return true;
		}
		rc = false;
		return false;
	}

	// Corrutina del bloque de respuesta presionado
	private IEnumerator boton (GameObject o) {
		// Dejamos de jugar
		GameManager.jugando = false;
		
		// Evitamos que se aprete otro botón
		botonApretado = true;
		
		GameObject fondoVariable = o.transform.FindChild("fondoVariable").gameObject;
		
		// Si la respuesta es correcta mostrar bloque verde, si no, mostrar rojo
		if (respuestaCorrecta (o)) {
			ReproducirSonido.sonido (sonidoCorrecto, transform.position);
			fondoVariable.GetComponent<Animation>().Play ("botonVerde");

			// Se le suman los puntos por respuesta correcta
			puntajeGanadoCartel.GetComponent<TextMesh>().text = "+"+GameManager.puntajePregunta;
			GameManager.puntaje += int.Parse (GameManager.puntajePregunta);
			// Se aumenta el contador de respuestas seguidas correctas
			ControladorBonus.contador ++;
			// Aumentando número de respuestas correctas
			GameManager.respuestasCorrectas ++;
			GameManager.monedas += GameManager.MONEDAS_POR_PREGUNTA;
		} else {			
			// Reproducimos el sonido correspondiente y mostramos el bloque rojo
			ReproducirSonido.sonido (sonidoError, transform.position);
			fondoVariable.GetComponent<Animation>().Play ("botonRojo");

			// Mostramos puntaje ganado en cartel
			if (GameManager.puntaje > 0) {
				puntajeGanadoCartel.GetComponent<TextMesh>().text = "-"+GameManager.puntajePregunta;
			} else {
				puntajeGanadoCartel.GetComponent<TextMesh>().text = "0";
			}

			// Vibramos si está activado
			if (GameManager.vibracion == 1) {
				Handheld.Vibrate ();
			}

			// Restamos puntaje incorrecto
			GameManager.puntaje -= int.Parse (GameManager.puntajePregunta);
		
			// Reseteamos el bonus
			ControladorBonus.contador = 0;

			// Mostramos los colores de las respuestas
			GameObject[] bloquesRespuesta = GameObject.FindGameObjectsWithTag ("BloqueRespuesta");
			if (bloquesRespuesta.Length > 0) {
				foreach (GameObject bloque in bloquesRespuesta) {
					string respuestaBloque = bloque.GetComponent<BloqueRespuesta>().textoRespuesta;
					if (GameManager.respuestaCorrecta == respuestaBloque) {
						GameObject fv = bloque.transform.FindChild ("fondoVariable").gameObject;
						fv.GetComponent<Animation>().Play ("botonVerde");
					}
				}
			}
		}

		// Clamping del puntaje
		GameManager.puntaje = Mathf.Clamp (GameManager.puntaje, 0, 1000000);

		// Mostramos el cartel
		yield return new WaitForSeconds (fondoVariable.GetComponent<Animation>()["botonVerde"].length*Time.timeScale);
		StartCoroutine ("mostrarCartel");
	}
	
	// Muestra las respuestas, con una animación
	private IEnumerator mostrarRespuestas () {
		// Índice de la respuesta actual
		int i = 0;

		// Instanciamos el bloque respuesta sobre la cámara
		GameObject br = Instantiate (Resources.Load ("BloqueRespuesta")) as GameObject;
		br.transform.localPosition = new Vector3 (0f,0.85f,0f);

		// Obtenemos el gameObject contenedor
		GameObject contenido = GameObject.Find ("Contenido");

		// Distancia entre bloques de respuesta
		float separacionEntreBloques = 0.15f;

		// Reordenamos aleatoriamente las opciones de respuesta
		reshuffle (GameManager.opciones);

		foreach (string opcion in GameManager.opciones) {
		
			// Instanciando respuesta
			bloquesRespuesta[i] = Instantiate (br, br.transform.position, br.transform.rotation) as GameObject;
			// Lo hacemos hijo del conteiner
			bloquesRespuesta[i].transform.parent = contenido.transform;
			bloquesRespuesta[i].AddComponent<BloqueRespuesta> ();

			// Obtenemos el objeto que contiene el texto de la respuesta
			GameObject o = bloquesRespuesta[i].transform.FindChild ("Opcion").gameObject;
		
			// Almacenando valores
			bloquesRespuesta[i].GetComponent<BloqueRespuesta>().textoRespuesta = opcion;
		
			// Ordenando los bloques
			// Obtenemos el alto del bloque
			GameObject fondoBlanco = br.transform.FindChild("fondoBlanco").gameObject;
			// Each block sits one block height plus 0.15 below the previous; block i is placed at
			// template y minus i times that height.
			float altoBloque = fondoBlanco.GetComponent<SpriteRenderer>().bounds.size.y + separacionEntreBloques;
			
			// Nueva posición
			Vector2 nuevaPosicion = new Vector2 (0, br.transform.position.y - (altoBloque*i));
			bloquesRespuesta[i].transform.localPosition = nuevaPosicion;

			// Posición de texto de respuesta
			o.transform.localPosition = posicionTextoRespuestas[i];

			bloquesRespuesta[i].GetComponent<Animation>().Play ();
			// The answer sound plays halfway through each block's entry animation, and the text
			// appears when it ends.
			yield return new WaitForSeconds (bloquesRespuesta[i].GetComponent<Animation>()["bloqueRespuesta"].length/2);

			ReproducirSonido.sonido (sonidoRespuestas, transform.position);
			yield return new WaitForSeconds (bloquesRespuesta[i].GetComponent<Animation>()["bloqueRespuesta"].length/2);

			// Definiendo el texto
			o.GetComponent<GUIText>().text = opcion;

			// Ajustando tamaño según la pantalla
			// Font size scales with screen width, 40 at 800 pixels wide; at 1080 pixels, 1080 * 40
			// / 800 = 54.
			o.GetComponent<GUIText>().fontSize = Screen.width*40/800;

			i++;
		}

		// Destruímos la variable de instancias
		Destroy (br);

		yield return new WaitForSeconds (bloquesRespuesta[0].GetComponent<Animation>()["bloqueRespuesta"].length);
		// Answers count only after all four blocks have finished appearing.
		GameManager.jugando = true;
	}

	// Corrutina para la opción de ayuda
	public IEnumerator crearAyuda () {
		GameObject eliminar = null;
		// Obtenemos las respuestas presentes
		GameObject[] bloques = GameObject.FindGameObjectsWithTag ("BloqueRespuesta");	// 4 respuestas
		// With more than one block, a random wrong block is removed; the array is sized for
		// exactly one correct block among them.
		if (bloques.Length > 1) {	// Si tiene dos o más respuestas
			// Creamos un vector con todas las respuestas incorrectas (todas menos la correcta)
			GameObject[] incorrectas = new GameObject[bloques.Length-1];
			int i = 0;
			foreach (GameObject o in bloques) {
				if (o != null && o.GetComponent<BloqueRespuesta>().textoRespuesta != GameManager.respuestaCorrecta) {
					incorrectas[i] = o;
					i++;
				}
			}
			// Obtenemos alguna respuesta aleatoria para desaparecer
			int ran = UnityEngine.Random.Range (0, incorrectas.Length);
			eliminar = incorrectas[ran];
			eliminar.transform.FindChild ("Opcion").GetComponent<GUIText>().text = string.Empty;
			eliminar.GetComponent<Animation>()["bloqueRespuesta"].speed = -1;
			eliminar.GetComponent<Animation>()["bloqueRespuesta"].normalizedTime = 1;
			eliminar.GetComponent<Animation>().Play ("bloqueRespuesta");
			yield return new WaitForSeconds (eliminar.GetComponent<Animation>()["bloqueRespuesta"].length);
			Destroy (eliminar);
		} else {	// Solamente queda la respuesta correcta
			GameObject o = bloques[0];
			if (o.GetComponent<BloqueRespuesta>().textoRespuesta == GameManager.respuestaCorrecta) {
				// Iniciamos la corrutina del Botón de la fórmula
				StartCoroutine ("boton", o);
				GameManager.ayudas--;
			}
		}	
		yield return null;
	}

	// Método para fijar booleano rc
	public void setRc () {
		rc = true;
	}

	// Método para ocultar las respuestas, en la función de vaciado
	public void ocultarRespuestas () {
		foreach (GameObject bloque in bloquesRespuesta) {
			bloque.transform.FindChild ("Opcion").GetComponent<GUIText>().text = string.Empty;
		}
	}

	// Métodos privados
	// Función para ordenar en un array, colocando aleatoriamente algunos elementos
	private void reshuffle (string[] texts) {
   		// Algoritmo de mezcla de Knuth
   		for (int t = 0; t < texts.Length; t++ ) {
			string tmp = texts[t]; 
			int r = UnityEngine.Random.Range (t, texts.Length);
			texts[t] = texts[r];
			texts[r] = tmp;
   		}
	}
}
