/*
 * Plays command lines through Host.Run on a freshly loaded scene and checks components,
 * PlayerPrefs and console output. Play wipes PlayerPrefs and sets StoryLevel to 1 first, while Run
 * only captures the console and runs lines, so a test can go on in the same scene after asserting.
 * Host, GameObject.all, PlayerPrefs, Time and the console are all static, which is why parallel
 * runs are disabled below.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's commands on the example's scene, as the host joins the classes.
public class GameTests {

	/// <summary>
	/// Lets the fight begin by setting MainConfig.startFight with the reflective set command.
	/// </summary>
	const string Fight = "set MainConfig MainConfig startFight true";

	/// <summary>
	/// 500 damage with no stun far exceeds Fighter's 100 hp, so the target reaches zero unless a
	/// revive roll saves it.
	/// </summary>
	static string Kill(string fighter) { return "call " + fighter + " Stats DoDamage 500 0"; }

	static string Run(params string[] lines) {
		StringWriter output = new StringWriter();
		// A new writer per call, so the result holds only this call's Debug.Log and printed lines.
		Console.SetOut(output);
		foreach(string line in lines)
			Host.Run(line);
		return output.ToString();
	}

	// Fresh PlayerPrefs at story level 1, as the menus leave them, then the commands.
	static string Play(params string[] lines) {
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetString("StoryLevel", "1");
		return Run(lines);
	}

	/// <summary>
	/// Find sees only active objects, so this throws for a hidden or missing one.
	/// </summary>
	static T C<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	static int Pref(string key) { return PlayerPrefs.GetInt(key); }

	[Fact]
	public void PlayerGetsSavedSkinAndUpgradesBotsDoNot() {
		// The saved upgrades apply to HERO alone; bots keep Fighter's 100 hp and speed 10.
		Play("int curSkin 2", "int maxHp 3", "int stunLess 10", "int speed 2", "int chanceRevive 5", "int regenHp 4", "load 1 story");
		Stats hero = C<Stats>("HERO");
		Assert.Equal(150, hero.maxHp);
		Assert.Equal(0.7f, hero.stunResist, 3);
		Assert.Equal(5, hero.chanceRevive);
		Assert.Equal(4, hero.regenHp);
		Assert.Equal(14, C<Controll>("HEROBody").speed);
		Assert.Equal(999, C<Controll>("HEROBody").limitVelocity);
		// body2 is the third sprite Sprites makes, matching curSkin 2.
		Assert.Equal("body2", C<SpriteRenderer>("HEROBody").sprite.name);
		Assert.Null(GameObject.Find("ButtonReleaseWeap"));
		Assert.Equal(100, C<Stats>("bot1").maxHp);
		Assert.Equal(0, C<Stats>("bot1").chanceRevive);
		Assert.Equal(10, C<Controll>("bot1Body").speed);
	}

	[Fact]
	public void SetSkinDressesEveryPartAndAddsItsHp() {
		Play("load 1 story", "call bot1Body Controll SetSkin 1");
		string sprites = "";
		// Root children in creation order: bot1Body, whose only child bashEffect has no renderer,
		// then FOOT, HAND and HEAD, whose children give leg1, hand1 and head1.
		foreach(Transform part in GameObject.Find("bot1").transform)
			foreach(Transform t in part)
				if(t.GetComponent<SpriteRenderer>())
					sprites += t.GetComponent<SpriteRenderer>().sprite.name;
		Assert.Equal("leg1hand1head1", sprites);
		Assert.Equal("body1", C<SpriteRenderer>("bot1Body").sprite.name);
		// Fighter's 100 plus hpBonus[1], which Load sets to 10.
		Assert.Equal(110, C<Stats>("bot1").maxHp);
	}

	[Fact]
	public void ReleaseButtonFreesTheWeapon() {
		// SetWeapon's argument is found by name through Host.Value, among active objects.
		Play("load 1 story", Fight, "frames 1", "call HEROBody Controll SetWeapon weapon");
		Assert.NotNull(GameObject.Find("ButtonReleaseWeap"));
		Run("press ButtonReleaseWeap");
		GameObject weapon = GameObject.Find("weapon");
		Assert.False(weapon.GetComponent<DistanceJoint2D>().enabled);
		Assert.Null(weapon.GetComponent<WeaponMain>().player);
		Assert.NotNull(weapon.GetComponent<OnWeapon>());
		Assert.Null(C<Controll>("HEROBody").weapon);
		Assert.Null(GameObject.Find("ButtonReleaseWeap"));
	}

	[Fact]
	public void RightMouseReleaseInTutorialSceneTwoMovesStep99To3() {
		// "mouse 1 down" holds the right button and presses it for the next frame; "mouse 1 up"
		// clears both.
		Play("load 2 story", "set Camera TUTORIAL2 step 99", Fight, "frames 1", "mouse 1 down", "frames 1", "mouse 1 up");
		GameObject weapon = GameObject.Find("weapon");
		Assert.Equal(3, C<TUTORIAL2>("Camera").step);
		Assert.Same(weapon, weapon.GetComponent<WeaponMain>().player);
	}

	[Fact]
	public void JoystickMovesUnlessStunnedAndLettingGoDampsTheWeapon() {
		// DoDamage 1 2 sets stun to 2 × stunResist, 1.4 with stunLess 10; the test expects 1.38
		// after one 0.02 s frame and no movement while stunned.
		Play("int stunLess 10", "load 1 story", Fight, "frames 1", "call HERO Stats DoDamage 1 2", "axis 1 0", "frames 1");
		Rigidbody2D body = C<Rigidbody2D>("HEROBody");
		Assert.Equal(1.38f, C<Controll>("HEROBody").stun, 3);
		Assert.NotNull(GameObject.Find("bashEffect"));
		Assert.Equal(0, body.velocity.x);
		// 80 frames are 1.6 s, longer than that stun.
		Run("frames 80");
		Assert.Null(GameObject.Find("bashEffect"));
		Assert.Equal(2, body.velocity.x, 3);
		Assert.Equal(1, body.mass);
		GameObject.Find("weapon").GetComponent<Rigidbody2D>().velocity = new Vector2(10, 0);
		Run("axis 0 0", "frames 1");
		Assert.Equal(0.5f, body.mass);
		Assert.Equal(6.3f, body.velocity.x, 3);
	}

	[Theory]
	[InlineData("1 0.3", 10, 3)]
	[InlineData("-0.3 -1", -3, -10)]
	public void VelocityIsClampedPerAxisKeepingTheDirection(string axis, float x, float y) {
		Play("load 1 story", Fight, "frames 1", "set HEROBody Controll limitVelocity 10", "set HEROBody Controll speed 100", "axis " + axis, "frames 1");
		Assert.Equal(x, C<Rigidbody2D>("HEROBody").velocity.x, 3);
		Assert.Equal(y, C<Rigidbody2D>("HEROBody").velocity.y, 3);
	}

	[Fact]
	public void LevelWaitsForStartFight() {
		// Load runs Awake and Start but no frame, so the fight waits here.
		Play("load 1 story");
		Assert.Equal(1, Pref("numLvlPlayer"));
		Assert.Equal(2, C<MainConfig>("MainConfig").deathForWin);
		Assert.Null(GameObject.Find("Joystick"));
		Assert.False(C<Button>("releaseButton").enabled);
		Assert.False(C<Controll>("bot2Body").startFight);
		Run(Fight, "frames 1");
		Assert.NotNull(GameObject.Find("Joystick"));
		Assert.True(C<Button>("releaseButton").enabled);
		Assert.True(C<Controll>("bot2Body").startFight);
	}

	[Theory]
	[InlineData("3", "story", 0)]
	[InlineData("2", "story", 1)]
	[InlineData("2", "survival", 0)]
	[InlineData("3", "survival", 1)]
	public void NoadsIsResetAtStoryLevel3AndInSurvivalBeforeIt(string level, string mode, int noads) {
		Play("int noads 1", "string StoryLevel " + level, "load 1 " + mode);
		Assert.Equal(noads, Pref("noads"));
	}

	[Fact]
	public void StoryVictoryAdvancesTheLevelAndPays() {
		// Each bot death adds one to deathNum, and deathForWin is 2 here, so the frame after
		// should end the level.
		string log = Play("load 1 story", Fight, Kill("bot1"), Kill("bot2"), "frames 1");
		Assert.NotNull(GameObject.Find("victoryMainPrefab"));
		Assert.Null(GameObject.Find("Canvas"));
		Assert.Equal("2", PlayerPrefs.GetString("StoryLevel"));
		// 100 is StoryModeRes's amount.
		Assert.Equal(100, Pref("gold"));
		Assert.Equal("100", C<TextMesh>("GetResourcesPlayMode").text);
		Assert.Contains("ad 2 1", log);
		Assert.DoesNotContain("ResAds", log);
	}

	[Theory]
	[InlineData(true, 14, 15)]
	[InlineData(true, 15, 15)]
	[InlineData(false, 1, 0)]
	[InlineData(false, 0, 0)]
	public void MultiplayerResultsKeepWinCoefWithin0To15(bool win, int coef, int after) {
		// A loss kills HERO instead of bot1; outside story mode Stats sends the hero straight to
		// Defeat. MultiplayerModeRes pays 150 for a win, 30 otherwise.
		string log = Play("int winCoef " + coef, "load 1 multiplayer", Fight, Kill(win ? "bot1" : "HERO"), Kill("bot2"), "frames 1");
		Assert.Equal(after, Pref("winCoef"));
		Assert.Equal(win ? 150 : 30, Pref("gold"));
		Assert.Equal(win ? 1 : 0, Pref("wins"));
		Assert.Equal(win ? 0 : 1, Pref("lose"));
		Assert.InRange(Pref("rank"), win ? 9 : 0, win ? 21 : 0);
		Assert.Contains("ad ResAds", log);
	}

	[Theory]
	[InlineData(0, 2)]
	[InlineData(5, 5)]
	public void SurvivalDefeatPaysPerDeathAndKeepsTheBest(int best, int kept) {
		// Not story mode, so the hero's death calls Defeat, and 2 deaths × 20 gives 40 gold.
		Play("int SurvDeath " + best, "load 1 survival", Fight, Kill("bot1"), Kill("bot2"), "frames 1", Kill("HERO"));
		Assert.NotNull(GameObject.Find("defeatMainPrefab"));
		Assert.Equal(40, Pref("gold"));
		Assert.Equal(kept, Pref("SurvDeath"));
	}

	[Fact]
	public void PauseStopsTimeAndPlayResumes() {
		// press runs PauseStart through the listener Load attached, with no frame.
		Play("load 1 story", Fight, "frames 1", "press pause");
		Transform menu = GameObject.Find("pauseMenu").transform;
		Assert.Equal(0, Time.timeScale);
		Assert.Same(Camera.main.transform, menu.parent);
		Assert.Equal(0, menu.localPosition.y);
		Assert.Null(GameObject.Find("Canvas"));
		// click aims at b_play's current world position, so it follows the menu wherever
		// PauseStart moved it.
		Run("click b_play");
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(999, menu.localPosition.y);
		Assert.NotNull(GameObject.Find("Canvas"));
	}

	[Fact]
	public void EndScreenButtons() {
		// LoadLevel only logs here, so the end screen stays and each later button can still be
		// clicked.
		string log = Play("load 1 story", Fight, Kill("bot1"), Kill("bot2"), "frames 1", "click b_receive2", "click b_nextLevel", "click b_restart", "click b_exit");
		// The victory's 100 plus 200 expected from b_receive2.
		Assert.Equal(300, Pref("gold"));
		Assert.Contains("LoadLevel 2\nLoadLevel 1\nad 4 2001", log);
		Assert.Contains("LoadLevel MainMenu", log);
	}

	[Theory]
	[InlineData("chest", "ChestOpenInGame", "b_equip")]
	[InlineData("chest", "ChestOpenInGame", "b_destroyParent")]
	[InlineData("scroll", "ChestOpenScrollInGame", "b_destroyParent2")]
	public void ChestButtonsShowTheWaitingEndScreen(string bonus, string chest, string button) {
		// spawn copies the chest template at the camera; Find skips the inactive template, so the
		// click hits the copy's button.
		Play("int lastItem 7", "load 1 story " + bonus, Fight, Kill("bot1"), Kill("bot2"), "frames 1", "spawn " + chest);
		Assert.NotNull(GameObject.Find("Dialog"));
		Assert.Null(GameObject.Find("victoryMainPrefab"));
		Assert.Equal(100, Pref("gold"));
		Run("click " + button);
		Assert.Null(GameObject.Find(chest + "(Clone)"));
		Assert.NotNull(GameObject.Find("victoryMainPrefab"));
		Assert.Equal(button == "b_equip" ? "7" : "", PlayerPrefs.GetString("weapon"));
	}

	[Fact]
	public void WeaponOfferCloseOrTakeAWeaponBesideHero() {
		// The spawned copy gets Awake and Start in the frame the click runs, before Update sees
		// the press.
		Play("load 1 story", "spawn weaponOffer", "click b_notNeed");
		Assert.Null(GameObject.Find("weaponOffer(Clone)"));
		Assert.Null(GameObject.Find("weaponHere(Clone)"));
		string log = Run("spawn weaponOffer", "click b_receiveWeapon");
		Assert.Null(GameObject.Find("weaponOffer(Clone)"));
		Assert.Contains("ad 5 3001 reviveWeapon", log);
		Assert.Equal(4.5f, GameObject.Find("weaponHere(Clone)").transform.position.x);
	}

	[Theory]
	[InlineData("7", 6, 15)]
	[InlineData("22", 14, 23)]
	public void ReviveWeaponIndexRangeFollowsTheSceneNumber(string scene, int low, int high) {
		Play("load " + scene + " story");
		for(int i = 0; i < 50; i++)
			Run("call MainConfig MainConfig ReviveWEA");
		foreach(GameObject g in GameObject.all)
			if(g.name.StartsWith("weapon") && g.name.EndsWith(")") && g.name != "weaponHere(Clone)")
				Assert.InRange(int.Parse(g.name.Substring(6, g.name.Length - 13)), low, high);
	}

	[Fact]
	public void StoryDeathOffersReviveOnlyOnce() {
		// In story mode the first fatal hit opens the revive dialog and sets timeScale to 0.
		Play("load 1 story", Fight, Kill("HERO"));
		Assert.NotNull(GameObject.Find("reviveHero"));
		Assert.Equal(0, Time.timeScale);
		Run("click b_receiveRevive");
		Assert.Null(GameObject.Find("reviveHero"));
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(100, C<Stats>("HERO").hp);
		// reviveOffered is now true, so this death goes to Defeat.
		Run(Kill("HERO"));
		Assert.NotNull(GameObject.Find("defeatMainPrefab"));
	}

	[Fact]
	public void DecliningReviveEndsInOneStoryDefeat() {
		// The defeat marker must appear exactly once, and 20 gold matches StoryModeResDefeat.
		string log = Play("load 1 story", Fight, Kill("HERO"), "click b_notNeedRevive", Kill("HERO"));
		Assert.Null(GameObject.Find("reviveHero"));
		Assert.NotNull(GameObject.Find("defeatMainPrefab"));
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(20, Pref("gold"));
		Assert.Equal(2, log.Split("失败结算").Length);
	}

	[Fact]
	public void StatsReviveChanceAndRegeneration() {
		// Stats updates without startFight: 100 − 30 = 70, and 51 frames make 1.02 s, one tick of
		// 3, so 73.
		Play("int chanceRevive 100", "int regenHp 3", "load 1 multiplayer", "call HERO Stats DoDamage 30 0", "frames 51");
		Stats hero = C<Stats>("HERO");
		Assert.Equal(73, hero.hp);
		// chanceRevive 100 always revives, to maxHp 100, where regeneration stops.
		Run(Kill("HERO"), "frames 51");
		Assert.Equal(100, hero.hp);
		Assert.Null(GameObject.Find("defeatMainPrefab"));
	}

	[Fact]
	public void SurvivalCountsDeadBotsAndReplacesThemByPlayerZero() {
		// One bot death shows 1 in t_death, and the stub's immediate Destroy removes bot1's root.
		Play("load 1 survival", Fight, Kill("bot1"), "frames 1");
		MainConfig config = C<MainConfig>("MainConfig");
		Assert.Equal("1", C<TextMesh>("t_death").text);
		Assert.Null(GameObject.Find("bot1"));
		Assert.Same(config.players[0], config.players[1]);
	}

	[Fact]
	public void MoreGameAsksTheSdk() {
		Assert.Contains("ad MoreGame", Play("load 1 story", "press MoreGame"));
	}

	[Fact]
	public void StoreDeclinesAndGrantsNothing() {
		// The stub store declines unless UnityPurchasing.pays is set, and a restore reports true.
		string log = Play("load 1 story", "call IAP InAppManager BuyProductID gem500", "call IAP InAppManager RestorePurchases");
		Assert.Contains("gem500 failed: PaymentDeclined", log);
		Assert.Contains("RestorePurchases: True", log);
		Assert.Equal(0, Pref("gem"));
	}

	[Fact]
	public void PaidPurchasesGrantWhatTheirIdsName() {
		Play("load 1 story");
		// pays is static, so finally resets it for later tests.
		UnityPurchasing.pays = true;
		try
		{
			foreach(string id in new string[] { "coins15k", "coins50k", "coins200k", "gem120", "gem500", "gem1500", "gem5000", "gp_no_ads" })
				Run("call IAP InAppManager BuyProductID " + id);
		}
		finally
		{
			UnityPurchasing.pays = false;
		}
		// Sums of the ids: 15000 + 50000 + 200000 gold and 120 + 500 + 1500 + 5000 gems.
		Assert.Equal(265000, Pref("gold"));
		Assert.Equal(7120, Pref("gem"));
		Assert.Equal(1, Pref("noads"));
	}
}
