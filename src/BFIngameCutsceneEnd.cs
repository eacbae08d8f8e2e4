/*
 * Plays a timed level-end cutscene when any collider enters this trigger. It idles the character,
 * pauses the simulator and switches to a fixed orbit camera, then after itsCutSceneTime seconds
 * releases the camera and finishes the level.
 */
using UnityEngine;
using System.Collections;

public class BFIngameCutsceneEnd : MonoBehaviour 
{
	public  KGFOrbitCamSettings itsOrbitCamSettings;
	public  GameObject 			itsCameraRoot;
	public float itsCutSceneTime = 3;
	
	void OnTriggerEnter(Collider theColliderOther) 
	{	
		// Entries while the end sequence already runs start no second one.
		if (BFGameController.GetGameMode() != BFGameController.GameMode.CutsceneLevelEnd)
		{
			StartCoroutine(WaitForCutsceneEnd());
		}
	}
	
	IEnumerator WaitForCutsceneEnd() 
	{		
		if (KGFAccessor.GetObject<BFGameController>() != null) 
		{
            KGFAccessor.GetObject<BFCharacter>().Idle();
			
			// The mode is set before the wait, so the mode check in OnTriggerEnter blocks repeat
			// entries straight away.
			BFGameController.SetGameMode(BFGameController.GameMode.CutsceneLevelEnd);            
			KGFAccessor.GetObject<BFSimulator>().SetSimulatorMode(BFSimulator.SimulatorMode.Pause);

			KGFAccessor.GetObject<BFGameController>().SetManualCam(itsOrbitCamSettings);
			itsCameraRoot.SetActive(true);
			
			yield return new WaitForSeconds(itsCutSceneTime);
			
			KGFAccessor.GetObject<BFGameController>().SetManualCam(null);
			KGFAccessor.GetObject<BFGameController>().LevelFinished();
		}
	}
}
