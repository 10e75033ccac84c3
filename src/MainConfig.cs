/*
 * Runs a single fight scene. The inspector flags StoryMode, multiplayerMode and survival choose
 * which labels, PlayerPrefs progress and rewards apply. Awake and Start hide the controls and set
 * defaults. In Update, the startFight flag is used once to enable the controls and start every
 * fighter; clicks on colliders tagged Button are handled by collider name, and Victory runs once
 * deathNum reaches deathForWin. Victory and Defeat place an end screen under the camera, update
 * the saved progress and request ads through SDKManager, and PauseStart pairs with the b_play
 * button.
 */
using UnityEngine;

using System.Collections.Generic;

public class MainConfig : MonoBehaviour {							// Основной конфиг

	/// <summary>
	/// Each mode flag adds the same keys to the event dictionaries with Dictionary.Add, which
	/// throws on a duplicate key, so at most one flag may be set.
	/// </summary>
	public bool StoryMode;											// какой идет лвл игры
	public bool multiplayerMode;
	public bool survival;
	public GameObject[] players;									// обьекты игроков ботов 
	public bool startFight;
	public int deathNum;
	public int deathForWin;
	public GameObject victoryMainPrefab;							// префабы в соответствии с таким режимом
	public GameObject defeatMainPrefab;
	bool gameEnd;
	GameObject joy;													// объект джойстик 
	GameObject releaseButton;

	float levelTime;

	GameObject Canvas;
	GameObject t_death;

	void Awake () {
		joy = GameObject.Find("Joystick");
		Canvas = GameObject.Find("Canvas");
		if(survival)
			t_death = GameObject.Find("t_death");
		// Raised once per scene load and reported as level_count.
		PlayerPrefs.SetInt("numLvlPlayer", PlayerPrefs.GetInt("numLvlPlayer")+1);
		Dictionary<string, object> _eventValues = new Dictionary<string, object>();

		if (StoryMode)
		{
			// StoryLevel is stored as a string, so in story mode it must hold a number or
			// int.Parse throws.
			_eventValues.Add("level_number", int.Parse(PlayerPrefs.GetString("StoryLevel")));
			_eventValues.Add("level_name", "Story");
		}
		if (multiplayerMode)
		{
			_eventValues.Add("level_number", 0);
			_eventValues.Add("level_name", "Multiplayer");
		}
		if (survival)
		{
			_eventValues.Add("level_number", 0);
			_eventValues.Add("level_name", "Survival");
		}
		
		_eventValues.Add("level_count", PlayerPrefs.GetInt("numLvlPlayer"));
		_eventValues.Add("level_random", 0);

		releaseButton = GameObject.Find("releaseButton");
		// Joystick and release button stay off until StartFight turns them on.
		joy.active = false;
		if(releaseButton)
			releaseButton.GetComponent<UnityEngine.UI.Button>().enabled = false;
	}
	void Start () {
		// With the default, every other fighter must die: 4 players need 3 deaths.
		if(deathForWin == 0)
			deathForWin = players.Length - 1;
		// noads is reset at story level 3, and in survival while StoryLevel is below 3.
		if(StoryMode && PlayerPrefs.GetString("StoryLevel") == "3")
			PlayerPrefs.SetInt("noads", 0);
		if(survival && int.Parse(PlayerPrefs.GetString("StoryLevel")) < 3)
			PlayerPrefs.SetInt("noads", 0);
	}

	void StartFight()
	{
		joy.active = true;
		if(releaseButton)
			releaseButton.GetComponent<UnityEngine.UI.Button>().enabled = true;
		foreach(GameObject g in players)
		{
			g.GetComponent<Controll>().StartFight();
		}
	}

