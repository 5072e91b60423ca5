using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Loads the localization table from Resources.
/// </summary>
public class XmlLoader
{
  private const string XML_FILE_PATH = "Xml/LocalizationSystem";

  /*
	 * loads one xml file from Resources
	 *
	 * i.e Xml/LocalizationSystem would be an Assets/Resources/Xml/LocalizationSystem.xml
	 */

  public static TextReader ReadXML()
  {
    Debug.Log("XmlLoader.ReadXML ()");

    // Load localization xml file
    TextAsset xmlFile = Resources.Load(XML_FILE_PATH, typeof(TextAsset )) as TextAsset;
    Debug.Log("textAsset = " + xmlFile.text);

    // The caller owns the reader and gets the whole file as in-memory text.
    TextReader textReader = new StringReader(xmlFile.text);

    Debug.Log("XmlLoader.ReadXML () COMPLETE");

    return textReader;
  }
}
