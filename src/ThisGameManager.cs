/*
 * Runs one scene's menus, pause and end screens, sound toggle and AdMob ads, and carries the
 * chosen theme and level across scene loads in static fields. Start resets the per-scene state,
 * seeds first-launch PlayerPrefs, requests a banner and an interstitial, and spawns the selected
 * level's prefab when a theme and level are set. Update handles Escape, then turns each mouse
 * click into a raycast and picks an action from the name of the object it hits. Button actions
 * either change levelIndex and themeIndex and reload a scene, or slide the two tiles in and out
 * with iTween. The iTween oncomplete callbacks call PauseGame, ResumeGame, PlayGame and PlayLevel
 * by name on this object once an animation ends, and PlayerPrefs keys of the form
 * LevelTheme_theme_level mark unlocked levels.
 */
using UnityEngine;
using System.Linq;
// add AdMob API namespace
using GoogleMobileAds.Api;


public class ThisGameManager : MonoBehaviour
{
    /// <summary>
    /// Start resets this to INIT on every scene load. ResumeGame sets PLAYING, and PauseGame,
    /// EndGame and CompleteGame set PAUSED, ENDED and COMPLETED.
    /// </summary>
    public enum GAMESTATE
    {
        PAUSED,
        PLAYING,
        COMPLETED,
        ENDED,
        INIT

    };

	public static bool isStarted = false;
	public static int score = 0;
	public static int numberOfStars = 0;
	public int ThemeCount = 3;
	public TextMesh scoreText;
	public TextMesh starText;
	public GameObject pauseButton;
	public GameObject soundOnButton;
	public GameObject soundOffButton;
	public GameObject playNextButton;
	public GameObject playButton;
	
	public GameObject upperTile;
	public GameObject bottomTile;
	
	public GameObject buttonContainer;
	
	
	/// <summary>
	/// These indices are static, so they survive Application.LoadLevel. PlayNext and Replay can
	/// therefore reload the same scene and let Start spawn the level from them. A value of 0 means
	/// no level is selected.
	/// </summary>
	public static int levelIndex = 0;
	public static int themeIndex = 0;
	public static GAMESTATE gameState = GAMESTATE.INIT;
	
	public static ThisGameManager Instance; // Singleton
	private AudioSource audioComp;
	private GameObject clickEffect;	
	
	public Color[] themeColors;
	
	// admob stuff	
    private BannerView bannerView;
    private InterstitialAd interstitial;
    /// <summary>
    /// failCount is static, so the count of failures lasts across scene reloads. EndGame shows
    /// the interstitial on the fourth failure, and ShowFullAd sets the count back to 0.
    /// </summary>
    private static int failCount = 0; // for fail ad ratio e.g. 1 ad per 4 fail
	
	
	void Awake () {
	// Each scene's manager overwrites Instance in Awake, so it points at the current scene's
	// object before any Start runs.
	Instance = this;
	}
	
	
	void Start()
	{
		score = 0;
		numberOfStars = 0;
		gameState = GAMESTATE.INIT;
		audioComp = gameObject.GetComponent<AudioSource>();
		
		// A missing key reads as 0, so this block runs only on the first launch. It turns music on
		// by default and unlocks level 1 of theme 1.
		if(PlayerPrefs.GetInt("isFirstTime")==0)
		{
			PlayerPrefs.SetInt("isMusicOn", 1);
			PlayerPrefs.SetInt("isFirstTime", 1);
			PlayerPrefs.SetInt("LevelTheme_" + 1 + "_" + 1, 1);
		}
		
		
		RequestBanner();
		RequestInterstitial();
		
		
		
		clickEffect = GameObject.Find("ButtonClick");
		
		if(PlayerPrefs.GetInt("isMusicOn")==1 && soundOnButton!=null)
		{
			audioComp.Play();
			soundOnButton.SetActive(true);
			
		}
		else if(soundOffButton!=null)
		{
			soundOffButton.SetActive(true);
		}
		
		
		ShowHideBannerAd(false);
		
		
		// The prefab is spawned only when both indices are nonzero; QuitButton and Escape set them
		// to 0 before loading LevelScene. The tint uses themeIndex-1, so theme 1 reads
		// themeColors[0], and the array needs at least ThemeCount entries.
		if(themeIndex !=0 && levelIndex !=0)
		{
		Instantiate(Resources.Load("LevelTheme_" +themeIndex +"_" + levelIndex), new Vector3(0,0,-19.6f), Quaternion.identity);
		
		
		if(Application.loadedLevelName.Equals("MainScene"))
		{
		GameObject.Find("MenuTopTile").GetComponent<SpriteRenderer>().color  = themeColors[(themeIndex-1)];
			
		GameObject.Find("MenuBottomTile").GetComponent<SpriteRenderer>().color  = themeColors[(themeIndex-1)];
			
		GameObject.Find("PauseButton").GetComponent<SpriteRenderer>().color  = themeColors[(themeIndex-1)];
		
		
		}
		}
		
	}
	
	
	
