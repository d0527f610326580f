/*
 * Drives the game's Unity scene through the helpers inherited from Escena and checks the results.
 * Each test starts the game with Arrancar, then simulates taps, keys and drags, lets time pass,
 * and checks the GameManager static fields, PlayerPrefs, the camera's X position and the text log
 * in Salida. Values stored in PlayerPrefs before Arrancar are read during startup. Screen changes
 * show up as camera moves: the presentation is at X 0, categories at 10 and apps at -10.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// El arranque, la presentación, el header, la barra lateral, las apps, compartir, el login y los
/// errores de descarga.
/// </summary>
public class PruebasMenus : Escena {

	[Fact]
	public void ArrancaConLoGuardadoLaPresentacionLaMusicaYLaFranja () {
		// These are set before Arrancar so that startup reads them. A saved score of 2000000 is
		// expected to load as 1000000, so the loaded score is capped while coins and help counts
		// load unchanged.
		PlayerPrefs.SetInt ("puntaje", 2000000);
		PlayerPrefs.SetInt ("monedas", 70);
		PlayerPrefs.SetInt ("ayudas", 3);
		Arrancar ();

		Assert.Equal (1000000, GameManager.puntaje);
		Assert.Equal (70, GameManager.monedas);
		Assert.Equal (3, GameManager.ayudas);
		Assert.NotNull (Objeto ("Presentacion"));
		Assert.Null (Objeto ("Categorias"));
		Assert.Null (Objeto ("Juego"));
		Assert.Null (Objeto ("Apps"));
		Assert.Equal (0, CamaraX);

		// El header ocupa el ancho de la pantalla, arriba
		Bounds fondo = Objeto ("fondoHeaderPrincipal").GetComponent<SpriteRenderer> ().bounds;
		Assert.Equal (5.625f, fondo.size.x, 3);
		Assert.Equal (4.5f, fondo.center.y, 3);

		AudioSource musica = Objeto ("Musica").GetComponent<AudioSource> ();
		Assert.True (musica.isPlaying);
		// Only the flag changes here, not the sidebar, so one frame is enough to show that the
		// music source follows GameManager.musica on its own.
		GameManager.musica = 0;
		Cuadros (1);
		Assert.False (musica.isPlaying);

		Transform slider = Objeto ("Slider").transform;
		float x = slider.FindChild ("Slider").position.x;
		// Over one second the inner slider is expected to move 0.5 units to the left.
		Esperar (1);
		Assert.Equal (x - 0.5f, slider.FindChild ("Slider").position.x, 1);
		Assert.True (slider.hijos.Count > 1);
	}

	[Fact]
	public void GuardarPuntajeLimitaElPuntajeYNoLasMonedas () {
		Arrancar ();
		// On save, a negative score is clamped to 0, but 1500000 coins, which is above the score
		// cap, is saved as is.
		GameManager.puntaje = -30;
		GameManager.monedas = 1500000;
		GameManager.guardarPuntaje ();
		Assert.Equal (0, PlayerPrefs.GetInt ("puntaje"));
		Assert.Equal (1500000, PlayerPrefs.GetInt ("monedas"));
	}

	[Fact]
	public void LosBotonesDeLaPresentacionYElDeVolverMuevenLaCamara () {
		Arrancar ();
		// The back button is looked up once and reused on every screen, so the same navigation
		// object has to handle all three.
		GameObject volver = Etiquetados ("Navegacion")[0];

		Tocar (Objeto ("BotonJugar"));
		// The test also waits for the three category blocks and for cargando to be cleared, so the
		// download finishes before going back.
		EsperarHasta (() => CamaraX == 10 && Etiquetados ("BloqueCategoria").Length == 3 && !GameManager.cargando);
		Assert.Null (Objeto ("Presentacion"));
		Tocar (volver);
		EsperarHasta (() => CamaraX == 0 && Objeto ("Presentacion") != null);

		Tocar (Objeto ("BotonMasJuegos"));
		EsperarHasta (() => CamaraX == -10 && Objeto ("Apps") != null);
		Tocar (volver);
		EsperarHasta (() => CamaraX == 0 && Objeto ("Presentacion") != null);

		Tocar (Objeto ("BotonSettings"));
		EsperarHasta (() => GameManager.popup);
		Assert.Contains ("mostrarSidebar", Salida);
		// This screen point lies outside the sidebar items, and tapping it closes the popup.
		Tocar (new Vector2 (650, 100));
		EsperarHasta (() => !GameManager.popup);

		Assert.False (Motor.Salir);
		// Going back from the presentation itself asks the engine to quit.
		Tocar (volver);
		Esperar (1);
		Assert.True (Motor.Salir);
	}

	[Fact]
	public void LaBarraLateralCambiaYGuardaLasOpciones () {
		Arrancar ();
		Tecla (KeyCode.Menu);
		EsperarHasta (() => GameManager.popup);
		GameObject[] items = Etiquetados ("ItemSidebar");
		AudioSource musica = Objeto ("Musica").GetComponent<AudioSource> ();

		// Item order as checked: 0 music, 1 sounds, 2 vibration, 3 store link. Tapping music twice
		// turns it back on.
		Tocar (items[0]);
		Esperar (0.5f);
		Assert.Equal (0, GameManager.musica);
		Assert.Equal (0, PlayerPrefs.GetInt ("musica"));
		Assert.True (items[0].transform.parent.FindChild ("IconoItem/CruzItem").gameObject.activeInHierarchy);
		Assert.False (musica.isPlaying);
		Tocar (items[0]);
		Esperar (0.5f);
		Assert.Equal (1, PlayerPrefs.GetInt ("musica"));
		Assert.True (musica.isPlaying);

		Tocar (items[1]);
		Esperar (0.5f);
		Assert.Equal (0, PlayerPrefs.GetInt ("sonidos"));
		Tocar (items[2]);
		Esperar (0.5f);
		Assert.Equal (0, PlayerPrefs.GetInt ("vibracion"));
		Tocar (items[3]);
		Esperar (0.5f);
		Assert.Contains ("[url] " + GameManager.urlAndroidStore, Salida);

		// Un toque fuera de los items la cierra
		Tocar (new Vector2 (650, 100));
		EsperarHasta (() => !GameManager.popup);
		// Music was toggled twice, so it ends at 1. Vibration was toggled once, so it ends at 0.
		Assert.Equal (1, GameManager.musica);
		Assert.Equal (0, GameManager.vibracion);
	}

	[Fact]
	public void LasAppsSeDescarganSeDesplazanYAbrenSuDireccion () {
		Arrancar ();
		Tocar (Objeto ("BotonMasJuegos"));
		EsperarHasta (() => Etiquetados ("BloqueApp").Length == 2 && !GameManager.cargando);
		// The extra second lets the thumbnail downloads finish after the blocks appear.
		Esperar (1);

		Texture2D[] miniaturas = Camera.main.GetComponent<RecuperarDatos> ().thumbsApps;
		Assert.Equal (64, miniaturas[0].width);
		Assert.Equal (48, miniaturas[0].height);
		// The second app gets no thumbnail, and its slot stays null.
		Assert.Null (miniaturas[1]);
		GameObject[] bloques = Etiquetados ("BloqueApp");
		Assert.Equal ("Memoria Musical", bloques[0].transform.parent.FindChild ("nombreApp").GetComponent<TextMesh> ().text);
		// A 64-pixel-wide thumbnail drawn 0.64 units wide means 100 pixels per unit.
		Assert.Equal (0.64f, bloques[0].transform.parent.FindChild ("imagen").GetComponent<SpriteRenderer> ().bounds.size.x, 3);

		// Se desplaza hasta su límite: un bloque de alto menos la distancia entre las referencias
		Transform apps = Objeto ("Apps").transform;
		// The 300-pixel drag goes past the limit, and the list settles at 2.2 - 1.3 = 0.9.
		Arrastrar (new Vector2 (360, 256), 300);
		Esperar (1);
		Assert.Equal (2.2f - 1.3f, apps.position.y, 3);

		// Un arrastre que empieza sobre un bloque no abre su app
		Arrastrar (Pixel (bloques[0]), -200);
		// Two seconds gives any open request time to show up in Salida before the absence is
		// checked.
		Esperar (2);
		Assert.DoesNotContain ("[url]", Salida);
		Tocar (bloques[1]);
		Esperar (0.5f);
		Assert.Contains ("[url] https://example.com/apps/ritmo", Salida);
	}

	[Fact]
	public void CompartirEnviaElNombreYLaDireccionDelJuego () {
		Arrancar ();
		Tocar (Etiquetados ("Share")[0]);
		Esperar (1);
		// Single also fails if the share action starts more than one activity.
		string linea = Salida.Split ('\n').Single (l => l.Contains ("startActivity"));
		Assert.Contains ("ACTION_SEND", linea);
		Assert.Contains (GameManager.NOMBRE_JUEGO, linea);
		Assert.Contains (GameManager.urlAndroidStore, linea);
		Assert.Contains ("text/plain", linea);
	}

	[Fact]
	public void ElLoginCambiaDeEstadoYRecuerdaElRechazo () {
		Arrancar ();
		GameObject login = Objeto ("BotonLogin").transform.FindChild ("boton").gameObject;
		SpriteRenderer sprite = login.GetComponent<SpriteRenderer> ();
		Assert.Equal ("login", sprite.sprite.name);
		// The login acceptance flag starts at 1 when nothing has refused it yet.
		Assert.Equal (1, PlayerPrefs.GetInt ("aceptaLogueo"));

		// Sin sesión el toque no inicia ninguna
		Tocar (login);
		Esperar (0.5f);
		Assert.False (GameManager.logueado);

		GameManager.logueado = true;
		// The flag is changed directly, so determinarEstado is called by hand to refresh the
		// sprite.
		login.GetComponent<ControladorLogin> ().determinarEstado ();
		Assert.Equal ("logout", sprite.sprite.name);
		Tocar (login);
		Esperar (0.5f);
		Assert.False (GameManager.logueado);
		Assert.Equal (0, PlayerPrefs.GetInt ("aceptaLogueo"));
		Assert.Equal ("login", sprite.sprite.name);
	}

	[Fact]
	public void UnaDescargaFallidaMuestraElErrorYCerrarloVuelveALaPresentacion () {
		// The server is created only to get a free local URL and is then disposed, so connections
		// to that URL are refused.
		var parado = new Servidor ();
		string url = parado.Url;
		parado.Dispose ();
		Arrancar (url);
		Tocar (Objeto ("BotonJugar"));
		EsperarHasta (() => Etiquetados ("CerrarError").Length == 1);
		// A failed download leaves categorias null.
		Assert.Null (Camera.main.GetComponent<RecuperarDatos> ().categorias);

		Tocar (Etiquetados ("CerrarError")[0]);
		EsperarHasta (() => CamaraX == 0 && Objeto ("Error(Clone)") == null);
		Assert.NotNull (Objeto ("Presentacion"));

		// Falla el pedido de preguntas: el error también deja de cargar
		GameManager.urlWebServer = servidor.Url;
		Tocar (Objeto ("BotonJugar"));
		EsperarHasta (() => Etiquetados ("BloqueCategoria").Length == 3 && !GameManager.cargando);
		Esperar (1);
		GameManager.urlWebServer = url;
		Tocar (Etiquetados ("BloqueCategoria")[0]);
		EsperarHasta (() => Etiquetados ("CerrarError").Length == 1);
		Assert.False (GameManager.cargando);
	}

	[Fact]
	public void UnaDescargaSinRespuestaMuestraElErrorALos60Segundos () {
		// This listener accepts connections but never answers, so the request hangs until the
		// game's own timeout.
		var mudo = new TcpListener (IPAddress.Loopback, 0);
		mudo.Start ();
		Arrancar ("http://127.0.0.1:" + ((IPEndPoint)mudo.LocalEndpoint).Port + "/");
		Tocar (Objeto ("BotonJugar"));
		// The error must not appear before 59 seconds and must appear by 61.
		Esperar (59);
		Assert.Empty (Etiquetados ("CerrarError"));
		Esperar (2);
		Assert.Single (Etiquetados ("CerrarError"));
		Assert.False (GameManager.cargando);
		Assert.Null (Objeto ("CargandoGrande(Clone)"));
		mudo.Stop ();
	}

	[Fact]
	public void ElFondoNegroApareceYSeDestruyeSoloDespuesDeCerrar () {
		Arrancar ();
		// The black background is built straight from Resources, outside any menu flow.
		var fondo = (GameObject)Object.Instantiate (Resources.Load ("fondoNegro"));
		Esperar (1);
		Assert.True (fondo);
		Assert.Equal (5.625f, fondo.GetComponent<Renderer> ().bounds.size.x, 3);
		// After cerrar it is still alive at 0.1 seconds and destroyed by 0.4. A destroyed Unity
		// object converts to false.
		fondo.GetComponent<FondoNegro> ().cerrar ();
		Esperar (0.1f);
		Assert.True (fondo);
		Esperar (0.3f);
		Assert.False (fondo);
	}
}
