/*
 * Saves and loads game state as UTF-8 text files under the persistent data path. Each file holds a
 * version number line followed by one line per component. Those lines come from the components'
 * own Serialize methods and are handed back to their DeSerialize methods in the same order. Story
 * mode uses two files, inventory and story, and loading needs both to exist. Arcade mode uses one
 * file holding character and inventory. The public save methods return at once when the arcade
 * mode flag does not match their mode.
 */
using UnityEngine;
using System.IO;
using System.Text;


public class BFSerializer : KGFObject
{
	/// <summary>
	/// This value is written as the first line of each story file, and a load applies the data only
	/// when the stored number equals it.
	/// </summary>
	const int itsVersionFileStory = 1;
	const int itsVersionFileArcade = 1;
	
	const string itsSaveStoryKey = "BlackFistStory";
	const string itsSaveStoryInventoryKey = "BlackFistStoryInventory";
	const string itsSaveArcadeInventoryKey = "BlackFistArcadeInventory";
	
	/////////////////////////////////////////////////////////////////////////
	// PRIVATE FUNCTIONS
	/////////////////////////////////////////////////////////////////////////
	private string GetFileNameStory()
	{
		return Application.persistentDataPath + "/save_story.txt";
	}
	
	private string GetFileNameStoryInventory()
	{
		return Application.persistentDataPath + "/save_story_inventory.txt";
	}
	
	private string GetFileNameArcade()
	{
		return Application.persistentDataPath + "/save_arcade.txt";
	}
	
	private void SerializeGeneric(string thePrefsKey, string theFileName, string theData)
	{
		// Passing false overwrites any existing file instead of appending to it.
		using (StreamWriter myWriter  = new StreamWriter(theFileName,false,Encoding.UTF8))
		{
			myWriter.Write( theData );
			
			KGFDebug.Log("Saved to:"+theFileName+ " / "+ theData);
		}
	}
	
	private string DeserializeGeneric(string thePrefsKey, string theFileName)
	{
		// A missing file yields an empty string rather than an exception.
		string myString = string.Empty;
		
		if (File.Exists(theFileName))
		{
			using (StreamReader myReader  = new StreamReader(theFileName, Encoding.UTF8))
			{
				myString = myReader.ReadToEnd();
			}
		}
		
		return myString;
	}
	
	
	public void SaveStoryInventory()
	{
		// version nummer
		string myDataVersion = string.Format("{0}",itsVersionFileStory );
		string myDataCharacter = KGFAccessor.GetObject<BFCharacter>().Serialize();
		string myDataInventory = KGFAccessor.GetObject<BFInventory>().Serialize();
		
		string myData = string.Empty;
		
		// Each component's text must stay on one line, because loading splits the file by line
		// breaks and maps row positions to components.
		using( System.IO.StringWriter myWriter  = new System.IO.StringWriter())
		{
			myWriter.WriteLine( myDataVersion );
			myWriter.WriteLine( myDataCharacter );
			myWriter.WriteLine( myDataInventory );
			myData = myWriter.ToString();
		}
      
		SerializeGeneric( itsSaveStoryInventoryKey, GetFileNameStoryInventory(), myData );
	}
	
	public void SaveStory()
	{
		// Story saves are skipped in arcade mode; SaveArcade covers that case.
		if (BFGameController.GetArcadeMode())
			return;
		
		// The inventory file is written first, so a story save refreshes both files that
		// GetHasSaveGame checks.
		SaveStoryInventory();
		
		// version nummer
		string myDataVersion = string.Format("{0}",itsVersionFileStory );
		string myDataGame = KGFAccessor.GetObject<BFGameController>().Serialize();
		string myDataGUI = KGFAccessor.GetObject<BFGUI>().Serialize();
		string myDataSimulatorEnemies = KGFAccessor.GetObject<BFSimulatorEnemies>().Serialize();
		
		string myData = string.Empty;
		
		using( System.IO.StringWriter myWriter  = new System.IO.StringWriter())
		{
			myWriter.WriteLine( myDataVersion );
			myWriter.WriteLine( myDataGame );
			myWriter.WriteLine( myDataGUI );
			myWriter.WriteLine( myDataSimulatorEnemies );
					
			myData = myWriter.ToString();
		}
      
		SerializeGeneric( itsSaveStoryKey, GetFileNameStory(), myData );
	}
	
	public void LoadStoryInventory()
	{
		if (!GetHasSaveGame())
			return;
		
		string myData = DeserializeGeneric( itsSaveStoryInventoryKey, GetFileNameStoryInventory() );
		// Rows line up as 0 version, 1 character and 2 inventory, matching SaveStoryInventory.
		string[] myRows = new string[ 3 ];
		
		using( System.IO.StringReader myReader = new System.IO.StringReader(myData))
		{
			for (int I=0;;I++)
			{
				// ReadLine returns null at the end, so the trailing newline left by the last
				// WriteLine adds no empty row.
				string myRow = myReader.ReadLine();
				if ( myRow == null )
				{
					break;
				}
				myRows[I] = myRow;
			}
		}
		
		int myFileVersion = 0;
		// An empty or missing version line fails to parse and only logs a warning, so nothing is
		// deserialized.
		if (int.TryParse(myRows[ 0 ], out myFileVersion) == true)
		{
			// dann version gleich 1
			if (myFileVersion == itsVersionFileStory)
			{
				KGFAccessor.GetObject<BFCharacter>().DeSerialize( myRows[ 1 ] );
				KGFAccessor.GetObject<BFInventory>().DeSerialize( myRows[ 2 ] );
			}
			else
			{
				Debug.LogError(string.Format("wrong version number of savegame GAME_STORY={0} SAVE={1}",itsVersionFileStory,myFileVersion));
			}
		}
		else
		{
			Debug.LogWarning("could not parse version number in story save game:"+myRows[ 0 ]);
		}
	}
	
