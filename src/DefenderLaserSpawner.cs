using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fires pooled lasers, bombs and super lasers for the turret. Quality decides which prefab pool is
/// used.
/// </summary>
public class DefenderLaserSpawner : MonoBehaviour, IQualitySubscriber 
{
	public GameObject laserPrefab;
    public GameObject laserLowQual;
    public AudioClip[] smallLaserClips;
    public AudioClip smallLaserPrimary;
    public GameObject bombPrefab;
    public GameObject bombPrefabsLowQual;
    public GameObject superLaserPrefab;
    public GameObject superLaserPrefabLowQual;
    public AudioClip bigLaserClip;

    private List<GameObject> laserPool = new List<GameObject>();
    private List<GameObject> lasersPoolLowQual = new List<GameObject>();
    private List<GameObject> bombPool = new List<GameObject>();
    private List<GameObject> bombPoolLowQual = new List<GameObject>();
    private List<GameObject> superLaserPool = new List<GameObject>();
    private List<GameObject> superLaserPoolLowQual = new List<GameObject>();
    private int numberOfLasersThatShouldBeFired = 1;
    private int bombCount;
    private bool readyToShoot = true;
    private InputState inputState;
    private AudioSource audioSource;
    private Quality quality;
    private string playerColor;
    private float angleOffset = 90f;


    void Awake()
	{
        inputState = GetComponent<InputState>();
        audioSource = GetComponent<AudioSource>();
        QualityChanged(Singleton<QualityController>.Instance.Subscribe(this, gameObject));
        playerColor = Singleton<Data>.Instance.currentStudent.color;
    }

    void OnEnable()
    {
        readyToShoot = true;
        StartCoroutine(OnEnableAction());
    }

    System.Collections.IEnumerator OnEnableAction()
    {
        yield return new WaitForEndOfFrame();

        QualityChanged(Singleton<QualityController>.Instance.GetQuality());
    }

    void Update()
    {
        if(inputState.triggerIssDown && readyToShoot == true)
        {
            // Random.Range with ints excludes its upper bound, so the last clip in smallLaserClips
            // is never chosen.
            audioSource.PlayOneShot(Random.value > 0.7f ? smallLaserClips[Random.Range(0, smallLaserClips.Length - 1)] : smallLaserPrimary);

        
            // While bombs remain, a shot fires one bomb in place of the laser spread.
            if(bombCount > 0)
            {
                bombCount--;
                GameObject aBomb = GetBomb();
                aBomb.transform.rotation = Quaternion.Euler(0, 0, transform.eulerAngles.z - angleOffset);
                if (aBomb.active == false)
                {
                    aBomb.SetActive(true);
                }
            }
            else
            {
                // Extra lasers fan out in pairs at plus and minus 0.5, 1 and 1.5 degrees around
                // the center shot; 7 at most.
                for(int i = 1; i <= numberOfLasersThatShouldBeFired; i++)
                {
                    switch (i)
                    {
                        case 1:
                            GameObject aLaser = GetLaser();
                            aLaser.transform.rotation = Quaternion.Euler(0, 0, transform.eulerAngles.z - angleOffset);
                            if(aLaser.active == false)
                            {
                                aLaser.SetActive(true);
                            }
                            break;
                        case 2:
                            GameObject aLaser2 = GetLaser();
                            aLaser2.transform.rotation = Quaternion.Euler(0, 0, transform.eulerAngles.z - angleOffset -.5f);
                            if(aLaser2.active == false)
                            {
                                aLaser2.SetActive(true);
                            }
                            break;
                        case 3:
                            GameObject aLaser3 = GetLaser();
                            aLaser3.transform.rotation = Quaternion.Euler(0, 0, transform.eulerAngles.z - angleOffset + .5f);
                            if(aLaser3.active == false)
                            {
                                aLaser3.SetActive(true);
                            }
                            break;
                        case 4:
                            GameObject aLaser4 = GetLaser();
                            aLaser4.transform.rotation = Quaternion.Euler(0, 0, transform.eulerAngles.z - angleOffset - 1);
                            if(aLaser4.active == false)
                            {
                                aLaser4.SetActive(true);
                            }
                            break;
                        case 5:
                            GameObject aLaser5 = GetLaser();
                            aLaser5.transform.rotation = Quaternion.Euler(0, 0, transform.eulerAngles.z - angleOffset + 1);
                            if(aLaser5.active == false)
                            {
                                aLaser5.SetActive(true);
                            }
                            break;
                        case 6:
                            GameObject aLaser6 = GetLaser();
                            aLaser6.transform.rotation = Quaternion.Euler(0, 0, transform.eulerAngles.z - angleOffset - 1.5f);
                            if(aLaser6.active == false)
                            {
                                aLaser6.SetActive(true);
                            }
                            break;
                        case 7:
                            GameObject aLaser7 = GetLaser();
                            aLaser7.transform.rotation = Quaternion.Euler(0, 0, transform.eulerAngles.z - angleOffset + 1.5f);
                            if(aLaser7.active == false)
                            {
                                aLaser7.SetActive(true);
                            }
                            break;
                    }
                }
            }
            // A shot is allowed at most once every 0.1 seconds.
            readyToShoot = false;
            StartCoroutine(CoolOff());
        }
    }

