using UnityEngine;

public class BFShowOnIOS : MonoBehaviour {
	
	public GameObject itsGOShow;
	public GameObject itsGOHide;
	
	void Awake()
	{
		// On iOS itsGOShow is shown and itsGOHide hidden; elsewhere the other way round.
#if UNITY_IPHONE
		itsGOShow.SetActive(true);
		itsGOHide.SetActive(false);
#else
		itsGOShow.SetActive(false);
		itsGOHide.SetActive(true);
#endif
	}
}
