/*
 * Updates a TextMeshPro label with the translation of its key on each language change; the text is
 * untouched until the first change.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class LocalizationTextMeshProController : MonoBehaviour {

	public string key;



	private TextMeshProUGUI textMeshProGUI;

	void Awake () {

		Init ();
	}



	private void Init(){

		LocalizationManager.Instance.OnLanguageChange += OnLangauageChanged;

		textMeshProGUI = this.gameObject.GetComponent<TextMeshProUGUI>();

	}


	private void OnLangauageChanged(LanguageType langaugeType){

		// If there is no TextMeshProUGUI component, the handler does nothing.
		if(textMeshProGUI!=null){
		textMeshProGUI.text = LocalizationManager.Instance.GetCurrentTranslation(key);
		}
	}
}