	public void LoadStory()
	{	
		if (!GetHasSaveGame())
			return;
		
		// Character and inventory are restored before the game controller, GUI and enemy rows of
		// the story file.
		LoadStoryInventory();
		
		string myData = DeserializeGeneric( itsSaveStoryKey, GetFileNameStory() );
		// Rows line up as 0 version, 1 game controller, 2 GUI and 3 enemies, as written by
		// SaveStory.
		string[] myRows = new string[ 4 ];
		
		using( System.IO.StringReader myReader = new System.IO.StringReader(myData))
		{
			for (int I=0;;I++)
			{
				string myRow = myReader.ReadLine();
				if ( myRow == null )
				{
					break;
				}
				myRows[I] = myRow;
			}
		}
		
		int myFileVersion = 0;
		if (int.TryParse(myRows[ 0 ], out myFileVersion) == true)
		{
			// dann version gleich 1
			if (myFileVersion == itsVersionFileStory)
			{
				KGFAccessor.GetObject<BFGameController>().DeSerialize( myRows[ 1 ] );
				KGFAccessor.GetObject<BFGUI>().DeSerialize( myRows[ 2 ] );
				KGFAccessor.GetObject<BFSimulatorEnemies>().DeSerialize( myRows[ 3 ] );
			}
			else
			{
				Debug.LogError(string.Format("wrong version number of savegame GAME_STORY={0} SAVE={1}",itsVersionFileStory,myFileVersion));
			}
		}
		else
		{
			Debug.LogWarning("could not parse version number in story save game:"+myRows[ 0 ]);
		}
	}
	
	public bool GetHasSaveGame()
	{
		// Both story files must exist; one alone counts as no save game.
		return File.Exists(GetFileNameStory()) && File.Exists(GetFileNameStoryInventory());
	}

	public void DeleteSaveGame()
	{
		// Each file is checked separately, so deleting works when only one of the two exists.
		if (File.Exists(GetFileNameStory()))
		{
			File.Delete(GetFileNameStory());
		}


		if (File.Exists(GetFileNameStoryInventory()))
		{
			File.Delete(GetFileNameStoryInventory());
		}
	}
	
	
	public void SaveArcade()
	{
		if (!BFGameController.GetArcadeMode())
			return;
		
		// version nummer
		string myDataVersion = string.Format("{0}",itsVersionFileArcade );
		// Inventory is read before character here, but the character line is written first, which
		// is the order LoadArcade expects.
		string myDataInventory = KGFAccessor.GetObject<BFInventory>().Serialize();
		string myDataCharacter = KGFAccessor.GetObject<BFCharacter>().Serialize();
		
		string myData = string.Empty;
		
		using( System.IO.StringWriter myWriter  = new System.IO.StringWriter())
		{
			myWriter.WriteLine( myDataVersion );
			myWriter.WriteLine( myDataCharacter );
			
			myWriter.WriteLine( myDataInventory );
			
			myData = myWriter.ToString();
		}
      
		SerializeGeneric( itsSaveArcadeInventoryKey, GetFileNameArcade(), myData );
	}
	
	public void LoadArcade()
	{
		string myData = DeserializeGeneric( itsSaveArcadeInventoryKey, GetFileNameArcade() );
		
		// A missing or empty arcade file leaves the current character and inventory untouched.
		if (string.IsNullOrEmpty( myData ))
			return;
			
		string[] myRows = new string[ 5 ];
		
		using( System.IO.StringReader myReader = new System.IO.StringReader(myData))
		{
			for (int I=0;;I++)
			{
				string myRow = myReader.ReadLine();
				if ( myRow == null )
				{
					break;
				}
				myRows[I] = myRow;
			}
		}
		
		int myFileVersion = 0;
		if (int.TryParse(myRows[ 0 ], out myFileVersion) == true)
		{
			// dann version gleich 1
			if (myFileVersion == itsVersionFileArcade)
			{
				// Row 1 is the character and row 2 the inventory, matching SaveArcade's write
				// order.
				KGFAccessor.GetObject<BFCharacter>().DeSerialize( myRows[ 1 ] );
				KGFAccessor.GetObject<BFInventory>().DeSerialize( myRows[ 2 ] );
			}
			else
			{
				Debug.LogError(string.Format("wrong version number of savegame GAME_ARCADE={0} SAVE={1}",itsVersionFileArcade,myFileVersion));
			}
		}
		else
		{
			Debug.LogWarning("could not parse version number in arcade save game:"+myRows[ 0 ]);
		}
	}
	
	public bool GetHasSaveGameArcade()
	{
		// Unlike story saves, a single file decides whether an arcade save exists.
		return File.Exists(GetFileNameArcade());
	}
	
	public void DeleteSaveGameArcade()
	{
		// Does nothing when no arcade file exists.
		if (File.Exists(GetFileNameArcade()))
		{
			File.Delete(GetFileNameArcade());
		}
	}
}
