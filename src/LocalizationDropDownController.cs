/*
 * Keeps a Dropdown's option captions in the current language. It registers with
 * LocalizationManager in Awake and snapshots each option's startup caption. On every language
 * change it maps known English captions to translation keys and writes the translated text back
 * into the dropdown.
 */
using UnityEngine;
using System.Collections.Generic;


using UnityEngine.UI;

public class LocalizationDropDownController : MonoBehaviour {

	private Dropdown currentDropDown;

	private List<Dropdown.OptionData> dropDownOptionList;

	/// <summary>
	/// Holds the startup caption for each OptionData object, matched by reference, so later
	/// language changes always work from English rather than from a previous translation.
	/// </summary>
	private Dictionary<Dropdown.OptionData, string> englishCaptions = new Dictionary<Dropdown.OptionData, string>();


	void Awake () {

		Init ();
	}

	void Start () {
		
	}

	void Update () {
		
	}

	private void Init(){

		// Subscription happens in Awake, so a language change raised before this component wakes
		// is not seen.
		LocalizationManager.Instance.OnLanguageChange += OnLangauageChanged;

		currentDropDown = this.GetComponent<Dropdown>();

		dropDownOptionList = currentDropDown.options;

		foreach (var option in dropDownOptionList) {
			englishCaptions[option] = option.text;
		}

	}

	private void OnLangauageChanged(LanguageType langaugeType){

		foreach (var option in dropDownOptionList) {

			// Each entry is first restored to the English caption it had at startup. Entries whose
			// text is not in this list are left as they are.
			string englishText;
			if(englishCaptions.TryGetValue(option, out englishText)){
				option.text = englishText;
			}

			// Each caption selects a key, such as "Learning Cards" to "LearningCards". A key
			// missing from the loaded tables makes GetCurrentTranslation throw, which stops the
			// loop for the rest of the options.
			if(option.text.Equals("Login")){
			option.text = LocalizationManager.Instance.GetCurrentTranslation("Login");
			}else if(option.text.Equals("Space Racer")){
			option.text = LocalizationManager.Instance.GetCurrentTranslation("SpaceRacerTitle");
			}else if(option.text.Equals("Earth Defender")){
			option.text = LocalizationManager.Instance.GetCurrentTranslation("EarthDefenderTitle");
			}else if(option.text.Equals("Moon Walker")){
			option.text = LocalizationManager.Instance.GetCurrentTranslation("MoonWalkerTitle");
			}else if(option.text.Equals("Pretest")){
			option.text = LocalizationManager.Instance.GetCurrentTranslation("Pretest");
			}else if(option.text.Equals("PostTest")){
			option.text = LocalizationManager.Instance.GetCurrentTranslation("Posttest");
			}else if(option.text.Equals("Learning Cards")){
			option.text = LocalizationManager.Instance.GetCurrentTranslation("LearningCards");
			}else if(option.text.Equals("Dashboard")){
			option.text = LocalizationManager.Instance.GetCurrentTranslation("Dashboard");
			}else if(option.text.Equals("Please Select A Level")){
			option.text = LocalizationManager.Instance.GetCurrentTranslation("SelectALevel");
			}



		}
				
		// Reassigning the options lets the dropdown redraw the caption of the selected entry with
		// the new text.
		currentDropDown.options = dropDownOptionList;
	}
				


}
