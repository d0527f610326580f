// Sustituto del motor de juego 2D (no se reconstruye el motor): objetos, componentes, transformaciones
// y comportamientos con el ciclo de vida del motor. El paso de cuadro está en Motor.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo ("example")]
[assembly: InternalsVisibleTo ("Pruebas")]

namespace UnityEngine {

	public class Object {
		static int contador;
		// Orden de creación: el más nuevo gana en el rayo y el recorrido sigue este orden.
		internal readonly int orden = ++contador;
		internal bool destruido;
		string nombre = "";

		public virtual string name { get => nombre; set => nombre = value; }

		static bool EsNulo (Object o) => ReferenceEquals (o, null) || o.destruido;
		public static implicit operator bool (Object o) => !EsNulo (o);
		public static bool operator == (Object a, Object b) => EsNulo (a) || EsNulo (b) ? EsNulo (a) && EsNulo (b) : ReferenceEquals (a, b);
		public static bool operator != (Object a, Object b) => !(a == b);
		public override bool Equals (object o) => o is Object x ? this == x : o == null && EsNulo (this);
		public override int GetHashCode () => orden;

		public static Object Instantiate (Object original) => Motor.Clonar (original, null);
		/// <summary>
		/// The rotation argument is ignored in this stub, while Unity gives the clone that
		/// rotation.
		/// </summary>
		public static Object Instantiate (Object original, Vector3 posicion, Quaternion rotacion) => Motor.Clonar (original, posicion);

		// La destrucción se hace efectiva al final del cuadro.
		public static void Destroy (Object o) {
			if (o) Motor.porDestruir.Add (o);
		}

		public static T[] FindObjectsOfType<T> () where T : Object =>
			Motor.escena.Where (g => g.activeInHierarchy).SelectMany (g => g.componentes).OfType<T> ().ToArray ();
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		internal bool activoPropio = true;
		internal bool enEscena;
		internal List<Component> componentes = new List<Component> ();
		public Transform transform { get; }

		public GameObject () : this ("New Game Object") { }
		public GameObject (string nombre) : this (nombre, true) { }

		internal GameObject (string nombre, bool enEscena) {
			name = nombre;
			transform = (Transform)Agregar (typeof (Transform));
			this.enEscena = enEscena;
			if (enEscena) Motor.escena.Add (this);
		}

		public bool activeInHierarchy => enEscena && activoPropio && (transform.padre == null || transform.padre.gameObject.activeInHierarchy);

		public void SetActive (bool valor) {
			if (activoPropio == valor) return;
			bool antes = activeInHierarchy;
			activoPropio = valor;
			if (antes != activeInHierarchy) Motor.CambiarActivacion (this, valor);
		}

		// Agrega sin llamar al ciclo de vida (construcción de disposiciones y copias).
		internal Component Agregar (Type tipo) {
			var c = (Component)Activator.CreateInstance (tipo);
			c.gameObject = this;
			componentes.Add (c);
			// El texto de malla lleva siempre su renderizador, como en el motor.
			if (c is TextMesh && GetComponent<MeshRenderer> () == null) Agregar (typeof (MeshRenderer));
			return c;
		}

		public T AddComponent<T> () where T : Component {
			var c = (T)Agregar (typeof (T));
			if (c is MonoBehaviour mb && activeInHierarchy) Motor.Activar (mb);
			return c;
		}

		public T GetComponent<T> () => componentes.Where (c => !c.destruido).OfType<T> ().FirstOrDefault ();

		public void SendMessage (string metodo) => Motor.EnviarMensaje (this, metodo, null, false);
		public void SendMessage (string metodo, object valor) => Motor.EnviarMensaje (this, metodo, valor, true);

		// Find y las búsquedas por etiqueta solo ven objetos activos de la escena.
		public static GameObject Find (string nombre) => Motor.escena.FirstOrDefault (g => g.name == nombre && g.activeInHierarchy);
		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws
		/// a UnityException.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag (string etiqueta) => Motor.escena.Where (g => g.tag == etiqueta && g.activeInHierarchy).ToArray ();
		public static GameObject FindGameObjectWithTag (string etiqueta) => FindGameObjectsWithTag (etiqueta).FirstOrDefault ();
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T> () => gameObject.GetComponent<T> ();
		public void SendMessage (string metodo) => gameObject.SendMessage (metodo);
		public void SendMessage (string metodo, object valor) => gameObject.SendMessage (metodo, valor);
	}

	/// <summary>
	/// Transformación sin rotación: la posición del mundo es la del padre más su escala por la local.
	/// </summary>
	public class Transform : Component {
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		[NonSerialized] internal Transform padre;
		[NonSerialized] internal List<Transform> hijos = new List<Transform> ();

		public Vector3 lossyScale => padre == null ? localScale : Vector3.Escalar (padre.lossyScale, localScale);
		/// <summary>
		/// Always the identity in this stub, so rotation never enters position or lossyScale; in
		/// Unity it is the rotation set on the transform and its parents.
		/// </summary>
		public Quaternion rotation => Quaternion.identity;

