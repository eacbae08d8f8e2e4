/*
 * Opens the configured URL when clicked.
 */
using UnityEngine;

public class ButtonWebLink : ButtonBase
{
	public string itsUrl = string.Empty;

	public override void OnClick ()
	{
		base.OnClick ();
		Application.OpenURL(itsUrl);
	}
}
