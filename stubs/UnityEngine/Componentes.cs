// Sustituto del motor de juego 2D: renderizadores, sprites, colisionadores con el rayo de un punto,
// la cámara ortográfica, animaciones, audio (sin sonido), partículas y textos. No se dibuja nada.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class Renderer : Component {
		public string sortingLayerName = "Default";
		public int sortingOrder;
		public virtual Bounds bounds => new Bounds (transform.position, Vector3.zero);
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;

		// Tamaño del sprite por la escala del mundo, alrededor de su pivote.
		public override Bounds bounds {
			get {
				if (sprite == null) return base.bounds;
				Vector3 escala = transform.lossyScale;
				var tam = new Vector3 (sprite.size.x * escala.x, sprite.size.y * escala.y, 0);
				var desde = new Vector3 ((0.5f - sprite.pivot.x) * tam.x, (0.5f - sprite.pivot.y) * tam.y, 0);
				return new Bounds (transform.position + desde, new Vector3 (Math.Abs (tam.x), Math.Abs (tam.y), 0));
			}
		}
	}

	/// <summary>Sprite en blanco: solo un tamaño en unidades del mundo y un pivote (0..1).</summary>
	public class Sprite : Object {
		internal Vector2 size = new Vector2 (1, 1);
		internal Vector2 pivot = new Vector2 (0.5f, 0.5f);

		public static Sprite Create (Texture2D textura, Rect rect, Vector2 pivote, float pixelesPorUnidad) =>
			new Sprite { name = textura.name, size = new Vector2 (rect.width / pixelesPorUnidad, rect.height / pixelesPorUnidad), pivot = pivote };
	}

	public class Texture2D : Object {
		public int width, height;
	}

	public class Collider2D : Behaviour {
		// Caja propia; sin ella se usa la del sprite del objeto.
		public Vector2 size;

		internal Bounds Caja () {
			if (size.x == 0 && size.y == 0) return GetComponent<SpriteRenderer> ()?.bounds ?? new Bounds (transform.position, Vector3.zero);
			Vector3 escala = transform.lossyScale;
			return new Bounds (transform.position, new Vector3 (Math.Abs (size.x * escala.x), Math.Abs (size.y * escala.y), 0));
		}
	}

	public class BoxCollider2D : Collider2D { }

	public struct RaycastHit2D {
		public Collider2D collider;
	}

	public static class Physics2D {
		// Solo el rayo de un punto: el colisionador activo más nuevo cuya caja contiene el punto.
		public static RaycastHit2D Raycast (Vector2 origen, Vector2 direccion) => new RaycastHit2D {
			collider = Object.FindObjectsOfType<Collider2D> ().Where (c => c.enabled && c.Caja ().Contiene (origen)).OrderByDescending (c => c.orden).FirstOrDefault ()
		};
	}

	public class Camera : Behaviour {
		public float orthographicSize = 5;

		public static Camera main => Object.FindObjectsOfType<Camera> ().FirstOrDefault (c => c.enabled && c.tag == "MainCamera");

		internal float AltoMundo => orthographicSize * 2;
		internal float AnchoMundo => AltoMundo / Screen.height * Screen.width;

		public Vector3 ScreenToWorldPoint (Vector3 p) {
			Vector3 c = transform.position;
			return new Vector3 (c.x + (p.x / Screen.width - 0.5f) * AnchoMundo, c.y + (p.y / Screen.height - 0.5f) * AltoMundo, p.z);
		}

		internal Vector2 WorldToScreenPoint (Vector3 p) {
			Vector3 c = transform.position;
			return new Vector2 (((p.x - c.x) / AnchoMundo + 0.5f) * Screen.width, ((p.y - c.y) / AltoMundo + 0.5f) * Screen.height);
		}
	}

	/// <summary>Clip de una disposición: nombre, duración y un mensaje opcional que se envía al terminar.</summary>
	public class AnimationClip {
		public string name;
		public float length = 0.25f;
		public string message;
	}

	public class AnimationState {
		internal AnimationClip clip;
		internal float tiempo;
		internal bool reproduciendo;
		public float speed = 1;
		public float length => clip.length;
		public float normalizedTime { get => tiempo / length; set => tiempo = value * length; }
	}

	public class Animation : Behaviour {
		public AnimationClip[] clips = new AnimationClip[0];
		[NonSerialized] Dictionary<string, AnimationState> estados;

		// Un clip que la disposición no da es un marcador en blanco de 0,25 s.
		public AnimationState this[string nombre] {
			get {
				estados ??= new Dictionary<string, AnimationState> ();
				if (!estados.TryGetValue (nombre, out AnimationState e)) {
					estados[nombre] = e = new AnimationState { clip = clips.FirstOrDefault (c => c.name == nombre) ?? new AnimationClip { name = nombre } };
				}
				return e;
			}
		}

		public void Play () => Play (clips.Length > 0 ? clips[0].name : "");

		public void Play (string nombre) {
			AnimationState e = this[nombre];
			foreach (AnimationState otro in estados.Values) otro.reproduciendo = false;
			e.reproduciendo = true;
		}

		// Al llegar a un extremo, hacia adelante o atrás, el clip para, vuelve a 0 y envía su mensaje.
		internal void Avanzar (float delta) {
			if (estados == null) return;
			foreach (AnimationState e in estados.Values.Where (e => e.reproduciendo).ToList ()) {
				e.tiempo += delta * e.speed;
				if ((e.speed >= 0 && e.tiempo >= e.length) || (e.speed < 0 && e.tiempo <= 0)) {
					e.reproduciendo = false;
					e.tiempo = 0;
					if (!string.IsNullOrEmpty (e.clip.message)) gameObject.SendMessage (e.clip.message);
				}
			}
		}
	}

	public enum AudioType { MPEG }

	public class AudioClip : Object {
		public float length;
	}

	/// <summary>Fuente de audio sin salida: solo su estado, e imprime lo que sonaría.</summary>
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool isPlaying { get; private set; }

		public void Play () { isPlaying = true; Debug.Log ("[audio] suena " + clip?.name); }
		public void Pause () { if (isPlaying) Debug.Log ("[audio] pausa " + clip?.name); isPlaying = false; }
		public void Stop () { isPlaying = false; Debug.Log ("[audio] para " + clip?.name); }
		public static void PlayClipAtPoint (AudioClip clip, Vector3 posicion) => Debug.Log ("[sonido] " + clip?.name);
	}

	public class ParticleSystem : Component {
		public void Play () { }
		public void Stop () { }
	}

	/// <summary>Texto de pantalla: su posición del mundo se lee en unidades de la vista (0..1).</summary>
	public class GUIText : Behaviour {
		public string text = "";
		public Color color = Color.white;
		public int fontSize = 30;
	}

	public class TextMesh : Component {
		public string text = "";
		public int fontSize = 30;
	}
}
