using UnityEngine;

public class CameraMove : MonoBehaviour {
	public float speed = 1.0f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// The camera moves only while playing, so it holds still until the first tap.
		if (ThisGameManager.gameState == ThisGameManager.GAMESTATE.PLAYING) {
			ApplyMovement ();
		}
	}
	void ApplyMovement()
	{
		this.gameObject.transform.Translate (Vector3.right * speed * Time.deltaTime);
	}

}
