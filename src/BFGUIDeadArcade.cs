/*
 * Arcade death screen: on enabling, shows the elapsed time as minutes:seconds and the distance in
 * whole meters.
 */
using UnityEngine;

public class BFGUIDeadArcade : KGFObject
{
    public UILabel itsLabelTime;
    public UILabel itsLabelDistance;

    void OnEnable ()
    {
        int aTime = (int)BFGameController.GetGameTime();
        itsLabelTime.text = string.Format("{0:00}:{1:00}", aTime / 60, aTime % 60);

        itsLabelDistance.text  = string.Format("{0} meters", (int)KGFAccessor.GetObject<BFGameController>().GetDistance());
    }
}
