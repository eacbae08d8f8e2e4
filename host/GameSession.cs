/*
 * Builds the main scene once, then advances it one frame after each input command: key press, NGUI
 * click, slider value or swipe. Other lines wait, dump the visible state or quit. A static event
 * subscription echoes every game mode change as it happens. Execute also ends the loop when the
 * game itself asks to quit.
 */
using System;
using System.IO;
using UnityEngine;

// Runs the main scene frame by frame on typed commands: key, click, slider, swipe, wait, screen, quit.
public class GameSession
{
	private TextWriter itsOut;

	public GameSession(TextWriter theOut)
	{
		itsOut = theOut;
		MainScene.Build();
		BFGameController.EventGameModeChanged += OnGameModeChanged;
		Frame.Step();
	}

	private void OnGameModeChanged(object theSender, EventArgs theArgs)
	{
		itsOut.WriteLine("mode: " + BFGameController.GetGameMode());
	}

	public bool Execute(string theLine)
	{
		// Splits the line into the command and the rest, so an argument such as an object name may
		// contain spaces.
		string[] aParts = theLine.Trim().Split(new char[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (aParts.Length == 0 || aParts[0].StartsWith("#"))
			return true;
		string anArg = aParts.Length > 1 ? aParts[1].Trim() : string.Empty;
		switch (aParts[0])
		{
			case "key":
				Frame.Press((KeyCode)Enum.Parse(typeof(KeyCode), anArg, true));
				Frame.Step();
				break;
			case "click":
				// The first active object with exactly that name gets OnClick, the message NGUI
				// sends on a click. A miss is reported, and the frame still steps.
				GameObject aTarget = Frame.GetAllObjects().Find(aGO => aGO.name == anArg && aGO.activeInHierarchy);
				if (aTarget == null)
					itsOut.WriteLine("no active object " + anArg);
				else
					aTarget.SendMessage("OnClick");
				Frame.Step();
				break;
			case "slider":
				string[] aSlider = anArg.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				float aValue = float.Parse(aSlider[1], System.Globalization.CultureInfo.InvariantCulture);
				GameObject aSliderGO = Frame.GetAllObjects().Find(aGO => aGO.name == aSlider[0] && aGO.activeInHierarchy && aGO.GetComponent<UISlider>() != null);
				if (aSliderGO == null)
					itsOut.WriteLine("no active slider " + aSlider[0]);
				else
					aSliderGO.GetComponent<UISlider>().sliderValue = aValue;
				Frame.Step();
				break;
			case "swipe":
				EasyTouch.Swipe((EasyTouch.SwipeType)Enum.Parse(typeof(EasyTouch.SwipeType), anArg, true));
				Frame.Step();
				break;
			case "wait":
				// Seconds times 60 frames, so wait 0.5 steps 30 frames; it stops early once the
				// game requests quitting.
				int aFrames = (int)Math.Round(double.Parse(anArg, System.Globalization.CultureInfo.InvariantCulture) * 60);
				for (int i = 0; i < aFrames && !Frame.QuitRequested; i++)
					Frame.Step();
				break;
			case "screen":
				PrintScreen();
				break;
			case "quit":
				return false;
			default:
				itsOut.WriteLine("unknown command: " + theLine);
				break;
		}
		// Returns false on quit or once the game has asked to quit. screen prints without stepping
		// a frame.
		return !Frame.QuitRequested;
	}

	private void PrintScreen()
	{
		BFCharacter aCharacter = KGFAccessor.GetObject<BFCharacter>();
		BFSimulator aSimulator = KGFAccessor.GetObject<BFSimulator>();
		itsOut.WriteLine("mode: " + BFGameController.GetGameMode());
		itsOut.WriteLine("coins: " + KGFAccessor.GetObject<BFInventory>().GetCoins());
		itsOut.WriteLine("health: " + aCharacter.GetHealth() + "/" + aCharacter.GetHealthMax());
		itsOut.WriteLine("stamina: " + aCharacter.GetStamina() + "/" + aCharacter.GetStaminaMax());
		itsOut.WriteLine("distance: " + (int)KGFAccessor.GetObject<BFGameController>().GetDistance());
		itsOut.WriteLine("tile: " + aSimulator.itsCurrentTileIndex);
		// After the fixed lines, every enabled label with text, every checkbox and every slider on
		// an active object is listed, with newlines flattened so each value stays on one line.
		foreach (GameObject aGO in Frame.GetAllObjects())
		{
			if (!aGO.activeInHierarchy)
				continue;
			foreach (UILabel aLabel in aGO.GetComponents<UILabel>())
			{
				if (aLabel.enabled && !string.IsNullOrEmpty(aLabel.text))
					itsOut.WriteLine(aGO.name + ": " + aLabel.text.Replace("\n", " "));
			}
			foreach (UICheckbox aCheckbox in aGO.GetComponents<UICheckbox>())
				itsOut.WriteLine(aGO.name + ": " + (aCheckbox.isChecked ? "[x]" : "[ ]"));
			foreach (UISlider aSlider in aGO.GetComponents<UISlider>())
				itsOut.WriteLine(aGO.name + ": " + aSlider.sliderValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
	}
}
