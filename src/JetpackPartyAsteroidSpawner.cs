/*
 * Spawns asteroids, diamonds, diamond clusters and two kinds of powerup into a Photon room, either
 * by reusing an inactive pooled object or by instantiating a new scene object. Enabling the
 * component or a master-client change restarts a coroutine that waits for the connection. Only on
 * the master client does it then start a generator that every 0.7 seconds picks a random screen
 * edge, position, velocity and object type. Reuse sends an RPC carrying the pool index to all
 * clients so each activates the same entry, so the pools must list objects in the same order
 * everywhere. Disable halts both coroutines and all spawning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JetpackPartyAsteroidSpawner : MonoBehaviour, IMasterChangeSubscriber, IPhotonPoolManager
    {
    /// <summary>
    /// Per-type counters appended to the names of newly instantiated objects, so each new object of
    /// a type gets a distinct suffix on this client; they grow only when a new instance is made,
    /// not on reuse.
    /// </summary>
    int asteroidCount = 0;
    int diamondCount = 0;
    int diamondClusterCount = 0;
    int radiationPowerupCount = 0;
    int magnetPowerupCount = 0;

    /// <summary>
    /// Per-type pools, filled only through the Add methods or SlaveAddObjectToPool; the spawn
    /// methods never add the objects they instantiate. The Unhide RPCs send a list index, so an
    /// index must refer to the same object on each client.
    /// </summary>
    List<GameObject> asteroidPool = new List<GameObject>();
    List<GameObject> diamondPool = new List<GameObject>();
    List<GameObject> diamondClusterPool = new List<GameObject>();
    List<GameObject> radiationPowerupPool = new List<GameObject>();
    List<GameObject> magnetPowerupPool = new List<GameObject>();

    Camera mainCamera;
    /// <summary>
    /// World-space edges of the camera view, set only on the master client once connected; spawn
    /// positions are drawn relative to them.
    /// </summary>
    float screenTop;
    float screenBottom;
    float screenLeft;
    float screenRight;

    /// <summary>
    /// Snapshot of PhotonNetwork.isMasterClient taken after connecting, refreshed each time the
    /// wait coroutine runs again.
    /// </summary>
    bool isMasterClient;
    byte updateSkip = 0;

    /// <summary>
    /// Gate for all spawning, checked by the generator loop and inside every spawn method, so
    /// SpawnDiamondsAroundPosition also does nothing while it is false. Disable clears it and
    /// nothing in this class sets it back.
    /// </summary>
    public bool isActive = true;
    PhotonView photonView;
    /// <summary>
    /// Handles kept so a restart can stop the previous coroutine first instead of running two at
    /// once.
    /// </summary>
    Coroutine prefabGeneratorCoroutine;
    Coroutine waitTillConnectedCoroutine;

    void Awake()
    {
        mainCamera = Camera.main;
        photonView = GetComponent<PhotonView>();
        // Starts disabled, so the connection wait begins only when the component is later enabled
        // and OnEnable runs, or when a master change arrives.
        this.enabled = false;
        // Registers for master-client changes; this needs an object tagged EventController
        // carrying a JetpackPartyNetworkManager to exist when Awake runs.
        GameObject.FindGameObjectWithTag("EventController").GetComponent<JetpackPartyNetworkManager>().MasterChangeSubscribe(this);
    }

    /// <summary>
    /// Re-runs the connection wait so this client decides again whether it should be generating.
    /// </summary>
    public void MasterChanged()
    {
        if (waitTillConnectedCoroutine != null)
        {
            StopCoroutine(waitTillConnectedCoroutine);
        }

        waitTillConnectedCoroutine = StartCoroutine(WaitTillPhotonConnected());
    }

    void OnEnable()
    {
        if (waitTillConnectedCoroutine != null)
        {
            StopCoroutine(waitTillConnectedCoroutine);
        }

        waitTillConnectedCoroutine = StartCoroutine(WaitTillPhotonConnected());
    }

    IEnumerator WaitTillPhotonConnected()
    {
        // Polls once per frame, at end of frame, until Photon reports a connection; with no
        // connection it keeps waiting.
        while (!PhotonNetwork.connected)
        {
            yield return new WaitForEndOfFrame();
        }
        isMasterClient = PhotonNetwork.isMasterClient;
        // Any running generator is stopped before deciding again, so a client that lost master
        // status stops spawning and a new master never runs two generators.
        if (prefabGeneratorCoroutine != null)
        {
            StopCoroutine(prefabGeneratorCoroutine);
        }
        if (isMasterClient)
        {
            prefabGeneratorCoroutine = StartCoroutine(PrefabGenerator());
            // Bounds are set just after the generator starts, yet before it reads them, because
            // its first step waits 0.7 seconds. Viewport (0,1) is the top-left corner, (0,0)
            // bottom-left and (1,0) bottom-right.
            screenTop = mainCamera.ViewportToWorldPoint(new Vector3(0, 1, 0)).y;
            screenBottom = mainCamera.ViewportToWorldPoint(new Vector3(0, 0, 0)).y;
            screenLeft = mainCamera.ViewportToWorldPoint(new Vector3(0, 0, 0)).x;
            screenRight = mainCamera.ViewportToWorldPoint(new Vector3(1, 0, 0)).x;
        }
    }

    IEnumerator PrefabGenerator()
    {
        while (true)
        {
            // Waits before each spawn, so the first object appears 0.7 seconds after start; while
            // isActive is false the loop keeps ticking without spawning.
            yield return new WaitForSeconds(.7f);
            if (isActive)
            {
                Vector3 spawnPosition = new Vector3();
                Vector2 spawnVelocity = new Vector2();

                // Integer Random.Range excludes its maximum, giving 1 to 4 for the top, right,
                // bottom and left edges. Each branch places the object up to 300 units beyond that
                // edge and gives a velocity whose sign on the crossing axis points back across the
                // screen; for example, top spawns get a negative y speed and left spawns a
                // positive x speed.
                int spawnLocation = Random.Range(1, 5);
                if (spawnLocation == 1)
                {
                    spawnPosition = new Vector3(Random.Range(screenLeft, screenRight),Random.Range(screenTop,screenTop+300),0);
                    spawnVelocity = new Vector2(Random.Range(-500,500), Random.Range(-100,-500));
                }
                else if (spawnLocation == 2)
                {
                    spawnPosition = new Vector3(Random.Range(screenRight, screenRight + 300), Random.Range(screenBottom, screenTop), 0);
                    spawnVelocity = new Vector2(Random.Range(-100,-500), Random.Range(-500, 500));
                }
                else if (spawnLocation == 3)
                {
                    spawnPosition = new Vector3(Random.Range(screenLeft, screenRight), Random.Range(screenBottom, screenBottom - 300), 0);

                    spawnVelocity = new Vector2(Random.Range(-500, 500), Random.Range(100, 500));
                }
                else
                {
                    spawnPosition = new Vector3(Random.Range(screenLeft, screenLeft - 300), Random.Range(screenBottom, screenTop), 0);
                    spawnVelocity = new Vector2(Random.Range(100, 500), Random.Range(-500, 500));
                }
                // Cumulative thresholds on one uniform draw: below 0.1 a cluster (10%), up to 0.3
                // an asteroid (20%), up to 0.35 radiation (5%), up to 0.37 magnet (2%), otherwise
                // a diamond (63%). A draw of 0.32, for example, yields a radiation powerup.
                float randomType = Random.value;
                if(randomType < .1)
                {
                    DiamondClusterSpawn(0, spawnPosition, spawnVelocity);
                }
                else if (randomType < .3)
                {
                    AsteroidSpawn(0, spawnPosition, spawnVelocity);
                }
                else if (randomType < .35)
                {
                    RadiationPowerupSpawn(0, spawnPosition, spawnVelocity);
                }
                else if (randomType < .37)
                {
                    MagnetPowerupSpawn(0, spawnPosition, spawnVelocity);
                }
                else
                {
                    DiamondSpawn(0, spawnPosition, spawnVelocity);
                }
            }
                
        }
    }

    #region Asteroid
    /// <summary>
    /// Reuses an inactive pooled asteroid if there is one, or else instantiates a networked scene
    /// object from the prefab name; either way the velocity is set on its Rigidbody2D. Every other
    /// type below follows the same pattern.
    /// </summary>
    void AsteroidSpawn(float delay, Vector3 position, Vector3 velocity)
    {
        if (!isActive)
            return;

        if (asteroidPool == null)
        {
            Singleton<JavaScriptCommunicator>.Instance.ReportError("ERROR SAVED: JetpackPartyAsteroidSpawner.AsteroidSpawn() bubble == null");
            return;
        }

        // The lookup has already sent the RPC that activates the chosen entry on every client;
        // position and velocity are then set here on this client only.
        GameObject asteroid = GetInactiveAsteroidObject();

        if (asteroid == null)
        {
            GameObject pfAsteroid = PhotonNetwork.InstantiateSceneObject("JetpackPartyAsteroid", position, Quaternion.identity, 0, null);
            pfAsteroid.GetComponent<Rigidbody2D>().velocity = velocity;
            // Appends the current count and then increments it, so names get suffixes 0, 1, 2 and
            // so on.
            pfAsteroid.name = pfAsteroid.name + asteroidCount++;
        }
        else
        {
            asteroid.transform.position = position;
            asteroid.gameObject.SetActive(true);
            asteroid.GetComponent<Rigidbody2D>().velocity = velocity;
        }
    }

    /// <summary>
    /// Linear scan for the first entry whose active flag is false; its index goes to all clients so
    /// they activate the same slot. Returns null when the pool is empty or every entry is active.
    /// </summary>
    GameObject GetInactiveAsteroidObject()
    {
        int asteroidIndex = 0;
        foreach (GameObject bub in asteroidPool)
        {
            if (!bub.active)
            {
                photonView.RPC("UnhideAsteroidInArray", PhotonTargets.All, asteroidIndex);
                return bub;
            }
            asteroidIndex++;
        }
        return null;
    }

    [PunRPC]
    public void UnhideAsteroidInArray(int index)
    {
        asteroidPool[index].SetActive(true);
    }

    public void AddAsteroidToArray(GameObject obj)
    {
        asteroidPool.Add(obj);
    }
    #endregion

    #region Diamond Clusters
    /// <summary>
    /// Same reuse-or-instantiate flow as the asteroids, using the diamond cluster pool and prefab
    /// name.
    /// </summary>
    void DiamondClusterSpawn(float delay, Vector3 position, Vector3 velocity)
    {
        if (!isActive)
            return;

        if (asteroidPool == null)
        {
            Singleton<JavaScriptCommunicator>.Instance.ReportError("ERROR SAVED: JetpackPartyAsteroidSpawner.DiamondClusterSpawn() bubble == null");
            return;
        }

        GameObject pfDiamondCluster = GetInactiveDiamondClusterObject();

        if (pfDiamondCluster == null)
        {
            GameObject go = PhotonNetwork.InstantiateSceneObject("JetpackPartyDiamondCluster", position, Quaternion.identity, 0, null);
            go.GetComponent<Rigidbody2D>().velocity = velocity;

            go.name = go.name + diamondClusterCount++;
        }
        else
        {
            pfDiamondCluster.transform.position = position;
            pfDiamondCluster.gameObject.SetActive(true);
            pfDiamondCluster.GetComponent<Rigidbody2D>().velocity = velocity;
        }
    }

    /// <summary>
    /// Same scan and broadcast as the asteroid lookup, over the cluster pool.
    /// </summary>
    GameObject GetInactiveDiamondClusterObject()
    {
        int diamondClusterIndex = 0;
        foreach (GameObject diamondCluster in diamondClusterPool)
        {
            if (!diamondCluster.active)
            {
                photonView.RPC("UnhideDiamondClusterInArray", PhotonTargets.All, diamondClusterIndex);
                return diamondCluster;
            }
            diamondClusterIndex++;
        }
        return null;
    }

    [PunRPC]
    public void UnhideDiamondClusterInArray(int index)
    {
        diamondClusterPool[index].SetActive(true);

    }

    public void AddDiamondClusterToArray(GameObject obj)
    {
        diamondClusterPool.Add(obj);
    }
    #endregion

    #region Diamonds
    /// <summary>
    /// Diamond counterpart of the flow; SpawnDiamondsAroundPosition also uses it for single
    /// diamonds.
    /// </summary>
    void DiamondSpawn(float delay, Vector3 position, Vector3 velocity)
    {
        if (!isActive)
            return;

        if (asteroidPool == null)
        {
            Singleton<JavaScriptCommunicator>.Instance.ReportError("ERROR SAVED: JetpackPartyAsteroidSpawner.DiamondSpawn() bubble == null");
            return;
        }

        GameObject diamond = GetInactiveDiamondObject();

        if (diamond == null)
        {
            GameObject go = PhotonNetwork.InstantiateSceneObject("JetpackPartyDiamond", position, Quaternion.identity, 0, null);
            go.GetComponent<Rigidbody2D>().velocity = velocity;

            go.name = go.name + diamondCount++;
        }
        else
        {
            diamond.transform.position = position;
            diamond.gameObject.SetActive(true);
            diamond.GetComponent<Rigidbody2D>().velocity = velocity;
        }
    }

    GameObject GetInactiveDiamondObject()
    {
        int diamondIndex = 0;
        foreach (GameObject diamond in diamondPool)
        {
            if (!diamond.active)
            {
                photonView.RPC("UnhideDiamondInArray", PhotonTargets.All, diamondIndex);
                return diamond;
            }
            diamondIndex++;
        }
        return null;
    }

    [PunRPC]
    public void UnhideDiamondInArray(int index)
    {
        diamondPool[index].SetActive(true);

    }

    public void AddDiamondToArray(GameObject obj)
    {
        diamondPool.Add(obj);
    }

    /// <summary>
    /// Scatters count worth of diamonds outward from a point: each item starts 100 units along a
    /// random unit direction and moves along it at speed 300. While i is 0 to 5, each pass spawns
    /// one diamond and adds 1; once i exceeds 5, each pass spawns a cluster and adds 5. For
    /// example, count 10 gives six diamonds then one cluster as i goes from 6 to 11; count 3 gives
    /// three diamonds; count 0 or less spawns nothing.
    /// </summary>
    public void SpawnDiamondsAroundPosition(Vector3 position, int count)
    {
        for (int i = 0; i < count; )
        {
            // insideUnitCircle is a Vector2 widened here to a Vector3 with z 0; normalizing turns
            // it into a unit direction.
            Vector3 directionVector = Random.insideUnitCircle.normalized;
            Vector3 spawnPosition = position + Vector3.Scale(directionVector, new Vector3(100, 100));
            Vector3 spawnVelocity = Vector3.Scale(directionVector, new Vector3(300, 300));

            if (i > 5)
            {
                DiamondClusterSpawn(0, spawnPosition, spawnVelocity);
                i += 5;
            }
            else
            {
                DiamondSpawn(0, spawnPosition, spawnVelocity);
                i++;
            }
        }

    }
    #endregion

    #region Radiation Powerup
    /// <summary>
    /// Same reuse-or-instantiate flow for the radiation powerup pool and prefab.
    /// </summary>
    void RadiationPowerupSpawn(float delay, Vector3 position, Vector3 velocity)
    {
        if (!isActive)
            return;

        if (asteroidPool == null)
        {
            Singleton<JavaScriptCommunicator>.Instance.ReportError("ERROR SAVED: JetpackPartyAsteroidSpawner.RadiationPowerupSpawn() bubble == null");
            return;
        }

        GameObject pfRadiationPowerup = GetInactiveRadiationPowerupObject();

        if (pfRadiationPowerup == null)
        {
            GameObject go = PhotonNetwork.InstantiateSceneObject("JetpackPartyRadiationPowerup", position, Quaternion.identity, 0, null);
            go.GetComponent<Rigidbody2D>().velocity = velocity;

            go.name = go.name + radiationPowerupCount++;
        }
        else
        {
            pfRadiationPowerup.transform.position = position;
            pfRadiationPowerup.gameObject.SetActive(true);
            pfRadiationPowerup.GetComponent<Rigidbody2D>().velocity = velocity;
        }
    }

    GameObject GetInactiveRadiationPowerupObject()
    {
        int radiationPowerupIndex = 0;
        foreach (GameObject radiationPowerup in radiationPowerupPool)
        {
            if (!radiationPowerup.active)
            {
                photonView.RPC("UnhideRadiationPowerupInArray", PhotonTargets.All, radiationPowerupIndex);
                return radiationPowerup;
            }
            radiationPowerupIndex++;
        }
        return null;
    }

    [PunRPC]
    public void UnhideRadiationPowerupInArray(int index)
    {
        radiationPowerupPool[index].SetActive(true);

    }

    public void AddRadiationPowerupToArray(GameObject obj)
    {
        radiationPowerupPool.Add(obj);
    }
    #endregion

    #region Magnet Powerup
    /// <summary>
    /// Same reuse-or-instantiate flow for the magnet powerup pool and prefab.
    /// </summary>
    void MagnetPowerupSpawn(float delay, Vector3 position, Vector3 velocity)
    {
        if (!isActive)
            return;

        if (asteroidPool == null)
        {
            Singleton<JavaScriptCommunicator>.Instance.ReportError("ERROR SAVED: JetpackPartyAsteroidSpawner.MagnetPowerupSpawn() bubble == null");
            return;
        }
        GameObject pfMagnetPowerup = GetInactiveMagnetPowerupObject();

        if (pfMagnetPowerup == null)
        {
            GameObject go = PhotonNetwork.InstantiateSceneObject("JetpackPartyMagnetPowerup", position, Quaternion.identity, 0, null);
            go.GetComponent<Rigidbody2D>().velocity = velocity;

            go.name = go.name + magnetPowerupCount++;
        }
        else
        {
            pfMagnetPowerup.transform.position = position;
            pfMagnetPowerup.gameObject.SetActive(true);
            pfMagnetPowerup.GetComponent<Rigidbody2D>().velocity = velocity;
        }
    }

    GameObject GetInactiveMagnetPowerupObject()
    {
        int magnetPowerupIndex = 0;
        foreach (GameObject magnetPowerup in magnetPowerupPool)
        {
            if (!magnetPowerup.active)
            {
                photonView.RPC("UnhideMagnetPowerupInArray", PhotonTargets.All, magnetPowerupIndex);
                return magnetPowerup;
            }
            magnetPowerupIndex++;
        }
        return null;
    }

    [PunRPC]
    public void UnhideMagnetPowerupInArray(int index)
    {
        magnetPowerupPool[index].SetActive(true);

    }
    
    public void AddMagnetPowerupToArray(GameObject obj)
    {
        magnetPowerupPool.Add(obj);
    }
    #endregion

    /// <summary>
    /// Stops spawning and both coroutines and disables the component. Enabling it again restarts
    /// the connection wait through OnEnable, but the generator spawns nothing until isActive is set
    /// true from outside.
    /// </summary>
    public void Disable()
    {
        isActive = false;
        if (prefabGeneratorCoroutine != null)
        {
            StopCoroutine(prefabGeneratorCoroutine);
        }

        if (waitTillConnectedCoroutine != null)
        {
            StopCoroutine(waitTillConnectedCoroutine);
        }
        this.enabled = false;
    }

    /// <summary>
    /// Routes an object into the pool named by poolname, comparing the names exactly and
    /// case-sensitively; an unknown name is ignored. The order of these calls sets the pool indices
    /// that the Unhide RPCs rely on.
    /// </summary>
    public void SlaveAddObjectToPool(GameObject obj, string poolname)
    {
        if (poolname == "Asteroid")
        {
            AddAsteroidToArray(obj);
        }
        else if (poolname == "Diamond")
        {
            AddDiamondToArray(obj);
        }
        else if (poolname == "DiamondCluster")
        {
            AddDiamondClusterToArray(obj);
        }
        else if (poolname == "RadiationPowerup")
        {
            AddRadiationPowerupToArray(obj);
        }
        else if (poolname == "MagnetPowerup")
        {
            AddMagnetPowerupToArray(obj);
        }
    }
}
