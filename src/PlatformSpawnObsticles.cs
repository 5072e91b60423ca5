/*
 * Fills a platform block with one randomly chosen pattern of energy, bomb and health orbs, taken
 * from a pool, one second after the block is enabled if should_spawn is set. Every pattern places
 * orbs relative to the block's transform. Most patterns lift each column a fixed height above the
 * ground found by SurfaceY, a downward raycast on the Ground layer at that x offset, so rows
 * follow the terrain slope. Awake caches the pool before OnEnable starts the coroutine. Update
 * only draws debug lines marking the -600 and +300 columns used by several patterns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlatformSpawnObsticles : MonoBehaviour {

    PlatformObjectPool platformObjectPool;
    /// <summary>
    /// Read only in OnEnable, so changing it while the block is active takes effect on the next
    /// enable.
    /// </summary>
    public bool should_spawn = true;
    
    // Use this for initialization
    void Awake () {
        platformObjectPool = GameObject.FindGameObjectWithTag("EventController").GetComponent(typeof(PlatformObjectPool)) as PlatformObjectPool;
    }
	
    void OnEnable()
    {
        if (this.should_spawn)
        {
            // Each enable starts a fresh coroutine. Deactivating the GameObject stops its
            // coroutines, so a block disabled within the second spawns nothing for that
            // activation.
            StartCoroutine(SpawnItem());
        }
    }


    IEnumerator SpawnItem()
    {
        // WaitForSeconds uses scaled time, so pausing Time.timeScale also delays the spawn.
        yield return new WaitForSeconds(1.0f);

        // Random.value includes 1.0, so (int)(value * 16) can also give 16, which falls to the
        // default case.
        int switchValue = (int)(Random.value * 16); // random int 0 - 15
        switch (switchValue)
        {
            case 0:
                SpawnLowOrbs();
                break;
            case 1:
                SpawnLowOrbsSurroundedByBombs();
                break;
            case 2:
                SpawnWall();
                break;
            case 3:
                SpawnHighOrbs();
                break;
            case 4:
                SpawnHighOrbsSurroundedWithBombs();
                break;
            case 5:
                SpawnHealthDiamond();
                break;
            case 6:
                SpawnHealthBetweenBombs();
                break;
            case 7:
                SpawnMiddleOrbs();
                break;
            case 8:
                SpawnTunnel();
                break;
            case 9:
                SpawnLowOrbsLeftBombs();
                break;
            case 10:
                SpawnLowOrbsRightBombs();
                break;
            case 11:
                SpawnHighOrbsLeftBombs();
                break;
            case 12:
                SpawnHighOrbsRightBombs();
                break;
            case 13:
                SpawnBombDiamond();
                break;
            // Values 14 and 15 both land here, so SpawnLong is about twice as likely as any single
            // numbered pattern (2/16 versus 1/16).
            default:
                SpawnLong();
                break;
        }
    }

    void Update()
    {
        // Each frame this runs four raycasts through SurfaceY, and throws the same exception if
        // the ground is missing under either column.
        var debug_left = new Vector3(
            this.transform.position.x - 600, 
             this.SurfaceY(-600) + 50,
            this.transform.position.z);

        var debug_left_top = new Vector3(
            this.transform.position.x - 600,
            this.SurfaceY(-600) + 1000,
            this.transform.position.z);
        

        var debug_right = new Vector3(
            this.transform.position.x + 300,
            this.SurfaceY(300) + 50,
            this.transform.position.z);

        var debug_right_top = new Vector3(
            this.transform.position.x + 300,
            this.SurfaceY(300) + 1000,
            this.transform.position.z);

        // Red marks the -600 column and blue the +300 column, from 50 to 1000 above the ground at
        // each.
        Debug.DrawLine(debug_left, debug_left_top, Color.red);
        Debug.DrawLine(debug_right, debug_right_top, Color.blue);
    }

     /// <summary>
     /// Lays a wavy line of energy orbs left to right, 220 apart, starting 1000 left of the block.
     /// </summary>
     void SpawnLong() {
        // Start height is the ground 1600 units right of the block plus 0–1000. The run itself
        // covers x from -1000 to at most +760, since 9 orbs at 220 spacing span 1760.
        float y = this.SurfaceY(1600) + (Random.value * 1000);
        float x = this.transform.position.x - 1000;

        // The integer overload excludes the maximum, so 5 to 9 orbs.
        var numToSpawn = Random.Range(5, 10);
        // Starts rising, so the second orb is 50 higher unless the first draw changes direction.
        var ySwitch = 1; // -1 drop, 0 steady, 1 rise
        
        for (int i = 0; i < numToSpawn; i++)
        {
            platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(x, y, this.transform.position.z));
            x += 220;
            
            // Below 0.2 drops, 0.2–0.4 rises, 0.4–0.6 holds steady. The remaining 40% keeps the
            // previous direction, so slopes tend to persist.
            var randomDouble = Random.value;
            if (randomDouble < 0.2)
            {
                ySwitch = -1;
            } else if (randomDouble < 0.4)
            {
                ySwitch = 1;
            }
            else if (randomDouble < 0.6)
            {
                ySwitch = 0;
            }

            // The step after the last orb is unused, so first and last orb differ by at most 8 ×
            // 50 = 400.
            y += ySwitch * 50;
        }
     }

    /// <summary>
    /// Two rows of four energy orbs at x -600, -300, 0 and +300: one 50 above the ground at each
    /// column and a bonus row 190 above.
    /// </summary>
    void SpawnLowOrbs()
    {
        // Left
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 600, this.SurfaceY(-600) + 50, this.transform.position.z - 0));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 300, this.SurfaceY(-300) + 50, this.transform.position.z - 0));
        
        // Middle
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x, this.SurfaceY(0) + 50, this.transform.position.z - 0));

        // Right
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 300, this.SurfaceY(300) + 50, this.transform.position.z - 0)); 
        
        // BONUS Left
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 600, this.SurfaceY(-600) + 190, this.transform.position.z - 0));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 300, this.SurfaceY(-300) + 190, this.transform.position.z - 0));

        // BONUS Middle
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x, this.SurfaceY(0) + 190, this.transform.position.z - 0));

        // BONUS Right
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 300, this.SurfaceY(300) + 190, this.transform.position.z - 0));
    }

    /// <summary>
    /// Three energy columns at -450, -150 and +150, 100 above the ground, with a bomb on each side
    /// at -800 and +450. Bonus energy orbs sit 240 above the same three columns.
    /// </summary>
    void SpawnLowOrbsSurroundedByBombs()
    {
        // Left
        platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x - 800, this.SurfaceY(-800) + 100, this.transform.position.z - 0));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 450, this.SurfaceY(-450) + 100, this.transform.position.z - 0));
        
        // Middle
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 150, this.SurfaceY(-150) + 100, this.transform.position.z - 0));

        // Right
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 150, this.SurfaceY(150) + 100, this.transform.position.z - 0));
        platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x + 450, this.SurfaceY(400) + 100, this.transform.position.z - 0));

        // BONUS Left
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 450, this.SurfaceY(-450) + 240, this.transform.position.z - 0));

        // BONUS Middle
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 150, this.SurfaceY(-150) + 240, this.transform.position.z - 0));

        // BONUS Right
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 150, this.SurfaceY(150) + 240, this.transform.position.z - 0));
    }

    /// <summary>
    /// Same layout as SpawnLowOrbsSurroundedByBombs without the right-hand bomb at +450.
    /// </summary>
    void SpawnLowOrbsLeftBombs()
    {
        // Left
        platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x - 800, this.SurfaceY(-800) + 100, this.transform.position.z - 0));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 450, this.SurfaceY(-450) + 100, this.transform.position.z - 0));

        // Middle
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 150, this.SurfaceY(-150) + 100, this.transform.position.z - 0));

        // Right
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 150, this.SurfaceY(150) + 100, this.transform.position.z - 0));

        // BONUS Left
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 450, this.SurfaceY(-450) + 240, this.transform.position.z - 0));

        // BONUS Middle
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 150, this.SurfaceY(-150) + 240, this.transform.position.z - 0));

        // BONUS Right
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 150, this.SurfaceY(150) + 240, this.transform.position.z - 0));
    }

    /// <summary>
    /// Same layout as SpawnLowOrbsSurroundedByBombs without the left-hand bomb at -800.
    /// </summary>
    void SpawnLowOrbsRightBombs()
    {
        // Left
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 450, this.SurfaceY(-450) + 100, this.transform.position.z - 0));
        
        // Middle
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 150, this.SurfaceY(-150) + 100, this.transform.position.z - 0));

        // Right
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 150, this.SurfaceY(150) + 100, this.transform.position.z - 0));
        platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x + 450, this.SurfaceY(400) + 100, this.transform.position.z - 0));


        // BONUS Left
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 450, this.SurfaceY(-450) + 240, this.transform.position.z - 0));

        // BONUS Middle
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 150, this.SurfaceY(-150) + 240, this.transform.position.z - 0));

        // BONUS Right
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 150, this.SurfaceY(150) + 240, this.transform.position.z - 0));
    }

    /// <summary>
    /// Arched row high above the ground: outer columns (-600, +300) at 900, inner columns (-300, 0)
    /// at 1000. The bonus row is 140 higher at each column, giving 1040 and 1140.
    /// </summary>
    void SpawnHighOrbs()
    { 
        // Left
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 600, this.SurfaceY(-600) + 900, this.transform.position.z - 0));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 300, this.SurfaceY(-300) + 1000, this.transform.position.z - 0));

        // Middle
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x, this.SurfaceY(0) + 1000, this.transform.position.z - 0));

        // Right
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 300, this.SurfaceY(300) + 900, this.transform.position.z - 0));

        // BONUS Left
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 600, this.SurfaceY(-600) + 1040, this.transform.position.z - 0));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 300, this.SurfaceY(-300) + 1140, this.transform.position.z - 0));

        // BONUS Middle
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x, this.SurfaceY(0) + 1140, this.transform.position.z - 0));

        // BONUS Right
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 300, this.SurfaceY(300) + 1040, this.transform.position.z - 0));
    }

    /// <summary>
    /// High arch of energy orbs at -450, -150 and +150 (950, 1000, 950 above the ground), flanked
    /// by bombs at -800 and +450 at 900. Bonus orbs are 140 above each energy orb.
    /// </summary>
    void SpawnHighOrbsSurroundedWithBombs()
    {
        // Left
        platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x - 800, this.SurfaceY(-800) + 900, this.transform.position.z - 0));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 450, this.SurfaceY(-450) + 950, this.transform.position.z - 0));

        // Middle
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 150, this.SurfaceY(-150) + 1000, this.transform.position.z - 0));

        // Right
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 150, this.SurfaceY(150) + 950, this.transform.position.z - 0));
        platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x + 450, this.SurfaceY(350) + 900, this.transform.position.z - 0));

        // BONUS Left
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 450, this.SurfaceY(-450) + 1090, this.transform.position.z - 0));

        // BONUS Middle
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 150, this.SurfaceY(-150) + 1140, this.transform.position.z - 0));

        // BONUS Right
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 150, this.SurfaceY(150) + 1090, this.transform.position.z - 0));    
    }

    /// <summary>
    /// Same as SpawnHighOrbsSurroundedWithBombs without the right bomb.
    /// </summary>
    void SpawnHighOrbsLeftBombs()
    {
        // Left
        platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x - 800, this.SurfaceY(-800) + 900, this.transform.position.z - 0));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 450, this.SurfaceY(-450) + 950, this.transform.position.z - 0));

        // Middle
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 150, this.SurfaceY(-150) + 1000, this.transform.position.z - 0));

        // Right
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 150, this.SurfaceY(150) + 950, this.transform.position.z - 0));


        // BONUS Left
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 450, this.SurfaceY(-450) + 1090, this.transform.position.z - 0));

        // BONUS Middle
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 150, this.SurfaceY(-150) + 1140, this.transform.position.z - 0));

        // BONUS Right
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 150, this.SurfaceY(150) + 1090, this.transform.position.z - 0));
    }

    /// <summary>
    /// Same as SpawnHighOrbsSurroundedWithBombs without the left bomb.
    /// </summary>
    void SpawnHighOrbsRightBombs()
    {
        // Left
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 450, this.SurfaceY(-450) + 950, this.transform.position.z - 0));

        // Middle
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 150, this.SurfaceY(-150) + 1000, this.transform.position.z - 0));

        // Right
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 150, this.SurfaceY(150) + 950, this.transform.position.z - 0));
        platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x + 450, this.SurfaceY(350) + 900, this.transform.position.z - 0));


        // BONUS Left
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 450, this.SurfaceY(-450) + 1090, this.transform.position.z - 0));

        // BONUS Middle
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 150, this.SurfaceY(-150) + 1140, this.transform.position.z - 0));

        // BONUS Right
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 150, this.SurfaceY(150) + 1090, this.transform.position.z - 0));
    }

    /// <summary>
    /// Mid-height arch: outer columns at 500 and inner at 600 above the ground, with a bonus row
    /// 140 higher (640 and 740).
    /// </summary>
    void SpawnMiddleOrbs()
    { 
        // Left
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 600, this.SurfaceY(-600) + 500, this.transform.position.z - 0));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 300, this.SurfaceY(-300) + 600, this.transform.position.z - 0));

        // Middle
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x, this.SurfaceY(0) + 600, this.transform.position.z - 0));

        // Right
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 300, this.SurfaceY(300) + 500, this.transform.position.z - 0));

        // BONUS Left
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 600, this.SurfaceY(-600) + 640, this.transform.position.z - 0));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 300, this.SurfaceY(-300) + 740, this.transform.position.z - 0));

        // BONUS Middle
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x, this.SurfaceY(0) + 740, this.transform.position.z - 0));

        // BONUS Right
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 300, this.SurfaceY(300) + 640, this.transform.position.z - 0));
    }


    /// <summary>
    /// Three columns at -1500, 0 and +1500, each with six orbs from 100 to 1100 above the ground in
    /// steps of 200.
    /// </summary>
    void SpawnWall()
    {
        // Sampled once under the block's centre, so the outer columns ignore any slope between
        // them.
        float y = this.SurfaceY(0);
        var randomIndex = Random.Range(0, 3);

        foreach (int x in new int[] { -1500, 0, 1500 })
        {
            // Each column flips independently. Heads puts bombs at the top and bottom with energy
            // at 500 and 700; tails inverts that, with bombs in the middle and energy at both
            // ends.
            if (Random.value < 0.5) {
                platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x + x, y + 100, this.transform.position.z));
                platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x + x, y + 300, this.transform.position.z));
                platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + x, y + 500, this.transform.position.z));
                platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + x, y + 700, this.transform.position.z));
                platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x + x, y + 900, this.transform.position.z));
                platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x + x, y + 1100, this.transform.position.z));
            } else {
                platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + x, y + 100, this.transform.position.z));
                platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + x, y + 300, this.transform.position.z));
                platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x + x, y + 500, this.transform.position.z));
                platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x + x, y + 700, this.transform.position.z));
                platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + x, y + 900, this.transform.position.z));
                platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + x, y + 1100, this.transform.position.z));
            }
            
        }
    }

    /// <summary>
    /// Bomb at the centre of a cross of eight energy orbs: 200 and 350 above and below, 150 and 275
    /// left and right.
    /// </summary>
    void SpawnBombDiamond()
    {
        // Centre is 0–1400 above the ground under the block. Example: ground 0 and value 0.5 give
        // a centre at 700, with vertical orbs at 350, 500, 900 and 1050.
        float y = this.SurfaceY(0) + (Random.value * 1400);

        platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x, y, this.transform.position.z));


        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x, y + 200, this.transform.position.z));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x, y - 200, this.transform.position.z));

        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 150, y, this.transform.position.z));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 150, y, this.transform.position.z));



        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x, y + 350, this.transform.position.z));
        // With a low centre this orb can sit up to 350 below the sampled ground height.
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x, y - 350, this.transform.position.z));

        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 275, y, this.transform.position.z));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 275, y, this.transform.position.z));
    }

    /// <summary>
    /// Same cross layout as SpawnBombDiamond, with a health orb at the centre instead of a bomb.
    /// </summary>
    void SpawnHealthDiamond()
    {
        float y = this.SurfaceY(0) + (Random.value * 1400);

        platformObjectPool.SpawnHealthOrbWithPosition(new Vector3(this.transform.position.x, y, this.transform.position.z));


        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x, y + 200, this.transform.position.z));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x, y - 200, this.transform.position.z));

        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 150, y, this.transform.position.z));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 150, y, this.transform.position.z));



        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x, y + 350, this.transform.position.z));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x, y - 350, this.transform.position.z));

        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 275, y, this.transform.position.z));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 275, y, this.transform.position.z));
    }


    /// <summary>
    /// Health orb at the centre, boxed by four energy orbs at (±120, ±70). Two bombs sit on the
    /// opposite diagonal at (-140, +250) and (+140, -250).
    /// </summary>
    void SpawnHealthBetweenBombs()
    {
        // Ground is sampled 100 to the right, although every orb here is placed within 140 of the
        // block's x.
        float y = this.SurfaceY(100) + (Random.value * 1400);

        // Main row: Bomb / Health
        platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x - 140, y + 250, this.transform.position.z));
        platformObjectPool.SpawnHealthOrbWithPosition(new Vector3(this.transform.position.x, y, this.transform.position.z));

        // Second row: Energy / Energy
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 120, y + 70, this.transform.position.z));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 120, y - 70, this.transform.position.z));


        // Third: Energy / Energy
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 120, y - 70, this.transform.position.z));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x + 120, y + 70, this.transform.position.z));

        // Main row: closing Bomb
        platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x + 140, y - 250, this.transform.position.z));
    }

    /// <summary>
    /// Three horizontal bands over columns -600, -300, 0 and +300, all measured from the ground at
    /// each column.
    /// </summary>
    void SpawnTunnel()
    {
        // High
        // Left
        platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x - 600, this.SurfaceY(-600) + 900, this.transform.position.z - 0));
        platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x - 300, this.SurfaceY(-300) + 1000, this.transform.position.z - 0));

        // Middle
        platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x, this.SurfaceY(0) + 1000, this.transform.position.z - 0));

        // Right
        platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x + 300, this.SurfaceY(300) + 900, this.transform.position.z - 0));


        // Medium
        // Left
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 600, this.SurfaceY(-600) + 480, this.transform.position.z - 0));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 300, this.SurfaceY(-300) + 580, this.transform.position.z - 0));

        // Middle
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x, this.SurfaceY(0) + 580, this.transform.position.z - 0));

        // Right
        platformObjectPool.SpawnHealthOrbWithPosition(new Vector3(this.transform.position.x + 300, this.SurfaceY(300) + 480, this.transform.position.z - 0));

        // BONUS Left
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 600, this.SurfaceY(-600) + 620, this.transform.position.z - 0));
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x - 300, this.SurfaceY(-300) + 720, this.transform.position.z - 0));

        // BONUS Middle
        platformObjectPool.SpawnEnergyOrbWithPosition(new Vector3(this.transform.position.x, this.SurfaceY(0) + 720, this.transform.position.z - 0));

        // BONUS Right
        platformObjectPool.SpawnHealthOrbWithPosition(new Vector3(this.transform.position.x + 300, this.SurfaceY(300) + 620, this.transform.position.z - 0));


        // Low
        // Left
        platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x - 600, this.SurfaceY(-600) + 100, this.transform.position.z - 0));
        platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x - 300, this.SurfaceY(-300) + 200, this.transform.position.z - 0));

        // Middle
        platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x, this.SurfaceY(0) + 200, this.transform.position.z - 0));

        // Right
        platformObjectPool.SpawnBombOrbWithPosition(new Vector3(this.transform.position.x + 300, this.SurfaceY(300) + 100, this.transform.position.z - 0));
    }

    /// <summary>
    /// Returns the world y of the first Ground-layer hit straight below the block at the given x
    /// offset.
    /// </summary>
    float SurfaceY(float xOffset)
    {
        // The ray starts 5000 above the block and runs 10000 down, so it only finds ground from
        // +5000 to -5000 relative to the block's y. Example: block y 200 and offset 300 cast from
        // y 5200 to y -4800 at x + 300.
        Vector2 startPosition = new Vector2(this.transform.position.x + xOffset, this.transform.position.y + 5000); // 5000 up

        RaycastHit2D hit = Physics2D.Raycast(
            startPosition,
            Vector2.down,
            10000,
            (1 << LayerMask.NameToLayer("Ground"))
        );

        if (hit.collider != null)
        {
            return hit.point.y;
        }
        else
        {
            // Propagates to the caller. Inside SpawnItem it ends the coroutine with any orbs
            // already spawned left in place; inside Update it stops that frame's debug drawing.
            throw new UnityException("Platform static trap spawner could not find ground!");
        }
    }
}
