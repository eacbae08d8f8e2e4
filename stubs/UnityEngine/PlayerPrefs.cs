// Stand-in for UnityEngine.PlayerPrefs (the engine cannot be had here): a text file under persistentDataPath, written on each change.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, int> itsValues;
		static string itsPath;

		// read again when the data folder changes or after Frame.Clear
		static Dictionary<string, int> Values
		{
			get
			{
				string aPath = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
				if (itsValues != null && aPath == itsPath)
					return itsValues;
				itsPath = aPath;
				itsValues = new Dictionary<string, int>();
				if (File.Exists(aPath))
				{
					foreach (string aLine in File.ReadAllLines(aPath))
					{
						string[] aParts = aLine.Split('\t');
						if (aParts.Length == 3 && aParts[1] == "i")
							itsValues[aParts[0]] = int.Parse(aParts[2]);
					}
				}
				return itsValues;
			}
		}

		internal static void Reload()
		{
			itsValues = null;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int aValue;
			return Values.TryGetValue(key, out aValue) ? aValue : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			// Each SetInt rewrites the whole file at once; Unity keeps changes in memory and
			// writes them on PlayerPrefs.Save or when the application quits.
			Write();
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		static void Write()
		{
			StringBuilder aText = new StringBuilder();
			foreach (KeyValuePair<string, int> anEntry in itsValues)
				aText.Append(anEntry.Key).Append("\ti\t").Append(anEntry.Value).Append('\n');
			File.WriteAllText(itsPath, aText.ToString());
		}
	}
}
