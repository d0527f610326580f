// Sustituto del servidor del juego: un servidor HTTP pequeño en 127.0.0.1 que responde, bajo
// cualquier ruta base, request/categorias, request/preguntas (POST), mp3/<archivo>, request/apps
// e img/apps/<archivo> con los datos de la carpeta datos/; cualquier otra cosa da 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

public class Servidor : IDisposable {

	readonly HttpListener oyente = new HttpListener ();
	readonly string datos;

	/// <summary>La dirección base, terminada en /.</summary>
	public string Url { get; }

	// Sin puerto toma uno libre.
	public Servidor (int puerto = 0) {
		datos = Path.Combine (AppContext.BaseDirectory, "datos");
		if (puerto == 0) {
			var libre = new TcpListener (IPAddress.Loopback, 0);
			libre.Start ();
			puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
			libre.Stop ();
		}
		Url = "http://127.0.0.1:" + puerto + "/";
		oyente.Prefixes.Add (Url);
		oyente.Start ();
		Task.Run (Atender);
	}

	async Task Atender () {
		while (oyente.IsListening) {
			HttpListenerContext contexto;
			try {
				contexto = await oyente.GetContextAsync ();
			} catch (Exception) {
				return;
			}
			try {
				Responder (contexto);
			} catch (Exception ex) {
				Console.WriteLine ("[servidor] error: " + ex.Message);
				contexto.Response.StatusCode = 500;
			}
			contexto.Response.Close ();
		}
	}

	void Responder (HttpListenerContext contexto) {
		string ruta = contexto.Request.Url.AbsolutePath;
		byte[] cuerpo = null;
		if (ruta.EndsWith ("/request/categorias")) {
			cuerpo = File.ReadAllBytes (Path.Combine (datos, "categorias.json"));
		} else if (ruta.EndsWith ("/request/apps")) {
			cuerpo = File.ReadAllBytes (Path.Combine (datos, "apps.json"));
		} else if (ruta.EndsWith ("/request/preguntas") && contexto.Request.HttpMethod == "POST") {
			string formulario = new StreamReader (contexto.Request.InputStream).ReadToEnd ();
			cuerpo = Encoding.UTF8.GetBytes (Preguntas (formulario));
		} else {
			string archivo = Archivo (ruta, "/mp3/", "mp3") ?? Archivo (ruta, "/img/apps/", "img");
			if (archivo != null) cuerpo = File.ReadAllBytes (archivo);
		}
		if (cuerpo == null) {
			contexto.Response.StatusCode = 404;
			return;
		}
		contexto.Response.OutputStream.Write (cuerpo);
	}

	// Un archivo de la carpeta, por su nombre.
	string Archivo (string ruta, string prefijo, string carpeta) {
		int i = ruta.LastIndexOf (prefijo);
		if (i < 0) return null;
		string archivo = Path.Combine (datos, carpeta, Path.GetFileName (Uri.UnescapeDataString (ruta.Substring (i + prefijo.Length))));
		return File.Exists (archivo) ? archivo : null;
	}

	// Preguntas de la categoría aún no jugadas, hasta la cantidad pedida; si faltan, completa con
	// las jugadas y pide borrar la lista de jugadas.
	string Preguntas (string formulario) {
		Dictionary<string, string> campos = formulario.Split ('&', StringSplitOptions.RemoveEmptyEntries)
			.Select (c => c.Split ('=', 2))
			.ToDictionary (c => WebUtility.UrlDecode (c[0]), c => c.Length > 1 ? WebUtility.UrlDecode (c[1]) : "");
		int cantidad = int.Parse (campos.GetValueOrDefault ("cantidad", "10"));
		HashSet<string> repetidas = campos.GetValueOrDefault ("preguntas_repetidas", "").Split (';').ToHashSet ();
		string categoria = campos.GetValueOrDefault ("categoria", "");

		List<JsonNode> todas = JsonNode.Parse (File.ReadAllText (Path.Combine (datos, "preguntas.json")))["preguntas"].AsArray ()
			.Where (p => p["categoria"].ToString () == categoria).ToList ();
		List<JsonNode> elegidas = todas.Where (p => !repetidas.Contains (p["id"].ToString ())).Take (cantidad).ToList ();
		bool borrar = elegidas.Count < cantidad;
		elegidas.AddRange (todas.Where (p => repetidas.Contains (p["id"].ToString ())).Take (cantidad - elegidas.Count));

		var respuesta = new JsonObject {
			["preguntas"] = new JsonArray (elegidas.Select (p => (JsonNode)new JsonObject (
				new[] { "id", "respuesta", "opcion2", "opcion3", "opcion4", "tiempo_respuesta", "url" }
					.Select (k => KeyValuePair.Create (k, p[k].DeepClone ())))).ToArray ()),
			["borrar"] = borrar
		};
		return respuesta.ToJsonString (new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
	}

	public void Dispose () {
		oyente.Close ();
	}
}
