using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using OrbCreationExtensions;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;
using System.Linq;

public class LocalizationManager : Singleton<LocalizationManager> {

	public LocalizationDelegates OnLanguageChange;	


	private LanguageType currentSelectLangaugeType;

	public LanguageType CurrentSelectLangauageType {
		get {
			return currentSelectLangaugeType;
		}
		set {
			currentSelectLangaugeType = value;
		}
	}




	private Dictionary<string, string> englishDictionary;

	private Dictionary<string, string> spanishDictionary;

	private bool hasPopulatedLanguageDictionaries;

	public bool HasPopulatedLanguageDictionaries {
		get {
			return hasPopulatedLanguageDictionaries;
		}
	}


	/// <summary>
	/// Awake this instance.
	/// </summary>
	public override void Awake () {
		base.Awake ();

		// Turns off Mono's threaded XML serializer generation.
		System.Environment.SetEnvironmentVariable ("MONO_XMLSERIALIZER_THS", "no");

		Init ();
	}

	public override void OnApplicationQuit(){

		base.OnApplicationQuit ();

		RemoveAllLanguageChangeDelegates ();

	}

	private void Init(){

		CurrentSelectLangauageType = LanguageType.ENGLISH;

		// Loading is asynchronous, so translations are not ready when Awake returns;
		// ChangeLanguage waits for them, GetCurrentTranslation does not.
		StartCoroutine (loadStreamingAsset ("LocalizationSystem.xml"));
	}




	private IEnumerator loadStreamingAsset(string fileName){

		string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, fileName);




		// On platforms where streaming assets sit behind a URL (such as Android or WebGL) the file
		// must be fetched with a web request instead of File IO.
		if (filePath.Contains("://"))
		{

			var www = UnityWebRequest.Get(filePath);
			yield return www.SendWebRequest();
			LocalizationManager.Instance.LoadXML (www.downloadHandler.text);
		}
		else{



			string dataAsJson = File.ReadAllText(filePath);
			yield return new WaitForSeconds(0.0f);


			LocalizationManager.Instance.LoadXML (dataAsJson);

		}

	}



	public void LoadXML(string data){	



		Hashtable xmlData = SimpleXmlImporter.Import(data, false);



		var languages = xmlData.GetNodeAtPath(new []{"LocalizationService", "Languages"});
		var l = (ArrayList) languages;
		// The first Languages entry is taken as English and the second as Spanish, so their order
		// in the file matters.
		var english = ((Hashtable)l[0]).GetNodeAtPath (new []{"LanguageItems"});
		var spanish = ((Hashtable)l[1]).GetNodeAtPath (new []{ "LanguageItems"});
		// ToDictionary throws on a duplicate Key in either language.
		englishDictionary = ((ArrayList)english).ToArray()
			.ToDictionary(x => ((Hashtable)x).GetValue("Key").ToString(),
				x => ((Hashtable)x).GetValue("Value").ToString());


		spanishDictionary = ((ArrayList)spanish).ToArray()
			.ToDictionary(x => ((Hashtable)x).GetValue("Key").ToString(),
				x => ((Hashtable)x).GetValue("Value").ToString());

		hasPopulatedLanguageDictionaries = true;
	}




	private void OnLanguageChanged(LanguageType langaugeType){

	}



	private void RemoveAllLanguageChangeDelegates(){

		if (OnLanguageChange == null) return;

		var delegateList = OnLanguageChange.GetInvocationList();

		foreach (var item in delegateList) {

			// Each handler is removed one by one so subscribers from destroyed objects are not
			// kept alive past quit.
			OnLanguageChange -= (LocalizationDelegates)item;

		}
	}





	public void ChangeLanguage(LanguageType langaugeType){

		StartCoroutine (ChangeLanguageCoroutine (langaugeType));

	}
	private IEnumerator ChangeLanguageCoroutine(LanguageType langaugeType){
		// Waits until the XML has loaded so handlers never query empty dictionaries.
		while (!hasPopulatedLanguageDictionaries) {
			yield return new WaitForEndOfFrame ();
		}

		currentSelectLangaugeType = langaugeType;
		if (OnLanguageChange != null)
			OnLanguageChange(langaugeType);
	}

			public string GetCurrentTranslation(string key){
				
		// Throws KeyNotFoundException for an unknown key rather than falling back to the other
		// language.
		string translation = currentSelectLangaugeType == LanguageType.ENGLISH ? englishDictionary[key] : spanishDictionary[key];

		// Restores angle brackets written escaped in the XML so rich-text tags work; the match has
		// no semicolon, so any following ";" stays in the text.
		return translation.Replace("&lt","<").Replace("&gt",">");
	}



}
