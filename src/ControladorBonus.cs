/*
 * Awards a one-time score bonus when the shared counter contador reaches 4 and another when it
 * reaches 8, as long as the round has questions left. Each bonus adds points, spawns its prefab at
 * posicionBonus and tells the game module to hide its answers. resetearBonus must run before the
 * same bonuses can be awarded again.
 */
using UnityEngine;

public class ControladorBonus : MonoBehaviour {

	public const int CANTIDAD_BONUS_SIMPLE = 4;
	public const int CANTIDAD_BONUS_MEGA = 8;
	public const int DURACION_BONUS = 3;

	public static int contador = 0;
	public static int puntajeBonusSimple = 0;
	public static int puntajeBonusMega = 0;

	public Vector3 posicionBonus;
	public GameObject moduloJuego;

	bool bonusSimple;
	bool bonusMega;
	
	BonusHandler bh;

	// Use this for initialization
	void Start () {
		resetearBonus();
	}
	
	// Update is called once per frame
	void Update () {

		if(GameManager.numeroPregunta < GameManager.PREGUNTAS_POR_RONDA){
			// The flags stop a bonus from firing again on later frames while contador stays at the
			// same value.
			if(contador == CANTIDAD_BONUS_SIMPLE && !bonusSimple){
				bonusSimple = true;
				mostrarBonus();
			}else if(contador == CANTIDAD_BONUS_MEGA && !bonusMega){
				bonusMega = true;
				mostrarBonusMega();
			}
		}
	}

	public void resetearBonus(){
		bonusSimple = false;
		bonusMega = false;
	}

	void mostrarBonus(){

		setPuntajes();

		GameManager.puntaje += puntajeBonusSimple;
		GameObject bonus = Instantiate(Resources.Load("Bonus")) as GameObject;
		bonus.transform.position = posicionBonus;
		
		moduloJuego.SendMessage("ocultarRespuestas");
	}

	void mostrarBonusMega(){

		setPuntajes();

		GameManager.puntaje +=  puntajeBonusMega;
		GameObject bonusMega = Instantiate(Resources.Load("BonusMega")) as GameObject;
		bonusMega.transform.position = posicionBonus;

		moduloJuego.SendMessage("ocultarRespuestas");
	}

	void setPuntajes(){
		// puntajePregunta is a numeric string; for "10" the bonuses are 40 and 80, and int.Parse
		// throws FormatException on text that is not a whole number.
		puntajeBonusSimple = int.Parse(GameManager.puntajePregunta) * CANTIDAD_BONUS_SIMPLE;
		puntajeBonusMega = int.Parse(GameManager.puntajePregunta) * CANTIDAD_BONUS_MEGA;
	}
}
