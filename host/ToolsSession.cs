/*
 * Builds a developer test scene in code and drives it from typed command lines. The constructor
 * creates each top-level object, sets up its components, activates them together and steps one
 * frame. Execute splits a line into tokens, feeds the matching input to Frame and then steps once.
 * The wait command steps many frames, and screen prints sound, animation, mover, orbit cam and
 * indicator state without stepping. A caption from the gui command waits in itsPressed and is used
 * up by the very next Step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

// The developer tools scene built in code: sound test, character animation preview, a CharacterController moved by
// the axes, the orbit cam that takes input while the right mouse button is held (with the image effects on its
// camera) and a value indicator example. Typed commands: key, mouse, button, axis, gui, indicator, wait, screen, quit.
public class ToolsSession
{
	private TextWriter itsOut;
	private KGFSoundManager itsSound;
	private Animation itsPreview;
	private Transform itsMover;
	private KGFOrbitCam itsOrbitCam;
	private KGFIndicator itsIndicator;
	/// <summary>
	/// Caption from the last gui command, waiting for the next Step; null when none is pending.
	/// </summary>
	private string itsPressed;

	public ToolsSession(TextWriter theOut)
	{
		itsOut = theOut;
		Frame.Clear();
		// Assigning a new delegate to the static event drops any listeners added before this
		// session was built.
		KGFSoundManager.EventVolumeChanged = new KGFDelegate();
		List<GameObject> aTop = new List<GameObject>();

		itsSound = MainScene.Top(aTop, "SoundManager").AddComponent<KGFSoundManager>();
		foreach (string anID in new string[] { "1", "2" })
			itsSound.itsClips.Add(new KGFSoundManager.AudioClipID { itsID = anID, itsClipNames = new string[] { "music_test" + anID } });
		MainScene.Top(aTop, "SoundTest").AddComponent<SoundTest>();

		GameObject aPreview = MainScene.Top(aTop, "CharacterPreview");
		itsPreview = aPreview.AddComponent<Animation>();
		foreach (string aClip in new string[] { "idle", "walk", "run", "jump", "roll", "attack_sword", "death" })
			itsPreview.AddClip(new AnimationClip { name = aClip }, aClip);
		aPreview.AddComponent<CharacterAnimator>();

		GameObject aMover = MainScene.Top(aTop, "Mover");
		itsMover = aMover.transform;
		aMover.AddComponent<CharacterController>();
		aMover.AddComponent<MovementScript>();

		GameObject aCamera = MainScene.Top(aTop, "OrbitCamera");
		aCamera.AddComponent<Camera>();
		itsOrbitCam = aCamera.AddComponent<KGFOrbitCam>();
		itsOrbitCam.itsInputEnabled = false;
		aCamera.AddComponent<temp_camera_control>();
		aCamera.AddComponent<SepiaToneEffect>().shader = Shader.Find("Hidden/Sepiatone Effect");
		aCamera.AddComponent<TwirlEffect>().shader = Shader.Find("Hidden/Twirt Effect Shader");
		aCamera.AddComponent<VortexEffect>().shader = Shader.Find("Hidden/Twist Effect");

		itsIndicator = MainScene.Top(aTop, "Indicator").AddComponent<KGFIndicator>();
		itsIndicator.itsMaterialFront = new Material(Shader.Find("Unlit/Transparent"));
		itsIndicator.itsMaterialFront.color = Color.green;
		itsIndicator.itsMaterialBack = new Material(Shader.Find("Unlit/Transparent"));
		itsIndicator.itsMeshPlane = new Mesh();

		foreach (GameObject aGO in aTop)
			aGO.SetActive(true);
		Frame.Step();
	}

	// The GUI pass the engine makes after each frame (OnGUI), then the next frame: every 2D GUI renders, a pressed
	// caption counts once.
	void Step()
	{
		// The caption is handed over for this one pass and cleared both here and after the pass,
		// so one gui command presses at most once.
		KGFGUIUtility.itsPressed = itsPressed;
		itsPressed = null;
		foreach (GameObject aGO in Frame.GetAllObjects())
		{
			if (!aGO.activeInHierarchy)
				continue;
			foreach (MonoBehaviour aBehaviour in aGO.GetComponents<MonoBehaviour>())
			{
				// Only enabled behaviours on active objects that implement KGFIGui2D render.
				KGFIGui2D aGui = aBehaviour as KGFIGui2D;
				if (aGui != null && aBehaviour.enabled)
					aGui.RenderGUI();
			}
		}
		KGFGUIUtility.itsPressed = null;
		Frame.Step();
	}

	public bool Execute(string theLine)
	{
		// Splits on spaces and tabs and drops empties, so "axis  Mouse X 0.5" gives axis, Mouse,
		// X, 0.5.
		string[] aParts = theLine.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines starting with # do nothing and step no frame.
		if (aParts.Length == 0 || aParts[0].StartsWith("#"))
			return true;
		CultureInfo anInvariant = CultureInfo.InvariantCulture;
		switch (aParts[0])
		{
			case "key":
				// The name match ignores case, so "space" finds KeyCode.Space; an unknown name
				// throws ArgumentException, which Program reports.
				Frame.Press((KeyCode)Enum.Parse(typeof(KeyCode), aParts[1], true));
				break;
			case "mouse":
				Frame.Mouse(new Vector3(float.Parse(aParts[1], anInvariant), float.Parse(aParts[2], anInvariant), 0f));
				break;
			case "button":
				// Any word other than down counts as a release.
				Frame.MouseButton(int.Parse(aParts[1]), aParts[2] == "down");
				break;
			case "axis":
				// The axis name is every token between the command and the last one, joined by
				// single spaces: "axis Mouse X 0.5" sets "Mouse X" to 0.5.
				Frame.Axis(string.Join(" ", aParts, 1, aParts.Length - 2), float.Parse(aParts[aParts.Length - 1], anInvariant));
				break;
			case "gui":
				// The caption is the trimmed line after its first three characters, which are gui,
				// so spaces inside a caption are kept.
				itsPressed = theLine.Trim().Substring(3).Trim();
				break;
			case "indicator":
				itsIndicator.SetValue(float.Parse(aParts[1], anInvariant));
				break;
			case "wait":
				// Seconds become frames at 60 a second, rounded: wait 0.5 gives 30 steps and wait
				// 0.01 gives 1, while zero or a negative value gives none.
				int aFrames = (int)Math.Round(double.Parse(aParts[1], anInvariant) * 60);
				for (int i = 0; i < aFrames; i++)
					Step();
				return true;
			case "screen":
				PrintScreen();
				return true;
			case "quit":
				return false;
			default:
				itsOut.WriteLine("unknown command: " + theLine);
				return true;
		}
		// Each input command is followed by exactly one frame so its effect can show.
		Step();
		return true;
	}

	void PrintScreen()
	{
		CultureInfo anInvariant = CultureInfo.InvariantCulture;
		foreach (AudioSourcePoolItem anItem in itsSound.GetComponentsInChildren<AudioSourcePoolItem>())
		{
			// Only pool items with an id are listed; volume prints with up to two decimals, so 0.6
			// prints as 0.6 and 1 as 1.
			if (!string.IsNullOrEmpty(anItem.itsID))
				itsOut.WriteLine(string.Format(anInvariant, "sound {0}: {1} volume {2:0.##}", anItem.itsID, anItem.IsPlaying() ? "playing" : "paused", anItem.audio.volume));
		}
		// Enumerating an Animation yields its states; only the playing ones are printed.
		foreach (AnimationState aState in itsPreview)
		{
			if (itsPreview.IsPlaying(aState.name))
				itsOut.WriteLine("animation: " + aState.name);
		}
		Vector3 aPosition = itsMover.position;
		itsOut.WriteLine(string.Format(anInvariant, "mover: {0:0.##} {1:0.##} {2:0.##}", aPosition.x, aPosition.y, aPosition.z));
		itsOut.WriteLine("orbit cam input: " + (itsOrbitCam.itsInputEnabled ? "on" : "off"));
		// a full item shows the front material; a part-filled one its own copy with the fill as alpha
		List<string> anItems = new List<string>();
		foreach (Transform aChild in itsIndicator.transform)
		{
			// EntryFront is ten characters long, so EntryFront3 prints as 3; adding 0f turns a
			// negative-zero alpha into positive zero so it prints as 0.
			if (aChild.name.StartsWith("EntryFront"))
				anItems.Add(aChild.name.Substring(10) + "=" + (aChild.GetComponent<MeshRenderer>().sharedMaterial.color.a + 0f).ToString("0.##", anInvariant));
		}
		itsOut.WriteLine("indicator: " + string.Join(" ", anItems.ToArray()));
	}
}
