/*
 * Translates the captions of the Dropdown on the same GameObject whenever LocalizationManager
 * raises a language change. Awake stores each option's startup caption, keyed by the option
 * object. On each change, every option is reset to that caption and any recognised English caption
 * is replaced by the text for its translation key. The list is then handed back to the dropdown.
 */
using UnityEngine;
using System.Collections.Generic;


using UnityEngine.UI;

public class BugReportLocalizationDropDownController : MonoBehaviour {

	private Dropdown currentDropDown;

	private List<Dropdown.OptionData> dropDownOptionList;

	/// <summary>
	/// Keys are the OptionData instances present at Awake, compared by reference, so options added
	/// or replaced later are not found and keep their current text.
	/// </summary>
	private Dictionary<Dropdown.OptionData, string> englishCaptions = new Dictionary<Dropdown.OptionData, string>();


	void Awake () {

		Init ();
	}

	private void Init(){

		// The handler stays subscribed for the life of the manager; LocalizationManager drops all
		// subscribers when the application quits.
		LocalizationManager.Instance.OnLanguageChange += OnLangauageChanged;

		currentDropDown = this.GetComponent<Dropdown>();

		dropDownOptionList = currentDropDown.options;

		foreach (var option in dropDownOptionList) {
			englishCaptions[option] = option.text;
		}


	}

	private void OnLangauageChanged(LanguageType langaugeType){

		foreach (var option in dropDownOptionList) {

			// Matching is on the exact English captions, so each entry is first restored to the
			// English caption it had at startup.
			string englishText;
			if(englishCaptions.TryGetValue(option, out englishText)){
				option.text = englishText;
			}

			// Captions map to keys that are not always the same string: "Space Racer" looks up
			// "SpaceRacerTitle" and "PostTest" looks up "Posttest".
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
				
		// Assigning the list back through the options setter makes the dropdown refresh its shown
		// caption.
		currentDropDown.options = dropDownOptionList;
	}
				


}
