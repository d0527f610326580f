// El anfitrión: hace de programa del motor (que no se reconstruye). Arranca el servidor sustituto,
// el splash (Solvenix, al que envía iniciar), corre los cuadros a 60 por segundo y lee una orden
// por línea de la entrada: tap X Y, drag X Y1 Y2, key Escape|Menu, wait S, screen, quit.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program {

	/// <summary>
	/// One frame lasts 1/60 s. Both the simulated step and the real-time pacing use this value, so
	/// "wait 2" queues 2 / (1/60) = 120 empty frames.
	/// </summary>
	const float CUADRO = 1f / 60;

	public static void Main (string[] args) {
		// With the invariant culture, numbers in the printed screen dump, and any
		// culture-dependent parsing the game does, always use a dot as the decimal separator.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		string servidor = null, preferencias = "PlayerPrefs.txt";
		// Arguments are read in pairs, and unknown flags are skipped. A trailing flag with no
		// value is ignored, so "--servidor" alone still starts the local server.
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--servidor") servidor = args[i + 1];
			else if (args[i] == "--prefs") preferencias = args[i + 1];
		}
		using Servidor propio = servidor == null ? new Servidor () : null;
		// propio exists only when no --servidor was given, and then its Url fills the gap. The
		// using declaration closes it when Main returns, and a null propio is allowed there.
		servidor ??= propio.Url;
		Console.WriteLine ("[anfitrion] servidor del juego en " + servidor);

		// The preferences file and the scene folder are set before Iniciar, so anything the splash
		// reads or loads during start-up uses them.
		PlayerPrefs.Usar (preferencias);
		Motor.CarpetaEscenas = AppContext.BaseDirectory;
		Iniciar (servidor);

		var ordenes = new BlockingCollection<string> ();
		// ReadLine blocks, so input is read on its own background thread. Frames keep running
		// while no order arrives, and an open stdin does not keep the process alive.
		new Thread (() => {
			string linea;
			while ((linea = Console.ReadLine ()) != null) ordenes.Add (linea);
			// Marking the collection complete when input ends lets the loop detect IsCompleted
			// once every order is used.
			ordenes.CompleteAdding ();
		}) { IsBackground = true }.Start ();

		// Pending input, one entry per frame: the touches and the keys held in that frame. Null
		// touches means no touch.
		var cuadros = new Queue<(Touch[], KeyCode[])> ();
		var reloj = Stopwatch.StartNew ();
		long cuenta = 0;
		while (!Motor.Salir) {
			// An order is taken only when the previous one's frames are used up, so orders play in
			// sequence. An order that queues nothing goes straight on to the next order without
			// stepping a frame.
			if (cuadros.Count == 0 && ordenes.TryTake (out string orden)) {
				if (!Ordenar (orden, cuadros)) break;
				continue;
			}
			// When input is still open but idle, empty frames keep the game running in real time.
			if (cuadros.Count == 0 && ordenes.IsCompleted) break;
			(Touch[] toques, KeyCode[] teclas) = cuadros.Count > 0 ? cuadros.Dequeue () : (null, new KeyCode[0]);
			Motor.Entrada (toques, teclas);
			Motor.Paso (CUADRO);
			// Pacing uses the total elapsed time, not each frame's duration. Frame 120 should end
			// at 2 s, so if the clock reads 1.99 s the loop sleeps 10 ms; late frames get no sleep
			// and catch up.
			TimeSpan espera = TimeSpan.FromSeconds (++cuenta * CUADRO) - reloj.Elapsed;
			if (espera > TimeSpan.Zero) Thread.Sleep (espera);
		}
		Console.WriteLine ("[anfitrion] fin");
	}

	/// <summary>El splash carga Main; luego el juego apunta al servidor indicado.</summary>
	public static void Iniciar (string servidor) {
		var splash = new GameObject ("Solvenix");
		splash.AddComponent<Solvenix> ();
		// Motor.EnviarMensaje calls iniciar at once. Anything it leaves to coroutines runs only in
		// later Paso frames, and those start after urlWebServer is set.
		splash.SendMessage ("iniciar");
		GameManager.urlWebServer = servidor;
	}

	/// <summary>
	/// Only position and phase are set; every other touch field keeps its default.
	/// </summary>
	static Touch Toque (float x, float y, TouchPhase fase) => new Touch { position = new Vector2 (x, y), phase = fase };

	// Convierte una orden en los cuadros de entrada que produce; false para terminar.
	static bool Ordenar (string orden, Queue<(Touch[], KeyCode[])> cuadros) {
		// Empty entries are dropped, so extra spaces are harmless. A blank line yields no parts,
		// and FirstOrDefault then gives null.
		string[] p = orden.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		// A missing part throws IndexOutOfRangeException and a bad number throws FormatException;
		// the catch below reports both.
		float N (int i) => float.Parse (p[i], CultureInfo.InvariantCulture);
		try {
			switch (p.FirstOrDefault ()) {
			case "tap":
				// A tap is two frames: Began, then Ended at the same point.
				cuadros.Enqueue ((new[] { Toque (N (1), N (2), TouchPhase.Began) }, new KeyCode[0]));
				cuadros.Enqueue ((new[] { Toque (N (1), N (2), TouchPhase.Ended) }, new KeyCode[0]));
				break;
			case "drag":
				cuadros.Enqueue ((new[] { Toque (N (1), N (2), TouchPhase.Began) }, new KeyCode[0]));
				// The x stays fixed while y moves in tenths. "drag 100 0 200" gives Moved at y 20,
				// 40, … 200, then Ended, for 12 frames in total.
				for (int i = 1; i <= 10; i++) cuadros.Enqueue ((new[] { Toque (N (1), N (2) + (N (3) - N (2)) * i / 10, TouchPhase.Moved) }, new KeyCode[0]));
				cuadros.Enqueue ((new[] { Toque (N (1), N (3), TouchPhase.Ended) }, new KeyCode[0]));
				break;
			case "key":
				// An unknown key name makes Enum.Parse throw ArgumentException, which is caught.
				// The key is held for one frame only.
				cuadros.Enqueue ((null, new[] { Enum.Parse<KeyCode> (p[1]) }));
				break;
			case "wait":
				// A fractional count rounds up: "wait 0.01" gives 0.6, which makes one frame. A
				// zero or negative time queues nothing.
				for (int i = 0; i < N (1) / CUADRO; i++) cuadros.Enqueue ((null, new KeyCode[0]));
				break;
			case "screen":
				// Orders are taken only when the queue is empty, so the dump shows the state after
				// all earlier orders have played.
				Pantalla ();
				break;
			case "quit":
				return false;
			case null:
				break;
			default:
				Console.WriteLine ("[anfitrion] orden desconocida: " + orden);
				break;
			}
		} catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is ArgumentException) {
			Console.WriteLine ("[anfitrion] orden mal escrita: " + orden);
		}
		return true;
	}

	/// <summary>La x de la cámara, cada texto visible y cada caja que se puede tocar, en píxeles.</summary>
	public static void Pantalla () {
		Camera camara = Camera.main;
		Console.WriteLine ("[pantalla] camara x=" + camara.transform.position.x);
		// GUIText positions are in viewport units, so they are scaled to pixels: x 0.5 on an
		// 800-pixel screen prints as 400.
		foreach (GUIText t in UnityEngine.Object.FindObjectsOfType<GUIText> ().Where (t => t.enabled && t.color.a > 0 && t.text != "")) {
			Vector3 v = t.transform.position;
			Console.WriteLine ($"  texto \"{t.text}\" ({v.x * Screen.width:0},{v.y * Screen.height:0})");
		}
		foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh> ().Where (t => t.text != "")) {
			// A TextMesh is printed only when its world position maps inside the screen, edges
			// included.
			Vector2 p = camara.WorldToScreenPoint (t.transform.position);
			if (p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height) Console.WriteLine ($"  texto \"{t.text}\" ({p.x:0},{p.y:0})");
		}
		foreach (Collider2D c in UnityEngine.Object.FindObjectsOfType<Collider2D> ().Where (c => c.enabled)) {
			Bounds caja = c.Caja ();
			Vector2 a = camara.WorldToScreenPoint (caja.min), b = camara.WorldToScreenPoint (caja.max);
			// A box is skipped only when it lies entirely off screen, so a partly visible box can
			// print negative coordinates or ones beyond the screen size.
			if (b.x <= 0 || a.x >= Screen.width || b.y <= 0 || a.y >= Screen.height) continue;
			// The parent's name is added so that same-named boxes under different parents can be
			// told apart.
			string nombre = (c.transform.parent != null ? c.transform.parent.name + "/" : "") + c.name;
			Console.WriteLine ($"  caja {nombre} [{c.tag}] ({a.x:0},{a.y:0})-({b.x:0},{b.y:0})");
		}
	}
}
