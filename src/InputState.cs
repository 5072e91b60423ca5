/*
 * Turns arrow keys, on-screen arrow buttons, the left mouse button and space into per-frame values
 * that other scripts read. Update samples them once per frame into horizontalMag, verticalMag and
 * triggerIssDown. Awake looks up the four virtual buttons and their "FirstImage" children through
 * ReferenceManager. Start hides the buttons unless showArrowKeys is set, and
 * SetVirtualKeyVisibility toggles them later. With ignoreVirtualControls set, setup is skipped and
 * only keyboard and mouse are read.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputState : MonoBehaviour {

	public bool showArrowKeys;
	public bool ignoreVirtualControls;

	// Input methods record in update function which is called only once at start of frame
	[HideInInspector]
	public float horizontalMag;
	[HideInInspector]
	public float verticalMag;
	[HideInInspector]
	public bool triggerIssDown;

	DownStateButton leftVirtualControl;
	DownStateButton rightVirtualControl;
	DownStateButton downVirtualControl;
	DownStateButton upVirtualControl;

	Image leftVirtualControlImage;
	Image rightVirtualControlImage;
	Image downVirtualControlImage;
	Image upVirtualControlImage;
	Color originalColor;

	public int showHelpAfterSeconds = 10;
	private int hiddenCount = 0;
	private bool coroutineStarted;
	private bool keyboardHidden ;
	void Awake()
	{
		if (ignoreVirtualControls)
			return;
		
		// Buttons are located by object name, so renaming a scene object breaks this lookup.
		leftVirtualControl = ReferenceManager.Instance.Find("LeftVirtualControl").GetComponent<DownStateButton>();
		rightVirtualControl = ReferenceManager.Instance.Find("RightVirtualControl").GetComponent<DownStateButton>();
		downVirtualControl = ReferenceManager.Instance.Find("DownVirtualControl").GetComponent<DownStateButton>();
		upVirtualControl = ReferenceManager.Instance.Find("UpVirtualControl").GetComponent<DownStateButton>();

		// If several children are named "FirstImage", the last one found is kept.
		foreach (Image item in ReferenceManager.Instance.Find("LeftVirtualControl").GetComponentsInChildren<Image>())
		{
			if (item.gameObject.name == "FirstImage")
				leftVirtualControlImage = item;
		}
		
		foreach (Image item in ReferenceManager.Instance.Find("RightVirtualControl").GetComponentsInChildren<Image>())
		{
			if (item.gameObject.name == "FirstImage")
				rightVirtualControlImage = item;
		}
		
		foreach (Image item in ReferenceManager.Instance.Find("DownVirtualControl").GetComponentsInChildren<Image>())
		{
			if (item.gameObject.name == "FirstImage")
				downVirtualControlImage = item;
		}
		foreach (Image item in ReferenceManager.Instance.Find("UpVirtualControl").GetComponentsInChildren<Image>())
		{
			if (item.gameObject.name == "FirstImage")
				upVirtualControlImage = item;
		}
		originalColor = upVirtualControlImage.color;
		
	}

	void Start()
	{
		if (ignoreVirtualControls)
			return;
		
		// Hiding the buttons also sets keyboardHidden, which makes HorizontalMag stop polling
		// them.
		if(!showArrowKeys)
		{
			leftVirtualControl.gameObject.SetActive(false);
			rightVirtualControl.gameObject.SetActive(false);
			upVirtualControl.gameObject.SetActive(false);
			downVirtualControl.gameObject.SetActive(false);
			keyboardHidden = true;
		}		
		
	}
	
	public void SetVirtualKeyVisibility(bool visible)
	{
		leftVirtualControl.gameObject.SetActive(visible);
		rightVirtualControl.gameObject.SetActive(visible);
		upVirtualControl.gameObject.SetActive(visible);
		downVirtualControl.gameObject.SetActive(visible);
		// keyboardHidden tracks button visibility, so horizontal input from the buttons resumes
		// once they are shown.
		keyboardHidden = !visible;
	}
	
	// Update is called once per frame
	void Update ()
	{
		horizontalMag = HorizontalMag();
		verticalMag = VerticalMag();

		// A mouse click counts only on the frame it is pressed, because it uses
		// GetMouseButtonDown. Space counts on every frame it is held, because it uses GetKey.
		triggerIssDown = (Input.GetMouseButtonDown(0) || Input.GetKey(KeyCode.Space));
	}
	
	/// <summary>
	/// Returns -1, 0 or 1. Holding both arrows cancels to 0. A single pressed virtual button then
	/// overrides the keyboard: right arrow held plus left button pressed gives -1.
	/// </summary>
	float HorizontalMag()
	{
		float horizMag = 0;
		if (Input.GetKey(KeyCode.LeftArrow) && !Input.GetKey(KeyCode.RightArrow))
		{
			horizMag = -1f;
		}
		if (!Input.GetKey(KeyCode.LeftArrow) && Input.GetKey(KeyCode.RightArrow))
		{
			horizMag = 1f;
		}
		// While the buttons are hidden, the keyboard value is returned without reading them.
		if (keyboardHidden)
			return horizMag;
		
		if (ignoreVirtualControls)
			return horizMag;
		
		
		if (leftVirtualControl.IsPressedDown() && !rightVirtualControl.IsPressedDown())
		{
			horizMag = -1f;
		}
		if (!leftVirtualControl.IsPressedDown() && rightVirtualControl.IsPressedDown())
		{
			horizMag = 1f;
		}
		return horizMag;
	}

	
	/// <summary>
	/// Uses the same scheme with down as -1 and up as 1; holding both, or pressing neither, gives 0
	/// unless exactly one virtual button is pressed.
	/// </summary>
	float VerticalMag()
	{
		float vertMag = 0;

		if (Input.GetKey(KeyCode.DownArrow) && !Input.GetKey(KeyCode.UpArrow))
		{
			vertMag = -1f;
		}
		if (!Input.GetKey(KeyCode.DownArrow) && Input.GetKey(KeyCode.UpArrow))
		{
			vertMag = 1f;
		}
		
		if (ignoreVirtualControls)
			return vertMag;
		
		
		if (downVirtualControl.IsPressedDown() && !upVirtualControl.IsPressedDown())
		{
			vertMag = -1f;
		}
		if (!downVirtualControl.IsPressedDown() && upVirtualControl.IsPressedDown())
		{
			vertMag = 1f;
		}
		return vertMag;
		
	}
}
