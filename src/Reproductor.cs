/*
 * Plays GameManager.cancionActual through the attached AudioSource when BotonReproducir is
 * touched. It stops on a second touch or when the clip's length has elapsed. While playing, it
 * grows the Variable child from zero x scale up to its Awake scale as progress and runs both
 * particle systems.
 */
using UnityEngine;

public class Reproductor : MonoBehaviour {
	private bool reproduciendo;
	private GameObject variable;
	private GameObject botonReproducir;
	private float escalaVariableX;
	private float timer;
	public Sprite imgPlay;
	public Sprite imgStop;
	public GameObject particulas1;
	public GameObject particulas2;

	// Use this for initialization
	void Awake () {
		variable = transform.FindChild("Variable").gameObject;
		botonReproducir = transform.FindChild("BotonReproducir").gameObject;
		escalaVariableX = variable.transform.localScale.x;
	}

	void Start() {
	}

	/// <summary>
	/// Resets to the stopped state only once GameManager.start is set, and clears
	/// GameManager.cargando so touches are accepted again.
	/// </summary>
	void OnEnable() {
		if (GameManager.start) {
			timer = 0;
			reproduciendo = false;
			botonReproducir.GetComponent<SpriteRenderer>().sprite = imgPlay;
			GameManager.cargando = false;
			variable.transform.localScale = new Vector3(0,variable.transform.localScale.y, variable.transform.localScale.z);
		}
	}

	void OnDisable() {
		if (GetComponent<AudioSource>().isPlaying) {
			GetComponent<AudioSource>().Stop();
		}
	}

	// Update is called once per frame
	void Update () {
		if (Input.touchCount == 1) {
			// Touches are ignored while anything is loading.
			if (!GameManager.cargando) {
				Touch myTouch = Input.GetTouch(0);
				RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(myTouch.position), Vector3.zero);
				
				if (hit.collider) {
					if (myTouch.phase == TouchPhase.Began) {
						switch(hit.collider.name){
						case "BotonReproducir":
							if (!reproduciendo) {
								reproducirCancion();
							} else {
								stopSonido();
							}
							break;
						}
					}
				}
			}
		}
		
		if (reproduciendo) {
			timer += Time.deltaTime;
			if (timer <= GameManager.cancionActual.length) {
				// Grows by the authored scale spread over the clip length: scale 2, length 10 s
				// and a 0.02 s frame add 0.004, reaching 2 after 10 s.
				float nuevaEscala = variable.transform.localScale.x + Time.deltaTime * escalaVariableX / GameManager.cancionActual.length;
				variable.transform.localScale = new Vector3(nuevaEscala,variable.transform.localScale.y, variable.transform.localScale.z);
			} else {
				stopSonido();
			}
		}
	}

	public void reproducirCancion() {
		botonReproducir.GetComponent<SpriteRenderer>().sprite = imgStop;
		GetComponent<AudioSource>().clip = GameManager.cancionActual;
		GetComponent<AudioSource>().Play();
		reproduciendo = true;
		timer = 0;
		// Restarts the bar and timer so a replay begins at zero.
		variable.transform.localScale = new Vector3(0,variable.transform.localScale.y, variable.transform.localScale.z);
		particulas1.GetComponent<ParticleSystem>().Play();
		particulas2.GetComponent<ParticleSystem>().Play();
	}

	void stopSonido() {
		botonReproducir.GetComponent<SpriteRenderer>().sprite = imgPlay;
		GetComponent<AudioSource>().Stop();
		variable.transform.localScale = new Vector3(0,variable.transform.localScale.y, variable.transform.localScale.z);
		reproduciendo = false;
		particulas1.GetComponent<ParticleSystem>().Stop();
		particulas2.GetComponent<ParticleSystem>().Stop();
	}
}
