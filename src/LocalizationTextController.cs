/*
 * Sets a UI Text to the translation of its key on each language change raised after Awake; until
 * then it keeps its authored text.
 */
using UnityEngine;
using UnityEngine.UI;


public class LocalizationTextController : MonoBehaviour {

	public string key;



	private Text text;

	void Awake () {

		Init ();
	}



	private void Init(){

		LocalizationManager.Instance.OnLanguageChange += OnLangauageChanged;

		text = this.gameObject.GetComponent<Text>();

	}


	private void OnLangauageChanged(LanguageType langaugeType){

		// If there is no Text component, the handler does nothing.
		if(text!=null){
		text.text = LocalizationManager.Instance.GetCurrentTranslation(key);
		}
	}



}
