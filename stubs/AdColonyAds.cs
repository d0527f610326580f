// Sustituto de la red de anuncios: sin red y sin recompensa. Un pedido deja un anuncio listo;
// PlayAd imprime que se muestra el anuncio listo, o que no hay ninguno.
using System;

public class AdColonyAds {

	static AdColonyAds instancia;
	bool anuncioListo;

	public static AdColonyAds Instancia () {
		if (instancia == null) {
			instancia = new AdColonyAds ();
		}
		return instancia;
	}

	public void RequestAd () {
		anuncioListo = true;
		Console.WriteLine ("[anuncios] anuncio pedido");
	}

	public void RequestRewardedAd () {
		anuncioListo = true;
		Console.WriteLine ("[anuncios] video con recompensa pedido");
	}

	public void PlayAd () {
		if (anuncioListo) {
			Console.WriteLine ("[anuncios] se muestra el anuncio listo");
			anuncioListo = false;
		} else {
			Console.WriteLine ("[anuncios] no hay anuncio listo");
		}
	}
}
