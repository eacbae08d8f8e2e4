/*
 * Copies the tutorial checkbox's state into the tutorials option.
 */
using UnityEngine;

public class CheckboxTutorial : MonoBehaviour
{
	public UICheckbox itsCheckBoxShowTutorials;

	public void OnClick()
	{
		// The checkbox state is written directly, not toggled, so the option always matches the
		// checkbox.
		BFGameController.SetOption(BFGameController.BFOption.Tutorials, itsCheckBoxShowTutorials.isChecked);
	}
}
