// Stand-in for the NGUI 2 GUI plugin (no drawing here): widgets hold their state, clicks and slider values are relayed by message.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	Color itsColor = Color.white;
	Texture itsMainTexture;

	public Color color
	{
		get { return itsColor; }
		set { itsColor = value; }
	}

	public float alpha
	{
		get { return itsColor.a; }
		set { itsColor.a = value; }
	}

	public virtual Texture mainTexture
	{
		get { return itsMainTexture; }
		set { itsMainTexture = value; }
	}
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	string itsText = "";
	Effect itsEffectStyle = Effect.None;
	Color itsEffectColor = Color.black;
	Vector2 itsEffectDistance = Vector2.one;

	public string text
	{
		get { return itsText; }
		set { itsText = value; }
	}

	public Effect effectStyle
	{
		get { return itsEffectStyle; }
		set { itsEffectStyle = value; }
	}

	public Color effectColor
	{
		get { return itsEffectColor; }
		set { itsEffectColor = value; }
	}

	public Vector2 effectDistance
	{
		get { return itsEffectDistance; }
		set { itsEffectDistance = value; }
	}
}

public class UISprite : UIWidget
{
	UIAtlas itsAtlas;
	string itsSpriteName = "";
	float itsFillAmount = 1f;

	public UIAtlas atlas
	{
		get { return itsAtlas; }
		set { itsAtlas = value; }
	}

	public string spriteName
	{
		get { return itsSpriteName; }
		set { itsSpriteName = value; }
	}

	public float fillAmount
	{
		get { return itsFillAmount; }
		set { itsFillAmount = Mathf.Clamp01(value); }
	}
}

public class UITexture : UIWidget
{
}

public class UIAtlas : MonoBehaviour
{
}

public class UIButton : MonoBehaviour
{
}

public class UICheckbox : MonoBehaviour
{
	bool itsChecked = true;

	public bool isChecked
	{
		get { return itsChecked; }
		set { itsChecked = value; }
	}

	/// <summary>
	/// Only flips the state; unlike NGUI, no message goes to an event receiver and no other
	/// checkbox of a radio group is cleared.
	/// </summary>
	void OnClick()
	{
		itsChecked = !itsChecked;
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	/// <summary>
	/// Empty here, so the panel is not moved back to its start.
	/// </summary>
	public void ResetPosition()
	{
	}
}

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 200f;
	public bool sorted = false;
	public bool repositionNow = false;

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	// Children one under the other, cellHeight apart, in name order when sorted.
	public void Reposition()
	{
		// NGUI's grid defaults to a horizontal row spaced by cellWidth; this stub only stacks
		// vertically.
		List<Transform> aList = new List<Transform>();
		foreach (Transform aChild in transform)
		{
			if (!aChild.gameObject.activeSelf) continue;
			aList.Add(aChild);
		}
		if (sorted)
		{
			aList.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		}
		for (int i = 0; i < aList.Count; i++)
		{
			aList[i].localPosition = new Vector3(0f, -i * cellHeight, aList[i].localPosition.z);
		}
	}
}

public class UIPanel : MonoBehaviour
{
	public void Refresh()
	{
	}
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}

// Relays its OnClick to target.SendMessage(functionName); no target means its own object.
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		GameObject aTarget = target != null ? target : gameObject;
		aTarget.SendMessage(functionName);
	}
}

// Sends functionName with the new value to eventReceiver (or its own object) when sliderValue is set.
public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	float itsValue = 1f;

	public float sliderValue
	{
		get { return itsValue; }
		set
		{
			itsValue = Mathf.Clamp01(value);
			GameObject aReceiver = eventReceiver != null ? eventReceiver : gameObject;
			aReceiver.SendMessage(functionName, itsValue);
		}
	}
}