	void Update () {
		levelTime += Time.deltaTime;
		// A one-shot trigger set from outside or in the inspector, cleared right after use so
		// StartFight runs once.
		if(startFight)
		{
			StartFight();
			startFight = false;
		}
		// Destroyed entries compare equal to null in Unity and are replaced with players[0] while
		// it exists, so [hero, null, bot] becomes [hero, hero, bot].
		int x = 0;
		foreach(GameObject g in players)
		{	
			if(players[0] != null && g == null)
			{
				players[x] = players[0];
			}
			x++;
		}
		if(Input.GetMouseButtonDown(0))
		{
			// Casts a ray from the mouse position against 2D colliders. Only hits tagged Button
			// get the click effect, and they are then handled by collider name.
			RaycastHit2D hit = Physics2D.GetRayIntersection(Camera.main.ScreenPointToRay(Input.mousePosition));
			if(hit && hit.collider.tag == "Button")
			{
				hit.collider.gameObject.AddComponent<ButtonClickEffect>();
				if(hit.collider.name == "b_exit")
				{
					// Clicks arrive while paused, with timeScale at 0, so time is restored before
					// leaving.
					Time.timeScale = 1;

					Debug.Log(StoryMode + "   " + multiplayerMode + "   " + survival);

					Dictionary<string, object> _eventValues = new Dictionary<string, object>();
					if (StoryMode)
					{
						_eventValues.Add("level_number", int.Parse(PlayerPrefs.GetString("StoryLevel")));
						_eventValues.Add("level_name", "Story");
					}
					if (multiplayerMode)
					{
						_eventValues.Add("level_number", 0);
						_eventValues.Add("level_name", "Multiplayer");
					}
					if (survival)
					{
						_eventValues.Add("level_number", 0);
						_eventValues.Add("level_name", "Survival");
					}
					_eventValues.Add("level_count", PlayerPrefs.GetInt("numLvlPlayer"));
					_eventValues.Add("level_random", 0);
					
					
					_eventValues.Add("result", "leave");
					_eventValues.Add("time", ((int)levelTime));
					if (StoryMode || multiplayerMode)
					{
						// The enemy's share of health, taken from the Stats on players[1]'s parent
						// as hp divided by maxHp times 100.
						_eventValues.Add("progress(enemyHPcurrent)", (int)(players[1].transform.parent.gameObject.GetComponent<Stats>().hp / players[1].transform.parent.gameObject.GetComponent<Stats>().maxHp * 100));
					}

					Application.LoadLevel("MainMenu");
				}
				if(hit.collider.name == "b_play")
				{
					Time.timeScale = 1;
					// The pause menu is moved 999 units up rather than destroyed, so PauseStart
					// can find it again by name.
					GameObject.Find("pauseMenu").transform.localPosition = Vector3.up * 999;
					Canvas.active = true;
				}
				if(hit.collider.name == "b_nextLevel")
				{
					// Victory has already advanced StoryLevel, so this loads the scene named by
					// the next number. From 18 on, a random scene from 18 to 22 is loaded, since
					// the integer Random.Range excludes 23.
					if(int.Parse(PlayerPrefs.GetString("StoryLevel")) < 18)
						Application.LoadLevel(PlayerPrefs.GetString("StoryLevel"));
					else 
						Application.LoadLevel("" + Random.Range (18, 23));
				}
				if(hit.collider.name == "b_restart")
				{
					Application.LoadLevel(Application.loadedLevel);
					SDKManager.GetInstance().AdShowRequest_Unity(4, 2001, "重新开始", null);
				}
				if(hit.collider.name == "b_receive2")
				{
					// The ad callback calls SetResource twice on GetResourcesPlayMode.
					SDKManager.GetInstance().AdShowRequest_Unity(5, 3001, "win*3", isCom => {
											GameObject.Find("GetResourcesPlayMode").GetComponent<GetResources>().SetResource();
										GameObject.Find("GetResourcesPlayMode").GetComponent<GetResources>().SetResource();});
				}
				if(hit.collider.name == "b_destroyParent")
				{
					// The chest popup buttons remove the popup and show tempWin, the end screen
					// that Victory left hidden. b_equip first saves lastItem as the weapon.
					Destroy(GameObject.Find("ChestOpenInGame(Clone)"));
					tempWin.active = true;
				}
				if(hit.collider.name == "b_equip")
				{
					PlayerPrefs.SetString("weapon", "" + PlayerPrefs.GetInt("lastItem"));
					Destroy(GameObject.Find("ChestOpenInGame(Clone)"));
					tempWin.active = true;
				}
				if(hit.collider.name == "b_destroyParent2")
				{
					Destroy(GameObject.Find("ChestOpenScrollInGame(Clone)"));
					tempWin.active = true;
				}
				if(hit.collider.name == "b_notNeed")
				{
					// The button sits two levels below its popup, so the grandparent is destroyed.
					Destroy(hit.collider.transform.parent.transform.parent.gameObject);
					Time.timeScale = 1;
				}

				if(hit.collider.name == "b_receiveWeapon")
				{
					Destroy(hit.collider.transform.parent.transform.parent.gameObject);
					Time.timeScale = 1;
					// The weapon is spawned only inside the ad callback.
					SDKManager.GetInstance().AdShowRequest_Unity(5, 3001, "reviveWeapon", isCom => {ReviveWEA();});

				}

				if(hit.collider.name == "b_notNeedRevive")
				{
					GameObject.Find("HERO").GetComponent<Stats>().DoDamage(1,1);
					Destroy(hit.collider.transform.parent.transform.parent.gameObject);
					Time.timeScale = 1;
					SDKManager.GetInstance().AdShowRequest_Unity(3, 1001, "不，谢谢", null);
				}
				if(hit.collider.name == "b_receiveRevive")
				{
					// Only the button is destroyed here; StoryModeRevive removes the reviveHero
					// popup after the ad.
					Destroy(hit.collider.transform.gameObject);
					SDKManager.GetInstance().AdShowRequest_Unity(5, 3001, "Revive", isCom => {StoryModeRevive();});

				}
			}
		}
		if(survival)
		{
			t_death.GetComponent<TextMesh>().text = "" + deathNum;
		}
		// gameEnd stops Victory from running again in later frames.
		if(deathForWin == deathNum && !gameEnd)
		{
			Victory( );
		}
	}

