using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents a tile. Can be spawned by the world builder.
/// </summary>
public class BFTile : MonoBehaviour
{
	/// <summary>
	/// The type.
	/// </summary>
	public BFLevel.TileType itsType = BFLevel.TileType.Straight;
	
	/// <summary>
	/// Tile extra info.
	/// </summary>
	public enum TileExtraInfo
	{
		None,
		Save,
		CombatNear,
		CombatFar,
	}
	/// <summary>
	/// The tile extra info.
	/// </summary>
	public TileExtraInfo itsExtraInfo;
	
	/// <summary>
	/// The side way max distance.
	/// </summary>
	public static int itsSideWayMaxDistance = 2;
	
	/// <summary>
	/// The variation this tile uses. 
	/// </summary>
	public int itsVariation;

	/// <summary>
	/// The enemies this tile has.
	/// </summary>
	public BFTileEnemy[] itsEnemies = new BFTileEnemy[0];
	/// <summary>
	/// The traps this tile has.
	/// </summary>
	private BFTrap[] itsTraps = new BFTrap[0];
	
	/// <summary>
	/// The item spaces where items can be spawned.
	/// </summary>
	public Transform[] itsItemSpaces;
	
	/// <summary>
	/// The item spaces best items.
	/// </summary>
	public Transform[] itsItemSpacesBestItems;

	/// <summary>
	/// The item path will be drawn in the editor.
	/// </summary>
	public ItemPath[] itsItemPaths;
	
	/// <summary>
	/// The path the character is running.
	/// </summary>
	public Path[] itsPaths = new Path[0];

	/// <summary>
	/// Determines whether this tile is mirrored.
	/// </summary>
	[HideInInspector]
	public bool itsMirrored;

	/// <summary>
	/// Determines whether doubles should be fixed.
	/// </summary>
	public bool itsFixDoubles;

