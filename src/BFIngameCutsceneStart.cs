/*
 * Runs a one-time level-start cutscene once the game is in Cutscene mode and the simulator is on
 * its first tile. The coroutine pauses play under a fixed orbit camera with the rotator shown.
 * After 3.5 seconds it resumes play in InGame mode and starts the look-at drift, then 2 seconds
 * later hides the rotator and frees the camera.
 */
using UnityEngine;
using System.Collections;

public class BFIngameCutsceneStart : MonoBehaviour 
{
	public  KGFOrbitCamSettings itsOrbitCamSettings;
	public  GameObject 			itsRotator;
	public  Transform 			itsLookat;
	private bool				itsCutscenePlayed = false;
	private bool				itsMoveLookat = false;
	public float itsCutSceneTime = 3;
	
	void Update() 
	{
		BFSimulator aSimulator		= KGFAccessor.GetObject<BFSimulator>();
		
		if (BFGameController.GetGameMode() == BFGameController.GameMode.Cutscene && !itsCutscenePlayed && aSimulator.GetIsFirstTile() == true)
		{
			// The flag is set before the coroutine starts, so later frames never start a second
			// one.
			itsCutscenePlayed = true;
			StartCoroutine(WaitForCutsceneEnd());			
		}
		
		if (itsLookat != null) 
		{			
			if (itsMoveLookat) 
			{  
				// This moves the target 15 units per second along its own forward axis.
				itsLookat.Translate(Vector3.forward * Time.deltaTime * 15.0f);
			} else {
				itsLookat.localPosition = Vector3.zero;
			}
		}
	}
	
	IEnumerator WaitForCutsceneEnd() 
	{		
		KGFAccessor.GetObject<BFSimulator>().SetSimulatorMode(BFSimulator.SimulatorMode.Pause);
		
		KGFAccessor.GetObject<BFGameController>().SetManualCam(itsOrbitCamSettings);

		KGFAccessor.GetObject<KGFOrbitCam>().ResetAllInstant();

        itsRotator.SetActive(true);

        yield return new WaitForSeconds(3.5f);

        BFGameController.SetGameMode(BFGameController.GameMode.InGame);

        itsMoveLookat = true;

        KGFAccessor.GetObject<BFSimulator>().SetSimulatorMode(BFSimulator.SimulatorMode.Play);

        yield return new WaitForSeconds(2.0f);
        
		itsRotator.SetActive(false);
		
		KGFAccessor.GetObject<BFGameController>().SetManualCam(null);
	}
}
