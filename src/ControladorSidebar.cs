using UnityEngine;
using System.Collections;

/// <summary>
/// Side menu that slides in from the left edge and holds four setting items. GameManager.popup is
/// true only while it is fully open.
/// </summary>
public class ControladorSidebar : MonoBehaviour {
		
		public 	GameObject fondo;
		public 	GameObject fondoNegro;
		public 	float velocidad; 		/** La velocidad con la que el Slider se mueve */
		float limiteIzq; 				/** El limite en la x donde el slider llega cuando se contrae, calculado según el tamaño de la pantalla */
		float limiteDer; 				/** El limite en la x donde el slider llega cuando se expande, calculado según el tamaño de la pantalla */
		public 	float separacionItems;	/** Padding de los items entre sí */
		public	float altoItems;		/** Altura que ocupan los items */
		public Sprite fondoBlanco;		/** Sprite para mostrar en los items */

		GameObject[] items;
		bool mostrar;
		bool ocultar;
		bool botonApretado;
		bool activa;

		float altoSidebar;
		float anchoSidebar;

		void Start () {
				activa = false;
				gestionarSonidos();
				botonApretado = false;
				// This overrides any inspector value; each item is one world unit tall.
				altoItems = 1;
				transform.position = Vector3.zero;
				determinarMedidas();
				cargarItems();
				crearItems();
		}

		/**
			Detecta el toque del boton menu del celular
		*/
		void Update () {
				if (Input.GetKeyDown (KeyCode.Menu)) {
						switchSidebar ();
				}
				if (Input.touchCount == 1) {//solo detecta un toque a la vez
						Touch mitoque = Input.GetTouch (0); 
						RaycastHit2D hit = Physics2D.Raycast (Camera.main.ScreenToWorldPoint (mitoque.position), Vector2.zero);
						if (hit.collider) {
								GameObject o = hit.collider.gameObject;
								if (mitoque.phase == TouchPhase.Began && !botonApretado) {
										// A touch on an item runs the item's action; any other
										// touch, on a collider or on empty space, closes an open
										// menu.
										if (o.tag == "ItemSidebar") {
												StartCoroutine ("boton", o);
										} else if ( activa ) {
											switchSidebar();
										}
								}
						} else if ( activa ) {
							switchSidebar();
						} 
				}
		}
		
		IEnumerator boton(GameObject o) {
				botonApretado = true;						
				o.GetComponent<Animation>().Play();
				yield return new WaitForSeconds (o.GetComponent<Animation>()["itemSidebar"].length);
			
				// The action name comes from the item's SidebarItem and must match one of the item
				// coroutines below, each taking the touched GameObject.
				string funcionBoton=o.transform.parent.GetComponent<SidebarItem> ().metodo;
				try {
						StartCoroutine (funcionBoton,o);
				} catch (UnityException excp) {
						print (excp.Message);
				}
				botonApretado = false;
		}
		
		void FixedUpdate () {
				if ( mostrar ) {
						if ( fondo.transform.localPosition.x < limiteDer ) {
								// The slide uses Time.deltaTime inside FixedUpdate, which there
								// equals the fixed step, and clamps to the limit so it never
								// overshoots.
								float movimiento = fondo.transform.localPosition.x + velocidad * Time.deltaTime;
								fondo.transform.localPosition = new Vector3 ( movimiento, fondo.transform.localPosition.y, fondo.transform.localPosition.z);
								if ( fondo.transform.localPosition.x >= limiteDer ) {
										fondo.transform.localPosition = new Vector3 ( limiteDer, fondo.transform.localPosition.y, fondo.transform.localPosition.z);
										mostrar = false;
										activa=true;
										GameManager.popup = true;
								}
						}
				} else if ( ocultar ) {
						if ( fondo.transform.localPosition.x > limiteIzq ) {
								float movimiento = fondo.transform.localPosition.x - velocidad * Time.deltaTime;
								fondo.transform.localPosition = new Vector3 ( movimiento, fondo.transform.localPosition.y, fondo.transform.localPosition.z);
								if ( fondo.transform.localPosition.x <= limiteIzq ) {
										fondo.transform.localPosition = new Vector3 ( limiteIzq, fondo.transform.localPosition.y, fondo.transform.localPosition.z);
										ocultar = false;
										activa=false;
										GameManager.popup = false;								
										// Refreshes the item states after closing so they match
										// the stored settings. The instances are created only
										// once.
										cargarItems();
								}
						}
				}
		}
		
