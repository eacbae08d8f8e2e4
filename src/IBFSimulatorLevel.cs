/*
 * Declares events a simulator level raises when its current tile changes, tiles are added or
 * removed, the level finishes, or it has loaded.
 */
using UnityEngine;

public interface IBFSimulatorLevel
{
    event System.Action<object, System.EventArgs> EventTileCurrentChanged;
    event System.Action<object, System.EventArgs> EventTileAdded;
    event System.Action<object, System.EventArgs> EventTileRemoved;

    event System.Action<object, System.EventArgs> EventLevelFinished;
    event System.Action<object, System.EventArgs> EventLoaded;
}
