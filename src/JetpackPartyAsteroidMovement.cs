using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JetpackPartyAsteroidMovement : MonoBehaviour, IPunObservable
{
    //Positional and movement changes
    private Rigidbody2D rigidBody2D;
    public AsteroidType asteroidType;
    /// <summary>
    /// It counts up to framesToSkipBeforeBoostCheck and then resets, so the master checks every
    /// 31st FixedUpdate and the byte never overflows.
    /// </summary>
    private byte updateSkipFrameNumber; //Checks if it is ok to update the asteroid movement based on this frame count
    //More updates via FixedUpdate() would make them quicker, i.e. 50 by default. Instead, we use this frame counter to control how many FixedUpdates to skip in order to check for updates.

    //Variables that depict the asteroid's position and velocity from the Master Client
    Vector3 slavePosition = new Vector3(5000, 5000);
    Vector2 slaveVelocity = (Vector2.zero); //Stationary velocity vector until otherwise shown through serialisation packets.
    byte framesToSkipBeforeBoostCheck = 30; //Determines how many updates (frames) to skip before checking for velocity changes (see above)

    int boostIfUnderVelocity = 200; //Minimum velocity before a velocity boost is applied in FixedUpdate()
    int slaveWarpIfOverDistance = 400; //Minimum distance before a distance warp is applied in FixedUpdate()

    // Use this for initialization
    void Awake()
    {
        this.rigidBody2D = this.GetComponent<Rigidbody2D>();
    }

    void OnEnable()
    {
        StartCoroutine(OnEnableAction());
    }

    IEnumerator OnEnableAction()
    {
        // Angular velocity is cleared at the end of the frame the object is enabled; linear
        // velocity is left unchanged.
        yield return new WaitForEndOfFrame();
        this.rigidBody2D.angularVelocity = 0;
    }

    void FixedUpdate()
    {
        // dont hook local players position if we are the master client. this obj is controlled by us, and its PhotonTransformView is set to observe...
        if (!PhotonNetwork.isMasterClient)
        {
            //LERPING - Updates the instance of this prefab with its corresponding asteroid machine (MasterClient) to match positions.
            LerpParameters();
        }
        else if (++this.updateSkipFrameNumber > this.framesToSkipBeforeBoostCheck)
        {
            this.updateSkipFrameNumber = 0;

            //VELOCITY BOOST: MasterClient Local - Checks if the MasterClient's asteroid has a slower velocity then expected. If it does, we apply a velocity boost.
            if (rigidBody2D.velocity.magnitude < boostIfUnderVelocity)
            {
                // This doubles the speed and keeps the direction, so 150 becomes 300; a zero
                // velocity stays zero.
                this.rigidBody2D.velocity = Vector2.Scale(this.rigidBody2D.velocity, new Vector2(2.0f, 2.0f));
            }
        }
    }

    void LerpParameters() //LERP: MasterClientSlave - Speeds up the slave machine so that it matches the Master Client much quicker.
    {
        // The target starts at (5000, 5000), so before the first packet the distance is usually
        // over 400 and the object snaps there. At a 0.02 step, the lerp moves 6% of the way per
        // call.
        this.transform.position = (Vector3.Distance(transform.position, slavePosition) <= slaveWarpIfOverDistance) ? Vector3.Lerp(transform.position, slavePosition, Time.deltaTime * 3f) : slavePosition;
        // At a 0.02 step, velocity closes 10% of the gap per call.
        this.rigidBody2D.velocity = Vector2.Lerp(rigidBody2D.velocity, slaveVelocity, Time.deltaTime * 5f);

    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        //If MasterClient sends data...
        if (stream.isWriting)
        {
            // The receiver reads these in the same order, so a change here must match it.
            stream.SendNext(this.transform.position);
            stream.SendNext(this.rigidBody2D.velocity);
        }
        else //Else we receive data from the MasterClient to update our local instances.
        {
            // After reading, position is pushed ahead by a third of the velocity: (300, 0) adds
            // 100 to x.
            slavePosition = (Vector3)stream.ReceiveNext();
            slaveVelocity = (Vector2)stream.ReceiveNext();

            //As we've noticed that there is latency involved when updating the position only once every ~2 seconds, we apply a movement prediction.
            slavePosition.x += slaveVelocity.x / 3;
            slavePosition.y += slaveVelocity.y / 3;
        }
    }

    public enum AsteroidType
    {
        Asteroid,
        Diamond,
        DiamondCluster,
        RadiationPowerup,
        MagnetPowerup
    }
}