		public void switchSidebar() {
				if ( ! mostrar && ! ocultar ) {
						// Toggles only when the menu rests at a limit. An exact float match on
						// limiteDer is reliable because FixedUpdate clamps the position to that
						// value.
						if ( fondo.transform.localPosition.x <= limiteIzq ) {
								mostrar = true;
								fondoNegro = Instantiate(Resources.Load("fondoNegro")) as GameObject;
								// Doubles the backdrop fade speed so it keeps pace with the slide.
								fondoNegro.GetComponent<Animation>()["fondoNegro"].speed *=2;					
								print ("mostrarSidebar");
						} else if ( fondo.transform.localPosition.x == limiteDer ) {
								ocultar = true;
								if ( fondoNegro != null ) {
									fondoNegro.GetComponent<FondoNegro>().cerrar();
									fondoNegro.GetComponent<Animation>()["fondoNegro"].speed *=2;
									print ("ocultarSidebar");
								}								
						} else {
								mostrar = false;
								ocultar = false;						
						}
				}
		}
		
		/**
		 * Se calculan el alto y ancho que tendrá el sidebar
		 * El ancho representan el 60% de la pantalla
		 * El alto depende del tamaño de la barra blanca que está arriba, el resto es el alto del sidebar
		 * luego, el Sprite del fondo se escala para ajustarlo a las nuevas medidas
		 * y se calculan las posiciones donde se movera el fondo
		*/
		void determinarMedidas () {
				// Worked example: orthographicSize 5 at 1920x1080 portrait gives a height of 10
				// and a width of about 5.63. The menu is then about 3.38 wide, and limiteIzq is
				// -2.81.
				float altura = Camera.main.orthographicSize * 2f;
				float ancho = altura / Screen.height * Screen.width;
				
				GameObject fondoHeader = GameObject.Find ("fondoHeaderPrincipal");
				float altoHeader=fondoHeader.GetComponent<Renderer> ().bounds.size.y;
				
				altoSidebar = altura - altoHeader;
				anchoSidebar = ancho * 0.6f;
				
				float originalWidth = fondo.GetComponent<Renderer> ().bounds.size.x;
				float originalHeight = fondo.GetComponent<Renderer> ().bounds.size.y;
				
				float widthScale = anchoSidebar * fondo.transform.localScale.x / originalWidth;
				float heightScale = altoSidebar * fondo.transform.localScale.y / originalHeight;
				
				Vector3 nuevaEscala = new Vector3 (widthScale, heightScale, 1);
				fondo.transform.localScale = nuevaEscala;
				
				// Starts the panel with its pivot at the left screen edge, shifted down by half
				// the header so it sits below it.
				fondo.transform.localPosition = new Vector3 (-(ancho / 2), -(altoHeader / 2), 0);
				
				limiteIzq = -(ancho / 2);
				// The open limit is the left edge plus the rescaled panel width, so it depends on
				// the scaling done just above.
				limiteDer = -(ancho / 2) + fondo.GetComponent<Renderer>().bounds.size.x;
				
				print ("limite izq : " + limiteIzq);
				print ("limite der : " + limiteDer);

		}
		
		/**
		 * Levanta los prefabs de los items
		 * Carga los valores de Texto, Funcion del boton, Icono
		 * Con las medidas dadas inicialmente, dibuja cada uno de los items y los posiciona en forma vertical
		 * */
		void cargarItems() {
				if ( items == null ) {
						items = new GameObject[4];
						int c = 0;
						// The loop uses the array only for its length of 4; each slot is filled by
						// index.
						foreach (GameObject item in items) {
							items [c] = Instantiate (Resources.Load ("ItemSidebar")) as GameObject;
							c++;
						}
				}
				print ("cargo items");
				//ITEM 1
				SidebarItem nuevo = items [0].GetComponent<SidebarItem> ();
				nuevo.texto = "Musica";
				nuevo.metodo = "itemMusica";
				nuevo.icono = Resources.Load<Sprite> ("icono-musica");
				if ( GameManager.musica == 1 ) {
					nuevo.activar();
				}
				
				//ITEM 2
				nuevo = items [1].GetComponent<SidebarItem> ();
				nuevo.texto = "Sonidos";
				nuevo.metodo = "itemSonidos";
				nuevo.icono = Resources.Load<Sprite> ("icono-sonidos");
				if ( GameManager.sonidos == 1 ) {
					nuevo.activar();
				}
				
				//ITEM 3
				nuevo = items [2].GetComponent<SidebarItem> ();
				nuevo.texto = "Vibracion";
				nuevo.metodo = "itemVibracion";
				nuevo.icono = Resources.Load<Sprite> ("icono-vibracion");
				if ( GameManager.vibracion == 1 ) {
					nuevo.activar();
				}
				
				//ITEM 4
				nuevo = items [3].GetComponent<SidebarItem> ();
				nuevo.texto = "Califica la app";
				nuevo.metodo = "itemRate";
				nuevo.icono = Resources.Load<Sprite> ("icono-rate");
				// The rating item always appears active because it has no on/off state.
				nuevo.activar();
				
		}
		