    private void RequestBanner()
    {
    	
	    string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_AD_UNIT_ID";
	
	
	
        // Create a 320x50 banner at the top of the screen.
        this.bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Top);
	

		
	
	        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
	    // Load the banner with the request.
        bannerView.LoadAd(request);
	
	
    }
	
    private void RequestInterstitial()
    {
	    string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/INTERSTITIAL_AD_UNIT_ID";
	
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
	
        // Create an interstitial.
        interstitial = new InterstitialAd(adUnitId);
	    // Load the interstitial with the request.
        interstitial.LoadAd(request);
	
	
    }
	
	// Each scene load requests a new banner and interstitial, so the old scene's are released here.
	void OnDestroy()
	{
		if(bannerView!=null)
		bannerView.Destroy();
		if(interstitial!=null)
		interstitial.Destroy();
	}
	
	/// <summary>
	/// failCount goes back to 0 even when no interstitial exists, so the four-failure cycle starts
	/// over either way.
	/// </summary>
	void ShowFullAd()
	{
		if(interstitial!=null)
		interstitial.Show();
		
		failCount = 0;
		
	}
	
	
	void Update()
	
	{
	if(Input.GetKeyDown(KeyCode.Escape))
		{
						
		if(Application.loadedLevelName.Equals("MenuScene"))
		Application.Quit();
		else if(Application.loadedLevelName.Equals("LevelScene"))
		Application.LoadLevel("MenuScene");
		else
		{
		// The PAUSED check must come before the PLAYING check. PauseGame switches the state to
		// PAUSED, so with the checks the other way round, one Escape press while playing would
		// pause the game and then leave to LevelScene in the same frame.
		if(gameState==GAMESTATE.PAUSED)
		{
			levelIndex = 0;
		themeIndex = 0;
		Application.LoadLevel("LevelScene");
		}
		
		if(gameState==GAMESTATE.PLAYING)
		{
		PauseGame();
		PlayClickSound();
		}
		
		if(gameState==GAMESTATE.INIT)
		{
			levelIndex = 0;
		themeIndex = 0;
		Application.LoadLevel("LevelScene");
		}
		}
		}
		
		// scoreText is rewritten every frame with the level number, not the score.
		if(scoreText!=null)
		scoreText.text = "Level " +   levelIndex ;
	
        if(starText!=null)
		starText.text = "" + numberOfStars;


			    if (Input.GetMouseButtonDown(0))
        {
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
		
            // The name checks below are separate ifs rather than else-ifs, so one hit object runs
            // every branch whose test its name passes.
            if (Physics.Raycast(ray, out hit)) {
				MonoBehaviour.print(hit.transform.name);
				
				
                if(hit.transform.name.Equals("PauseButton"))
				{
				// The state is set right away, while PauseGame runs only when the 1.2 second punch
				// ends. During that time, Escape takes the PAUSED branch.
				gameState = GAMESTATE.PAUSED;
				
				
				
				iTween.PunchScale(hit.transform.gameObject,iTween.Hash(
				"y", -1.5,
	            "time", 1.2f,
	            "easetype", "linear",
	            "oncomplete", "PauseGame",
	            "oncompletetarget",gameObject
				));
				
			
				PlayClickSound();
				}
				
				if(hit.transform.name.Equals("PlayButton"))
				{
				ResumeGameAnimation();
				PlayClickSound();
				}
				
				if(hit.transform.name.Equals("ReplayButton"))
				{
				hit.transform.gameObject.SetActive(false);
				Application.LoadLevel(Application.loadedLevel);
				ShowHideBannerAd(false);
				audioComp.volume = 0.8f;
				PlayClickSound();
				}
				
				if(hit.transform.name.Equals("QuitButton"))
				{
				Application.LoadLevel("LevelScene");
				themeIndex =0;
				levelIndex = 0;
				PlayClickSound();
				ShowHideBannerAd(false);
				}
				
				if(hit.transform.name.Equals("SoundOnButton"))
				{
				PlayerPrefs.SetInt("isMusicOn", 0);
				CheckSoundState();
				audioComp.Stop();
				PlayClickSound();
				}
				
				if(hit.transform.name.Equals("PlayNextButton"))
				{
		
				// Levels run 1 to 9 per theme. For example, theme 1 level 9 becomes theme 2 level
				// 1. In the last theme, level 9 keeps both indices, so the same level reloads.
				if(themeIndex < ThemeCount)
				{
				
				if(levelIndex < 9)
				levelIndex ++;
				else
				{
				themeIndex ++;
				levelIndex  = 1;	
				}
				Application.LoadLevel(Application.loadedLevel);
				ShowHideBannerAd(false);
				}
				else if(themeIndex == ThemeCount)
				{
					
					if(levelIndex < 9)
				levelIndex ++;
					
					Application.LoadLevel(Application.loadedLevel);
				}
				
				PlayClickSound();
				}
				
				if(hit.transform.name.Equals("SoundOffButton"))
				{
				PlayerPrefs.SetInt("isMusicOn", 1);
					CheckSoundState();
				audioComp.Play();
				PlayClickSound();
				}
				
				
				
				if(hit.transform.name.Equals("RateButton"))
				{
				Application.OpenURL("market://details?id=com.example.spikes_dash_one");
				}
				
				
				
				if(hit.transform.name.Equals("PlayButtonMenu"))
				{
				
				iTween.PunchScale(hit.transform.gameObject,iTween.Hash(
				"y",-1,
				"x",-1,
	            "time", 1.2f,
	            "easetype", "linear",
	            "oncomplete", "PlayGame",
	            "oncompletetarget",gameObject
				));
				
				PlayClickSound();
				}
				
				// Level buttons are named with underscores, so a name like LevelTheme_2_5 splits
				// into parts whose index 1 gives themeIndex 2 and index 2 gives levelIndex 5. The
				// indices are set now, and the scene loads later through PlayLevel after the punch
				// animation.
				if(hit.transform.name.Contains("Level"))
				{
				string[] split = hit.transform.name.Split(new char[] { '_' });
				
				
				
				iTween.PunchScale(hit.transform.gameObject,iTween.Hash(
				"y",-.5,
	            "time", 1.2f,
	            "easetype", "linear",
	            "oncomplete", "PlayLevel",
	            "oncompletetarget",gameObject
				));
				
				levelIndex = int.Parse(split[2]);
				themeIndex = int.Parse(split[1]);
				PlayClickSound();
				
				MonoBehaviour.print(themeIndex + " " + levelIndex);
				}
				
				if(hit.transform.name.Equals("Theme_1"))
	{
		//no calculated variables, it will work
Vector3 selectorPosition = GameObject.Find("LevelSelector").transform.position;
// Each theme button moves only the x of LevelSelector to a fixed position and keeps its y and z.
selectorPosition.x = 0;
GameObject.Find("LevelSelector").transform.position = selectorPosition;
		PlayClickSound();
	
	}
	
	if(hit.transform.name.Equals("Theme_2"))
	{
		//no calculated variables, it will work
Vector3 selectorPosition = GameObject.Find("LevelSelector").transform.position;
selectorPosition.x = -6.5f;
GameObject.Find("LevelSelector").transform.position = selectorPosition;
		PlayClickSound();
	
	}
	
		if(hit.transform.name.Equals("Theme_3"))
	{
		//no calculated variables, it will work
Vector3 selectorPosition = GameObject.Find("LevelSelector").transform.position;
selectorPosition.x = -13.48f;
GameObject.Find("LevelSelector").transform.position = selectorPosition;
		PlayClickSound();
	}
				
			}
		}
		
		
		
	}
	
	
	void PlayClickSound()
	{
	// The click sound follows the same isMusicOn setting as the music.
	if(clickEffect!=null && PlayerPrefs.GetInt("isMusicOn")==1)
		clickEffect.GetComponent<AudioSource>().Play();
	}
	
	void PlayLevel()
	{
	Application.LoadLevel("MainScene");
	}
	
	void PlayGame()
	{
	Application.LoadLevel("LevelScene");
	}
	
	/// <summary>
	/// With levelIndex 9, the key for level 1 of the next theme is set, but only for themes up to
	/// 3: theme 2 level 9 unlocks LevelTheme_3_1, and theme 3 level 9 unlocks nothing. Otherwise,
	/// for example, theme 1 level 4 unlocks LevelTheme_1_5.
	/// </summary>
	void UnlockNextLevel()
	{
		if(levelIndex==9)
		{
		if((themeIndex+1) < 4)
		PlayerPrefs.SetInt("LevelTheme_" + (themeIndex+1) + "_" + 1, 1);
		}
		else
		PlayerPrefs.SetInt("LevelTheme_" + (themeIndex) + "_" + (levelIndex+1), 1);
	}
	
	void ShowHideBannerAd(bool show)
	{
		
		if(show)
		{
		if(bannerView!=null)
		bannerView.Show();
		}
		else
		{
		if(bannerView!=null)
		bannerView.Hide();
		}
		
	}
	
		void PauseGame()
		{
		MonoBehaviour.print("paused");   
		CheckSoundState();
		gameState = GAMESTATE.PAUSED;
		// The music is muted through volume rather than stopped, so ResumeGame and Replay can
		// bring it back by setting 0.8.
		audioComp.volume = 0;
			
		ShowHideBannerAd(true);
			
		TextMesh tm = GameObject.Find("MenuTitle").GetComponent<TextMesh>();
		tm.text = "Paused";
		tm = GameObject.Find("CurrentScore").GetComponent<TextMesh>();
		tm.text = "Stars  "+ numberOfStars;
		pauseButton.SetActive(false);
		
		// The tiles move by relative offsets: -4.4 and +7.6 here, reversed by ResumeGameAnimation,
		// so every open must be paired with one close, or the tiles drift.
		iTween.MoveBy(upperTile, iTween.Hash(
		"y",-4.4,
	    "time", 1.2f,
	    "easetype", "spring"
		));
		
		
		iTween.MoveBy(bottomTile, iTween.Hash(
		"y",7.6,
	    "time", 1.2f,
	    "easetype", "spring"
		));
		
		
		
		// PlayNext is shown only when the next level in the same theme is unlocked. At level 9
		// this looks up level 10 of the same theme, a key this class never sets, so the button
		// stays hidden.
		if(PlayerPrefs.GetInt("LevelTheme_" + themeIndex + "_" + (levelIndex+1))==1)
		playNextButton.SetActive(true);
		else
		playNextButton.SetActive(false);
		}
		
		/// <summary>
		/// soundOnButton and soundOffButton must both be assigned here, unlike in Start, which
		/// checks them for null.
		/// </summary>
		void CheckSoundState()
		{
		if(PlayerPrefs.GetInt("isMusicOn")==0)
		{
		soundOffButton.SetActive(true);
		soundOnButton.SetActive(false);
		}
		else
		{
		soundOffButton.SetActive(false);
		soundOnButton.SetActive(true);
		
		}
		
		}
		
		void EndGame()
		{
		MonoBehaviour.print("ended");
		CheckSoundState();
		gameState = GAMESTATE.ENDED;
		
		failCount++;
		if(failCount>3)
		{
		ShowFullAd();
		}
		
			
		pauseButton.SetActive(false);
		playButton.SetActive(false);
		playNextButton.SetActive(false);
			
		ShowHideBannerAd(true);
		audioComp.volume =0;
		TextMesh tm = GameObject.Find("MenuTitle").GetComponent<TextMesh>();
		tm.text = "Try Again";
		tm = GameObject.Find("CurrentScore").GetComponent<TextMesh>();
		tm.text = "Stars  " + numberOfStars;
		
		
		iTween.MoveBy(upperTile, iTween.Hash(
		"y",-4.4,
	    "time", 1.2f,
	    "easetype", "spring"
		));
		
		iTween.MoveBy(bottomTile, iTween.Hash(
		"y",7.6,
	    "time", 1.2f,
	    "easetype", "spring"
		));
		
		}
		
		void CompleteGame()
		{
		MonoBehaviour.print("completed");
		CheckSoundState();
		gameState = GAMESTATE.COMPLETED;
		
		
			
		pauseButton.SetActive(false);
		playButton.SetActive(false);
		playNextButton.SetActive(true);
		ShowHideBannerAd(true);
			
			
		TextMesh tm = GameObject.Find("MenuTitle").GetComponent<TextMesh>();
		
		audioComp.volume =0;
		
		
		tm.text = "Level Completed";
			// The end text replaces Level Completed only for level 9 of the last theme,
			// ThemeCount.
			if(themeIndex==ThemeCount)
			if( levelIndex== 9)
				tm.text = "Game Completed! The End";
		
		
		
		tm = GameObject.Find("CurrentScore").GetComponent<TextMesh>();
		tm.text = "Stars  " + numberOfStars;
		
		
		iTween.MoveBy(upperTile, iTween.Hash(
		"y",-4.4,
	    "time", 1.2f,
	    "easetype", "spring"
		));
		
		iTween.MoveBy(bottomTile, iTween.Hash(
		"y",7.6,
	    "time", 1.2f,
	    "easetype", "spring"
		));
		}
		
		
			
		void ResumeGameAnimation()
	{
		MonoBehaviour.print("paused");   
		
		// Only the upper tile's tween carries the oncomplete, so ResumeGame runs once, after the
		// 1.2 second slide back.
		iTween.MoveBy(upperTile, iTween.Hash(
		"y",4.4,
	    "time", 1.2f,
	    "easetype", "spring",
		"oncomplete", "ResumeGame",
	    "oncompletetarget",gameObject
		));
		
		
		iTween.MoveBy(bottomTile, iTween.Hash(
		"y",-7.6,
	    "time", 1.2f,
	    "easetype", "spring"
		));
		
		
	}
		
		void ResumeGame()
	{
		gameState = GAMESTATE.PLAYING;
		pauseButton.SetActive(true);
		// PauseGame muted the music and showed the banner; play restores both.
		audioComp.volume = 0.8f;
		ShowHideBannerAd(false);
		
	}

		void ShowPauseMenu()
		{
		
		}
}
