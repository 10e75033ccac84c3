using UnityEngine;

public class SkinCollector : MonoBehaviour {					// parallel arrays, indexed by curSkin

	public Sprite[] body;
	public Sprite[] leg;
	public Sprite[] hand;
	public Sprite[] head;
	public int[] hpBonus;
}
