/*
 * When enabled, shows only the info object that matches the current arcade mode type (Mix, Run or
 * Fight); any other type hides all three.
 */
using UnityEngine;

public class BFGUIArcadeModeInfo : MonoBehaviour {

    void OnEnable ()
    {
        itsGOMix.SetActive(BFGameController.itsArcadeModeType == BFLevel.ArcadeModeType.Mix);
        itsGORun.SetActive(BFGameController.itsArcadeModeType == BFLevel.ArcadeModeType.Run);
        itsGOFight.SetActive(BFGameController.itsArcadeModeType == BFLevel.ArcadeModeType.Fight);
    }

    public GameObject itsGOMix;
    public GameObject itsGORun;
    public GameObject itsGOFight;
}
