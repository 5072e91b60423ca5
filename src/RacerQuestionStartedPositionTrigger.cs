using UnityEngine;

public class RacerQuestionStartedPositionTrigger : MonoBehaviour {

    //Height on the screen in pixels at which the question starts
    public int slowmoHeight = 190;    
    private Rigidbody2D body2d;
    private IEventController eventController;

    private bool triggeredSlomo;

    private void Awake ()
    {
        body2d = GetComponent<Rigidbody2D>();
        eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent(typeof(IEventController)) as IEventController;
    }

    //Reset this trigger every time it is reused.
    private void OnEnable()
    {
        // Pooled objects are re-enabled for reuse, so the flag has to be cleared here or the
        // question would never trigger again.
        triggeredSlomo = false;
    }
	
	// Update is called once per frame
	private void Update ()
    {
        if (!triggeredSlomo)
        {
            // Converts world y to a screen pixel height with 200 units per scale step; the
            // question starts once the object falls below slowmoHeight.
            if (PixelPerfectCamera.scale * 200f * body2d.transform.position.y / Screen.height < slowmoHeight)
            {
                triggeredSlomo = true;
                eventController.SetCurrentMathObject(gameObject);
                eventController.QuestionStarted();
            }
        }
    }
}
