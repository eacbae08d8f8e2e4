using UnityEngine;

public class BFShowOnIOS : MonoBehaviour {
	
	public GameObject itsGOShow;
	public GameObject itsGOHide;
	
	void Awake()
	{
		// Always hides itsGOShow and shows itsGOHide on Awake, on every platform.
		itsGOShow.SetActive(false);
		itsGOHide.SetActive(true);
	}
}
