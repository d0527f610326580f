/*
 * Drives the whole game through the Escena helpers. Each test presets PlayerPrefs, starts the game
 * against the substitute server, and then feeds touches, drags and key presses frame by frame. It
 * then asserts on GameManager's static fields, objects found by name or tag, saved preferences and
 * captured console output. The Escena constructor resets the engine, the preferences and the
 * game's statics, so every test starts clean and no test depends on another's order. The camera's
 * x position tells the screens apart: 0 for the presentation, 10 for the categories and 20 for a
 * round.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Las categorías, la elección de una, la ronda con sus reglas, los bonus, la ayuda, la tienda, la
/// salida y la pausa, y la pantalla de fin de ronda.
/// </summary>
public class PruebasJuego : Escena {

	/// <summary>
	/// Goes up to the parent because the BloqueCategoria tag sits on a child of each block; the
	/// index follows the order of the scene list that FindGameObjectsWithTag walks.
	/// </summary>
	static Transform Bloque (int i) => Etiquetados ("BloqueCategoria")[i].transform.parent;

	[Fact]
	public void LasCategoriasMuestranSuPorcentajeYSeDesplazanDentroDeSusLimites () {
		// The third category is given no saved percentage, so it is expected to show 0%.
		PlayerPrefs.SetInt ("porcentaje_categoria_1", 80);
		PlayerPrefs.SetInt ("porcentaje_categoria_2", 40);
		Arrancar ();
		Tocar (Objeto ("BotonJugar"));
		EsperarHasta (() => Etiquetados ("BloqueCategoria").Length == 3 && !GameManager.cargando);
		Esperar (1);
		ControladorCategorias categorias = Objeto ("Categorias").GetComponent<ControladorCategorias> ();

		int[] porcentajes = { 80, 40, 0 };
		for (int i = 0; i < 3; i++) {
			Transform b = Bloque (i);
			Assert.Equal (porcentajes[i] + "%", b.FindChild ("porcentajeCategoria").GetComponent<TextMesh> ().text);
			// The bar's x scale is the percentage over 100, e.g. 80 gives 0.8 and 40 gives 0.4.
			Assert.Equal (porcentajes[i] / 100f, b.FindChild ("fondoBlancoStats/fondoVariableStats").localScale.x, 3);
			// Index 0 of the colours and extras is for 70% or more and index 1 for less: 80 gives
			// 0, while 40 and 0 both give 1.
			int marca = porcentajes[i] >= 70 ? 0 : 1;
			Assert.Equal (categorias.coloresPorcentaje[marca], b.FindChild ("fondoBlancoStats/fondoVariableStats").GetComponent<SpriteRenderer> ().color);
			Assert.Same (categorias.extras[marca], b.FindChild ("Extra").GetComponent<SpriteRenderer> ().sprite);
		}
		Assert.Equal ("Clasicos de los 80", Bloque (2).FindChild ("Nombre").GetComponent<TextMesh> ().text);
		Assert.Equal (30, Bloque (2).FindChild ("Nombre").GetComponent<TextMesh> ().fontSize);

		// Tres bloques de 2,6 desde y=4 hasta la referencia en y=-3: se suben 0,8 como mucho
		Transform contenedor = Objeto ("ContenedorMovible").transform;
		// Arrastrar spreads the 400 pixels over ten Moved frames; that is more than the allowed
		// travel, so the container stops at the upper limit of 4 + 0.8.
		Arrastrar (new Vector2 (360, 600), 400);
		Esperar (1);
		Assert.Equal (4.8f, contenedor.position.y, 3);
		// Dragging 600 pixels down stops the container at its starting height of 4, the lower
		// limit.
		Arrastrar (new Vector2 (360, 600), -600);
		Esperar (1);
		Assert.Equal (4f, contenedor.position.y, 3);
		// Scrolling moves only the container: the camera stays at x = 10, the category screen.
		Assert.Equal (10, CamaraX);
	}

	[Fact]
	public void ElegirUnaCategoriaPideLasNoJugadasDescargaDiezCancionesYEmpiezaLaRonda () {
		// Category 1 has questions 1 to 5 marked as played before the game starts.
		PlayerPrefs.SetString ("preguntas_1", "1;2;3;4;5");
		Arrancar ();
		ElegirCategoria (0);

		RecuperarDatos datos = Camera.main.GetComponent<RecuperarDatos> ();
		// The seven ids that were not played, 6 to 12, come first, then 1, 2 and 3 make up the
		// ten.
		Assert.Equal (new long[] { 6, 7, 8, 9, 10, 11, 12, 1, 2, 3 }, datos.preguntas.Cast<IDictionary> ().Select (p => (long)p["id"]));
		Assert.Equal (10, datos.canciones.Length);
		// La pregunta 6 trae cancion1.mp3 (1 s) y la 7 cancion2.mp3 (1,5 s)
		Assert.InRange (datos.canciones[0].length, 0.95f, 1.15f);
		Assert.InRange (datos.canciones[1].length, 1.45f, 1.65f);
		// El servidor pidió borrar: la lista de jugadas se vació
		Assert.Equal ("", PlayerPrefs.GetString ("preguntas_1"));
		Assert.Equal ("1", GameManager.categoriaActual);
		// Each question is worth 10 points, the gain checked after the first correct answer in the
		// scoring test.
		Assert.Equal ("10", GameManager.puntajePregunta);
	}

	[Fact]
	public void MasDe300JugadasSeBorranAntesDePedir () {
		// 5 + 296 = 301 ids, one over 300; the first question is still 13, although 13 was marked
		// as played, so the list was cleared before the request.
		PlayerPrefs.SetString ("preguntas_2", "13;14;15;16;17;" + string.Join (";", Enumerable.Range (1000, 296)));
		Arrancar ();
		ElegirCategoria (1);
		Assert.Equal (13L, ((IDictionary)Camera.main.GetComponent<RecuperarDatos> ().preguntas[0])["id"]);
	}

	[Fact]
	public void LaRondaSumaRestaSinBajarDeCeroYMuestraLosAnuncios () {
		Arrancar ();
		ElegirCategoria (0);
		Reproductor reproductor = Objeto ("Reproductor").GetComponent<Reproductor> ();

		AbrirPregunta ();
		Assert.Equal (4, Etiquetados ("BloqueRespuesta").Length);
		// Compared after sorting, so the order in which the options are laid out doesn't matter.
		Assert.Equal (GameManager.opciones.OrderBy (o => o), Etiquetados ("BloqueRespuesta").Select (b => b.transform.FindChild ("Opcion").GetComponent<GUIText> ().text).OrderBy (o => o));
		// The counter shows the current question over the ten in the round.
		Assert.Equal ("1/10", Objeto ("PreguntasRealizadas").GetComponent<GUIText> ().text);
		// La canción ya sonó entera; el botón la vuelve a tocar con la barra creciendo y la para
		AudioSource cancion = reproductor.GetComponent<AudioSource> ();
		// The song has already played once when the question opens, and the background music stays
		// silent.
		Assert.False (cancion.isPlaying);
		Assert.False (Objeto ("Musica").GetComponent<AudioSource> ().isPlaying);
		Tocar (Objeto ("BotonReproducir"));
		Assert.True (cancion.isPlaying);
		Assert.Same (GameManager.cancionActual, cancion.clip);
		Esperar (0.5f);
		// Loose bounds, since only the growth of the bar after half a second is checked.
		Assert.InRange (Objeto ("Variable").transform.localScale.x, 0.5f, 1.5f);
		Tocar (Objeto ("BotonReproducir"));
		Assert.False (cancion.isPlaying);
		// Stopping the song puts the play sprite back on the button.
		Assert.Equal ("play", Objeto ("BotonReproducir").GetComponent<SpriteRenderer> ().sprite.name);
		Tocar (Etiquetados ("BloqueRespuesta").First (b => b.GetComponent<BloqueRespuesta> ().textoRespuesta == GameManager.respuestaCorrecta));
		EsperarFinPregunta ();
		// A correct answer adds 10 points and 10 coins.
		Assert.Equal (10, GameManager.puntaje);
		Assert.Equal (10, GameManager.monedas);
		Assert.Contains ("[anuncios] anuncio pedido", Salida);

		// A wrong answer takes 10 points (10 becomes 0), leaves the coins alone and vibrates.
		Responder (false);
		Assert.Equal (0, GameManager.puntaje);
		Assert.Equal (10, GameManager.monedas);
		Assert.Contains ("[vibracion]", Salida);
		Assert.Equal ("-10", Objeto ("PuntajeGanado").GetComponent<TextMesh> ().text);

		// With the score already at 0 nothing is taken, so the shown loss is 0.
		Responder (false);
		Assert.Equal (0, GameManager.puntaje);
		Assert.Equal ("0", Objeto ("PuntajeGanado").GetComponent<TextMesh> ().text);
		Assert.DoesNotContain ("[anuncios] se muestra", Salida);

		// Se acaba el tiempo: cuenta como incorrecta, sin bajar de cero
		AbrirPregunta ();
		// Waiting one second past the answer time lets the timer run out with no touch; only the
		// first answer was right.
		Esperar (GameManager.tiempoRespuesta + 1);
		EsperarFinPregunta ();
		Assert.Equal (0, GameManager.puntaje);
		Assert.Equal (1, GameManager.respuestasCorrectas);
		Assert.Contains ("[anuncios] se muestra el anuncio listo", Salida);
	}

	[Fact]
	public void CuatroYOchoCorrectasSeguidasDanBonus () {
		Arrancar ();
		ElegirCategoria (0);
		// Three correct answers give 30 points, and the fourth in a row brings the total to 40.
		for (int i = 0; i < 3; i++) Responder (true);
		AbrirPregunta ();
		Tocar (Etiquetados ("BloqueRespuesta").First (b => b.GetComponent<BloqueRespuesta> ().textoRespuesta == GameManager.respuestaCorrecta));
		Cuadros (2);
		Assert.NotNull (Objeto ("Bonus(Clone)"));
		// 40 from four answers plus a bonus of 40.
		Assert.Equal (40 + 40, GameManager.puntaje);
		// The bonus object is destroyed once its duration has passed.
		Esperar (ControladorBonus.DURACION_BONUS);
		Assert.Null (Objeto ("Bonus(Clone)"));
		EsperarFinPregunta ();

		for (int i = 0; i < 3; i++) Responder (true);
		AbrirPregunta ();
		Tocar (Etiquetados ("BloqueRespuesta").First (b => b.GetComponent<BloqueRespuesta> ().textoRespuesta == GameManager.respuestaCorrecta));
		Cuadros (2);
		Assert.NotNull (Objeto ("BonusMega(Clone)"));
		// Eight answers give 80, plus the earlier bonus of 40 and a bonus of 80 for the eighth in
		// a row.
		Assert.Equal (80 + 40 + 80, GameManager.puntaje);
	}

	[Fact]
	public void LaAyudaQuitaUnaIncorrectaYSeApagaEnCero () {
		PlayerPrefs.SetInt ("ayudas", 1);
		Arrancar ();
		ElegirCategoria (0);
		AbrirPregunta ();
		TextMesh cantidad = Objeto ("cantidadAyudas").GetComponent<TextMesh> ();
		Assert.Equal ("(1)", cantidad.text);

		Tocar (Objeto ("Ayuda"));
		Esperar (0.5f);
		GameObject[] bloques = Etiquetados ("BloqueRespuesta");
		// One of the four options is removed, and the correct one always stays.
		Assert.Equal (3, bloques.Length);
		Assert.Contains (bloques, b => b.GetComponent<BloqueRespuesta> ().textoRespuesta == GameManager.respuestaCorrecta);
		Assert.Equal (0, GameManager.ayudas);
		Assert.Equal ("(0)", cantidad.text);
		// With no help left, its collider is disabled, so touching the help does nothing.
		Assert.False (Objeto ("Ayuda").GetComponent<BoxCollider2D> ().enabled);
	}

	[Fact]
	public void LaTiendaCambia50MonedasPorUnaAyudaYAlCerrarVuelveElJuego () {
		// 60 coins are enough for one exchange of 50 but not for two.
		PlayerPrefs.SetInt ("monedas", 60);
		Arrancar ();
		ElegirCategoria (0);
		Esperar (0.5f);
		Tocar (Objeto ("BannerStore"));
		EsperarHasta (() => Objeto ("Store(Clone)") != null);
		Assert.Null (Objeto ("CartelAccion"));
		Transform tienda = Objeto ("Store(Clone)").transform;

		Tocar (Etiquetados ("BotonCanjear")[0]);
		Esperar (0.5f);
		// 60 − 50 leaves 10 coins and gives one help.
		Assert.Equal (1, GameManager.ayudas);
		Assert.Equal (10, GameManager.monedas);
		Assert.Equal ("Canje realizado!", tienda.FindChild ("mensaje").GetComponent<TextMesh> ().text);
		Assert.Equal ("Tienes 10 monedas", tienda.FindChild ("saldoDisponible").GetComponent<TextMesh> ().text);
		Esperar (2);
		// The second exchange fails because 10 coins are fewer than 50, and the help count stays
		// at 1.
		Tocar (Etiquetados ("BotonCanjear")[0]);
		Esperar (0.5f);
		Assert.Equal (1, GameManager.ayudas);
		Assert.Equal ("No tienes suficientes monedas", tienda.FindChild ("mensaje").GetComponent<TextMesh> ().text);

		// The Canvas button in the store shows the ad that is ready.
		Tocar (tienda.FindChild ("Canvas/Button").gameObject);
		Assert.Contains ("[anuncios] se muestra el anuncio listo", Salida);

		Tocar (Etiquetados ("CerrarStore")[0]);
		EsperarHasta (() => Objeto ("Store(Clone)") == null);
		// Closing the store clears the popup flag and re-enables clicks, and the sign and the help
		// count come back.
		Assert.False (GameManager.popup);
		Assert.True (GameManager.clickHabilitado);
		Assert.NotNull (Objeto ("CartelAccion"));
		Assert.Equal ("(1)", Objeto ("cantidadAyudas").GetComponent<TextMesh> ().text);

		// Atrás apretado dos cuadros y un cuadro lento: la tienda se cierra una sola vez
		Esperar (0.5f);
		Tocar (Objeto ("BannerStore"));
		EsperarHasta (() => Objeto ("Store(Clone)") != null);
		// Escape is held for two frames in a row, then Motor.Paso runs one half-second frame
		// directly, without new input.
		Cuadros (1, null, KeyCode.Escape);
		Cuadros (1, null, KeyCode.Escape);
		Motor.Paso (0.5f);
		Cuadros (1);
		Assert.Null (Objeto ("Store(Clone)"));
		Assert.NotNull (Objeto ("CartelAccion"));
	}

	[Fact]
	public void SalirDeLaRondaPreguntaYVuelveConElPuntajeGuardadoYLaPausaSeCierra () {
		// 50 points are saved before the round; the round's gains are expected to be lost on
		// leaving.
		PlayerPrefs.SetInt ("puntaje", 50);
		Arrancar ();
		ElegirCategoria (0);
		Responder (true);
		Assert.Equal (60, GameManager.puntaje);

		// La pausa se abre una sola vez y continuar la cierra
		Tocar (Objeto ("BotonSettings"));
		EsperarHasta (() => Etiquetados ("PopupSettings").Length == 1);
		// A second touch on the settings button while the pause is open must not open a second
		// pause.
		Tocar (Objeto ("BotonSettings"));
		Esperar (0.5f);
		Assert.Single (Etiquetados ("PopupSettings"));
		Assert.False (GameManager.clickHabilitado);
		Tocar (Objeto ("botonContinuar"));
		EsperarHasta (() => Etiquetados ("PopupSettings").Length == 0);
		Assert.True (GameManager.clickHabilitado);
		Assert.False (GameManager.popup);

		// El botón de volver del header pregunta si salir; continuar sigue en la ronda
		Tocar (Etiquetados ("Navegacion")[0]);
		EsperarHasta (() => Etiquetados ("PopupSalir").Length == 1);
		Tocar (Objeto ("botonContinuar"));
		EsperarHasta (() => Etiquetados ("PopupSalir").Length == 0);
		// Continuing leaves the camera on the round screen.
		Assert.Equal (20, CamaraX);

		Tecla (KeyCode.Escape);
		EsperarHasta (() => Etiquetados ("PopupSalir").Length == 1);
		Tocar (Objeto ("botonSalir"));
		EsperarHasta (() => CamaraX == 0 && Etiquetados ("PopupSalir").Length == 0);
		// After leaving, the score is back to the saved 50 instead of the 60 reached in the round.
		Assert.Equal (50, GameManager.puntaje);
		Assert.NotNull (Objeto ("Presentacion"));
	}

	[Fact]
	public void AlFinDeLaRondaStatsMuestraYGuardaLoGanadoYVuelveALasCategorias () {
		PlayerPrefs.SetInt ("ayudas", 2);
		Arrancar ();
		ElegirCategoria (0);
		// Answers 3, 6 and 9 (i = 2, 5, 8) are wrong, so 7 of 10 are correct.
		for (int i = 0; i < 10; i++) Responder (i % 3 != 2);
		EsperarHasta (() => Objeto ("Stats(Clone)") != null);
		// One more frame before the texts of the end-of-round screen are read.
		Cuadros (1);
		Transform stats = Objeto ("Stats(Clone)").transform;

		Assert.Equal ("7 de 10 correctas", stats.FindChild ("Respuestas").GetComponent<TextMesh> ().text);
		Assert.Equal ("70%", stats.FindChild ("Porcentaje").GetComponent<TextMesh> ().text);
		Assert.Equal (GameManager.puntaje + " pts", stats.FindChild ("Puntaje").GetComponent<TextMesh> ().text);
		Assert.Equal (GameManager.puntaje, PlayerPrefs.GetInt ("puntaje"));
		// Seven correct answers at 10 coins each, starting from 0 coins, give 70.
		Assert.Equal (70, PlayerPrefs.GetInt ("monedas"));
		// The two saved helps are kept as they were, since none was used.
		Assert.Equal (2, PlayerPrefs.GetInt ("ayudas"));
		// The category's saved percentage becomes the round's 70%.
		Assert.Equal (70, PlayerPrefs.GetInt ("porcentaje_categoria_1"));
		Assert.Null (Objeto ("ContenedorHeaderPrincipal"));

		Tocar (stats.FindChild ("BotonVolver").gameObject);
		// Going back returns the camera to the category screen, with its three blocks rebuilt.
		EsperarHasta (() => CamaraX == 10 && Etiquetados ("BloqueCategoria").Length == 3);
		Esperar (1);
		Assert.NotNull (Objeto ("ContenedorHeaderPrincipal"));
		Assert.Null (Objeto ("Stats(Clone)"));
		// The first block now shows the percentage saved by this round.
		Assert.Equal ("70%", Bloque (0).FindChild ("porcentajeCategoria").GetComponent<TextMesh> ().text);
	}
}
