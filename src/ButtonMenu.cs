/*
 * Menu component whose click handler does nothing.
 */
using UnityEngine;

public class ButtonMenu : MonoBehaviour
{
	public void OnClick()
	{

	}
}
