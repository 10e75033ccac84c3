using UnityEngine;

public class victoryMainPrefab : MonoBehaviour {

	public GameObject resurces;									// the GetResourcesPlayMode child
}
