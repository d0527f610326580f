/*
 * Shows a vertically scrollable list of app blocks on the apps screen and opens an app's url when
 * its block is tapped. OnEnable asks the main camera for the app data and puts up a dark overlay.
 * inicializar builds one block per entry taken from RecuperarDatos and sets the upper scroll
 * limit. Update turns one-finger drags into scrolling with inertia and turns taps into the boton
 * coroutine. The scroll limits, the touch start values and the velocity are fields shared by
 * Update and inicializar, and the topY written at the end of inicializar bounds all scrolling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ControladorApps : MonoBehaviour {

	public GameObject referenciaTop;
	public GameObject referenciaBottom;
	/// <summary>
	/// Limits for this object's world y while scrolling; topY is written at the end of inicializar.
	/// </summary>
	float topY;
	float bottomY;
	float posicionPrimerTouch;
	float ultimoToque;
	float posicionContenedorApps;
	/// <summary>
	/// Per-frame displacement of the list in world units, last frame's y minus this frame's y; it
	/// is kept after the finger lifts to drive the inertia.
	/// </summary>
	float velocidadBloqueApps;
	float ultimaPosicion;
	/// <summary>
	/// Object under the finger when the touch began; a release only counts as a tap on that same
	/// object.
	/// </summary>
	GameObject enlace;

	GameObject fondoNegro;

	IList apps;
	Texture2D[] thumbs;

	/// <summary>
	/// Runs only once GameManager.start is true, so activation before the camera controller's Start
	/// does nothing.
	/// </summary>
	void OnEnable(){
		if (GameManager.start) {
			Camera.main.SendMessage("getApps");
			fondoNegro = Instantiate(Resources.Load("fondoNegro")) as GameObject;
			HeaderPrincipal.setTexto("Mas diversion gratis!");
		}
	}

	/// <summary>
	/// Leaves the apps screen; it expects fondoNegro to have been created by OnEnable.
	/// </summary>
	public void salir ()
	{
		fondoNegro.GetComponent<FondoNegro>().cerrar();
		HeaderPrincipal.unsetTexto();
		Camera.main.SendMessage("cambiarCamara", ControladorCamara.POSICION_PRESENTACION);
	}

	void Update () {

		// GetKey is true on every frame the key is held, so salir can run on several frames in a
		// row.
		if(Input.GetKey(KeyCode.Escape)){
			salir();
		}

		float newY = 0;
		float diferencia = 0;

		if(Input.touchCount == 1){

			Touch touch = Input.GetTouch(0);

			if(touch.phase == TouchPhase.Began){

				RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(touch.position), Vector3.zero);

				// La app se abre al soltar el dedo (Ended), no al apoyarlo, para que un arrastre no la abra.
				enlace = hit.collider ? hit.collider.gameObject : null;
				
				posicionPrimerTouch = Camera.main.ScreenToWorldPoint(touch.position).y;
				// Dragging is measured against these start values, not frame to frame, so the list
				// follows the total finger offset.
				posicionContenedorApps = transform.position.y;
				
			}else if(touch.phase == TouchPhase.Moved){

				float posicionAhoraTemp = Camera.main.ScreenToWorldPoint(touch.position).y;
				diferencia = posicionAhoraTemp - posicionPrimerTouch;
				
				// The list moves only while it is inside its limits, and the clamp below keeps it
				// there.
				if(transform.position.y >= bottomY && transform.position.y <= topY){
					
					newY = Mathf.Clamp(posicionContenedorApps + diferencia, bottomY, topY);
					transform.position = new Vector3(transform.position.x,newY, transform.position.z);
					
					// Positive when the list moved down this frame, negative when it moved up.
					velocidadBloqueApps = ultimaPosicion - transform.position.y;
				}

			}else if(touch.phase == TouchPhase.Ended){

				Vector3 posicionUltimoTouch = Camera.main.ScreenToWorldPoint(touch.position);
				RaycastHit2D hit = Physics2D.Raycast(posicionUltimoTouch, Vector3.zero);

				// Como en ControladorCategorias: el mismo bloque y el dedo a menos de 0.5 de donde se apoyó.
				if (hit.collider && hit.collider.gameObject == enlace && hit.collider.tag == "BloqueApp"
				    && posicionUltimoTouch.y <= posicionPrimerTouch + 0.5f && posicionUltimoTouch.y >= posicionPrimerTouch - 0.5f) {
					StartCoroutine(boton(hit.collider.gameObject));
				}
			}

		}else if(velocidadBloqueApps != 0){
			
			// The velocity is capped at 0.6 per frame, then shrinks toward zero by 0.4 per second
			// without crossing it; for example, 0.3 at 60 frames per second loses about 0.0067
			// each frame and stops after 0.75 s.
			velocidadBloqueApps = Mathf.Clamp(velocidadBloqueApps, -0.6f,0.6f);
			
			if(velocidadBloqueApps > 0){
				velocidadBloqueApps = velocidadBloqueApps - 0.4f * Time.deltaTime;
				velocidadBloqueApps = Mathf.Clamp(velocidadBloqueApps, 0, 100);
			}else if(velocidadBloqueApps < 0){
				velocidadBloqueApps = velocidadBloqueApps + 0.4f * Time.deltaTime;
				velocidadBloqueApps = Mathf.Clamp(velocidadBloqueApps, -100, 0);
			}

			if(transform.position.y >= bottomY && transform.position.y <= topY){
				// Subtracting keeps the motion going the way the finger moved, because the
				// velocity is old y minus new y.
				newY = Mathf.Clamp(transform.position.y - velocidadBloqueApps, bottomY, topY);
				transform.position = new Vector3(transform.position.x,newY, transform.position.z);
			}
		}

		
		// Stored after all movement so the next frame's velocity is measured from here.
		ultimaPosicion = transform.position.y;
	}

	IEnumerator inicializar(){

		apps = Camera.main.GetComponent<RecuperarDatos>().apps;
		thumbs = Camera.main.GetComponent<RecuperarDatos>().thumbsApps;

		// A throwaway instance is made only to read the background sprite's size, which sets the
		// vertical step between blocks.
		GameObject referencia = Instantiate(Resources.Load("BloqueApp")) as GameObject;
		GameObject fondo = referencia.transform.FindChild("Container").FindChild("fondo").gameObject;
		Destroy(referencia);

		Bounds bounds = fondo.GetComponent<SpriteRenderer>().bounds;
		Vector3 medidas =  bounds.size;
		
		float posYTop = referenciaTop.transform.position.y;
		float posYBottom = referenciaBottom.transform.position.y;
		float dif = posYTop - posYBottom;
		int i = 0;
	
		// thumbs is indexed with the same i as apps, so both must be in the same order and thumbs
		// must be at least as long.
		foreach(IDictionary app in apps){

			GameObject appSprite = Instantiate(Resources.Load("BloqueApp")) as GameObject;
			appSprite.AddComponent<BloqueApp>();
			appSprite.GetComponent<BloqueApp>().url = app["url"].ToString();

			appSprite.transform.parent = transform.FindChild("ContenedorBloquesApps");
		
			float posX = ControladorCamara.POSICION_APPS;
			// Each block sits one background height below the previous one, starting at
			// referenciaTop.
			float posY = referenciaTop.transform.position.y - medidas.y * i;
			
			Vector3 nuevaPosicion = new Vector3(posX,posY, appSprite.transform.position.z);
			appSprite.transform.position = nuevaPosicion;
			
			TextMesh nombre = appSprite.transform.FindChild("Container").FindChild("nombreApp").GetComponent<TextMesh>();
			nombre.text = app["nombre"].ToString();
			nombre.GetComponent<Renderer>().sortingLayerName = "SuperGUI";
			nombre.GetComponent<Renderer>().sortingOrder = 20;
			
			TextMesh comentario = appSprite.transform.FindChild("Container").FindChild("comentarioApp").GetComponent<TextMesh>();
			comentario.text = app["comentario"].ToString();
			comentario.GetComponent<Renderer>().sortingLayerName = "SuperGUI";
			comentario.GetComponent<Renderer>().sortingOrder = 20;
			
			GameObject img = appSprite.transform.FindChild("Container").FindChild("imagen").gameObject;

			if(thumbs[i] != null){
				Texture2D texture = thumbs[i];
				// The pivot is the sprite's bottom-left corner, and 100 texture pixels make one
				// world unit.
				Sprite sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),Vector3.zero,100);
				img.GetComponent<SpriteRenderer>().sprite = sp;
			}

			// This is the height from the first block to the last; with blocks 2 high and 5 apps
			// it is 8, and subtracting a dif of 6 below leaves topY at 2.
			if(i == apps.Count - 1){
				topY = medidas.y * i;
			}

			// Waits half the entry animation before the next block, so the blocks appear one after
			// another.
			yield return new WaitForSeconds(appSprite.GetComponent<Animation>()["bloqueApp"].length/2);

			i++;
		}
		
		topY -= dif;
		
		yield return null;
	}

	/// <summary>
	/// Plays the press animation and waits for it to finish before opening the url.
	/// </summary>
	IEnumerator boton(GameObject o){

		o.GetComponent<Animation>().Play("boton");
		yield return new WaitForSeconds(o.GetComponent<Animation>()["boton"].length);
		
		try{
			// The BloqueApp holding the url sits two levels above the tapped collider; a
			// UnityException raised here is caught and dropped.
			string url = o.transform.parent.parent.gameObject.GetComponent<BloqueApp>().url;
			Application.OpenURL(url);
		}catch(UnityException){}

	}
}
