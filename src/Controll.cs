/*
 * Moves one fighter's 2D rigidbody. Start finds the child bashEffect; for a non-bot fighter it
 * also hides the weapon release button, applies the saved skin and adds the PlayerPrefs upgrades
 * to the parent's Stats and to speed. Nothing happens in FixedUpdate until StartFight sets
 * startFight, which MainConfig does for every fighter. Each physics step then counts down stun,
 * reads joystick input and the right mouse button for the player, and clamps the velocity on each
 * axis.
 */
using UnityEngine;

public class Controll : MonoBehaviour {

	public float limitVelocity;
	public float speed;
	public GameObject weapon;
	public float stun;
	/// <summary>
	/// Set to 1 while input is held and reset to 0 by the first idle step, so the weapon damping
	/// below runs once per release of the stick.
	/// </summary>
	int massLow;
	Rigidbody2D rb2D;
	GameObject bashEffect;
	public bool startFight;
	public bool bot;
	GameObject ButtonReleaseWeap;

	/// <summary>
	/// Each saved upgrade level is scaled: maxHp 3 adds 30 hp, stunLess 5 takes 0.15 off
	/// stunResist, and speed 2 adds 4 to speed.
	/// </summary>
	void SetCharStats()
	{
		transform.parent.GetComponent<Stats>().hp += PlayerPrefs.GetInt("maxHp") * 10;
		transform.parent.GetComponent<Stats>().SetHpMax();
		transform.parent.GetComponent<Stats>().stunResist -= PlayerPrefs.GetInt("stunLess") * 0.03f;
		speed += PlayerPrefs.GetInt("speed") * 2;
		transform.parent.GetComponent<Stats>().chanceRevive = PlayerPrefs.GetInt("chanceRevive");
		transform.parent.GetComponent<Stats>().regenHp = PlayerPrefs.GetInt("regenHp");
	}

	void Start () {
		// Zero from the inspector means no limit was set, and 999 leaves the clamp in FixedUpdate
		// effectively idle.
		if(limitVelocity == 0)
			limitVelocity = 999;
		rb2D = GetComponent<Rigidbody2D>();
		foreach(Transform t in transform)
		{
			if(t.name == "bashEffect")
			{
				bashEffect = t.gameObject;
			}
		}
		// Only the human fighter uses the scene's release button and the saved skin and upgrades;
		// bots keep their inspector values.
		if(!bot)
		{
			ButtonReleaseWeap = GameObject.Find("ButtonReleaseWeap");
			ButtonReleaseWeap.active = false;
			SetSkin(PlayerPrefs.GetInt("curSkin"));
		}
		if(bot == false)
		{
			SetCharStats();
		}
	}

	public void StartFight()
	{
		startFight = true;
	}

	/// <summary>
	/// skn indexes the parallel SkinCollector arrays hpBonus, body, leg, hand and head, so it must
	/// be in range for each of them. Every child under the parent's FOOT, HAND and HEAD objects
	/// gets the matching sprite.
	/// </summary>
	public void SetSkin(int skn)
	{
		SkinCollector SC = GameObject.Find("_SkinCollector").GetComponent<SkinCollector>();
		transform.parent.GetComponent<Stats>().hp+=SC.hpBonus[skn];
		transform.parent.GetComponent<Stats>().SetHpMax();
		GetComponent<SpriteRenderer>().sprite = SC.body[skn];
		foreach(Transform t in transform.parent.transform)
		{
			if(t.name == "FOOT")
			{
				foreach(Transform t1 in t)
				{
					t1.GetComponent<SpriteRenderer>().sprite = SC.leg[skn]; // ноги
				}
			}
			if(t.name == "HAND")
			{
				foreach(Transform t1 in t)
				{
					t1.GetComponent<SpriteRenderer>().sprite = SC.hand[skn]; // руки
				}
			}
			if(t.name == "HEAD")
			{
				foreach(Transform t1 in t)
				{
					t1.GetComponent<SpriteRenderer>().sprite = SC.head[skn]; // голова
				}
			}
		}
	}

