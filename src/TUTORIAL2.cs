/*
 * Holds one integer, step, and has no behaviour.
 */
using UnityEngine;

public class TUTORIAL2 : MonoBehaviour {

	public int step;
}
