// Sustituto del motor de juego 2D: la escena, el ciclo de vida (Awake, OnEnable/OnDisable, Start,
// FixedUpdate, Update, corrutinas, Destroy al final del cuadro), los mensajes y el paso de cuadro
// que llaman el anfitrión y las pruebas.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class Motor {
		internal static List<GameObject> escena = new List<GameObject> ();
		internal static List<Object> porDestruir = new List<Object> ();
		internal static int cuadro;

		/// <summary>Carpeta donde LoadLevel busca las disposiciones de escena (nombre.json).</summary>
		public static string CarpetaEscenas = AppContext.BaseDirectory;
		/// <summary>Se pone en true cuando el juego llama a Application.Quit.</summary>
		public static bool Salir;

		const BindingFlags TODOS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<(Type, string, int), MethodInfo> metodos = new Dictionary<(Type, string, int), MethodInfo> ();

		/// <summary>Los toques y teclas del próximo cuadro (el dispositivo).</summary>
		public static void Entrada (Touch[] toques, params KeyCode[] teclas) {
			Input.toques = toques ?? new Touch[0];
			Input.teclasAnteriores = Input.teclas;
			Input.teclas = new HashSet<KeyCode> (teclas);
		}

		/// <summary>Avanza el tiempo en delta segundos y corre un cuadro.</summary>
		public static void Paso (float delta) {
			cuadro++;
			Time.deltaTime = delta * Time.timeScale;
			Time.time += Time.deltaTime;
			UI.Button.ProcesarToque ();
			Fase (mb => { if (!mb.iniciado) { mb.iniciado = true; Llamar (mb, "Start"); } });
			Fase (mb => Llamar (mb, "FixedUpdate"));
			Fase (mb => Llamar (mb, "Update"));
			foreach (Animation a in Object.FindObjectsOfType<Animation> ()) a.Avanzar (Time.deltaTime);
			Fase (mb => {
				foreach (Coroutine c in mb.corrutinas.ToList ()) {
					if (c.Lista && mb.gameObject.activeInHierarchy) c.Avanzar (mb);
				}
				mb.corrutinas.RemoveAll (c => c.terminada);
			});
			DestruirPendientes ();
		}

		static void Fase (Action<MonoBehaviour> accion) {
			foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour> ()) {
				if (!mb.destruido && mb.enabled && mb.gameObject.activeInHierarchy) accion (mb);
			}
		}

		static void DestruirPendientes () {
			while (porDestruir.Count > 0) {
				List<Object> lista = porDestruir.ToList ();
				porDestruir.Clear ();
				foreach (Object o in lista.Where (o => o)) {
					if (o is GameObject g) {
						if (g.activeInHierarchy) CambiarActivacion (g, false);
						g.transform.Colgar (null);
						foreach (GameObject d in Arbol (g)) {
							d.destruido = true;
							d.componentes.ForEach (c => c.destruido = true);
							escena.Remove (d);
						}
					} else if (o is Component c) {
						if (c is MonoBehaviour mb && mb.enabled && c.gameObject.activeInHierarchy) { Llamar (mb, "OnDisable"); mb.StopAllCoroutines (); }
						c.destruido = true;
						c.gameObject.componentes.Remove (c);
					}
				}
			}
		}

		internal static IEnumerable<GameObject> Arbol (GameObject g) =>
			new[] { g }.Concat (g.transform.hijos.ToList ().SelectMany (h => Arbol (h.gameObject)));

		// Al activarse: Awake la primera vez y OnEnable; al desactivarse: OnDisable y se paran sus corrutinas.
		internal static void CambiarActivacion (GameObject g, bool activando) {
			foreach (GameObject d in Arbol (g).ToList ()) {
				if (!d.activoPropio || d.destruido) continue;
				foreach (MonoBehaviour mb in d.componentes.OfType<MonoBehaviour> ().ToList ()) {
					if (activando) {
						if (d.activeInHierarchy) Activar (mb);
					} else {
						if (mb.despierto && mb.enabled) Llamar (mb, "OnDisable");
						mb.StopAllCoroutines ();
					}
				}
			}
		}

		internal static void Activar (MonoBehaviour mb) {
			if (!mb.despierto) { mb.despierto = true; Llamar (mb, "Awake"); }
			if (mb.enabled && mb.gameObject.activeInHierarchy) Llamar (mb, "OnEnable");
		}

		internal static MethodInfo BuscarMetodo (Type tipo, string nombre, int parametros) {
			if (metodos.TryGetValue ((tipo, nombre, parametros), out MethodInfo m)) return m;
			for (Type t = tipo; t != null && m == null; t = t.BaseType) {
				m = t.GetMethods (TODOS | BindingFlags.DeclaredOnly).FirstOrDefault (x => x.Name == nombre && x.GetParameters ().Length == parametros);
			}
			return metodos[(tipo, nombre, parametros)] = m;
		}

		internal static object Invocar (MonoBehaviour mb, MethodInfo m, object valor) {
			try {
				return m.Invoke (mb, m.GetParameters ().Length == 0 ? null : new[] { valor });
			} catch (Exception ex) {
				Debug.LogException (ex, mb);
				return null;
			}
		}

		internal static void Llamar (MonoBehaviour mb, string metodo) {
			MethodInfo m = BuscarMetodo (mb.GetType (), metodo, 0);
			if (m != null) Invocar (mb, m, null);
		}

		// Llama al método en cada MonoBehaviour del objeto; uno que devuelve IEnumerator corre como corrutina.
		internal static void EnviarMensaje (GameObject g, string metodo, object valor, bool conValor) {
			bool recibido = false;
			foreach (MonoBehaviour mb in g.componentes.OfType<MonoBehaviour> ().ToList ()) {
				MethodInfo m = BuscarMetodo (mb.GetType (), metodo, conValor ? 1 : 0) ?? BuscarMetodo (mb.GetType (), metodo, conValor ? 0 : 1);
				if (m == null) continue;
				recibido = true;
				if (Invocar (mb, m, valor) is System.Collections.IEnumerator e) mb.StartCoroutine (e);
			}
			if (!recibido) Debug.Log ("Error: SendMessage " + metodo + " no tiene receptor en " + g.name);
		}

		// Copia el árbol con los valores de sus campos; las referencias internas apuntan a la copia.
		internal static Object Clonar (Object original, Vector3? posicion) {
			if (!original) throw new ArgumentException ("El objeto a instanciar es null");
			GameObject go = original as GameObject ?? ((Component)original).gameObject;
			var mapa = new Dictionary<Object, Object> ();
			GameObject copia = CopiarArbol (go, null, mapa);
			foreach (KeyValuePair<Object, Object> par in mapa.ToList ()) {
				if (par.Key is Component c) CopiarCampos (c, (Component)par.Value, mapa);
			}
			copia.transform.localPosition = posicion ?? go.transform.position;
			copia.name = go.name + "(Clone)";
			foreach (GameObject d in Arbol (copia)) { d.enEscena = true; escena.Add (d); }
			if (copia.activeInHierarchy) CambiarActivacion (copia, true);
			return mapa[original];
		}

		static GameObject CopiarArbol (GameObject go, Transform padre, Dictionary<Object, Object> mapa) {
			var copia = new GameObject (go.name, false) { tag = go.tag, activoPropio = go.activoPropio };
			mapa[go] = copia;
			mapa[go.transform] = copia.transform;
			copia.transform.Colgar (padre);
			foreach (Component c in go.componentes.Where (c => !(c is Transform) && !c.destruido)) {
				mapa[c] = copia.GetComponent<MeshRenderer> () is MeshRenderer r && c is MeshRenderer ? r : copia.Agregar (c.GetType ());
			}
			foreach (Transform h in go.transform.hijos) CopiarArbol (h.gameObject, copia.transform, mapa);
			return copia;
		}

		// Del motor se copian todos los campos serializables; de los scripts del juego, los públicos.
		static void CopiarCampos (Component origen, Component destino, Dictionary<Object, Object> mapa) {
			for (Type t = origen.GetType (); t != typeof (Component); t = t.BaseType) {
				bool delMotor = t.Assembly == typeof (Motor).Assembly;
				foreach (FieldInfo f in t.GetFields (TODOS | BindingFlags.DeclaredOnly)) {
					if (f.IsNotSerialized || f.IsInitOnly || (!delMotor && !f.IsPublic)) continue;
					f.SetValue (destino, Mapear (f.GetValue (origen), mapa));
				}
			}
		}

		static object Mapear (object valor, Dictionary<Object, Object> mapa) {
			if (valor is Object o) return mapa.TryGetValue (o, out Object m) ? m : o;
			if (valor is Array a) {
				var copia = (Array)a.Clone ();
				for (int i = 0; i < a.Length; i++) copia.SetValue (Mapear (a.GetValue (i), mapa), i);
				return copia;
			}
			return valor;
		}

		/// <summary>Destruye la escena y carga la disposición de escena indicada.</summary>
		internal static void CargarEscena (string nombre) {
			foreach (GameObject g in escena.Where (g => g.transform.padre == null).ToList ()) {
				if (g.activeInHierarchy) CambiarActivacion (g, false);
				foreach (GameObject d in Arbol (g)) d.destruido = true;
			}
			escena.Clear ();
			List<GameObject> raices = Disposicion.Leer (Path.Combine (CarpetaEscenas, nombre + ".json"), true);
			// Primero se construye todo; luego Awake y OnEnable en el orden del archivo, hijos antes que el padre.
			foreach (GameObject g in raices.SelectMany (PostOrden).ToList ()) {
				if (!g.activeInHierarchy) continue;
				foreach (MonoBehaviour mb in g.componentes.OfType<MonoBehaviour> ().ToList ()) Activar (mb);
			}
		}

		static IEnumerable<GameObject> PostOrden (GameObject g) =>
			g.transform.hijos.ToList ().SelectMany (h => PostOrden (h.gameObject)).Concat (new[] { g });

		/// <summary>Vacía la escena y el tiempo (para empezar de nuevo en las pruebas).</summary>
		public static void Reiniciar () {
			escena.Clear ();
			porDestruir.Clear ();
			Time.time = 0;
			Salir = false;
			Entrada (null);
		}
	}
}