	/// <summary>
	/// The weapon index range comes from the scene name. Scene "14" gives upper 19 and lower 9, so
	/// Random.Range picks 9 to 18. Scene "3" gives 8, which is raised to 16 with lower 6, and scene
	/// "22" gives 27, which is capped at 24. Weapons needs at least upper entries.
	/// </summary>
	public void ReviveWEA()
	{
		Time.timeScale = 1;
		int upper = int.Parse(Application.loadedLevelName) + 5;
		int lower = 0;
		if(upper > 24)
			upper = 24;
		if(upper < 16)
			upper = 16;
		lower = upper - 10;
		if(lower < 2)
			lower = 2;
		GameObject obj = Instantiate(GameObject.Find("_WeaponCollector").GetComponent<WeaponCollector>().Weapons[Random.Range(lower,upper)],
		                                         GameObject.Find("HERO").transform.position+new Vector3(4.5f,0,0),transform.rotation);
		Instantiate(GameObject.Find("weaponHere"),obj.transform.position,obj.transform.rotation);
	}

	public void StoryModeRevive()
	{
		GameObject.Find("HERO").GetComponent<Stats>().Revive();
		Time.timeScale = 1;
		Destroy(GameObject.Find("reviveHero"));
	}

	/// <summary>
	/// The end screen created in the Dialog branch of Victory, kept inactive until a chest popup
	/// button shows it.
	/// </summary>
	GameObject tempWin;

