// Sustituto del motor de juego 2D: el dispositivo (pantalla, toques, teclas, vibración), el tiempo,
// las preferencias guardadas en un archivo, la aplicación, el puente de Android, los recursos
// y las descargas por HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine {

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { Escape, Menu }

	public struct Touch {
		public Vector2 position;
		public TouchPhase phase;
		public int fingerId;
	}

	public static class Input {
		internal static Touch[] toques = new Touch[0];
		internal static HashSet<KeyCode> teclas = new HashSet<KeyCode> ();
		internal static HashSet<KeyCode> teclasAnteriores = new HashSet<KeyCode> ();
		public static int touchCount => toques.Length;
		public static Touch GetTouch (int i) => toques[i];
		public static bool GetKey (KeyCode tecla) => teclas.Contains (tecla);
		// Solo el primer cuadro en que la tecla está apretada.
		public static bool GetKeyDown (KeyCode tecla) => teclas.Contains (tecla) && !teclasAnteriores.Contains (tecla);
	}

	public static class Screen {
		public static int width = 720;
		/// <summary>
		/// Fixed at 720 by 1280 pixels in this stub, whatever the display, while Unity reports the
		/// real screen size.
		/// </summary>
		public static int height = 1280;
	}

	public static class Time {
		public static float time;
		public static float deltaTime;
		public static float timeScale = 1;
	}

	/// <summary>Preferencias guardadas en un archivo JSON que nombra el anfitrión.</summary>
	public static class PlayerPrefs {
		static string archivo;
		static Dictionary<string, JsonElement> valores = new Dictionary<string, JsonElement> ();

		public static void Usar (string ruta) {
			archivo = ruta;
			valores = ruta != null && File.Exists (ruta) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>> (File.ReadAllText (ruta)) : new Dictionary<string, JsonElement> ();
		}

		public static bool HasKey (string clave) => valores.ContainsKey (clave);
		public static int GetInt (string clave) => valores.TryGetValue (clave, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32 () : 0;
		public static string GetString (string clave) => valores.TryGetValue (clave, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString () : "";
		public static void SetInt (string clave, int valor) => Guardar (clave, JsonSerializer.SerializeToElement (valor));
		public static void SetString (string clave, string valor) => Guardar (clave, JsonSerializer.SerializeToElement (valor));

		static void Guardar (string clave, JsonElement valor) {
			valores[clave] = valor;
			// Every Set rewrites the whole file at once in this stub, while Unity writes
			// preferences to disk on PlayerPrefs.Save or when the application quits.
			if (archivo != null) File.WriteAllText (archivo, JsonSerializer.Serialize (valores));
		}
	}

	public static class Application {
		public static void LoadLevel (string nombre) => Motor.CargarEscena (nombre);
		/// <summary>
		/// Only logs the address in this stub; Unity opens it.
		/// </summary>
		public static void OpenURL (string url) => Debug.Log ("[url] " + url);
		public static void Quit () { Debug.Log ("[aplicacion] salir"); Motor.Salir = true; }
	}

	public static class Handheld {
		public static void Vibrate () => Debug.Log ("[vibracion]");
	}

	public static class Social {
		public static void ShowAchievementsUI () => Debug.Log ("[logros] mostrar logros");
	}

	/// <summary>Puente de Android en blanco: anota las llamadas y las imprime al abrir una actividad.</summary>
	public class AndroidJavaObject {
		protected readonly string clase;
		readonly List<string> llamadas = new List<string> ();

		public AndroidJavaObject (string clase, params object[] argumentos) { this.clase = clase; }

		public T Call<T> (string metodo, params object[] argumentos) {
			Call (metodo, argumentos);
			// Gives back this same object cast to T, not the Java method's result, so a T that
			// this object isn't, such as string, throws InvalidCastException.
			return (T)(object)this;
		}

		public void Call (string metodo, params object[] argumentos) {
			if (metodo == "startActivity") Debug.Log ("[android] startActivity " + string.Join (" ", argumentos));
			else llamadas.Add (metodo + "(" + string.Join (", ", argumentos) + ")");
		}

		public override string ToString () => clase + " " + string.Join (" ", llamadas);
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass (string clase) : base (clase) { }
		public T GetStatic<T> (string campo) => (T)(typeof (T) == typeof (string) ? clase + "." + campo : (object)new AndroidJavaObject (clase + "." + campo));
		public T CallStatic<T> (string metodo, params object[] argumentos) =>
			(T)(object)new AndroidJavaObject (clase + "." + metodo + "(" + string.Join (", ", argumentos) + ")");
	}

	/// <summary>Prefabs: la disposición Resources/nombre.json junto al programa, fuera de la escena.</summary>
	public static class Resources {
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject> ();

		public static Object Load (string nombre) {
			if (prefabs.TryGetValue (nombre, out GameObject g)) return g;
			string ruta = Path.Combine (AppContext.BaseDirectory, "Resources", nombre + ".json");
			prefabs[nombre] = g = File.Exists (ruta) ? Disposicion.Leer (ruta, false)[0] : null;
			return g;
		}

		// Un sprite sin disposición es un marcador en blanco (arte que falta).
		public static T Load<T> (string nombre) where T : Object =>
			typeof (T) == typeof (Sprite) ? (T)(Object)new Sprite { name = nombre } : Load (nombre) as T;
	}

	public class WWWForm {
		internal List<KeyValuePair<string, string>> campos = new List<KeyValuePair<string, string>> ();
		public void AddField (string nombre, string valor) => campos.Add (new KeyValuePair<string, string> (nombre, valor));
		public void AddField (string nombre, int valor) => AddField (nombre, valor.ToString ());
	}

	/// <summary>Descarga real por HTTP: GET, o POST con los campos del formulario.</summary>
	public class WWW {
		static readonly HttpClient cliente = new HttpClient ();
		readonly string url;
		readonly Task tarea;
		byte[] datos = new byte[0];

		public WWW (string url) : this (url, () => cliente.GetAsync (url)) { }
		public WWW (string url, WWWForm form) : this (url, () => cliente.PostAsync (url, new FormUrlEncodedContent (form.campos))) { }

		WWW (string url, Func<Task<HttpResponseMessage>> pedir) {
			this.url = url;
			tarea = Descargar (pedir);
		}

		async Task Descargar (Func<Task<HttpResponseMessage>> pedir) {
			try {
				HttpResponseMessage r = await pedir ();
				datos = await r.Content.ReadAsByteArrayAsync ();
				if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
			} catch (Exception ex) {
				error = ex.Message;
			}
		}

		public bool isDone => tarea.IsCompleted;
		public string error { get; private set; }
		public string text => Encoding.UTF8.GetString (datos);
		string Nombre => url.Split ('/').Last ();

		// El ancho y el alto salen de decodificar la imagen.
		public Texture2D texture {
			get {
				var imagen = StbImageSharp.ImageResult.FromMemory (datos);
				return new Texture2D { name = Nombre, width = imagen.Width, height = imagen.Height };
			}
		}

		// La duración sale de decodificar el MP3.
		public AudioClip GetAudioClip (bool tresD, bool stream, AudioType tipo) {
			using var mp3 = new NLayer.MpegFile (new MemoryStream (datos));
			return new AudioClip { name = Nombre, length = (float)mp3.Duration.TotalSeconds };
		}
	}
}
