using System.Collections;
using UnityEngine;

public class JetpackPartyFlareSpawner : MonoBehaviour {
    // Multiplayer - Synchronize Spawning Asteroids
    private PhotonView photonView;
    private JetpackPartyEventController jetpackPartyEventController;

    // Flare in progress
    public bool flareInProgress = false;

    // Use this for initialization
    void Awake()
    {
        photonView = this.GetComponent<PhotonView>();
        jetpackPartyEventController = GameObject.FindGameObjectWithTag("EventController").GetComponent<JetpackPartyEventController>();
    }

    public void StartProblem()
    {
        // A a delay send a problem time
        StartCoroutine(StartProblemRoutine());
    }

    // Routine: 
    // Start initial countdown
    // Start problem spawn
    IEnumerator StartProblemRoutine()
    {
        // Realtime 5 s gap between flares, unaffected by timescale.
        yield return new WaitForSecondsRealtime(5.0f);

        // Send problem spawn message
        if (PhotonNetwork.isMasterClient) {
            photonView.RPC("StartProblemRPC", PhotonTargets.All);
        }
    }

    IEnumerator FlareOverRoutine()
    {
        // A flare lasts 15 s; the flag is cleared on each client before the master broadcasts the
        // end.
        yield return new WaitForSecondsRealtime(15.0f);

        flareInProgress = false;

        // Send flare over message
        if (PhotonNetwork.isMasterClient) {
            photonView.RPC("FlareOverRPC", PhotonTargets.All);
        }
    }

    // --------------------------------
    // Start problem "spawning" and shooting flares
    // --------------------------------

    [PunRPC]
    public void StartProblemRPC()
    {
        // Set before the question starts so a game over arriving mid-flare is deferred.
        flareInProgress = true;

        jetpackPartyEventController.QuestionStarted();
        jetpackPartyEventController.StartFlare();
        StartCoroutine(FlareOverRoutine());
    }

    [PunRPC]
    public void FlareOverRPC() {
        jetpackPartyEventController.FlareOver();
        // Another flare is scheduled only while the game is still running; this is what keeps the
        // flare loop going.
        if (!jetpackPartyEventController.IsGameOver()) {
            StartProblem();
        }
    }
}
