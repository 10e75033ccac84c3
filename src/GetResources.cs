/*
 * Credits gold for a finished fight: each mode method sets the amount, then SetResource adds it to
 * the saved "gold" total and shows it on this object's TextMesh if it has one.
 */
using UnityEngine;

public class GetResources : MonoBehaviour {

	int gold;

	public void StoryModeRes()
	{
		gold = 100;
		SetResource();
	}

	public void StoryModeResDefeat()
	{
		gold = 20;
		SetResource();
	}

	public void MultiplayerModeRes(int result)						// 1 win, 2 lose
	{
		if(result == 1)
			gold = 150;
		else
			gold = 30;
		SetResource();
	}

	public void SurvivalModeRes(int deathNum)
	{
		// Two deaths give 40.
		gold = deathNum * 20;
		SetResource();
	}

	public void SetResource()
	{
		PlayerPrefs.SetInt("gold", PlayerPrefs.GetInt("gold") + gold);
		if(GetComponent<TextMesh>())
			GetComponent<TextMesh>().text = "" + gold;
	}
}
