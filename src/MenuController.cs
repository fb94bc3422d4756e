using UnityEngine;

public class MenuController : MonoBehaviour {
	public Camera cam;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetMouseButtonDown (0)) {
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit rayHit;
			if (Physics.Raycast (ray, out rayHit)) {
				// Only logs the name of whatever a tap hits.
				print(rayHit.transform.name);
			}		
		}
	}
}
