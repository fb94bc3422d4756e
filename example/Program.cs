// The host program: it plays Unity's part for the scripts in src/ on the stand-in engine in stubs/.
// It builds the scenes and prefabs in code, with no art, reads commands one a line (tap NAME, tap,
// back, wait SECONDS, look NAME) and runs the frames.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program {
	/// <summary>
	/// One frame is a sixtieth of a second, and wait turns seconds into whole frames by rounding:
	/// wait 0.5 runs 30 frames, and wait 0.01 runs one because 0.6 rounds up.
	/// </summary>
	const float FrameTime = 1f / 60;

	/// <summary>
	/// A static constructor runs once, before Main or the first call to Start or Do, so the scenes
	/// and prefabs are registered once per process. The order of the AddScene calls gives the build
	/// indices: 0 for the menu, 1 for the selector and 2 for the game.
	/// </summary>
	static Program () {
		Engine.AddScene ("MenuScene", BuildMenu);
		Engine.AddScene ("LevelScene", BuildLevelSelector);
		Engine.AddScene ("MainScene", BuildGame);
		// Every level has the same placeholder layout: a star on the way up, a hurdle further up
		// and the goal below it.
		string[] tags = { "Reward_Star", "Hurdle", "GameComplete" };
		// These are offsets from the prefab's root at the origin: the star at (1.25, 2.5), the
		// hurdle at (2.5, 5) and the goal at (2.5, 0).
		float[] x = { 1.25f, 2.5f, 2.5f }, y = { 2.5f, 5, 0 };
		for (int theme = 1; theme <= 3; theme++)
			for (int level = 1; level <= 9; level++) {
				GameObject prefab = Make ("LevelTheme_" + theme + "_" + level, null, 0, 0);
				for (int i = 0; i < 3; i++) {
					GameObject thing = Make (tags [i], prefab, x [i], y [i]);
					thing.tag = tags [i];
					// They are triggers, so touching any other collider gives both sides
					// OnTriggerEnter2D rather than a collision.
					thing.AddComponent<Collider2D> ().isTrigger = true;
				}
				// The prefab's name doubles as its Resources path, and AddPrefab takes the prefab
				// and its three children back out of the scene.
				Engine.AddPrefab (prefab.name, prefab);
			}
	}

	static void Main () {
		Console.WriteLine (Start ());
		string line;
		while (!Engine.quit && (line = Console.ReadLine ()) != null)
			Console.WriteLine (Do (line));
	}

	public static string Start () {
		Engine.Load ("MenuScene");
		Engine.Frame (FrameTime);
		return Status ();
	}

	public static string Do (string command) {
		// Only the first space splits, so look Main Camera gives the verb look and the name Main
		// Camera, and a bare verb gives a null name.
		string[] words = command.Trim ().Split (' ', 2);
		string verb = words [0], name = words.ElementAtOrDefault (1)?.Trim ();
		if (verb == "tap") {
			// GameObject.Find sees only active objects, so a hidden button is reported rather than
			// tapped.
			GameObject target = name == null ? null : GameObject.Find (name);
			if (name != null && target == null)
				return "no active object " + name;
			// A tap alone falls on the bottom left corner, where no button is.
			Engine.Tap (target == null ? new Vector3 () : Camera.main.WorldToScreenPoint (target.transform.position));
			Engine.Frame (FrameTime);
		}
		else if (verb == "back") {
			Engine.Press (KeyCode.Escape);
			Engine.Frame (FrameTime);
		}
		else if (verb == "wait" && float.TryParse (name, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
			for (int i = (int)Math.Round (seconds / FrameTime); i > 0 && !Engine.quit; i--)
				Engine.Frame (FrameTime);
		else if (verb == "look") {
			// Unlike tap, look searches every object, inactive ones too, and runs no frame.
			GameObject target = Engine.objects.Find (o => o.name == name);
			return target == null ? "no object " + name : name + " at " + target.transform.position + (target.activeInHierarchy ? " active" : " inactive");
		}
		else
			return "commands: tap NAME, tap, back, wait SECONDS, look NAME";
		return Status ();
	}

	/// <summary>
	/// Gives the scene's name, then each active TextMesh as name="text" in scene order, for
	/// instance LevelScene LevelCleared="0/5".
	/// </summary>
	static string Status () => Application.loadedLevelName + string.Concat (Engine.objects.Where (o => o.activeInHierarchy)
		.Select (o => o.GetComponent<TextMesh> ()).Where (t => t != null).Select (t => " " + t.name + "=\"" + t.text + "\""));

	static GameObject Make (string name, GameObject parent, float x, float y) {
		GameObject made = new GameObject (name);
		// x and y are offsets from the parent's position, and the sum is stored as a world
		// position.
		made.transform.position = (parent == null ? new Vector3 () : parent.transform.position) + new Vector3 (x, y, 0);
		made.transform.parent = parent?.transform;
		return made;
	}

	static GameObject Button (string name, GameObject parent, float x, float y, bool active = true) {
		GameObject button = Make (name, parent, x, y);
		// A default box is one unit square, so a tap hits the button within half a unit of its
		// centre.
		button.AddComponent<BoxCollider> ();
		button.SetActive (active);
		return button;
	}

	static TextMesh Text (string name, GameObject parent, float x, float y, string text = "") {
		TextMesh mesh = Make (name, parent, x, y).AddComponent<TextMesh> ();
		mesh.text = text;
		return mesh;
	}

	// What every scene has: the main camera, the manager and the click sound.
	static ThisGameManager Manager (out GameObject camera) {
		camera = Make ("Main Camera", null, 0, 0);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera> ();
		Make ("ButtonClick", null, 0, 0).AddComponent<AudioSource> ();
		return Make ("ThisGameManager", null, 0, 0).AddComponent<ThisGameManager> ();
	}

	static void BuildMenu () {
		ThisGameManager manager = Manager (out GameObject camera);
		manager.gameObject.AddComponent<AudioSource> ();
		Make ("MenuController", null, 0, 0).AddComponent<MenuController> ().cam = camera.GetComponent<Camera> ();
		Button ("PlayButtonMenu", null, 0, 0.5f);
		Button ("RateButton", null, -2, -1.5f);
		manager.soundOnButton = Button ("SoundOnButton", null, 2, -1.5f, false);
		manager.soundOffButton = Button ("SoundOffButton", null, 2, -1.5f, false);
	}

	// Three pages of nine levels; ThisGameManager slides LevelSelector to bring a page to the centre.
	static void BuildLevelSelector () {
		Manager (out _);
		Make ("LevelSelectorManager", null, 0, 0).AddComponent<LevelSelectorManager> ();
		GameObject selector = Make ("LevelSelector", null, 0, 0);
		// Each level button sits in a three by three grid about its page's x. For theme 2 level 5,
		// x is 6.5 + 1 × 1.5 − 1.5 = 6.5 and y is 1.5 − 4 / 3 = 0.5, where the integer division
		// gives the row.
		float[] pages = { 0, 6.5f, 13.48f };
		for (int theme = 1; theme <= 3; theme++) {
			Button ("Theme_" + theme, null, 2 * theme - 4, -2);
			for (int level = 1; level <= 9; level++) {
				GameObject button = Button ("LevelTheme_" + theme + "_" + level, selector, pages [theme - 1] + (level - 1) % 3 * 1.5f - 1.5f, 1.5f - (level - 1) / 3);
				// The button's collider starts off and its number and cleared text start hidden,
				// so the level cannot be tapped and shows only its lock until something turns them
				// on.
				button.GetComponent<BoxCollider> ().enabled = false;
				Make ("LevelNumber", button, 0, 0).SetActive (false);
				Text ("LevelCleared", button, 0, -0.3f).gameObject.SetActive (false);
				Make ("lock", button, 0, 0);
			}
		}
	}

	// The screen rides on the camera; its tiles wait above and below it until the manager brings them in.
	static void BuildGame () {
		ThisGameManager manager = Manager (out GameObject camera);
		camera.AddComponent<CameraMove> ();
		manager.gameObject.AddComponent<AudioSource> ();
		// It is a child of the camera, so it moves with the camera.
		manager.pauseButton = Button ("PauseButton", camera, 3.5f, 2);
		manager.upperTile = Make ("MenuTopTile", camera, 0, 5.4f);
		// One object serves as both the bottom tile and the button container.
		manager.bottomTile = manager.buttonContainer = Make ("MenuBottomTile", camera, 0, -8.6f);
		foreach (GameObject sprite in new [] { manager.pauseButton, manager.upperTile, manager.bottomTile })
			sprite.AddComponent<SpriteRenderer> ();
		Text ("MenuTitle", manager.upperTile, 0, 0.3f);
		Text ("CurrentScore", manager.upperTile, 0, -0.3f);
		manager.playButton = Button ("PlayButton", manager.bottomTile, -3, 0);
		Button ("ReplayButton", manager.bottomTile, -1.8f, 0);
		Button ("QuitButton", manager.bottomTile, -0.6f, 0);
		manager.playNextButton = Button ("PlayNextButton", manager.bottomTile, 0.6f, 0);
		manager.soundOnButton = Button ("SoundOnButton", manager.bottomTile, 2, 0, false);
		manager.soundOffButton = Button ("SoundOffButton", manager.bottomTile, 2, 0, false);
		manager.scoreText = Text ("scoreText", camera, -3, 2);
		manager.starText = Text ("starText", camera, -2, 2);
		// There is one colour per theme, indexed from zero, so theme 2 uses the second.
		manager.themeColors = new [] { new Color (1, 0.5f, 0), new Color (0, 0.6f, 1), new Color (0.6f, 0, 1) };

		GameObject player = Make ("Player", null, 0, 0);
		player.tag = "Player";
		Player flyer = player.AddComponent<Player> ();
		player.AddComponent<AudioSource> ();
		// The player's collider is plain, so its contacts with the level's triggers and the
		// sparkle give trigger messages.
		player.AddComponent<Collider2D> ();
		flyer.startMessage = Text ("StartMessage", camera, 0, -1, "Tap to start").gameObject;
		flyer.playerObject = Make ("Character", player, 0, 0);
		Make ("Wings", flyer.playerObject, 0, 0);
		Animation animation = flyer.playerObject.AddComponent<Animation> ();
		animation.AddClip (new AnimationClip (), "characterRotate");
		animation.AddClip (new AnimationClip (), "characterRotateDown");

		flyer.starAnimation = Make ("StarAnimation", null, 0, 0);
		GameObject sparkle = Make ("Sparkle", flyer.starAnimation, 0, 0);
		sparkle.AddComponent<StarMove> ();
		sparkle.AddComponent<AudioSource> ();
		sparkle.AddComponent<Collider2D> ().isTrigger = true;
		// It is registered after its child is built, so Resources.Load serves the whole star
		// feedback with its sparkle, and the original leaves the scene.
		Engine.AddPrefab ("StarAnimation", flyer.starAnimation);
	}
}
