using UnityEngine;

/// <summary>
/// In-game HUD slot for one inventory item: its icon and a fill for the time or count left.
/// </summary>
public class BFInventoryItemDisplay : MonoBehaviour
{
	public UISprite itsSpriteIcon;
	public UISprite itsSpriteFill;

	public void SetAlpha (float theAlpha)
	{
		itsSpriteIcon.alpha = theAlpha;
		itsSpriteFill.alpha = theAlpha;
	}

	public void SetTexture (string theSpriteName)
	{
		itsSpriteIcon.spriteName = theSpriteName;
	}

	public void SetPercent (float thePercent)
	{
		itsSpriteFill.fillAmount = Mathf.Clamp01(thePercent);
	}
}
