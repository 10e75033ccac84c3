/*
 * Holds one GameObject reference, endLevelPref, and has no behaviour.
 */
using UnityEngine;

public class NewWeaponBonus : MonoBehaviour {

	public GameObject endLevelPref;
}
