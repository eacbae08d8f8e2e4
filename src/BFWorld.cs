using System;
using UnityEngine;

/// <summary>
/// Represents the world object. Is attached to the world prefab.
/// </summary>
public class BFWorld : KGFObject
{
	#region Fields
	
	/// <summary>
	/// CSV file that contains the information about how to create the world in the editor.
	/// </summary>
	public TextAsset itsScenario;
	
	/// <summary>
	/// The sky box the main camera uses.
	/// </summary>
	public KGFSkyBox itsSkyBox;
	
	/// <summary>
	/// The tiles this world uses.
	/// </summary>
	public BFTile[] itsTiles;
	
	/// <summary>
	/// The sky box material.
	/// </summary>
	public Material itsSkyBoxMaterial;
	
	/// <summary>
	/// The background music to play for this level.
	/// </summary>
	public string itsMusic = string.Empty;
	
	
	/// <summary>
	/// The random item factory for this world.
	/// </summary>
	public RandomItem[] itsItems = new RandomItem[0];
	
	
	/// <summary>
	/// The random item factory for the path.
	/// </summary>
	public RandomItem[] itsItemsForPath = new RandomItem[0];
	
	/// <summary>
	/// Determines whether fog should be used.
	/// </summary>
	public bool itsFog;
	
	/// <summary>
	/// How fog should be calculated.
	/// </summary>
	public FogMode itsFogMode = FogMode.ExponentialSquared;
	
	/// <summary>
	/// Gets or sets the fog color.
	/// </summary>
	public Color itsFogColor;
	
	/// <summary>
	/// Gets or sets the fog density.
	/// </summary>
	public float itsFogDensity = 0.02f;
	
	/// <summary>
	///  Gets or sets the distance fog starts.
	/// </summary>
	public float itsFogLinearStart;
	
	/// <summary>
	/// Gets or sets the distance fog ends.
	/// </summary>
	public float itsFogLinearEnd = 60f;
	
	/// <summary>
	/// The particle that should be attached to the character. Jumping only (although we assign it as child to the scene not the camera, since those particle stick to the world on the track).
	/// </summary>
	public GameObject itsGOAttachToCharacter;
	
	/// <summary>
	/// The particle that should be attached to the character. NOT Jumping only allowed (although we assign it as child to the scene not the camera, since those particle stick to the world on the track).
	/// </summary>
	public GameObject itsGOAttachToCharacterNotJump;
	#endregion
	
	#region Types
	
	/// <summary>
	/// A random item factory, can be used to spawn items of your inventory in the world.
	/// </summary>
	[System.Serializable]
	public class RandomItem
	{
		public enum DistributeType
		{
			World,
			Tile
		}
		
		/// <summary>
		/// The identifier for the item. Links with the BFItem#itsID.
		/// </summary>
		public string itsID;
		
		/// <summary>
		/// The count of items to spawn.
		/// </summary>
		public float itsCount;
		
		/// <summary>
		/// The type if acounts to world or per tile. Is only supported for BFLevel#itsItems not itsPathItems.
		/// </summary>
		public DistributeType itsDistributeType;
	}
	#endregion
	#region Methods
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		// Fog and skybox are global render settings, so this world's values replace those of the
		// world loaded before it.
		RenderSettings.fog = itsFog;
		RenderSettings.fogColor = itsFogColor;
		RenderSettings.fogMode = itsFogMode;
		RenderSettings.fogDensity = itsFogDensity;
		// Start and end distances matter only for linear fog mode; density is used by the
		// exponential modes.
		RenderSettings.fogStartDistance = itsFogLinearStart;
		RenderSettings.fogEndDistance = itsFogLinearEnd;
		
		RenderSettings.skybox = itsSkyBoxMaterial;
		
		// Only one of the two particle objects is attached; the not-jump one is used only when the
		// jump one is empty.
		if (itsGOAttachToCharacter != null) {
			// The scale and rotation are reset after reparenting so the effect sits at the
			// character origin with no inherited offset.
			itsGOAttachToCharacter.transform.parent = KGFAccessor.GetObject<BFCharacter> ().transform;
			itsGOAttachToCharacter.transform.localPosition = Vector3.zero;
			itsGOAttachToCharacter.transform.localScale = Vector3.one;
			itsGOAttachToCharacter.transform.localEulerAngles = Vector3.zero;
			
			itsGOAttachToCharacter.SetActive (true);
		} else {
			if (itsGOAttachToCharacterNotJump != null) {
				// This one follows the simulator's default camera root instead of the character.
				itsGOAttachToCharacterNotJump.transform.parent = KGFAccessor.GetObject<BFSimulator> ().itsTransformCameraRootDefault;
				itsGOAttachToCharacterNotJump.transform.localPosition = Vector3.zero;
				itsGOAttachToCharacterNotJump.transform.localScale = Vector3.one;
				itsGOAttachToCharacterNotJump.transform.localEulerAngles = Vector3.zero;
			
				itsGOAttachToCharacterNotJump.SetActive (true);
			}
		}
	}
	
	
	/// <summary>
	/// Destroys all particles.
	/// </summary>
	public void Unload ()
	{	
		// Both attached objects are destroyed, as after Start they are parented outside the world.
		if (itsGOAttachToCharacter != null) {
			Destroy (itsGOAttachToCharacter);
		}
		if (itsGOAttachToCharacterNotJump != null) {
			Destroy (itsGOAttachToCharacterNotJump);
		}
	}
	#endregion
	
}
