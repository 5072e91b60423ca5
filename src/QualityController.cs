/*
 * Lets the player pick High, Medium or Low quality, highlights the chosen button and pushes the
 * choice to subscribed components. Subscribers whose objects are gone or inactive are dropped.
 * While disableUpdateLoop is true, Update samples frame rate into a four-slot ring and writes a
 * machine-speed rating and an FPS figure to labels; PersistentUIController sets that flag when its
 * quality section opens. Each quality change also extends the pause menu's auto-close timer.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public class QualityController : Singleton<QualityController> {

	TextMeshProUGUI qualityFPSLabel;
	TextMeshProUGUI qualitySpeedLabel;
	Button highQualityButton;
	Button medQualityButton;
	Button lowQualityButton;
	ProceduralImage highQualityImage;
	ProceduralImage medQualityImage;
	ProceduralImage lowQualityImage;

	Quality quality = Quality.High;
	ArrayList subscribers = new ArrayList();

	int skipUpdate = 0;
	public bool disableUpdateLoop = true;
	float maxfps;
	/// <summary>
	/// Ring of the last four rounded frame-rate samples, indexed by measurementsTaken % 4.
	/// </summary>
	float[] measurements = new float[4];
	int measurementsTaken = 0;

	/// <summary>
	/// Returns the sampling state to its initial values and sets disableUpdateLoop to true, so
	/// sampling starts over.
	/// </summary>
	public void ResetComponent() {
		skipUpdate = 0;
		disableUpdateLoop = true;
		maxfps = 0;
		measurementsTaken = 0;
		measurements = new float[4];
	}

	public override void Awake()
	{
		base.Awake();

		highQualityButton = ReferenceManager.Instance.Find("HighQualityButton").GetComponent<Button>();
		medQualityButton = ReferenceManager.Instance.Find("MedQualityButton").GetComponent<Button>();
		lowQualityButton = ReferenceManager.Instance.Find("LowQualityButton").GetComponent<Button>();
		highQualityImage = ReferenceManager.Instance.Find("HighQualityButton").GetComponent<ProceduralImage>();
		medQualityImage = ReferenceManager.Instance.Find("MedQualityButton").GetComponent<ProceduralImage>();
		lowQualityImage = ReferenceManager.Instance.Find("LowQualityButton").GetComponent<ProceduralImage>();
		qualityFPSLabel = ReferenceManager.Instance.Find("QualityFPSLabel").GetComponent<TextMeshProUGUI>();
		qualitySpeedLabel = ReferenceManager.Instance.Find("QualitySpeedLabel").GetComponent<TextMeshProUGUI>();
	}
		
	public override void OnApplicationQuit()
	{
		base.OnApplicationQuit ();
	}

	void Start()
	{
		QualityChanged(Quality.High);

		highQualityButton.onClick.AddListener(() => {
			QualityChanged(Quality.High);
		});

		medQualityButton.onClick.AddListener(() => {
			QualityChanged(Quality.Medium);
		});

		lowQualityButton.onClick.AddListener(() => {
			QualityChanged(Quality.Low);
		});
	}

	/// <summary>
	/// Records the current frame's rate without advancing measurementsTaken, so repeated calls
	/// overwrite one slot. For example, with measurementsTaken 2 and slots 60, 58, 62, 0, the
	/// result is 180 / 3 = 60, because only filled slots count until four samples exist.
	/// </summary>
	public int StartingFPS()
	{
		measurements[(measurementsTaken % 4)] = Mathf.Round(1/Time.deltaTime);
		float totalfps = measurements[0] + measurements [1] + measurements [2] + measurements [3];
		float oneToFour = (measurementsTaken + 1 > 4 ? 4 : measurementsTaken + 1);
		return (int)(totalfps / oneToFour);
	}

	void Update()
	{
		if (disableUpdateLoop) {
			// skipUpdate++ > 40 first holds on the 42nd frame after a reset, and only while
			// timeScale is 1, so no samples are taken while the game is paused.
			if (skipUpdate++ > 40 && Time.timeScale == 1) {
				measurements[(measurementsTaken % 4)] = Mathf.Round(1/Time.deltaTime);
				float totalfps = measurements[0] + measurements [1] + measurements [2] + measurements [3];
				float oneToFour = (measurementsTaken + 1 > 4 ? 4 : measurementsTaken + 1);
				int fps = (int)(totalfps / oneToFour);

				// maxfps stays 0 in this code, so any positive average returns early for the first
				// ten samples. skipUpdate is not reset on that path, so those samples land on
				// consecutive frames and fill the ring before the labels are first written.
				if (measurementsTaken++ < 10 && fps > maxfps) return;

				// An average above 57 reads Fast, 51 to 57 reads Medium, and 50 or less reads
				// Slow; for example, 55 reads Medium.
				if (fps > 57) {
					qualitySpeedLabel.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("MachineSpeed") + " <color=#0f0>" + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Fast");
				} else if (fps > 50){
					qualitySpeedLabel.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("MachineSpeed") + " <color=#0f0>" + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Medium");
				} else {
					qualitySpeedLabel.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("MachineSpeed") + " <color=#0f0>" + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Slow");
				}

				qualityFPSLabel.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("FPSText") + fps;
		
				skipUpdate = 0;
			}
		}
	}

	void QualityChanged(Quality quality)
	{
		this.quality = quality;
		PersistentUIController.Instance.PauseMenuItemTouched ();
		switch(quality) {
		case Quality.High:
			highQualityImage.color = SyneZa.BMColor.Blue();
			medQualityImage.color = SyneZa.BMColor.BlueAlpha();
			lowQualityImage.color = SyneZa.BMColor.BlueAlpha();
			break;
		case Quality.Medium:
			highQualityImage.color = SyneZa.BMColor.BlueAlpha();
			medQualityImage.color = SyneZa.BMColor.Blue();
			lowQualityImage.color = SyneZa.BMColor.BlueAlpha();
			break;
		default:
			highQualityImage.color = SyneZa.BMColor.BlueAlpha();
			medQualityImage.color = SyneZa.BMColor.BlueAlpha();
			lowQualityImage.color = SyneZa.BMColor.Blue();
			break;
		}

		// Unity's null check treats destroyed objects as null, so those are collected along with
		// inactive ones. Entries are removed after the loop because an ArrayList cannot change
		// during foreach. A dropped subscriber must subscribe again.
		ArrayList toRemove = new ArrayList();

		foreach(QualityReference q in subscribers){
			if(q.gameObject != null && q.gameObject.activeInHierarchy){
				q.qualitySubscriber.QualityChanged(quality);
			}else{
				toRemove.Add(q);
			}
		}

		foreach(QualityReference q in toRemove){
			subscribers.Remove(q);
		}
	}

	/// <summary>
	/// Returns the current quality so a new subscriber can apply it at once. Entries are appended
	/// without a duplicate check.
	/// </summary>
	public Quality Subscribe(IQualitySubscriber subscriber, GameObject obj)
	{
		subscribers.Add(new QualityReference(obj, subscriber));
		return quality;
	}

	public Quality GetQuality()
	{
		return quality;
	}
}
