/*
 * Turns off the sky box of every registered world, then turns on the given one if it is not null.
 */
using UnityEngine;

public class BFSkyBoxes : MonoBehaviour {

	public void SetSkyBox(KGFSkyBox theSkyBox)
	{
		foreach (BFWorld aWorld in KGFAccessor.GetObjects<BFWorld>())
		{
			if (aWorld.itsSkyBox != null)
			{
				aWorld.itsSkyBox.Enable(false);
			}
		}

		if (theSkyBox != null)
		{
			theSkyBox.Enable(true);
		}
	}
}
