// Sustituto del analizador MiniJSON: pasa el trabajo a System.Text.Json. Objetos como IDictionary,
// arreglos como IList, textos, números (long o double) y booleanos; un texto inválido da null.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace mMiniJSON {

	public static class mJson {

		public static object Deserialize (string json) {
			try {
				using (JsonDocument documento = JsonDocument.Parse (json)) {
					return Convertir (documento.RootElement);
				}
			} catch (JsonException) {
				return null;
			}
		}

		static object Convertir (JsonElement e) {
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				return e.EnumerateObject ().ToDictionary (p => p.Name, p => Convertir (p.Value));
			case JsonValueKind.Array:
				return e.EnumerateArray ().Select (Convertir).ToList ();
			case JsonValueKind.String:
				return e.GetString ();
			case JsonValueKind.Number:
				long entero;
				return e.TryGetInt64 (out entero) ? (object)entero : e.GetDouble ();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}