		public Vector3 position {
			get => padre == null ? localPosition : padre.position + Vector3.Escalar (padre.lossyScale, localPosition);
			set => localPosition = padre == null ? value : Vector3.Dividir (value - padre.position, padre.lossyScale);
		}

		// Cambiar el padre conserva la posición y la escala del mundo.
		public Transform parent {
			get => padre;
			set {
				Vector3 pos = position, escala = lossyScale;
				bool antes = gameObject.activeInHierarchy;
				Colgar (value);
				localScale = padre == null ? escala : Vector3.Dividir (escala, padre.lossyScale);
				position = pos;
				if (antes != gameObject.activeInHierarchy) Motor.CambiarActivacion (gameObject, !antes);
			}
		}

		internal void Colgar (Transform nuevo) {
			padre?.hijos.Remove (this);
			padre = nuevo;
			nuevo?.hijos.Add (this);
		}

		// Busca un hijo directo, activo o no; una ruta a/b baja por los hijos.
		public Transform FindChild (string ruta) {
			Transform t = this;
			foreach (string parte in ruta.Split ('/')) {
				t = t.hijos.FirstOrDefault (h => h.gameObject.name == parte && !h.destruido);
				if (t == null) return null;
			}
			return t;
		}
	}

	public class Behaviour : Component {
		bool habilitado = true;
		public bool enabled {
			get => habilitado;
			set {
				if (habilitado == value) return;
				habilitado = value;
				if (this is MonoBehaviour mb && gameObject.activeInHierarchy && mb.despierto)
					Motor.Llamar (mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class Coroutine {
		internal Stack<IEnumerator> pila = new Stack<IEnumerator> ();
		internal float esperaHasta;
		internal WWW descarga;
		internal int cuadroInicio;
		internal bool terminada;

		internal bool Lista => !terminada && cuadroInicio != Motor.cuadro && Time.time >= esperaHasta && (descarga == null || descarga.isDone);

		// Corre hasta el próximo yield: null espera un cuadro, WaitForSeconds tiempo escalado, WWW su fin.
		internal void Avanzar (MonoBehaviour dueño) {
			descarga = null;
			while (!terminada) {
				IEnumerator e = pila.Peek ();
				bool sigue;
				try {
					sigue = e.MoveNext ();
				} catch (Exception ex) {
					Debug.LogException (ex, dueño);
					terminada = true;
					return;
				}
				if (!sigue) {
					pila.Pop ();
					terminada = pila.Count == 0;
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator anidada) { pila.Push (anidada); continue; }
				if (y is WaitForSeconds w) esperaHasta = Time.time + w.segundos;
				else if (y is WWW d) descarga = d;
				return;
			}
		}
	}

	public class WaitForSeconds {
		internal float segundos;
		public WaitForSeconds (float segundos) { this.segundos = segundos; }
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool despierto, iniciado;
		[NonSerialized] internal List<Coroutine> corrutinas = new List<Coroutine> ();

		public static void print (object mensaje) => Debug.Log (mensaje);

		public Coroutine StartCoroutine (IEnumerator rutina) {
			if (rutina == null) return null;
			if (!gameObject.activeInHierarchy) {
				Debug.Log ("Error: la corrutina no puede empezar porque " + name + " está inactivo");
				return null;
			}
			var c = new Coroutine { cuadroInicio = Motor.cuadro };
			c.pila.Push (rutina);
			corrutinas.Add (c);
			c.Avanzar (this);
			return c;
		}

		public Coroutine StartCoroutine (string metodo) => IniciarPorNombre (metodo, null, false);
		public Coroutine StartCoroutine (string metodo, object valor) => IniciarPorNombre (metodo, valor, true);

		// Por nombre: un IEnumerator devuelto corre como corrutina, un método void solo corre, null se ignora.
		Coroutine IniciarPorNombre (string metodo, object valor, bool conValor) {
			MethodInfo m = Motor.BuscarMetodo (GetType (), metodo, conValor ? 1 : 0);
			if (m == null) {
				Debug.Log ("Error: la corrutina '" + metodo + "' no pudo empezar");
				return null;
			}
			return StartCoroutine (Motor.Invocar (this, m, valor) as IEnumerator);
		}

		public void StopAllCoroutines () {
			foreach (Coroutine c in corrutinas) c.terminada = true;
			corrutinas.Clear ();
		}
	}

	public static class Debug {
		public static void Log (object mensaje) => Console.WriteLine (mensaje);
		public static void LogException (Exception ex, Object contexto = null) {
			if (ex is TargetInvocationException t && t.InnerException != null) ex = t.InnerException;
			// Only the exception's type and message are printed in this stub, without the stack
			// trace that Unity logs.
			Console.WriteLine ("Excepción en " + contexto?.name + ": " + ex.GetType ().Name + ": " + ex.Message);
		}
	}

	public class UnityException : Exception { }

	[AttributeUsage (AttributeTargets.Field)]
	public class HideInInspector : Attribute { }
}
