using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
/// <summary>
/// Translates once each time the object is enabled, so it picks up the language current at that
/// moment without subscribing.
/// </summary>
public class LocalizationTextDisableController : MonoBehaviour {

	public string key;



	private TextMeshProUGUI textMeshProGUI;

    private void OnEnable()
    {
		StartCoroutine(Init());
    }


	private IEnumerator Init(){

		
		textMeshProGUI = this.gameObject.GetComponent<TextMeshProUGUI>();

			// Waits until the dictionaries have loaded, as ChangeLanguage does. Throws if key is
			// missing from the current language's dictionary.
			while (!LocalizationManager.Instance.HasPopulatedLanguageDictionaries) {
				yield return new WaitForEndOfFrame ();
			}
			textMeshProGUI.text = LocalizationManager.Instance.GetCurrentTranslation(key);

		
		


	}
}
