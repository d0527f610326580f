// Sustituto del motor de juego 2D: lee las disposiciones JSON de escenas y prefabs (no el formato
// propio del motor). Un objeto: name, tag, active, position (local), localScale, children y
// components con los valores de sus campos; "ruta/del/objeto" apunta a un objeto de la misma
// disposición y "@Nombre" a un prefab de Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine {

	internal static class Disposicion {
		const BindingFlags TODOS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static List<GameObject> Leer (string ruta, bool enEscena) {
			JsonNode raiz = JsonNode.Parse (File.ReadAllText (ruta));
			var valores = new List<(Component, JsonObject)> ();
			var raices = (raiz is JsonArray lista ? lista.ToList () : new List<JsonNode> { raiz })
				.Select (n => Construir ((JsonObject)n, null, enEscena, valores)).ToList ();
			// Los valores se asignan cuando todo está construido, para que las rutas encuentren su objeto.
			foreach ((Component c, JsonObject campos) in valores) {
				foreach (KeyValuePair<string, JsonNode> campo in campos) Asignar (c, campo.Key, campo.Value, raices);
			}
			return raices;
		}

		static GameObject Construir (JsonObject n, Transform padre, bool enEscena, List<(Component, JsonObject)> valores) {
			var g = new GameObject ((string)n["name"], enEscena) {
				tag = (string)n["tag"] ?? "Untagged",
				activoPropio = (bool?)n["active"] ?? true
			};
			g.transform.Colgar (padre);
			if (n["position"] != null) g.transform.localPosition = (Vector3)Convertir (n["position"], typeof (Vector3), null);
			if (n["localScale"] != null) g.transform.localScale = (Vector3)Convertir (n["localScale"], typeof (Vector3), null);
			foreach (KeyValuePair<string, JsonNode> c in (JsonObject)n["components"] ?? new JsonObject ()) {
				valores.Add ((g.Agregar (Tipo (c.Key)), (JsonObject)c.Value));
			}
			foreach (JsonNode h in (JsonArray)n["children"] ?? new JsonArray ()) Construir ((JsonObject)h, g.transform, enEscena, valores);
			return g;
		}

		static Type Tipo (string nombre) =>
			AppDomain.CurrentDomain.GetAssemblies ().SelectMany (a => a.GetTypes ()).FirstOrDefault (t => t.Name == nombre && typeof (Component).IsAssignableFrom (t))
			?? throw new InvalidDataException ("Componente desconocido: " + nombre);

		static void Asignar (object destino, string nombre, JsonNode valor, List<GameObject> raices) {
			for (Type t = destino.GetType (); t != null; t = t.BaseType) {
				FieldInfo f = t.GetField (nombre, TODOS | BindingFlags.DeclaredOnly);
				PropertyInfo p = t.GetProperty (nombre, TODOS | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue (destino, Convertir (valor, f.FieldType, raices)); return; }
				if (p != null && p.CanWrite) { p.SetValue (destino, Convertir (valor, p.PropertyType, raices)); return; }
			}
			throw new InvalidDataException (destino.GetType ().Name + " no tiene el campo " + nombre);
		}

		static object Convertir (JsonNode v, Type tipo, List<GameObject> raices) {
			if (tipo == typeof (Vector3) || tipo == typeof (Vector2) || tipo == typeof (Color)) {
				float[] n = v.AsArray ().Select (x => (float)x).ToArray ();
				if (tipo == typeof (Color)) return new Color (n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
				var vector = new Vector3 (n[0], n[1], n.Length > 2 ? n[2] : 0);
				return tipo == typeof (Vector2) ? (object)(Vector2)vector : vector;
			}
			if (tipo.IsArray) {
				JsonArray lista = v.AsArray ();
				var arreglo = Array.CreateInstance (tipo.GetElementType (), lista.Count);
				for (int i = 0; i < lista.Count; i++) arreglo.SetValue (Convertir (lista[i], tipo.GetElementType (), raices), i);
				return arreglo;
			}
			if (tipo == typeof (GameObject) || typeof (Component).IsAssignableFrom (tipo)) {
				string ruta = (string)v;
				GameObject g = ruta.StartsWith ("@") ? (GameObject)Resources.Load (ruta.Substring (1)) : Buscar (ruta, raices);
				if (g == null) throw new InvalidDataException ("No se encuentra " + ruta);
				return tipo == typeof (GameObject) ? g : g.componentes.FirstOrDefault (c => tipo.IsInstanceOfType (c));
			}
			if (v is JsonObject campos) {
				object o = Activator.CreateInstance (tipo, true);
				foreach (KeyValuePair<string, JsonNode> c in campos) Asignar (o, c.Key, c.Value, raices);
				return o;
			}
			return v.AsValue ().Deserialize (tipo);
		}

		static GameObject Buscar (string ruta, List<GameObject> raices) {
			string[] partes = ruta.Split ('/', 2);
			GameObject raiz = raices.FirstOrDefault (r => r.name == partes[0]);
			return partes.Length == 1 ? raiz : raiz?.transform.FindChild (partes[1])?.gameObject;
		}
	}
}
