/*
 * Loads a language file from Resources/Languages into Globals.Message, keyed by each Message
 * element's id attribute with its text as the value.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;

[System.Serializable]
public class Utilities : MonoBehaviour
{
	public static void LoadLanguage(object xmlFilename)
	{
		XmlTextReader xml = null;

		// Cleared first, so a missing or malformed file leaves the table empty or holding only
		// entries read before the logged error.
		Globals.Message.Clear();
		
		string fileName = Application.dataPath + "/Resources/Languages/" + xmlFilename;
		try
		{
			xml = new XmlTextReader(fileName);
			xml.XmlResolver = null;

			string id = null;
			string text = null;

			while (xml.Read())
			{
				if (xml.IsStartElement("Language"))
				{
				}
				if (xml.IsStartElement("Message"))
				{
					id = xml.GetAttribute("id");
					text = xml.ReadString();
					
					Globals.Message.Add(id,text);
				}
			}
		}
		catch (Exception ex)
		{
			Debug.Log(ex);
		}
		finally
		{
			if(xml != null) xml.Close();
		}
	}
	
	// end of class
}
