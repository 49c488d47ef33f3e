/*
 * Shows and hides a tank's effect objects by FX value: each FX maps to one assigned GameObject,
 * which is activated and played, or deactivated and stopped.
 */
using UnityEngine;
using RangerNet;
using BelvoTix;
using Utils.UtilsTools;

//坦克身上各类特效的显示和隐藏
public class TankFX : MonoBehaviour {

	public GameObject itemPickFX;
	public GameObject hitIceFX;
	public GameObject positionedFX;
	public GameObject shieldFX;
	public GameObject healFX;
	public GameObject fireSuppressionFX;
	public GameObject sonicStrikeFX;
	public GameObject violentFX;

	/// <summary>
	/// Shows the FX.
	/// </summary>
	/// <param name="fx">Fx.</param>
	public void ShowFX(FX fx){
		GameObject fxObj = getFxObj (fx);

		if (fxObj != null) {
			playParticleSystem(fxObj);
		} else {
			Debug.LogWarning (fx+" is not found");
		}

	}

	/// <summary>
	/// Hides the FX.
	/// </summary>
	/// <param name="fx">Fx.</param>
	public void HideFX(FX fx){
		var fxObj = getFxObj (fx);

		if (fxObj != null) {
			stopParticleSystem(fxObj);
		} else {
			Debug.LogWarning (fx+" is not found");
		}
	}

	/// <summary>
	/// Unmapped values return null, which ShowFX and HideFX log as a warning.
	/// </summary>
	GameObject getFxObj(FX fx){
		switch (fx) {
		case FX.Heal:
			return healFX;
		case FX.HitIce:
			return hitIceFX;
		case FX.Shield:
			return shieldFX;
		case FX.ItemPick:
			return itemPickFX;
		case FX.FireSuppression:
			return fireSuppressionFX;
		case FX.SonicStrike:
			return sonicStrikeFX;
		case FX.Violent:
			return violentFX;
		case FX.Position:
			return positionedFX;
		default:
			return null;
		}
	}

	//让特效出现
	void playParticleSystem(GameObject fxObj){
		// The object is activated before Play is called; it must carry a ParticleSystem component.
		if (fxObj != null) {
			fxObj.SetActive (true);
			fxObj.GetComponent<ParticleSystem> ().Play ();
		} else {
			Debug.LogWarning ("FX object is NULL");
		}
	}

	//让特效消失
	void stopParticleSystem(GameObject fxObj){
		if (fxObj != null) {
			fxObj.SetActive (false);
			// Stop(true) also stops the child particle systems.
			fxObj.GetComponent<ParticleSystem> ().Stop (true);
		} else {
			Debug.LogWarning ("FX object NULL");
		}
	}
}
