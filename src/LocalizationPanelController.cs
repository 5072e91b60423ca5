/*
 * Shows only the button for the language not in use and asks LocalizationManager to switch when
 * that button is clicked.
 */
using UnityEngine.UI.ProceduralImage;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LocalizationPanelController : MonoBehaviour {

	private Button englishButton;

	private Button spanishButton;


	private ProceduralImage englishButtonImage;

	private ProceduralImage spanishButtonImage;


	void Awake () {

		Init ();
		// English is the starting language, so only the Spanish button is visible at first.
		englishButton.gameObject.SetActive (false);
	}



	private void OnEnglishButtonClicked(){

		// The language change waits for the tables to load, but the buttons swap at once.
		LocalizationManager.Instance.ChangeLanguage (LanguageType.ENGLISH);
		englishButton.gameObject.SetActive (false);
		spanishButton.gameObject.SetActive (true);

	}

	private void OnSpanishButtonClicked(){

		LocalizationManager.Instance.ChangeLanguage(LanguageType.SPANISH);
		spanishButton.gameObject.SetActive (false);
		englishButton.gameObject.SetActive (true);


	}

	private void Init(){


		// Both buttons are found by name through ReferenceManager, and each must carry a Button
		// component.
		englishButton = ReferenceManager.Instance.Find("EnglishButton").GetComponent<Button> ();
		englishButton.onClick.AddListener (OnEnglishButtonClicked);

		spanishButton = ReferenceManager.Instance.Find("SpanishButton").GetComponent<Button> ();
		spanishButton.onClick.AddListener(OnSpanishButtonClicked);


		englishButtonImage = englishButton.GetComponent<ProceduralImage>();

		spanishButtonImage = spanishButton.GetComponent<ProceduralImage>();


			}

}
