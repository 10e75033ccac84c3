using UnityEngine;

public class ButtonClickEffect : MonoBehaviour {				// the pressed button shrinks for a frame

	bool pressed;

	void Update () {
		if(pressed)
		{
			transform.localScale = Vector3.one;
			Destroy(this);
		}
		else
			transform.localScale = Vector3.one * 0.9f;
		pressed = true;
	}
}
