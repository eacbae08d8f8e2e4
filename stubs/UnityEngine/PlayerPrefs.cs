// Stand-in for UnityEngine.PlayerPrefs (the engine cannot be had here): a text file under persistentDataPath, written on each change.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> itsValues;
		static string itsPath;

		// read again when the data folder changes or after Frame.Clear
		static Dictionary<string, object> Values
		{
			get
			{
				string aPath = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
				if (itsValues != null && aPath == itsPath)
					return itsValues;
				itsPath = aPath;
				itsValues = new Dictionary<string, object>();
				if (File.Exists(aPath))
				{
					foreach (string aLine in File.ReadAllLines(aPath))
					{
						string[] aParts = aLine.Split('\t');
						if (aParts.Length == 3)
							itsValues[Unescape(aParts[0])] = aParts[1] == "i" ? (object)int.Parse(aParts[2]) : Unescape(aParts[2]);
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
			object aValue;
			return Values.TryGetValue(key, out aValue) && aValue is int ? (int)aValue : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			Write();
		}

		public static string GetString(string key, string defaultValue = "")
		{
			object aValue;
			return Values.TryGetValue(key, out aValue) && aValue is string ? (string)aValue : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			Write();
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Write();
		}

		static void Write()
		{
			StringBuilder aText = new StringBuilder();
			foreach (KeyValuePair<string, object> anEntry in itsValues)
				aText.Append(Escape(anEntry.Key)).Append(anEntry.Value is int ? "\ti\t" : "\ts\t").Append(Escape(anEntry.Value.ToString())).Append('\n');
			File.WriteAllText(itsPath, aText.ToString());
		}

		static string Escape(string theText)
		{
			return theText.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string theText)
		{
			StringBuilder aText = new StringBuilder();
			for (int i = 0; i < theText.Length; i++)
			{
				char aChar = theText[i];
				if (aChar == '\\' && i + 1 < theText.Length)
				{
					i++;
					aChar = theText[i] == 't' ? '\t' : theText[i] == 'n' ? '\n' : theText[i] == 'r' ? '\r' : theText[i];
				}
				aText.Append(aChar);
			}
			return aText.ToString();
		}
	}
}
