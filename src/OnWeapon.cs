using UnityEngine;

public class OnWeapon : MonoBehaviour {							// marks a weapon that lies free
}