	public void Victory( ){
		
		Dictionary<string, object> _eventValues = new Dictionary<string, object>();
		if (StoryMode)
		{
			_eventValues.Add("level_number", int.Parse(PlayerPrefs.GetString("StoryLevel")));
			_eventValues.Add("level_name", "Story");
		}
		if (multiplayerMode)
		{
			_eventValues.Add("level_number", 0);
			_eventValues.Add("level_name", "Multiplayer");
		}
		if (survival)
		{
			_eventValues.Add("level_number", 0);
			_eventValues.Add("level_name", "Survival");
		}
		_eventValues.Add("level_count", PlayerPrefs.GetInt("numLvlPlayer"));
		_eventValues.Add("level_random", 0);
		
		
		_eventValues.Add("result", "win");
		_eventValues.Add("time", ((int)levelTime));
		_eventValues.Add("progress(enemyHPcurrent)", (int)(players[1].transform.parent.gameObject.GetComponent<Stats>().hp / players[1].transform.parent.gameObject.GetComponent<Stats>().maxHp * 100));
		
		gameEnd = true;
		if(GameObject.Find("Canvas"))
			GameObject.Find("Canvas").active = false;
		GameObject endScreen;
		// A victoryMainPrefab named "Dialog" is a scene object carrying NewWeaponBonus or
		// NewWeaponBonusScroll. It is activated, and its endLevelPref is spawned and hidden behind
		// it.
		if(victoryMainPrefab.name != "Dialog")
		{
			endScreen = Instantiate(victoryMainPrefab,Camera.main.transform.position,victoryMainPrefab.transform.rotation);
			endScreen.transform.parent = Camera.main.transform;
			endScreen.transform.localPosition = Vector3.zero;
			endScreen.name = "victoryMainPrefab";
		}
		else
		{
			victoryMainPrefab.active = true;
			if(victoryMainPrefab.GetComponent<NewWeaponBonus>())
				endScreen = Instantiate(victoryMainPrefab.GetComponent<NewWeaponBonus>().endLevelPref,Camera.main.transform.position,victoryMainPrefab.transform.rotation);
			else
				endScreen = Instantiate(victoryMainPrefab.GetComponent<NewWeaponBonusScroll>().endLevelPref,Camera.main.transform.position,victoryMainPrefab.transform.rotation);
			endScreen.transform.parent = Camera.main.transform;
			endScreen.transform.localPosition = Vector3.zero;
			endScreen.name = "victoryMainPrefab";
			tempWin = endScreen;
			endScreen.active = false;
		}
		if(StoryMode)
		{
			// The level is advanced before rewards are granted, which is what b_nextLevel then
			// loads.
			PlayerPrefs.SetString("StoryLevel", "" + (int.Parse(PlayerPrefs.GetString("StoryLevel"))+1));
			endScreen.GetComponent<victoryMainPrefab>().resurces.GetComponent<GetResources>().StoryModeRes();
		}
		if(multiplayerMode)
		{
			PlayerPrefs.SetInt("wins", PlayerPrefs.GetInt("wins")+1);
			// Rank grows by 9 to 21. winCoef is capped at 15 here, and Defeat keeps it from going
			// below 0.
			PlayerPrefs.SetInt("rank", PlayerPrefs.GetInt("rank")+Random.Range(9,22));

			endScreen.GetComponent<victoryMainPrefab>().resurces.GetComponent<GetResources>().MultiplayerModeRes(1);

			if(PlayerPrefs.GetInt("winCoef") < 15)
				PlayerPrefs.SetInt("winCoef", PlayerPrefs.GetInt("winCoef")+1);
		}

		Debug.Log("胜利结算" + "   " + StoryMode + "   " + multiplayerMode + "   " + survival);

		SDKManager.GetInstance().AdShowRequest_Unity(2, 1, "", null);
		// Outside story mode ResAds is called after every result. In story mode it starts only
		// once the saved counter, shared with Defeat, passes 3, that is from the fourth story
		// result on.
		if (StoryMode == true)
		{
			PlayerPrefs.SetInt("故事模式结算", PlayerPrefs.GetInt("故事模式结算") + 1);

			if(PlayerPrefs.GetInt("故事模式结算") > 3)
				SDKManager.GetInstance().ResAds();
		}
		else 
			SDKManager.GetInstance().ResAds();
	}
	