    private System.Collections.IEnumerator CoolOff()
    {
        yield return new WaitForSeconds(0.1f);
        readyToShoot = true;
    }

	private GameObject GetLaser()
	{
        GameObject laser;
        // Low and Medium quality share the low-quality pools. Objects already pooled at the other
        // quality stay in their pool.
        if (quality == Quality.Low || quality == Quality.Medium)
        {
            foreach (GameObject aLaser in lasersPoolLowQual)
            {
                if (aLaser.active == false)
                {
                    aLaser.transform.position = transform.position;
                    laser = aLaser;
                    return laser;
                }
            }
            GameObject newLaser2 = (GameObject)Object.Instantiate(laserLowQual, transform.position, Quaternion.Euler(0, 0, transform.eulerAngles.z - angleOffset));
            lasersPoolLowQual.Add(newLaser2);
            return newLaser2;
        }
        
        foreach(GameObject aLaser in laserPool)
		{
            if(aLaser.active == false)
			{
				aLaser.transform.position = transform.position;
                laser = aLaser;
                return laser;
			}
		}
        // Only full-quality lasers take the player's color, once, when they are created.
        GameObject newLaser = (GameObject)Object.Instantiate(laserPrefab, transform.position, Quaternion.Euler(0, 0, transform.eulerAngles.z - angleOffset));
        newLaser.GetComponent<DefenderLaserVisualManager>().SetColor(playerColor);
        laserPool.Add(newLaser);
        return newLaser;
    }

    private GameObject GetSuperLaser()
    {
        GameObject superLaser;
        if (quality == Quality.Low || quality == Quality.Medium)
        {
            foreach (GameObject aSuperLaser in superLaserPoolLowQual)
            {
                if (aSuperLaser.active == false)
                {
                    aSuperLaser.transform.position = transform.position;
                    superLaser = aSuperLaser;
                    return superLaser;
                }
            }
            GameObject newSuperLaser = (GameObject)Object.Instantiate(superLaserPrefabLowQual, transform.position, Quaternion.Euler(0, 0, transform.eulerAngles.z - angleOffset));
            superLaserPoolLowQual.Add(newSuperLaser);
            return newSuperLaser;
        }

        foreach (GameObject aSuperLaser in superLaserPool)
        {
            if (aSuperLaser.active == false)
            {
                aSuperLaser.transform.position = transform.position;
                superLaser = aSuperLaser;
                return superLaser;
            }
        }
        GameObject newLaser = (GameObject)Object.Instantiate(superLaserPrefab, transform.position, Quaternion.Euler(0, 0, transform.eulerAngles.z - angleOffset));
        superLaserPool.Add(newLaser);
        return newLaser;
    }

    private GameObject GetBomb()
	{
        GameObject bomb;
        if (quality == Quality.Low || quality == Quality.Medium)
        {
            foreach (GameObject aBomb in bombPoolLowQual)
            {
                if (aBomb.active == false)
                {
                    aBomb.transform.position = transform.position;
                    bomb = aBomb;
                    return bomb;
                }
            }
            GameObject newBomb2 = (GameObject)Object.Instantiate(bombPrefabsLowQual, transform.position, Quaternion.Euler(0, 0, transform.eulerAngles.z - angleOffset));
            bombPoolLowQual.Add(newBomb2);
            return newBomb2;
        }


        foreach (GameObject aBomb in bombPool)
		{
			if (aBomb.active == false)
			{
				aBomb.transform.position = transform.position;
                bomb = aBomb;
                return bomb;
			}
		}
		GameObject newBomb = (GameObject)Object.Instantiate(bombPrefab, transform.position, Quaternion.Euler(0, 0,  transform.eulerAngles.z - angleOffset));
		bombPool.Add(newBomb);
		return newBomb;
	}

	public void AddBombs(int count)
	{
		bombCount += count;
	}

	public void QualityChanged(Quality quality)
	{
        if (this.quality == quality)
        {
            return;
        }

        this.quality = quality;
    }

    /// <summary>
    /// Streak percent maps to how many lasers fire: below 50 fires 1, 50 to 74 fires 3, and 75 or
    /// more fires 5.
    /// </summary>
    public void SetFactor(float factor)
    {
        if(factor < 25)
        {
            numberOfLasersThatShouldBeFired = 1;
        }
        else if (factor < 50)
        {
            numberOfLasersThatShouldBeFired = 1;
        }
        else if (factor < 75)
        {
            numberOfLasersThatShouldBeFired = 3;
        }
        else
        {
            numberOfLasersThatShouldBeFired = 5;
        }
    }

    public void ShootSuperLaser()
    {

        audioSource.PlayOneShot(bigLaserClip);
        GameObject aSuperLaser = GetSuperLaser();
        aSuperLaser.transform.rotation = Quaternion.Euler(0, 0, transform.eulerAngles.z - angleOffset);
        if (aSuperLaser.active == false)
        {
            aSuperLaser.SetActive(true);
        }
    }
}
