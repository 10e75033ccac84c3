/*
 * Holds one GameObject array, Weapons, and has no behaviour.
 */
using UnityEngine;

public class WeaponCollector : MonoBehaviour {

	public GameObject[] Weapons;									// weapon prefabs
}
