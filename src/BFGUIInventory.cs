using UnityEngine;

/// <summary>
/// Shop screen. The category buttons are shown or hidden each time it opens, as set by the
/// button that opened it.
/// </summary>
public class BFGUIInventory : MonoBehaviour
{
	public static bool itsShowButtons = true;

	public GameObject[] itsButtons = new GameObject[0];

	void OnEnable ()
	{
		foreach (GameObject aButton in itsButtons)
		{
			aButton.SetActive(itsShowButtons);
		}
	}
}
