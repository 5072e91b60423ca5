/*
 * Sets a TextMeshPro label to the translation of its key each time the object is enabled, using
 * the language current at that moment.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class LocalizationTextDisableController : MonoBehaviour {

	public string key;



	private TextMeshProUGUI textMeshProGUI;

    private void OnEnable()
    {
		Init();
    }


	private void Init(){

		
		textMeshProGUI = this.gameObject.GetComponent<TextMeshProUGUI>();

			textMeshProGUI.text = LocalizationManager.Instance.GetCurrentTranslation(key);

		
		


	}
}
