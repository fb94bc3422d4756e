/*
 * Star pickup effect. When music is on, it plays its sound on spawn. DestroyMe or any trigger
 * contact removes the parent object, and 2D collisions are only logged.
 */
using UnityEngine;

public class StarMove : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if (PlayerPrefs.GetInt ("isMusicOn")  == 1) {
			this.GetComponent<AudioSource>().Play();
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void DestroyMe(){
		Destroy(this.transform.parent.gameObject);
	}

	void OnCollisionEnter2D(Collision2D col){

		print ("COL: " + col.gameObject.name);
	}

	void OnTriggerEnter2D(Collider2D col){
		print ("TRigger " + col.gameObject.name);
		Destroy(this.transform.parent.gameObject);
	}
}
