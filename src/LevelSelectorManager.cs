/*
 * Builds the level-select screen from saved progress. For 3 themes of 9 levels it looks up each
 * scene object named by theme and level. If its PlayerPrefs flag is above zero, it shows that
 * level unlocked with its saved stars out of 5; otherwise it shows 0/5. OnBackPressed loads
 * MenuScene.
 */
using UnityEngine;

public class LevelSelectorManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Setting this flag before the loop makes theme 1, level 1 read as unlocked even on a
		// first run with no saved data.
		PlayerPrefs.SetInt ("LevelTheme_" + 1 + "_" + 1, 1);
		for (int i=0; i < 3; i++) {
			for (int j =0; j < 9; j++)
			{
				GameObject level = GameObject.Find("LevelTheme_" + (i+1) + "_" + (j+1));	
				if (level != null)
				{
					if (PlayerPrefs.GetInt("LevelTheme_" + (i+1) + "_" + (j+1)) > 0)
					{
						level.transform.FindChild("LevelNumber").gameObject.SetActive(true);
						level.transform.FindChild("LevelCleared").gameObject.SetActive(true);
						level.transform.FindChild("lock").gameObject.SetActive(false);
						level.GetComponent<BoxCollider>().enabled = true;

						level.transform.FindChild("LevelCleared").GetComponent<TextMesh>().text = 
							PlayerPrefs.GetInt("LevelThemeStars_" + (i+1) + "_" + (j+1)) + "/5";

					}
					else
					{
						level.transform.FindChild("LevelCleared").GetComponent<TextMesh>().text = 
						 "0/5";
					}
				}
			}
		}
	}
	
	void OnBackPressed () {
		Application.LoadLevel ("MenuScene");
	}

	void Update () {
	
	}
}
