// Plays the Unity host's part: builds one fight scene as the scene file would hold it, runs Awake,
// Start and the frames, and reads one command a line from standard input (see README.md).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Host {

	/// <summary>
	/// MonoBehaviours that have already had Awake and Start; Load empties it with the scene, so
	/// each component is started once per load.
	/// </summary>
	static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
	/// <summary>
	/// Inactive root built by Load whose children are templates: they are never updated or found by
	/// name, and only the spawn command copies them into the scene.
	/// </summary>
	static GameObject prefabs;
	/// <summary>
	/// Buttons made since the last Load; each new one is placed 2 units further along x.
	/// </summary>
	static int buttons;

	/// <summary>
	/// Runs one command per input line until input ends; a failing command prints its message and
	/// the loop goes on. Reflective calls wrap exceptions in TargetInvocationException, so the
	/// inner message is shown when there is one.
	/// </summary>
	static void Main() {
		string line;
		while((line = Console.ReadLine()) != null)
		{
			try { Run(line); }
			catch(Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
		}
	}

	public static void Run(string line) {
		// Empty words are dropped, so doubled spaces are harmless and a blank line does nothing.
		string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if(a.Length == 0)
			return;
		switch(a[0])
		{
		case "string": PlayerPrefs.SetString(a[1], a[2]); break;
		case "int": PlayerPrefs.SetInt(a[1], int.Parse(a[2])); break;
		// The optional fourth word picks the bonus dialog; StartNew runs Awake and Start at once,
		// so the scene is ready before the first frame.
		case "load": Load(a[1], a[2], a.Length > 3 ? a[3] : ""); StartNew(); break;
		// A count of zero or less runs no frame.
		case "frames": for(int i = int.Parse(a[1]); i > 0; i--) Frame(); break;
		case "axis": Input.axes["Horizontal"] = float.Parse(a[1]); Input.axes["Vertical"] = float.Parse(a[2]); break;
		// "down" sets both held and pressed, anything else clears both; Frame clears the pressed
		// flag after one frame while held stays until the next mouse command.
		case "mouse": Input.mouseHeld[int.Parse(a[1])] = Input.mouseDown[int.Parse(a[1])] = a[2] == "down"; break;
		// Aims the mouse at the object's world position and presses the left button for exactly
		// one frame, which Frame then clears.
		case "click":
			Input.mousePosition = GameObject.Find(a[1]).transform.position;
			Input.mouseDown[0] = true;
			Frame();
			break;
		case "press":
			// Invokes the listeners directly, with no frame and no hit test; a disabled Button
			// ignores the press, and an inactive or missing object makes Find return null so the
			// command fails.
			Button b = GameObject.Find(a[1]).GetComponent<Button>();
			if(b.enabled)
				b.onClick.Invoke();
			break;
		case "spawn":
			// Every template with that name is copied at the main camera's position; a name
			// matching none copies nothing.
			foreach(Transform t in prefabs.transform)
				if(t.name == a[1])
					UnityEngine.Object.Instantiate(t.gameObject, Camera.main.transform.position, t.rotation);
			break;
		// Only "get prefs" is handled here, in key order; any other get falls to the reflective
		// branch below.
		case "get" when a[1] == "prefs":
			foreach(KeyValuePair<string, object> p in PlayerPrefs.saved)
				Console.WriteLine(p.Key + " = " + p.Value);
			break;
		default:
			// Reflective commands read "verb object component member values": a[2] is a
			// component's short type name, or GameObject for the object itself.
			GameObject g = GameObject.Find(a[1]);
			object o = a[2] == "GameObject" ? g : g.GetComponent(a[2]);
			Type type = o.GetType();
			// GetField sees only public fields, so set needs a public field, while get falls back
			// to a public property of that name.
			FieldInfo f = type.GetField(a[3]);
			if(a[0] == "set")
				f.SetValue(o, Value(a[4], f.FieldType));
			else if(a[0] == "get")
				Console.WriteLine(f != null ? f.GetValue(o) : type.GetProperty(a[3]).GetValue(o));
			else
			{
				// Any other verb calls a public method by name with one word per parameter; "call
				// HERO Stats DoDamage 500 0" passes 500f and 0f.
				MethodInfo method = type.GetMethod(a[3]);
				ParameterInfo[] ps = method.GetParameters();
				object[] args = new object[ps.Length];
				for(int i = 0; i < ps.Length; i++)
					args[i] = Value(a[4 + i], ps[i].ParameterType);
				method.Invoke(o, args);
			}
			break;
		}
	}

	static object Value(string s, Type type) {
		// A GameObject argument is found by name among active objects; any other type goes through
		// Convert.ChangeType, such as "true" to bool.
		if(type == typeof(GameObject))
			return GameObject.Find(s);
		return Convert.ChangeType(s, type);
	}

	// Components that are new since the last frame get Awake, then Start.
	static void StartNew() {
		// All new components are gathered before any call, so each gets Awake before any gets
		// Start; objects made during these calls wait for the next StartNew.
		List<MonoBehaviour> fresh = new List<MonoBehaviour>();
		foreach(MonoBehaviour m in Live())
			if(started.Add(m))
				fresh.Add(m);
		foreach(MonoBehaviour m in fresh)
			Call(m, "Awake");
		foreach(MonoBehaviour m in fresh)
			Call(m, "Start");
	}

	static void Frame() {
		StartNew();
		// Each frame is one fixed step: 0.02 s at normal speed and 0 while paused.
		Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
		// FixedUpdate is skipped while paused, but Update runs every frame.
		if(Time.timeScale > 0)
			foreach(MonoBehaviour m in Live())
				Call(m, "FixedUpdate");
		foreach(MonoBehaviour m in Live())
			Call(m, "Update");
		// A press lasts one frame: GetMouseButtonDown is true only in the frame after a mouse or
		// click command.
		Array.Clear(Input.mouseDown);
	}

	static List<MonoBehaviour> Live() {
		List<MonoBehaviour> live = new List<MonoBehaviour>();
		// Only objects active in the hierarchy count, so nothing under prefabs or an inactive
		// dialog is called.
		foreach(GameObject g in GameObject.all.ToArray())
			if(g.active)
				live.AddRange(g.GetComponents<MonoBehaviour>());
		return live;
	}

	static void Call(MonoBehaviour m, string method) {
		MethodInfo info = m.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		// Checked at call time, so a component destroyed or disabled earlier in the same pass is
		// skipped; private methods are found too, as Unity calls private message methods.
		if(info != null && m && m.enabled && m.gameObject.active)
			info.Invoke(m, null);
	}

	static GameObject Make(string name, GameObject parent, params Type[] types) {
		// The constructor adds the object to GameObject.all at once.
		GameObject g = new GameObject(name);
		if(parent)
			g.transform.parent = parent.transform;
		foreach(Type t in types)
			g.AddComponent(t);
		return g;
	}

	// Buttons are tagged "Button" and lie apart, so that a click on one hits it alone.
	static GameObject Buttons(GameObject parent, params string[] names) {
		foreach(string name in names)
		{
			GameObject b = Make(name, parent, typeof(Collider2D));
			b.tag = "Button";
			// Positions are local: the first button since Load sits at (0, 50, 0) from its parent,
			// the next at (2, 50, 0).
			b.transform.localPosition = new Vector3(buttons++ * 2, 50, 0);
		}
		return parent;
	}

	static Sprite[] Sprites(string part) {
		// Names follow part and index, such as body0, body1, body2, so the chosen skin can be read
		// back.
		Sprite[] s = new Sprite[3];
		for(int i = 0; i < 3; i++)
			s[i] = new Sprite { name = part + i };		// blank art
		return s;
	}

	static GameObject Weapon(string name, GameObject parent) {
		return Make(name, parent, typeof(WeaponMain), typeof(DistanceJoint2D), typeof(Rigidbody2D));
	}

	/// <summary>
	/// A fighter is a root carrying Stats at 100 hp, a Body child carrying Controll with a hidden
	/// bashEffect, and FOOT, HAND and HEAD parts each with a lower-case child holding a
	/// SpriteRenderer.
	/// </summary>
	static Controll Fighter(string name, bool bot) {
		GameObject root = Make(name, null, typeof(Stats));
		root.GetComponent<Stats>().hp = root.GetComponent<Stats>().maxHp = 100;
		Controll c = (Controll)Make(name + "Body", root, typeof(Rigidbody2D), typeof(SpriteRenderer)).AddComponent(typeof(Controll));
		c.bot = bot;
		c.speed = 10;
		Make("bashEffect", c.gameObject).active = false;
		foreach(string part in new string[] { "FOOT", "HAND", "HEAD" })
			Make(part.ToLower(), Make(part, root), typeof(SpriteRenderer));
		return c;
	}

	static GameObject EndScreen(string name) {
		// End screens are inactive templates under prefabs, so their buttons are not found by name
		// until an active copy exists.
		GameObject g = Make(name, prefabs, typeof(victoryMainPrefab));
		g.GetComponent<victoryMainPrefab>().resurces = Make("GetResourcesPlayMode", g, typeof(GetResources), typeof(TextMesh));
		return Buttons(g, "b_exit", "b_nextLevel", "b_restart", "b_receive2");
	}

	static void Load(string scene, string mode, string bonus) {
		// Clears what the last load left; PlayerPrefs survive, as between Unity scenes.
		GameObject.all.Clear();
		started.Clear();
		buttons = 0;
		Time.timeScale = 1;
		Input.axes.Clear();
		// Application.loadedLevel parses this name as an integer, so reading it needs a numeric
		// scene name.
		Application.loadedLevelName = scene;
		prefabs = Make("prefabs", null);		// not in the scene: what lies under it is only copied
		prefabs.active = false;

		// Made first, so Camera.main, which takes the first active camera, finds it.
		Make("Camera", null, typeof(Camera), typeof(TUTORIAL2));
		SkinCollector skins = Make("_SkinCollector", null, typeof(SkinCollector)).GetComponent<SkinCollector>();
		skins.body = Sprites("body");
		skins.leg = Sprites("leg");
		skins.hand = Sprites("hand");
		skins.head = Sprites("head");
		// Bonus hp per skin index; the tests expect SetSkin 1 to raise a 100 hp fighter to 110.
		skins.hpBonus = new int[] { 0, 10, 20 };
		WeaponCollector collector = Make("_WeaponCollector", null, typeof(WeaponCollector)).GetComponent<WeaponCollector>();
		// Templates weapon0 to weapon23, so a copy's index can be read from its name.
		collector.Weapons = new GameObject[24];
		for(int i = 0; i < 24; i++)
			collector.Weapons[i] = Weapon("weapon" + i, prefabs);
		Make("weaponHere", null);

		Controll hero = Fighter("HERO", false);
		// The hero's weapon is a separate top-level object, linked both ways through
		// WeaponMain.player and Controll.weapon.
		GameObject weapon = Weapon("weapon", null);
		weapon.GetComponent<WeaponMain>().player = hero.gameObject;
		hero.weapon = weapon;
		GameObject revive = Make("reviveHero", null);
		revive.active = false;
		Buttons(Make("panel", revive), "b_receiveRevive", "b_notNeedRevive");
		// Stats sits on the root above the body that carries Controll.
		hero.transform.parent.GetComponent<Stats>().reviveHero = revive;

		MainConfig config = Make("MainConfig", null, typeof(MainConfig)).GetComponent<MainConfig>();
		// Any other mode word leaves all three flags false.
		config.StoryMode = mode == "story";
		config.multiplayerMode = mode == "multiplayer";
		config.survival = mode == "survival";
		if(config.survival)
			config.deathForWin = 100;
		// players holds the body objects that carry Controll, not the roots with Stats.
		config.players = new GameObject[] { hero.gameObject, Fighter("bot1", true).gameObject, Fighter("bot2", true).gameObject };
		config.victoryMainPrefab = EndScreen("victory");
		config.defeatMainPrefab = EndScreen("defeat");
		// With a bonus the inactive Dialog replaces the victory screen and keeps it in
		// endLevelPref: "chest" gives NewWeaponBonus, any other word NewWeaponBonusScroll.
		if(bonus != "")
		{
			GameObject dialog = Make("Dialog", null);
			dialog.active = false;
			if(bonus == "chest")
				dialog.AddComponent<NewWeaponBonus>().endLevelPref = config.victoryMainPrefab;
			else
				dialog.AddComponent<NewWeaponBonusScroll>().endLevelPref = config.victoryMainPrefab;
			config.victoryMainPrefab = dialog;
		}
		Buttons(Make("ChestOpenInGame", prefabs), "b_equip", "b_destroyParent");
		Buttons(Make("ChestOpenScrollInGame", prefabs), "b_destroyParent2");
		Buttons(Make("panel", Make("weaponOffer", prefabs)), "b_notNeed", "b_receiveWeapon");

		GameObject canvas = Make("Canvas", null);
		Make("Joystick", canvas);
		Make("t_death", canvas, typeof(TextMesh));
		foreach(string name in new string[] { "releaseButton", "ButtonReleaseWeap" })
			Make(name, canvas, typeof(Button)).GetComponent<Button>().onClick.AddListener(hero.ReleaseWeapon);
		Make("pause", canvas, typeof(Button)).GetComponent<Button>().onClick.AddListener(config.PauseStart);
		Make("MoreGame", canvas, typeof(Button), typeof(MoreGame));
		// Buttons returns the panel, so this lifts the menu and its buttons 999 units, away from
		// clicks near the fight.
		Buttons(Make("pauseMenu", null), "b_play", "b_exit").transform.localPosition = Vector3.up * 999;
		Make("IAP", null, typeof(IAP.InAppManager));
	}
}
