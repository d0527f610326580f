// Sustituto del motor de juego 2D: botón de la interfaz. Su disposición nombra el objeto, el
// componente y el método que llama un toque sobre la caja del colisionador del botón.
using System.Linq;

namespace UnityEngine.UI {

	public class Button : Behaviour {
		public GameObject objeto;
		public string componente;
		public string metodo;

		internal static void ProcesarToque () {
			if (Input.touchCount != 1 || Input.GetTouch (0).phase != TouchPhase.Began || Camera.main == null) return;
			Collider2D c = Physics2D.Raycast (Camera.main.ScreenToWorldPoint (Input.GetTouch (0).position), Vector2.zero).collider;
			Button b = c ? c.GetComponent<Button> () : null;
			if (b == null || !b.enabled) return;
			Component destino = b.objeto.componentes.FirstOrDefault (x => x.GetType ().Name == b.componente);
			destino?.GetType ().GetMethod (b.metodo)?.Invoke (destino, null);
		}
	}
}
