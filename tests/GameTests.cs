/*
 * xUnit tests that drive the example host through its text commands and check the status lines it
 * returns, the objects in Engine.objects, PlayerPrefs and the captured console. Each test gets a
 * new instance whose constructor zeroes a private static counter in ThisGameManager, sends Console
 * to a StringWriter and opens the menu. Go feeds commands to Program.Do in order and keeps the
 * last status. Play unlocks a level, restarts, and walks through the menu, selector and theme page
 * into it. The engine's scene and static fields such as ThisGameManager.gameState carry over from
 * one command to the next, so each test's steps depend on their order.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Each test plays through the example's scenes and commands from a fresh start with clean PlayerPrefs.
public class GameTests {
	/// <summary>
	/// This is a run that ends at the goal. The first tap starts the run, and at 1.25 units a
	/// second across and 2.5 up, as EachTapFlipsTheFlight measures, one second reaches the star at
	/// (1.25, 2.5). The second tap turns the flight down, and one more second ends at (2.5, 0); the
	/// last three seconds give the end screen time to come in.
	/// </summary>
	static readonly string[] Flight = { "tap", "wait 1", "tap", "wait 3" };
	readonly StringWriter console = new StringWriter ();

	public GameTests () {
		PlayerPrefs.DeleteAll ();
		// failCount is static and outlives a test, so zeroing it starts afresh the failure count
		// that HurdleEndsTheRun checks.
		typeof (ThisGameManager).GetField ("failCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue (null, 0);
		Console.SetOut (console);
		Program.Start ();
	}

	/// <summary>
	/// ToList runs every command, in order, before Last picks the status of the final one.
	/// </summary>
	static string Go (params string[] commands) => commands.Select (Program.Do).ToList ().Last ();
	/// <summary>
	/// Searches every object, active or not, and throws when no object has the name.
	/// </summary>
	static T Get<T> (string name) where T : Component => Engine.objects.Find (o => o.name == name).GetComponent<T> ();
	static bool Shown (string name) => GameObject.Find (name) != null;
	/// <summary>
	/// Counts the whole console lines equal to line, over everything written since the constructor.
	/// </summary>
	int Said (string line) => console.ToString ().Split (Environment.NewLine).Count (l => l == line);

	// Starts the program again and opens the level through the menu and the selector.
	static string Play (int theme, int level) {
		PlayerPrefs.SetInt ("LevelTheme_" + theme + "_" + level, 1);
		Program.Start ();
		// Two seconds after PlayButtonMenu cover its punch and the scene load, as
		// PlayButtonMenuOpensTheSelectorAfterItsPunch times them.
		return Go ("tap PlayButtonMenu", "wait 2", "tap Theme_" + theme, "tap LevelTheme_" + theme + "_" + level, "wait 2");
	}

	[Fact]
	public void MenuStartsWithMusicOnUnlessSwitchedOff () {
		Assert.Equal (1, PlayerPrefs.GetInt ("isMusicOn"));
		Assert.True (Get<AudioSource> ("ThisGameManager").isPlaying);
		Assert.True (Shown ("SoundOnButton") && !Shown ("SoundOffButton"));
		PlayerPrefs.SetInt ("isMusicOn", 0);
		Program.Start ();
		Assert.False (Get<AudioSource> ("ThisGameManager").isPlaying);
		Assert.True (Shown ("SoundOffButton") && !Shown ("SoundOnButton"));
	}

	[Fact]
	public void PlayButtonMenuOpensTheSelectorAfterItsPunch () {
		Assert.StartsWith ("MenuScene", Go ("tap PlayButtonMenu", "wait 1"));
		// Only level 1_1, which the selector unlocks by itself, shows a LevelCleared text, so the
		// status lists just one.
		Assert.Equal ("LevelScene LevelCleared=\"0/5\"", Go ("wait 1"));
	}

	[Fact]
	public void RateButtonOpensTheStore () {
		Go ("tap RateButton");
		Assert.Equal (1, Said ("OpenURL market://details?id=com.example.spikes_dash_one"));
	}

	[Fact]
	public void MenuControllerPrintsWhatATapHits () {
		Go ("tap RateButton", "tap");
		Assert.Equal (2, Said ("RateButton"));
	}

	[Fact]
	public void SoundButtonsSwitchTheMusic () {
		Go ("tap SoundOnButton");
		Assert.Equal (0, PlayerPrefs.GetInt ("isMusicOn"));
		Assert.True (Shown ("SoundOffButton") && !Shown ("SoundOnButton"));
		Assert.False (Get<AudioSource> ("ThisGameManager").isPlaying);
		Go ("tap SoundOffButton");
		Assert.Equal (1, PlayerPrefs.GetInt ("isMusicOn"));
		Assert.True (Shown ("SoundOnButton") && !Shown ("SoundOffButton"));
		Assert.True (Get<AudioSource> ("ThisGameManager").isPlaying);
	}

	[Fact]
	public void SelectorShowsClearedLevelsAndKeepsLockedOnesShut () {
		PlayerPrefs.SetInt ("LevelTheme_1_2", 1);
		PlayerPrefs.SetInt ("LevelThemeStars_1_2", 3);
		Go ("tap PlayButtonMenu", "wait 2");
		Transform cleared = GameObject.Find ("LevelTheme_1_2").transform, locked = GameObject.Find ("LevelTheme_1_3").transform;
		Assert.True (Shown ("LevelTheme_1_1") && PlayerPrefs.GetInt ("LevelTheme_1_1") == 1);
		Assert.Equal ("3/5", cleared.FindChild ("LevelCleared").GetComponent<TextMesh> ().text);
		Assert.True (cleared.FindChild ("LevelNumber").gameObject.activeSelf && !cleared.FindChild ("lock").gameObject.activeSelf);
		Assert.Equal ("0/5", locked.FindChild ("LevelCleared").GetComponent<TextMesh> ().text);
		Assert.True (locked.FindChild ("lock").gameObject.activeSelf);
		// The locked level's collider stays off, so the tap hits nothing and the selector stays
		// open.
		Assert.StartsWith ("LevelScene", Go ("tap LevelTheme_1_3", "wait 2"));
		Assert.Contains ("scoreText=\"Level 2\"", Go ("tap LevelTheme_1_2", "wait 2"));
	}

	[Fact]
	public void ThemeButtonsSlideTheSelector () {
		Go ("tap PlayButtonMenu", "wait 2");
		// Theme 2's page sits 6.5 to the right, so bringing it to the centre moves the selector to
		// -6.5.
		Assert.Equal ("LevelSelector at (-6.50, 0.00, 0.00) active", Go ("tap Theme_2", "look LevelSelector"));
		Assert.Equal ("LevelSelector at (-13.48, 0.00, 0.00) active", Go ("tap Theme_3", "look LevelSelector"));
		Assert.Equal ("LevelSelector at (0.00, 0.00, 0.00) active", Go ("tap Theme_1", "look LevelSelector"));
	}

	[Fact]
	public void ChosenLevelOpensInItsThemeColour () {
		Assert.Contains ("scoreText=\"Level 4\"", Play (2, 4));
		Assert.True (Shown ("LevelTheme_2_4(Clone)"));
		Color colour = GameObject.Find ("ThisGameManager").GetComponent<ThisGameManager> ().themeColors [1];
		foreach (string name in new [] { "MenuTopTile", "MenuBottomTile", "PauseButton" })
			Assert.Equal (colour, Get<SpriteRenderer> (name).color);
	}

	[Fact]
	public void FirstTapStartsTheRun () {
		Play (1, 1);
		// Before the first tap nothing moves.
		Assert.Equal ("Player at (0.00, 0.00, 0.00) active", Go ("wait 1", "look Player"));
		Assert.Equal (ThisGameManager.GAMESTATE.INIT, ThisGameManager.gameState);
		Assert.DoesNotContain ("StartMessage", Go ("tap"));
		Assert.Equal (ThisGameManager.GAMESTATE.PLAYING, ThisGameManager.gameState);
	}

	[Fact]
	public void EachTapFlipsTheFlight () {
		PlayerPrefs.SetInt ("isMusicOn", 0);
		Play (1, 1);
		Animation animation = Get<Animation> ("Character");
		Go ("tap");
		Assert.False (Get<AudioSource> ("Player").isPlaying);
		Assert.Equal ("characterRotateDown", animation.clip.name);
		Vector3 start = GameObject.Find ("Player").transform.position;
		Go ("wait 0.5");
		Vector3 moved = GameObject.Find ("Player").transform.position - start;
		// Half a second is 30 frames, giving 0.625 across and 1.25 up.
		Assert.Equal (0.625f, moved.x, 3);
		Assert.Equal (1.25f, moved.y, 3);
		PlayerPrefs.SetInt ("isMusicOn", 1);
		Go ("tap");
		Assert.True (Get<AudioSource> ("Player").isPlaying && animation.isPlaying);
		Assert.Equal ("characterRotate", animation.clip.name);
		start = GameObject.Find ("Player").transform.position;
		Go ("wait 0.5");
		Assert.Equal (-1.25f, (GameObject.Find ("Player").transform.position - start).y, 3);
	}

	[Fact]
	public void CameraMovesOnlyWhilePlaying () {
		Play (1, 1);
		Assert.Equal ("Main Camera at (0.00, 0.00, 0.00) active", Go ("wait 1", "look Main Camera"));
		// A second of flight moves the camera; back then pauses, and the camera must hold still.
		Go ("tap", "wait 1", "back");
		string paused = Go ("look Main Camera");
		Assert.NotEqual ("Main Camera at (0.00, 0.00, 0.00) active", paused);
		Assert.Equal (paused, Go ("wait 1", "look Main Camera"));
	}

	[Fact]
	public void StarScoresAndLeavesAFeedbackThatRemovesItself () {
		Play (1, 1);
		Vector3 star = GameObject.Find ("Reward_Star").transform.position;
		Go ("tap");
		// wait 0.01 is one frame, so the loop stops on the frame the star goes, while its feedback
		// is still there; 60 frames bound the search.
		for (int frame = 0; frame < 60 && Shown ("Reward_Star"); frame++)
			Go ("wait 0.01");
		GameObject feedback = GameObject.Find ("StarAnimation(Clone)");
		Assert.Equal (star.ToString (), feedback.transform.position.ToString ());
		// One star is worth 10 points.
		Assert.Equal ((10, 1), (ThisGameManager.score, ThisGameManager.numberOfStars));
		// One more frame updates the star count and removes the feedback, whose sparkle sound was
		// set playing.
		Assert.Contains ("starText=\"1\"", Go ("wait 0.01"));
		Assert.True (feedback.transform.GetChild (0).GetComponent<AudioSource> ().isPlaying);
		Assert.False (Shown ("StarAnimation(Clone)"));
	}

	[Fact]
	public void HurdleEndsTheRunAndEveryFourthFailureShowsTheInterstitial () {
		Play (1, 1);
		// Flying up without a second tap reaches the hurdle at (2.5, 5) after two seconds.
		Assert.Contains ("MenuTitle=\"Try Again\" CurrentScore=\"Stars  1\"", Go ("tap", "wait 3"));
		Assert.Equal (0, Get<AudioSource> ("ThisGameManager").volume);
		Assert.False (Shown ("PauseButton") || Shown ("PlayButton") || Shown ("PlayNextButton"));
		Assert.Equal ("banner shown", console.ToString ().Split (Environment.NewLine).Last (l => l.StartsWith ("banner")));
		int banners = Said ("banner destroyed"), interstitials = Said ("interstitial destroyed");
		// Said counts over the whole test, so a count of one at both the fourth and the fifth
		// failure means only the fourth showed an interstitial.
		for (int failures = 2; failures <= 5; failures++) {
			Go ("tap ReplayButton", "tap", "wait 3");
			Assert.Equal (failures < 4 ? 0 : 1, Said ("interstitial shown"));
		}
		// Each replay releases the old scene's ads.
		Assert.Equal ((banners + 4, interstitials + 4), (Said ("banner destroyed"), Said ("interstitial destroyed")));
	}

	[Fact]
	public void GoalClearsTheLevelAndUnlocksTheNext () {
		Play (1, 1);
		Go ("tap", "wait 1", "tap", "wait 1");
		Assert.Equal (1, PlayerPrefs.GetInt ("LevelTheme_1_2"));
		Assert.Equal (1, PlayerPrefs.GetInt ("LevelThemeStars_1_1"));
		// A tenth of a second after the goal, the end screen has not yet come in.
		Assert.DoesNotContain ("Level Completed", Go ("wait 0.1"));
		Assert.Contains ("MenuTitle=\"Level Completed\" CurrentScore=\"Stars  1\"", Go ("wait 2"));
		Assert.True (Shown ("PlayNextButton"));
		Play (3, 9);
		Assert.Contains ("Game Completed! The End", Go (Flight));
		// Theme 3 level 9 is the last level, so nothing beyond it is unlocked.
		Assert.Equal (0, PlayerPrefs.GetInt ("LevelTheme_4_1"));
	}

	// Clearing level 9 opens the next theme, and theme 3 unlocks its own next level.
	[Fact]
	public void ClearingUnlocksAcrossThemesAndInTheLastTheme () {
		Play (1, 9);
		Go (Flight);
		Play (3, 1);
		Go (Flight);
		// Quitting back to the selector shows the new unlocks.
		Go ("tap QuitButton", "wait 0.1");
		foreach (string level in new [] { "LevelTheme_2_1", "LevelTheme_3_2" }) {
			Assert.False (GameObject.Find (level).transform.FindChild ("lock").gameObject.activeSelf);
			Assert.True (Get<BoxCollider> (level).enabled);
		}
	}

	[Fact]
	public void PauseShowsStarsAndPlayNextOnlyWhenUnlocked () {
		Play (1, 1);
		Assert.Contains ("MenuTitle=\"Paused\" CurrentScore=\"Stars  0\"", Go ("tap", "tap PauseButton", "wait 2"));
		Assert.Equal (0, Get<AudioSource> ("ThisGameManager").volume);
		Assert.Equal (1, Said ("banner shown"));
		Assert.False (Shown ("PlayNextButton"));
		PlayerPrefs.SetInt ("LevelTheme_1_2", 1);
		// The next level is unlocked while paused; resuming and then pausing again with back shows
		// PlayNextButton.
		Go ("tap PlayButton", "wait 2", "back");
		Assert.Equal (ThisGameManager.GAMESTATE.PAUSED, ThisGameManager.gameState);
		Assert.True (Shown ("PlayNextButton"));
	}

	[Fact]
	public void PlayButtonResumesAfterTheTilesMoveBackWithMusicAndNoBanner () {
		Play (1, 1);
		Go ("tap", "back", "wait 2", "tap PlayButton", "wait 1");
		// One second after PlayButton the tiles are still moving back and the game stays paused;
		// half a second more resumes it.
		Assert.Equal (ThisGameManager.GAMESTATE.PAUSED, ThisGameManager.gameState);
		Assert.False (Shown ("PauseButton"));
		Go ("wait 0.5");
		Assert.Equal (ThisGameManager.GAMESTATE.PLAYING, ThisGameManager.gameState);
		Assert.True (Shown ("PauseButton"));
		Assert.Equal (0.8f, Get<AudioSource> ("ThisGameManager").volume);
		Assert.Equal ("banner hidden", console.ToString ().Split (Environment.NewLine).Last (l => l.StartsWith ("banner")));
		Assert.Equal (5.4f, GameObject.Find ("MenuTopTile").transform.position.y, 3);
	}

	[Fact]
	public void ReplayAndQuitButtons () {
		Play (1, 3);
		Go ("tap", "wait 3");
		Assert.Contains ("scoreText=\"Level 3\" starText=\"0\" StartMessage", Go ("tap ReplayButton", "wait 0.1"));
		Assert.True (Shown ("Reward_Star"));
		Assert.StartsWith ("LevelScene", Go ("tap QuitButton", "wait 0.1"));
		// Quitting resets the chosen theme and level to zero.
		Assert.Equal ((0, 0), (ThisGameManager.themeIndex, ThisGameManager.levelIndex));
	}

	[Fact]
	public void PlayNextGoesOnThroughThemesAndStopsAtTheLastLevel () {
		Play (1, 1);
		Go (Flight);
		Assert.Contains ("\"Level 2\"", Go ("tap PlayNextButton", "wait 0.1"));
		Play (1, 9);
		Go (Flight);
		Go ("tap PlayNextButton", "wait 0.1");
		// After level 9 of theme 1, PlayNext moves on to theme 2 level 1.
		Assert.Equal ((2, 1), (ThisGameManager.themeIndex, ThisGameManager.levelIndex));
		Play (3, 9);
		Go (Flight);
		Go ("tap PlayNextButton", "wait 0.1");
		// At the last level, PlayNext leaves the indices as they were.
		Assert.Equal ((3, 9), (ThisGameManager.themeIndex, ThisGameManager.levelIndex));
	}

	[Fact]
	public void BackKeyGoesUpOneLevel () {
		Assert.StartsWith ("MenuScene", Go ("tap PlayButtonMenu", "wait 2", "back"));
		Play (1, 1);
		Assert.StartsWith ("LevelScene", Go ("back"));
		Assert.Equal ((0, 0), (ThisGameManager.themeIndex, ThisGameManager.levelIndex));
		Play (1, 1);
		Assert.Contains ("\"Paused\"", Go ("tap", "back"));
		Assert.StartsWith ("LevelScene", Go ("back"));
		// The first back leaves the selector for the menu, and the second quits.
		Go ("back", "back");
		Assert.True (Engine.quit);
	}
}
