using UnityEngine;

public class BFLabelMultiplatform : MonoBehaviour
{
	public string	itsLabelDefault;
	public string	itsLabelAndroid;
	public string	itsLabelIOS;
	public string	itsLabelWeb;

	string ControlText
	{
		get
		{
			return this.GetComponent<UILabel>().text;
		}
		set
		{
			this.GetComponent<UILabel>().text = value;
		}
	}

	void SetString ( string theString )
	{
		if ( string.IsNullOrEmpty(theString))
		{
			ControlText = this.itsLabelDefault;
		}	
		else
			ControlText = theString;
	}
	
	void OnEnable()
	{
#if UNITY_ANDROID
		SetString (itsLabelAndroid);
#elif UNITY_IPHONE
		SetString (itsLabelIOS);
#elif UNITY_WEBPLAYER
		SetString (itsLabelWeb);
#else
		SetString (itsLabelDefault);
#endif
	}
}
