/*
 * Drives a pooled obstacle that raises a question when the player comes near, and reports a loss
 * if the player passes it while its forcefield is still up. OnEnable restores the blocking look
 * and clears state on every activation. Update polls for the player with box casts every fourth
 * frame. DisableForcefield switches to the passable look and ends all further checks.
 */
using UnityEngine;

public class PlatformPowerStationRobotInteractions : MonoBehaviour
{
    public ParticleSystem[] goodSystems;
    public ParticleSystem[] goodTriggers;
    public ParticleSystem[] badSystems;

    public GameObject[] badObjects;

    public Sprite goodImage;
    private Sprite badImage;

    private GameObject robot;
    private bool forcefieldDisabled;
    private bool askedQuestion;
    private bool hurtplayer;
    private PlatformEventController eventController;

    byte updateCount;

    void Awake()
    {
        // The sprite set in the scene is cached as the blocking image, so OnEnable can restore it
        // after an earlier DisableForcefield.
        badImage = GetComponent<SpriteRenderer>().sprite;
    }

    void OnEnable()
    {
        GetComponent<SpriteRenderer>().sprite = badImage;
        forcefieldDisabled = false;
        askedQuestion = false;
        hurtplayer = false;
        // Forces z to -110 on every activation.
        this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, -110);
        foreach (var ps in badSystems)
        {
            ps.Play();
        }
        foreach (var ps in goodSystems)
        {
            ps.Stop();
        }
        foreach(var go in badObjects)
        {
            go.SetActive(true);
        }
        robot = GameObject.FindGameObjectWithTag("Player");
        // The player and event controller are looked up by tag on every activation.
        eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent(typeof(PlatformEventController)) as PlatformEventController;
        updateCount = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // Post-increment means the check passes when the counter was 3, so casts run every fourth
        // frame. The counter still increments while the player is missing and wraps at 255.
        if (updateCount++ > 2 && robot && robot.activeInHierarchy)
        {
            updateCount = 0;
            if (!forcefieldDisabled)
            {
                if (!askedQuestion && !hurtplayer)
                {
                    // The BoxCast origin is the box centre. A 2000-wide box centred 500 left of
                    // the station spans x-1500 to x+500 and is 10000 tall. It is rotated 20
                    // degrees and cast 1 unit upward against the Player layer only.
                    Vector2 rayCastStart = new Vector2(this.transform.position.x - 500, this.transform.position.y - 500);
                    RaycastHit2D hit = Physics2D.BoxCast(rayCastStart, new Vector2(2000, 10000), 20f, new Vector2(0f, 1f), 1, (1 << LayerMask.NameToLayer("Player")));
                    if (hit.collider != null)
                    {
                        // The flag is set before notifying, so the question is raised once per
                        // activation.
                        askedQuestion = true;
                        eventController.SetCurrentMathObject(this.gameObject);
                        eventController.QuestionStarted();
                    }
                }
                else if (askedQuestion && !hurtplayer)
                    {
                        // The second box is 500 wide and centred 650 right, so it spans x+400 to
                        // x+900. Reaching it with the forcefield still up counts as the station
                        // beating the player, and that is reported once.
                        Vector2 rayCastStart = new Vector2(this.transform.position.x + 650, this.transform.position.y - 500);
                        RaycastHit2D hit = Physics2D.BoxCast(rayCastStart, new Vector2(500, 10000), 20f, new Vector2(0f, 1f), 1, (1 << LayerMask.NameToLayer("Player")));
                        if (hit.collider != null)
                        {
                            hurtplayer = true;
                            eventController.BigObjectBeatPlayer();
                        }
                    }
            }
        }
    }

    public void DisableForcefield()
    {
        // Setting this skips both casts in Update for the rest of this activation.
        forcefieldDisabled = true;

        GetComponent<SpriteRenderer>().sprite = goodImage;
        foreach (var ps in badSystems)
        {
            ps.Stop();
        }
        foreach (var go in badObjects)
        {
            go.SetActive(false);
        }
        foreach (var ps in goodSystems)
        {
            ps.Play();
        }
        foreach (var ps in goodTriggers)
        {
            ps.Play();
        }
    }
}