	public void Defeat(){
		
		Dictionary<string, object> _eventValues = new Dictionary<string, object>();
		if (StoryMode)
		{
			_eventValues.Add("level_number", int.Parse(PlayerPrefs.GetString("StoryLevel")));
			_eventValues.Add("level_name", "Story");
		}
		if (multiplayerMode)
		{
			_eventValues.Add("level_number", 0);
			_eventValues.Add("level_name", "Multiplayer");
		}
		if (survival)
		{
			_eventValues.Add("level_number", 0);
			_eventValues.Add("level_name", "Survival");
		}
		_eventValues.Add("level_count", PlayerPrefs.GetInt("numLvlPlayer"));
		_eventValues.Add("level_random", 0);
		
		
		_eventValues.Add("result", "lose");
		_eventValues.Add("time", ((int)levelTime));
		if (StoryMode || multiplayerMode)
		{
			_eventValues.Add("progress(enemyHPcurrent)", (int)(players[1].transform.parent.gameObject.GetComponent<Stats>().hp / players[1].transform.parent.gameObject.GetComponent<Stats>().maxHp * 100));
		}
		
		Debug.Log("失败结算" + "   " + StoryMode + "   " + multiplayerMode + "   " + survival);


		SDKManager.GetInstance().AdShowRequest_Unity(2, 1, "", null);
		if (StoryMode == true)
		{
			PlayerPrefs.SetInt("故事模式结算", PlayerPrefs.GetInt("故事模式结算") + 1);
			
			if(PlayerPrefs.GetInt("故事模式结算") > 3)
				SDKManager.GetInstance().ResAds();
		}
		else 
			SDKManager.GetInstance().ResAds();
		// As in Victory, the canvas is hidden and the end screen is made a camera child at the
		// local origin.
		gameEnd = true;
		GameObject.Find("Canvas").active = false;
		GameObject endScreen = Instantiate(defeatMainPrefab,Camera.main.transform.position,defeatMainPrefab.transform.rotation);
		endScreen.transform.parent = Camera.main.transform;
		endScreen.transform.localPosition = Vector3.zero;
		endScreen.name = "defeatMainPrefab";
		
		if(StoryMode)
		{
			endScreen.GetComponent<victoryMainPrefab>().resurces.GetComponent<GetResources>().StoryModeResDefeat();
		}
		if(multiplayerMode)
		{
			PlayerPrefs.SetInt("lose", PlayerPrefs.GetInt("lose")+1);
			endScreen.GetComponent<victoryMainPrefab>().resurces.GetComponent<GetResources>().MultiplayerModeRes(2);
			
			if(PlayerPrefs.GetInt("winCoef") > 0)
				PlayerPrefs.SetInt("winCoef", PlayerPrefs.GetInt("winCoef")-1);
		}
		if(survival)
		{
			endScreen.GetComponent<victoryMainPrefab>().resurces.GetComponent<GetResources>().SurvivalModeRes(deathNum);
			// SurvDeath keeps the highest deathNum reached in survival.
			if(PlayerPrefs.GetInt("SurvDeath") < deathNum)
			{
				PlayerPrefs.SetInt("SurvDeath",deathNum);
				
			}
		}
	}
	/// <summary>
	/// Hides the canvas, pins the pause menu to the camera's origin and freezes time. The b_play
	/// button reverses all three.
	/// </summary>
	public void PauseStart()
	{
		Canvas.active = false;
		GameObject.Find("pauseMenu").transform.parent = Camera.main.transform;
		GameObject.Find("pauseMenu").transform.localPosition = Vector3.zero;
		Time.timeScale = 0;
	}
}