	/// <summary>
	/// The end of the path for the specified lane.
	/// </summary>
	/// <param name='theIndex'>
	/// The index.
	/// </param>
	public Transform GetEnemyPosition (int theIndex)
	{
		// Returns null when the index is past the enemy slots, the slot is unassigned or it has no
		// enemy position.
		if (theIndex < itsEnemies.Length && itsEnemies [theIndex] != null && itsEnemies [theIndex].HasEnemy ()) {
			return itsEnemies [theIndex].GetEnemyPosition ();
		}
		return null;
	}
	
	
	/// <summary>
	/// Gets the has enemy position at the specified enemy position.
	/// </summary>
	/// <returns><c>true</c>, if has enemy position was gotten, <c>false</c> otherwise.</returns>
	/// <param name="theIndex">The index.</param>
	public bool GetHasEnemyPosition (int theIndex)
	{
		// The null check on the slot lets an unassigned inspector entry count as "no enemy"
		// instead of throwing.
		if (theIndex < itsEnemies.Length && itsEnemies [theIndex] != null && itsEnemies [theIndex].HasEnemy ()) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="BFTile"/> has a turn choice.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance has turn choice; otherwise, <c>false</c>.
	/// </value>
	public bool GetHasTurnChoice ()
	{
		// Queries children on every call rather than using the traps cached in Awake, so traps
		// added or activated later are still seen; inactive children are not included here.
		BFTrap[] traps = GetComponentsInChildren<BFTrap> ();
		foreach (BFTrap trap in traps) {
			if (trap.itsType == BFTrap.TrapType.TurnLeft || trap.itsType == BFTrap.TrapType.TurnRight || trap.itsType == BFTrap.TrapType.TurnLeftRight) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Reset this instance.
	/// </summary>
	public void Reset ()
	{
		// Resets traps, enemies and autopilots found among the active children, so a reused tile
		// can be entered again.
		BFTrap[] traps = GetComponentsInChildren<BFTrap> ();
		foreach (BFTrap trap in traps) {
			trap.Reset ();
		}
		
		BFTileEnemy[] enemies = GetComponentsInChildren<BFTileEnemy> ();
		foreach (BFTileEnemy enemy in enemies) {
			enemy.Reset ();
		}
		BFAutoPilot[] autoPilots = GetComponentsInChildren<BFAutoPilot> ();
		foreach (BFAutoPilot autoPilot in autoPilots) {
			autoPilot.Reset ();
		}
	}
	
	/// <summary>
	/// The side way to left or right of the path.
	/// </summary>
	public BFSimulator.SideWayType itsSideWayOnRespawn;
	
	/// <summary>
	/// Draws all paths in the editor for debug purpose.
	/// </summary>
	void OnDrawGizmos ()
	{
		// Item spaces are drawn with a different icon from the best-item spaces so the two sets
		// can be told apart in the scene view.
		foreach (Transform space in itsItemSpaces) {
			if (space != null) {
				Gizmos.DrawIcon (space.position, "item.psd");
			}
		}
		
		foreach (Transform bestSpace in itsItemSpacesBestItems) {
			if (bestSpace != null) {
				Gizmos.DrawIcon (bestSpace.position, "skull_icon.png");
			}
		}
		
		
		foreach (ItemPath path in itsItemPaths) {
			if (path != null) {
				foreach (Transform space in path.itsSpaces) {
					if (space != null) {
						Gizmos.DrawIcon (space.position, "item.psd");
					}
				}
			}
		}
		
		
		// Only paths with at least two points are drawn, because GetSideWay needs two points to
		// get the direction of the last segment.
		for (int i =0; i < itsPaths.Length; i++) {
			if (itsPaths [i].itsPoints.Length >= 2) {
				// This null check comes after the Length read above, so a null point array throws
				// before it can be logged.
				if (itsPaths [i].itsPoints == null) {
					Debug.LogError ("itsPath[" + i + "].itsPoints=null");
					continue;
				}
				
				iTween.DrawPathGizmos (itsPaths [i].itsPoints, Color.red);
				// The yellow lines mark itsSideWayMaxDistance on each side of the red path; with
				// the default 2 they sit 2 units left and right.
				iTween.DrawPathGizmos (GetSideWay (ToPoints (itsPaths [i].itsPoints), itsSideWayMaxDistance, Vector3.up), Color.yellow);
				iTween.DrawPathGizmos (GetSideWay (ToPoints (itsPaths [i].itsPoints), -itsSideWayMaxDistance, Vector3.up), Color.yellow);
			}
		}
	}
	
	/// <summary>
	/// Converts the Transforms to points.
	/// </summary>
	/// <returns>The points.</returns>
	/// <param name="theTransforms">The transforms.</param>
	Vector3[] ToPoints (Transform[] theTransforms)
	{
		List<Vector3> list = new List<Vector3> ();
		for (int i = 0; i < theTransforms.Length; i++) {
			list.Add (theTransforms [i].position);
		}
		return list.ToArray ();
	}
	
	/// <summary>
	/// Calculates the points that are between left and right of the main way.
	/// </summary>
	/// <returns>The side way points.</returns>
	/// <param name="theMainWay">The main way.</param>
	/// <param name="theDistance">The distance.</param>
	/// <param name="theNormal">The normal.</param>
	Vector3[] GetSideWay (Vector3[] theMainWay, float theDistance, Vector3 theNormal)
	{
		List<Vector3> list = new List<Vector3> ();
		for (int i = 0; i< theMainWay.Length-1; i++) {
			
			// Each point is offset along the cross of the normal and its outgoing segment, so the
			// offset is horizontal when the normal is up.
			Vector3 direction = theMainWay [i + 1] - theMainWay [i];
			Vector3 side = Vector3.Cross (theNormal, direction).normalized * theDistance;
			list.Add (theMainWay [i] + side);
		}
		// The last point has no outgoing segment, so it reuses the direction of the final segment.
		Vector3 lastDirection = theMainWay [theMainWay.Length - 1] - theMainWay [theMainWay.Length - 2];
		Vector3 lastSide = Vector3.Cross (theNormal, lastDirection).normalized * theDistance;
		list.Add (theMainWay [theMainWay.Length - 1] + lastSide);
		
		return list.ToArray ();
	}
	
	/// <summary>
	/// Path with LinkDirection.
	/// </summary>
	[System.Serializable]
	public class Path
	{
		public LinkDirection itsDir;
		public Transform[] itsPoints = new Transform[0];	
	}
	
	/// <summary>
	/// A special item will be placed along this way.
	/// </summary>
	[System.Serializable]
	public class ItemPath
	{
		public Transform[] itsSpaces = new Transform[0];
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake ()
	{
		// Passing true includes inactive children, so GetHasTraps counts traps that are switched
		// off at start.
		itsTraps = GetComponentsInChildren<BFTrap> (true);
		itsParticleSystems = GetComponentsInChildren<ParticleSystem> (true);

		
		// Trap stamps found among active children at Awake are switched on and off together by
		// Show and Hide.
		itsThingsToDisable.AddRange (GetComponentsInChildren<BFTrapStamp> ());
		
		BFAutoPilot[] autoPilots = GetComponentsInChildren<BFAutoPilot> ();
		foreach (BFAutoPilot autoPilot in autoPilots) {
			// Each autopilot gets a back reference to its owning tile before any Reset or Show
			// runs.
			autoPilot.itsTile = this;
		}
	}
	
	/// <summary>
	/// The particle systems.
	/// </summary>
	ParticleSystem[] itsParticleSystems;
	
	/// <summary>
	/// Enables Particles.
	/// </summary>
	public void Show ()
	{
		// Guarded so an already active tile is not activated again.
		if (!gameObject.activeSelf) {
			gameObject.SetActive (true);		
		}
		foreach (ParticleSystem ps in itsParticleSystems) {
			ps.enableEmission = true;
		}
		
		foreach (MonoBehaviour mb in itsThingsToDisable) {
			mb.enabled = true;
		}
	}
	
	/// <summary>
	/// The things to disable. Needed for visibale and runtime creation
	/// </summary>
	List<MonoBehaviour> itsThingsToDisable = new List<MonoBehaviour> ();
	
	/// <summary>
	/// Disables particles.
	/// </summary>
	public void Hide ()
	{
		// Hide moves the tile far off to the side instead of deactivating it; Show only
		// reactivates and does not move it back, so the caller must place it again.
		transform.position = new Vector3 (10000, 0, 0);
		foreach (ParticleSystem ps in itsParticleSystems) {
			ps.enableEmission = false;
		}
		
		foreach (MonoBehaviour mb in itsThingsToDisable) {
			mb.enabled = false;
		}
	}
	
	/// <summary>
	/// Gets path with the specified linkDirection.
	/// </summary>
	/// <returns>
	/// The path.
	/// </returns>
	/// <param name='theLinkDirection'>
	/// The linkDirection [left, right, straight].
	/// </param>
	public Path GetPath (LinkDirection theLinkDirection)
	{
		for (int i = 0; i < itsPaths.Length; i++) {
			if (itsPaths [i].itsDir == theLinkDirection) {
				return itsPaths [i];
			}
		}
		// Returns null after logging when no path has the direction; callers must check for null.
		Debug.LogError ("Cannot find path with direction: " + theLinkDirection + " in tile: " + gameObject.name);
		return null;
	}
	
	/// <summary>
	/// Gets the index of the path with the specified linkDirection.
	/// </summary>
	/// <returns>
	/// The path index.
	/// </returns>
	/// <param name='theLinkDirection'>
	/// The linkDirection [left, right, straight].
	/// </param>
	public int GetPathIndex (LinkDirection theLinkDirection)
	{
		
		for (int i = 0; i < itsPaths.Length; i++) {
			if (itsPaths [i].itsDir == theLinkDirection) {
				return i;
			}
		}
		// Returns -1 after logging when no path has the direction, matching the null from GetPath.
		Debug.LogError ("Cannot find path with direction: " + theLinkDirection + " in tile: " + gameObject.name);
		return -1;
	}
	
	/// <summary>
	/// Determines whether this tile has traps.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance has traps; otherwise, <c>false</c>.
	/// </returns>
	public bool GetHasTraps ()
	{
		// Counts the traps cached in Awake, inactive ones included.
		return itsTraps.Length > 0;
	}
	
}