	public void SetWeapon (GameObject newWeapon) {
		weapon = newWeapon;
		if(bot == false)
		{
			ButtonReleaseWeap.active = true;
		}
	}

	public void ReleaseWeapon () {  				// Отпускает оружие
		// Disables the joint, clears WeaponMain.player and adds OnWeapon to the freed weapon. In
		// scene "2", tutorial step 99 moves on to step 3.
		if(weapon)
		{
			weapon.GetComponent<DistanceJoint2D>().enabled = false;
			weapon.GetComponent<WeaponMain>().player = null;
			weapon.AddComponent<OnWeapon>();
			if(Application.loadedLevelName == "2")
			{
				if(Camera.main.GetComponent<TUTORIAL2>().step == 99)
				{
					Camera.main.GetComponent<TUTORIAL2>().step = 3;
					weapon.GetComponent<WeaponMain>().player = weapon;

				}
			}
			weapon = null;
			if(bot == false)
			{
				ButtonReleaseWeap.active = false;
			}
		}
	}
	
	void FixedUpdate () {

		if(startFight)
		{
			// stun drops by one physics step while it is 0 or more. bashEffect is switched on
			// while more than 0.5 s remain and stays on until stun goes below zero.
			if(stun >= 0)
			{
				stun-= Time.fixedDeltaTime;

				if(stun >0.5f)
				{
					bashEffect.active = true;
				}
			}
			else 
			{
				bashEffect.active = false;
			}


			if(!bot)
			{
				// Holding the right button calls this every step, and the call does nothing once
				// no weapon is held.
				if(Input.GetMouseButton(1))
				{
					ReleaseWeapon();
				}
				
				if(CnControls.CnInputManager.GetAxis("Horizontal") != 0 || CnControls.CnInputManager.GetAxis("Vertical") != 0) // если есть нажатие
				{
					MovePlayer(new Vector2(CnControls.CnInputManager.GetAxis("Horizontal"),CnControls.CnInputManager.GetAxis("Vertical")));
					rb2D.mass = 1;
					massLow = 1;
				}
				else
				{
					// On the first step without input, the weapon's velocity is cut to 0.63 of
					// itself and copied to the fighter, and the fighter's mass falls from 1 to
					// 0.5.
					if(massLow == 1)				// для оружия  его масса 0.63 между тем чтобы играч переносил легко 
					{
						if(weapon)
						{
							weapon.GetComponent<Rigidbody2D>().velocity *= 0.63f;
							rb2D.velocity = weapon.GetComponent<Rigidbody2D>().velocity;
						}
						massLow = 0;
						rb2D.mass = 0.5f;
					}
				}

			}
			// Clamping keeps the direction. With limit 10 and velocity (20, 5), the x check scales
			// by 0.5 to give (10, 2.5). The y checks then test the vector that is already scaled.
			Vector2 velocity = GetComponent<Rigidbody2D>().velocity;				// ограничеение на скорость 
			if(velocity.x > limitVelocity)
			{
				float scale = limitVelocity / velocity.x;
				velocity = new Vector2(limitVelocity,velocity.y * scale);
			}
			if(velocity.x < -limitVelocity)
			{
				float scale = -limitVelocity / velocity.x;
				velocity = new Vector2(-limitVelocity,velocity.y * scale);
			}
			if(velocity.y > limitVelocity)
			{
				float scale = limitVelocity / velocity.y;
				velocity = new Vector2(velocity.x * scale,limitVelocity);
			}
			if(velocity.y < -limitVelocity)
			{
				float scale = -limitVelocity / velocity.y;
				velocity = new Vector2(velocity.x * scale,-limitVelocity);
			}
			GetComponent<Rigidbody2D>().velocity = velocity;
		}	
	}
	
	/// <summary>
	/// Does nothing while stunned, meaning stun is 0 or more. Velocity is set directly: with speed
	/// 50, fixedDeltaTime 0.02 and a full stick on x, the result is 10 units/s.
	/// </summary>
	public void MovePlayer(Vector2 move)
	{
		if(stun < 0)
			rb2D.velocity = new Vector2(move.x * speed *Time.fixedDeltaTime * 10, move.y * speed *Time.fixedDeltaTime * 10);
	}


}
