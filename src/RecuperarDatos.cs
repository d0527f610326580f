/*
 * Downloads categories, a round of questions with their songs, and the app list with thumbnails
 * from the web server in coroutines, handing results on by SendMessage to moduloCategorias or
 * moduloApps. Each download sets check and startTime and clears check when it succeeds. Update
 * watches those flags together with error, so a failed request or a minute without success shows
 * the error prefab and drops the cached lists. GameManager.cargando stays raised while a download
 * runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RecuperarDatos : MonoBehaviour {

	public IList categorias;
	public IList preguntas;
	public IList apps;
	[HideInInspector]
	public Texture2D[] thumbsApps;
	public AudioClip[] canciones;
	public GameObject moduloCategorias;
	public GameObject moduloApps;
	private float startTime;
	private bool check;
	private bool error;
	private float timeout = 60.0f;
	private bool cargando;
	private GameObject cargandoObjeto;

	void Update() {
		if (check) {
			// Either a failed request or 60 seconds since startTime shows the error prefab, stops
			// every download, clears the loading state and drops all cached lists so they are
			// fetched again.
			if (Time.time > startTime + timeout || error) {
				//timeOut
				Instantiate(Resources.Load("Error"), new Vector3(ControladorCamara.POSICION_ACTUAL,-2,0), Quaternion.identity);
				check = false;
				error = false;
				StopAllCoroutines();
				Destroy (cargandoObjeto);
				GameManager.cargando = false;
				categorias = null;
				preguntas = null;
				apps = null;
			}
		}
	}

	/// <summary>
	/// Reuses categorias when already loaded and only asks the categories module to rebuild;
	/// otherwise downloads them.
	/// </summary>
	void inicializar() {
		check = false;
		startTime = Time.time;
		error = false;
		if (categorias == null) {
			StartCoroutine (getCategorias ());
		} else {
			moduloCategorias.SendMessage("inicializar");
		}
	}

	IEnumerator getCategorias () {
		cargandoObjeto = Instantiate (Resources.Load ("CargandoGrande"), new Vector3 (ControladorCamara.POSICION_NIVELES,0,0), Quaternion.identity) as GameObject;
		GameManager.cargando = true;
		
		print ("Obteniendo categorias");
		check = true;
		startTime = Time.time;
		WWW www = new WWW (GameManager.urlWebServer + "request/categorias");

		print (GameManager.urlWebServer + "request/categorias");
		
		yield return www;
		
		// A body of exactly "false" counts as a failure, like a transport error.
		if (!string.IsNullOrEmpty (www.error) || www.text == "false") {
			print (www.error);
			error = true;
		} else {
			print ("Categorias cargadas con exito!");
			
			IDictionary posts = (IDictionary)mMiniJSON.mJson.Deserialize (www.text);
			categorias = (IList)posts ["categorias"];
			preguntas = new IList[categorias.Count];
			moduloCategorias.SendMessage("inicializar");
			// Clearing check stops the timeout watch in Update.
			check = false;
		}
		// Runs on both paths; after a failure Update then shows the error prefab.
		Destroy (cargandoObjeto);
		GameManager.cargando = false;
	}

	IEnumerator getPreguntas () {
		//wwwform para el post
		GameManager.cargando = true;
		check = true;
		startTime = Time.time;
		
		string cat = GameManager.categoriaActual;
		// The questions already seen in this category are kept in PlayerPrefs as one ';'-separated
		// string and sent as preguntas_repetidas.
		string p = PlayerPrefs.GetString("preguntas_" + cat);
		string[] ps = p.Split(new char[]{';'});
		// Once the history splits into more than 300 pieces it is emptied, so 301 ids restart from
		// an empty list.
		if (ps.Length > GameManager.CANTIDAD_MAXIMA_PREGUNTAS_REPETIDAS) {
			PlayerPrefs.SetString("preguntas_" + cat, string.Empty);
		}

		p = PlayerPrefs.GetString("preguntas_" + cat);

		WWWForm form = new WWWForm ();
		form.AddField ("cantidad", GameManager.PREGUNTAS_POR_RONDA);
		form.AddField ("preguntas_repetidas", p);
		form.AddField ("categoria", cat);
		
		WWW www = new WWW(GameManager.urlWebServer + "request/preguntas",form);
		yield return www;
		
		if (!string.IsNullOrEmpty (www.error)) {
			print (www.text);
			print ("Error!!!");
			error = true;
			// On error Update stops this coroutine and clears cargando; comenzarJuego stays
			// unsent.
			yield return null;
		} else {
			IDictionary posts = (IDictionary)mMiniJSON.mJson.Deserialize (www.text);
			preguntas = (IList)posts ["preguntas"];
			int i = 0;
			// One clip slot per returned question, filled in the same order.
			canciones = new AudioClip[preguntas.Count];
			foreach (IDictionary item in preguntas) {
				HeaderPrincipal.setTexto("Cargando cancion " + (i+1) + " de " + GameManager.PREGUNTAS_POR_RONDA);
				WWW www2 = new WWW (GameManager.urlWebServer + "mp3/" + item["url"].ToString());
				yield return www2;
				// A failed song sets error and leaves its slot null. i still advances, so later
				// clips stay aligned with preguntas, and Update stops the coroutine on its next
				// frame.
				if (!string.IsNullOrEmpty (www2.error) || www2.text == "false") {
					print ("Error obteniendo la cancion solicitada");
					error = true;
				} else {
					canciones [i] = www2.GetAudioClip (false, true, AudioType.MPEG);
					print ("Cancion cargada con exito");
				}
				i++;
			}

			// The server's borrar flag clears the stored history for this category.
			bool borrar = (bool)posts["borrar"];
			if (borrar) {
				PlayerPrefs.SetString("preguntas_" + cat, string.Empty);
				print ("Reinicio PlayerPrefs para la categoria");
			}

			check = false;
		}
		
		// comenzarJuego is sent only when every song loaded.
		if (!error) {
			moduloCategorias.SendMessage ("comenzarJuego");
		}
		GameManager.cargando = false;
	}

	/// <summary>
	/// Downloads only when apps is null; with a cached list it sends nothing.
	/// </summary>
	IEnumerator getApps() {
		if (apps == null) {
			cargandoObjeto = Instantiate (Resources.Load ("CargandoGrande"), new Vector3 (ControladorCamara.POSICION_APPS,0,0), Quaternion.identity) as GameObject;
			GameManager.cargando = true;
			
			print ("Obteniendo Apps");
			check = true;
			startTime = Time.time;
			WWW www = new WWW (GameManager.urlWebServer + "request/apps");
			
			yield return www;
			
			if (!string.IsNullOrEmpty (www.error) || www.text == "false") {
				print ("Error obteniendo apps");
				error = true;
			} else {
				print ("Apps cargadas con exito!");
				
				IDictionary posts = (IDictionary)mMiniJSON.mJson.Deserialize (www.text);
				apps = (IList)posts ["apps"];
				thumbsApps = new Texture2D [apps.Count];
				
				int i = 0;
				foreach (IDictionary item in apps) {
					string img = item["img"].ToString();
					// An app with an empty img name keeps a null thumbnail, so indices still match
					// apps.
					if (img != string.Empty) {
						string url = GameManager.urlWebServer + "img/apps/" + img;
						www = new WWW(url);
						yield return www;
						
						if (!string.IsNullOrEmpty (www.error) || www.text == "false") {
							print ("Error obteniendo la imagen solicitada");
							error = true;
						} else {
							print ("Imagen cargada con exito");
							
							thumbsApps[i] = www.texture;
						}
					} else {
						thumbsApps[i] = null;
					}
					i ++;
				}
				moduloApps.SendMessage("inicializar");
				check = false;
			}
			Destroy (cargandoObjeto);
			GameManager.cargando = false;
			yield return null;
		}
	}
}