		void crearItems() {
				// The Y of the top item, relative to the panel's centre, is the top edge minus
				// half an item.
				float altoFondo = altoSidebar / 2 - altoItems / 2;
				//Medidas para los items
				int contador = 0;
				foreach (GameObject item in items) {
						GameObject myQuad=item.transform.FindChild("FondoItem").gameObject;
						myQuad.transform.localScale =new Vector3(1,1,1);
						
						item.transform.parent = fondo.transform;
						
						float originalWidth = myQuad.GetComponent<Renderer>().bounds.size.x;
						float originalHeight = myQuad.GetComponent<Renderer>().bounds.size.y;
						
						float widthScale = anchoSidebar * myQuad.transform.localScale.x/originalWidth;
						float heightScale = altoItems * myQuad.transform.localScale.y/originalHeight;
				
						myQuad.transform.localScale=new Vector3 (widthScale,heightScale,1);

						// Each following item moves down by the item height plus the padding. Both
						// terms are multiplied by the item's own scale.
						float posY=altoFondo*item.transform.localScale.y-((altoItems+separacionItems)*(contador))*item.transform.localScale.y;
						item.transform.localPosition=new Vector3 (0,posY,0);					
						item.GetComponent<SidebarItem>().inicializar();
						contador++;
				}
		}

		/** Reproduce/Silencia la musica */
		IEnumerator itemMusica (GameObject o) {
				if ( GameManager.musica == 1 ) {
						PlayerPrefs.SetInt ("musica", 0);
						GameManager.musica = 0;
						o.transform.parent.GetComponent<SidebarItem> ().desactivar ();
				} else {
						PlayerPrefs.SetInt ("musica", 1);
						GameManager.musica = 1;
						o.transform.parent.GetComponent<SidebarItem> ().activar ();
				}
				yield return null;
		}
		
		/** Reproduce/Silencia los sonidos de los Botones */
		IEnumerator itemSonidos (GameObject o) {
				if ( GameManager.sonidos == 1 ) {
						PlayerPrefs.SetInt ("sonidos", 0);
						GameManager.sonidos = 0;
						o.transform.parent.GetComponent<SidebarItem>().desactivar();
				} else {
						PlayerPrefs.SetInt ("sonidos", 1);
						GameManager.sonidos = 1;
						o.transform.parent.GetComponent<SidebarItem>().activar();
				}
				yield return null;
		}
		
		/** Activa/Desactiva el feedback de vibracion con respuestas */
		IEnumerator itemVibracion (GameObject o) {
				if ( GameManager.vibracion == 1 ) {
						PlayerPrefs.SetInt("vibracion",0);
						GameManager.vibracion = 0;
						o.transform.parent.GetComponent<SidebarItem>().desactivar();
				} else {
						PlayerPrefs.SetInt("vibracion",1);
						GameManager.vibracion = 1;
						o.transform.parent.GetComponent<SidebarItem>().activar();
				}
				yield return null;
		}

		/** Abre la tienda para calificar la app */
		IEnumerator itemRate (GameObject o) {
				try {
						Application.OpenURL (GameManager.urlAndroidStore);
				} catch (UnityException) {
				}
				yield return null;
		}

		/** Muestra los logros si el usuario esta logueado */
		IEnumerator itemLogros (GameObject o) {
				// Achievements open only for a logged-in user; otherwise the tap does nothing.
				if ( GameManager.logueado ) {
						Social.ShowAchievementsUI ();
				}
				yield return null;
		}

		IEnumerator itemTabla (GameObject o) {
				yield return null;
		}

		/** Muestra la pantalla de mas juegos o abre la tienda */
		IEnumerator itemMasJuegos (GameObject o) {
				// Camera position 0 moves to the more-games screen and closes the menu; other
				// positions open the store instead.
				if ( ControladorCamara.POSICION_ACTUAL == ControladorCamara.POSICION_PRESENTACION ) {
						Camera.main.SendMessage ("cambiarCamara", ControladorCamara.POSICION_APPS);
						switchSidebar ();
				} else {
						try {
								Application.OpenURL ("https://play.google.com/store/apps/developer?id=Example%20Developer&hl=es_419");
						} catch (UnityException) {
						}
				}
				yield return null;
		}

		/// <summary>
		/// Writes the default of 1 for any missing key, then loads all three flags from PlayerPrefs
		/// so they reflect the stored values.
		/// </summary>
		public void gestionarSonidos () {
				if (!PlayerPrefs.HasKey ("musica")) {
						PlayerPrefs.SetInt ("musica", 1);
						GameManager.musica = 1;
				}
				
				if (!PlayerPrefs.HasKey ("sonidos")) {
						PlayerPrefs.SetInt ("sonidos", 1);
						GameManager.sonidos = 1;
				}
				
				if (!PlayerPrefs.HasKey ("vibracion")) {
						PlayerPrefs.SetInt ("vibracion", 1);
						GameManager.vibracion = 1;
				}

				
				GameManager.sonidos = PlayerPrefs.GetInt ("sonidos");
				GameManager.musica = PlayerPrefs.GetInt ("musica");
				GameManager.vibracion = PlayerPrefs.GetInt ("vibracion");
		}
	
}
