using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Arranca el juego como el anfitrión (splash, escena Main, servidor sustituto) y lo maneja por
/// cuadros y toques, como un usuario.
/// </summary>
public abstract class Escena : IDisposable {

	protected static readonly Servidor servidor = new Servidor ();
	static readonly (FieldInfo, object)[] iniciales = typeof (GameManager).Assembly.GetTypes ()
		.SelectMany (t => t.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		.Where (f => !f.IsLiteral && !f.IsInitOnly).Select (f => (f, f.GetValue (null))).ToArray ();
	readonly StringWriter salida = new StringWriter ();
	readonly TextWriter consola = Console.Out;

	protected Escena () {
		Console.SetOut (salida);
		Motor.Reiniciar ();
		PlayerPrefs.Usar (null);
		// Los estáticos del juego vuelven a sus valores iniciales, como en un arranque nuevo.
		foreach ((FieldInfo campo, object valor) in iniciales) campo.SetValue (null, valor is Array a ? a.Clone () : valor);
		Motor.CarpetaEscenas = AppContext.BaseDirectory;
	}

	public void Dispose () => Console.SetOut (consola);

	protected string Salida => salida.ToString ();

	protected void Arrancar (string url = null) {
		Program.Iniciar (url ?? servidor.Url);
		Cuadros (2);
	}

	protected static void Cuadros (int n, Touch[] toques = null, params KeyCode[] teclas) {
		for (int i = 0; i < n; i++) {
			Motor.Entrada (i == 0 ? toques : null, i == 0 ? teclas : new KeyCode[0]);
			Motor.Paso (1f / 60);
		}
	}

	protected static void Esperar (float segundos) => Cuadros ((int)(segundos * 60));

	// Corre cuadros hasta que se cumpla la condición; con pausas cortas para las descargas reales.
	protected void EsperarHasta (Func<bool> condicion, float segundos = 30) {
		for (int i = 0; i < segundos * 60 && !condicion (); i++) {
			Cuadros (1);
			Thread.Sleep (1);
		}
		Assert.True (condicion (), "la condición no se cumplió a tiempo; salida:\n" + Salida.Substring (Math.Max (0, Salida.Length - 1500)));
	}

	protected static GameObject Objeto (string nombre) => GameObject.Find (nombre);

	protected static Vector2 Pixel (GameObject o) => Camera.main.WorldToScreenPoint (o.GetComponent<Collider2D> ().Caja ().center);

	static Touch Toque (Vector2 p, TouchPhase fase) => new Touch { position = p, phase = fase };

	protected static void Tocar (Vector2 pixel) {
		Cuadros (1, new[] { Toque (pixel, TouchPhase.Began) });
		Cuadros (1, new[] { Toque (pixel, TouchPhase.Ended) });
	}

	protected static void Tocar (GameObject o) => Tocar (Pixel (o));

	protected static void Arrastrar (Vector2 desde, float dy) {
		Cuadros (1, new[] { Toque (desde, TouchPhase.Began) });
		for (int i = 1; i <= 10; i++) Cuadros (1, new[] { Toque (new Vector2 (desde.x, desde.y + dy * i / 10), TouchPhase.Moved) });
		Cuadros (1, new[] { Toque (new Vector2 (desde.x, desde.y + dy), TouchPhase.Ended) });
	}

	protected static void Tecla (KeyCode tecla) => Cuadros (1, null, tecla);

	protected static GameObject[] Etiquetados (string etiqueta) => GameObject.FindGameObjectsWithTag (etiqueta);

	protected static float CamaraX => Camera.main.transform.position.x;

	// Desde la presentación: abre las categorías y elige la de ese índice; espera a que empiece la ronda.
	protected void ElegirCategoria (int indice) {
		Tocar (Objeto ("BotonJugar"));
		EsperarHasta (() => Etiquetados ("BloqueCategoria").Length == 3 && !GameManager.cargando);
		Esperar (1);
		Tocar (Etiquetados ("BloqueCategoria")[indice]);
		EsperarHasta (() => CamaraX == 20 && Objeto ("CartelAccion") != null);
	}

	// Toca el cartel, espera las respuestas y toca la correcta o una incorrecta.
	protected void Responder (bool correcta) {
		AbrirPregunta ();
		Tocar (Etiquetados ("BloqueRespuesta").First (b => (b.GetComponent<BloqueRespuesta> ().textoRespuesta == GameManager.respuestaCorrecta) == correcta));
		EsperarFinPregunta ();
	}

	protected void AbrirPregunta () {
		EsperarHasta (() => Objeto ("CartelAccion") != null);
		Esperar (0.3f);
		Tocar (Objeto ("CartelAccion"));
		EsperarHasta (() => GameManager.jugando);
	}

	protected void EsperarFinPregunta () =>
		EsperarHasta (() => Objeto ("CartelAccion") != null || Objeto ("Stats(Clone)") != null);
}
