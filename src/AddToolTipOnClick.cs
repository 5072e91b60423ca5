/*
 * Each click of the Button on this object spawns a tooltip prefab loaded from Resources under the
 * object tagged HUD. The tooltip sits 100 units above this object at a fifth of the prefab's
 * scale, and it shows the current translation of key.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddToolTipOnClick : MonoBehaviour
{
    public string key;
    public string textToShow = "You Clicked It!";

    // Start is called before the first frame update
    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            Touched();
        });
    }

    void Touched() {
        string TooltipPath = "Prefabs/Tooltip";
        Resources.Load(TooltipPath);
        GameObject toolTip;
        toolTip = Object.Instantiate((GameObject)Resources.Load(TooltipPath, typeof(GameObject)), GameObject.FindGameObjectWithTag("HUD").transform);
        toolTip.transform.position = transform.position + new Vector3(0, 100, 0);
        toolTip.transform.localScale = new Vector3(0.2f,0.2f,1);
        toolTip.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = LocalizationManager.Instance.GetCurrentTranslation(key);
    }
}
