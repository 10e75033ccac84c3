using UnityEngine;

public class WeaponMain : MonoBehaviour {

	public GameObject player;										// the body that holds it
}
