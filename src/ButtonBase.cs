using UnityEngine;

/// <summary>
/// Base of the menu buttons. NGUI sends OnClick by message name; subclasses override it.
/// </summary>
public class ButtonBase : MonoBehaviour
{
	public virtual void OnClick ()
	{
	}
}
