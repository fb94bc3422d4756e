/*
 * Runs the player in a tap-to-fly level. The first click moves the shared game state from INIT to
 * PLAYING. Each later click flips the vertical direction and plays a rotate animation, plus a
 * sound when music is on, while the player drifts right. Touching a star adds score and a star.
 * Reaching the goal saves the level as cleared with its star count and asks the manager to unlock
 * the next level. The player is then tweened onto the goal and signals completion when the tween
 * ends. Touching a hurdle ends the game through the manager.
 */
using UnityEngine;
using System;

public class Player : MonoBehaviour {

	public float speed = 2.5f;
	private bool isGoingUp = false;
	public GameObject playerObject;
	public GameObject starAnimation;
	private int starsCollected = 0;
	private AudioSource audioSrc;
	public GameObject startMessage;
	// Use this for initialization
	void Start () {
		audioSrc = this.GetComponent<AudioSource> ();
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetMouseButtonDown(0) && ThisGameManager.gameState == ThisGameManager.GAMESTATE.INIT)
		{
			ThisGameManager.gameState = ThisGameManager.GAMESTATE.PLAYING;
			if(startMessage != null)
			{
				startMessage.SetActive(false);
			}
		}
		// The starting click is still down this frame, so ApplyMovement sees it too and flips
		// isGoingUp to true: the player starts by climbing, not falling.
		if (ThisGameManager.gameState == ThisGameManager.GAMESTATE.PLAYING) {
			ApplyMovement ();
		}
	}
	void ApplyMovement ()
	{
		float flyingDirection;
		// With the default speed of 2.5, the player moves right at 1.25 units per second and up or
		// down at 2.5 units per second.
		float forwardMovementSpeed = speed * 0.5f;

		// The direction is read before a click toggles isGoingUp, so a click changes the vertical
		// movement only from the next frame.
		if (isGoingUp) {
			flyingDirection = speed;
		} else {
			flyingDirection = -speed;
		}
		if(Input.GetMouseButtonDown(0))
		{
			isGoingUp = !isGoingUp;
			if(ThisGameManager.gameState == ThisGameManager.GAMESTATE.PLAYING && PlayerPrefs.GetInt("isMusicOn") == 1)
			{
				audioSrc.Play();
			}
			if(!isGoingUp)
			{
				playerObject.GetComponent<Animation>().clip = playerObject.GetComponent<Animation>().GetClip("characterRotate");
			}
			else
			{
				playerObject.GetComponent<Animation>().clip = playerObject.GetComponent<Animation>().GetClip("characterRotateDown");
			}
			playerObject.GetComponent<Animation>().Play();
		}
		if (ThisGameManager.gameState == ThisGameManager.GAMESTATE.PLAYING) {
			this.gameObject.transform.Translate (Vector3.right * forwardMovementSpeed * Time.deltaTime + Vector3.up *
				flyingDirection * Time.deltaTime);
		}
	}

	void OnTriggerEnter2D (Collider2D col)
	{
		if(col.gameObject.tag.CompareTo("Reward_Star") == 0)
		{
			Destroy(col.gameObject);
			ThisGameManager.score += 10;
			ThisGameManager.numberOfStars++;
			
			// Star Feeback
			Instantiate(starAnimation, col.gameObject.transform.position, Quaternion.identity);
			
			// Star Punch
			GameObject starText  = GameObject.Find ("starText");
			
			if(starText != null)
			{
				iTween.PunchScale(starText, iTween.Hash("x",1.1f,"y",1.1f,"time",0.7f,"easetype","linear"));
			}
		}
		
		if (col.gameObject.tag.CompareTo ("GameComplete") == 0) {
			iTween.MoveTo(this.gameObject, iTween.Hash ("x", col.gameObject.transform.position.x,
			                                            "y", col.gameObject.transform.position.y,
			                                            "time", 1.2f,
			                                            "easetype", "spring",
			                                            "oncomplete", "SendGameCompleteSignal",
			                                            "oncompletetarget", this.gameObject));
			iTween.RotateBy(this.gameObject, iTween.Hash ("z", 360,
			                                            "time", 1.0f,
			                                            "easetype", "linear"));

			// Uses the same key format that LevelSelectorManager reads to unlock a level and show
			// its stars.
			PlayerPrefs.SetInt("LevelTheme_" + ThisGameManager.themeIndex + "_" + ThisGameManager.levelIndex, 1);
			
			print("LevelThemeStars_" + ThisGameManager.themeIndex + "_" + ThisGameManager.levelIndex);
			PlayerPrefs.SetInt("LevelThemeStars_" + ThisGameManager.themeIndex + "_" + ThisGameManager.levelIndex, ThisGameManager.numberOfStars);
			
			// Unlock Next Level.
			ThisGameManager.Instance.SendMessage("UnlockNextLevel");
			this.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
		}

		// Contains rather than an exact match, so any tag with Hurdle in its name ends the game.
		if (col.gameObject.tag.Contains ("Hurdle")) {
			ThisGameManager.Instance.SendMessage ("EndGame");
		}
	}

	void SendGameCompleteSignal ()
	{
		ThisGameManager.Instance.SendMessage ("CompleteGame");
	}
}
