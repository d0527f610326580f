using UnityEngine;
using System.Collections;

public class ControladorSettings : MonoBehaviour {
	
	bool botonApretado;
	GameObject pantallaSettings;
	
	void Start () {
		pantallaSettings = null;
		botonApretado = false;
	}

	void Update () {
		if ( Input.touchCount == 1 ){//solo detecta un toque a la vez
			Touch mitoque=Input.GetTouch(0);
			RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(mitoque.position),Vector2.zero);
			if ( hit.collider ) {
				GameObject o = hit.collider.gameObject;
				if ( mitoque.phase==TouchPhase.Began && !botonApretado) {
					switch (o.name) {
					case "BotonSettings":
						StartCoroutine("mostrarSettings",o);
						break;
					}
				}
			} 
		}				
	}
	
	IEnumerator mostrarSettings (GameObject o) {
			// Opens only when no other popup is up; setting GameManager.popup blocks other openers
			// until the pause screen clears it.
			if ( ! botonApretado && !GameManager.popup ){
				botonApretado = true;
				pantallaSettings=GameObject.FindGameObjectWithTag("PopupSettings");
				GameManager.popup = true;
				if ( pantallaSettings == null ) {
					// Setting the speed to 1 / Time.timeScale and multiplying the wait by it keeps
					// the press at real-time length when the game is slowed. A timeScale of 0 makes
					// both steps degenerate.
					o.GetComponent<Animation>()["boton"].speed=1/Time.timeScale;
					o.GetComponent<Animation>().Play("boton");

					yield return new WaitForSeconds(o.GetComponent<Animation>()["boton"].length*Time.timeScale);

					pantallaSettings=Instantiate(Resources.Load("Pausa")) as GameObject;
				} else {
					print ("error");
				}
				botonApretado = false;
			}
	}
}
