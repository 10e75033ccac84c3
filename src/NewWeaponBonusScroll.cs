/*
 * Holds one GameObject reference, endLevelPref, and has no behaviour.
 */
using UnityEngine;

public class NewWeaponBonusScroll : MonoBehaviour {

	public GameObject endLevelPref;
}
