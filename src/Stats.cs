/*
 * Tracks a fighter's health. DoDamage lowers hp and sets stun on the Controll found among the
 * children. At zero hp it may revive by chance. Otherwise it removes a bot, offers the story
 * hero's revive dialog once with time stopped, or calls MainConfig.Defeat. Update adds regenHp per
 * whole second passed, capped at maxHp.
 */
using UnityEngine;

public class Stats : MonoBehaviour {								// on the fighter's root object

	public float hp;
	public float maxHp;
	public float stunResist = 1;
	public int chanceRevive;										// percent
	public int regenHp;												// hp per second
	public GameObject reviveHero;									// HERO's revive dialog in story mode
	bool reviveOffered;
	bool dead;
	float regenTime;

	public void SetHpMax()
	{
		maxHp = hp;
	}

	public void Revive()
	{
		hp = maxHp;
	}

	public void DoDamage(float damage, float stun)
	{
		if(dead)
			return;
		hp -= damage;
		Controll c = GetComponentInChildren<Controll>();
		c.stun = stun * stunResist;
		if(hp > 0)
			return;
		// Range gives 0 to 99, so 100 always revives and 0 never does.
		if(Random.Range(0, 100) < chanceRevive)
		{
			Revive();
			return;
		}
		MainConfig mc = GameObject.Find("MainConfig").GetComponent<MainConfig>();
		if(c.bot)
		{
			dead = true;
			mc.deathNum++;
			Destroy(gameObject);
		}
		else if(mc.StoryMode && !reviveOffered)
		{
			reviveOffered = true;
			reviveHero.active = true;
			Time.timeScale = 0;
		}
		else
		{
			dead = true;
			mc.Defeat();
		}
	}

	void Update () {
		regenTime += Time.deltaTime;
		if(regenTime >= 1)
		{
			regenTime -= 1;
			if(hp > 0 && hp < maxHp)
			{
				hp += regenHp;
				if(hp > maxHp)
					hp = maxHp;
			}
		}
	}
}
