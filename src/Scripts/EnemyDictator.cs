using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Instead of using separate scripts for each formation, it's easier to have a separate invokable function for each formation,
/// all referred to in the array 'formations'.
/// </summary>
public class EnemyDictator : MonoBehaviour
{
    //The dictator shuffles through the formations, starting with Classic.
    private string[] formations = { "Classic", "Surround", "TwistingRanks", "Writhe" };
    private int formationCount;
    /// <summary>
    /// The most numerous enemies per file at the start of the game.
    /// </summary>
    private int startEnemiesPerFile = 5;
    /// <summary>
    /// The most numerous enemies per rank at the start of the game.
    /// </summary>
    private int startEnemiesPerRank = 11;
    private int currentEnemiesPerFile;
    private int currentEnemiesPerRank;
    private float currentRadius;
    public float radiusOfFirstRank = 5;
    private float distanceBetweenRanks;
    private float enemySpeed = 1;
    public float startingMaxStrafeVelocity = 0.7f;
    public GameObject enemy1;
    /// <summary>
    /// How often the enemies shoot.
    /// </summary>
    public float fireInterval = 1;
    /// <summary>
    /// How often they advance, strafe direction reverses and a new formation is created.
    /// </summary>
    public float changeInterval = 7;
    private ObjectPooler enemyPool;
    /// <summary>
    /// Each outer list shares one radius, and the inner index shares one angle (see Spawn). Fire
    /// and filesRemaining pick by inner index.
    /// </summary>
    private List<List<GameObject>> enemies;
    private List<int> filesRemaining;
    /// <summary>
    /// Must equal the number of enemies whose collider is enabled. ReshuffleRanksAndFiles sizes its
    /// array from this count.
    /// </summary>
    private int aliveEnemyCount;

    //Formation changing and speeding up curiously necessitate similar parameters, but we need to create two since
    //they separately respond to how many enemies have been killed recently.
    private int enemiesAliveAtLastChange;
    public float checkInterval = 2; //Seconds.
    private int enemiesKilledThreshold = 16;
    private float changeTimeThreshold;
    private float lastChangeTime;

    private int enemiesAliveAtLastSpeedup;
    private int speedupThreshold;

    private void Awake()
    {
        enemyPool = GameObject.FindGameObjectWithTag("Enemies").GetComponent<ObjectPooler>();
    }

    public void EnemyKilled()
    {
        aliveEnemyCount--;
        // Reaching zero wins the game. Each HitByBullet calls EnemyKilled once.
        if (aliveEnemyCount == 0)
        {
            GameObject.FindGameObjectWithTag("GameController").GetComponent<Game>().Win();
        }
    }

    public void GameStart()
    {
        currentEnemiesPerFile = startEnemiesPerFile;
        currentEnemiesPerRank = startEnemiesPerRank;
        formationCount = 0;
        ConstructFilesRemaining();
        currentRadius = radiusOfFirstRank;
        distanceBetweenRanks = 0.4f;
        lastChangeTime = Time.time;

        // 5 x 11 = 55 enemies at the start.
        aliveEnemyCount = currentEnemiesPerFile * currentEnemiesPerRank;
        enemiesAliveAtLastChange = aliveEnemyCount;
        // 14 seconds with the default changeInterval of 7.
        changeTimeThreshold = 2 * changeInterval;
        // 55 / 2 = 27 kills before the first speedup, then 13, 6, 3, 1.
        speedupThreshold = aliveEnemyCount / 2;
        enemiesAliveAtLastSpeedup = aliveEnemyCount;

        enemySpeed = 1;

        enemies = new List<List<GameObject>>();
        Spawn();

        // Delayed so freshly enabled enemies run Start first. Otherwise Start would reset
        // targetAngle after the formation had set it.
        Invoke(formations[0], 0.1f);
        InvokeRepeating("ReverseStrafeDirection", changeInterval, changeInterval);
        InvokeRepeating("Advance", changeInterval, changeInterval);
        InvokeRepeating("Fire", fireInterval, fireInterval);
        InvokeRepeating("CheckIfTimeToChange", checkInterval, checkInterval);
        InvokeRepeating("SpeedupCheck", checkInterval, checkInterval);
    }

    private void ConstructFilesRemaining()
    {
        filesRemaining = new List<int>();
        for (int i = 0; i < currentEnemiesPerRank; i++)
        {
            filesRemaining.Add(i);
        }
    }

    public void GameOver()
    {
        for (int i = 0; i < enemies.Count; i++)
        {
            for (int j = 0; j < enemies[i].Count; j++)
            {
                if (enemies[i][j].activeInHierarchy)
                {
                    // SafeDisable deactivates at the end of the frame.
                    enemies[i][j].GetComponent<BaseObject>().SafeDisable();
                }
            }
        }
        CancelInvoke("Fire");
        CancelInvoke("Advance");
        CancelInvoke("ReverseStrafeDirection");
        CancelInvoke("CheckIfTimeToChange");
        CancelInvoke("SpeedupCheck");
    }

    /// <summary>
    /// Dictator checks every two seconds whether it is 'time' to change enemy formation.  Well, his sense of time may be shaky,
    /// but it's how he measures the frequency of formation change.
    /// </summary>
    private void CheckIfTimeToChange()
    {
        // Changes after enemiesKilledThreshold kills since the last change, or after
        // changeTimeThreshold seconds, whichever comes first.
        if ((enemiesAliveAtLastChange - aliveEnemyCount) >= enemiesKilledThreshold ||
            Time.time - lastChangeTime > changeTimeThreshold)
        {
            Debug.Log("Time to change!");
            // Both are queued with zero delay, the current formation's End first and then the next
            // formation. The index wraps from Writhe back to Classic.
            Invoke("End" + formations[formationCount], 0);
            formationCount = (formationCount + 1) % formations.Length;
            Invoke(formations[formationCount], 0);
            lastChangeTime = Time.time;
            enemiesAliveAtLastChange = aliveEnemyCount;
        }
    }

    private void SpeedupCheck()
    {
        if ((enemiesAliveAtLastSpeedup - aliveEnemyCount) >= speedupThreshold)
        {
            Speedup();
            // Halving stops at 1, so after that any kill since the last speedup triggers another.
            if (speedupThreshold > 1)
            {
                speedupThreshold /= 2;
            }
            enemiesAliveAtLastSpeedup = aliveEnemyCount;
            Debug.Log("aliveEnemyCount " + aliveEnemyCount + " speedupThreshold " + speedupThreshold + " enemySpeed " + enemySpeed);
        }
    }

    private void Speedup()
    {
        // Base step 0.8, plus 0.4 each at three, two and one remaining. The last enemy alone gets
        // +2.0 from one speedup.
        enemySpeed += 0.8f;
        if (aliveEnemyCount <= 3)
        {
            enemySpeed += 0.4f;
        }
        if (aliveEnemyCount <= 2)
        {
            enemySpeed += 0.4f;
        }
        if (aliveEnemyCount == 1)
        {
            enemySpeed += 0.4f;
        }
        for (int i = 0; i < currentEnemiesPerFile; i++)
        {
            for (int j = 0; j < currentEnemiesPerRank; j++)
            {
                // Only alive enemies change speed, so dying ones keep SpeedMultiplier 0.
                if (enemies[i][j].collider2D.enabled)
                {
                    //Move faster while preserving the existing direction.
                    enemies[i][j].GetComponent<EnemyController>()
                        .SpeedMultiplier = (enemies[i][j].GetComponent<EnemyController>().SpeedMultiplier) < 0 ? enemySpeed * -1 : enemySpeed;
                }
            }
        }
    }

    /// <summary>
    /// Keep the enemies distributed neatly in a rectangle of ranks and files as their numbers fall,
    /// padding the last file with inactive placeholders where needed.
    /// Mainly for issue #26, also for issue #24 and issue #21.
    /// </summary>
    private void ReshuffleRanksAndFiles()
    {
        // Nothing to do when every slot is alive or none is.
        if (aliveEnemyCount < currentEnemiesPerFile * currentEnemiesPerRank && aliveEnemyCount > 0)
        {
            int numberOfRanksToMakeANiceRectangle = currentEnemiesPerRank;
            int numberOfFilesToMakeANiceRectangle = currentEnemiesPerFile;
            bool scrappedThePerfectRectangleEarlier = false;
            // Shrinks ranks by two and files by one until the grid fits under the count, then
            // grows it back just enough. Example from 5 x 11 with 13 alive: ranks go 9, 7, 5 while
            // files drop to 2. Then 2 x 5 = 10 is too small, so files return to 3, giving 3 x 5 =
            // 15 with 2 placeholders.
            while (aliveEnemyCount <= numberOfFilesToMakeANiceRectangle * numberOfRanksToMakeANiceRectangle)
            {
                numberOfRanksToMakeANiceRectangle -= 2;
                if (numberOfRanksToMakeANiceRectangle <= 0)
                {
                    numberOfRanksToMakeANiceRectangle = 1;
                }
                scrappedThePerfectRectangleEarlier = false;
                if (aliveEnemyCount >= numberOfFilesToMakeANiceRectangle * numberOfRanksToMakeANiceRectangle)
                {
                    //We've found our rectangle dimensions.
                    break;
                }
                numberOfFilesToMakeANiceRectangle--;
                if (numberOfFilesToMakeANiceRectangle <= 0)
                {
                    numberOfFilesToMakeANiceRectangle = 1;
                }
                scrappedThePerfectRectangleEarlier = true;
            }
            if (aliveEnemyCount > numberOfFilesToMakeANiceRectangle * numberOfRanksToMakeANiceRectangle && scrappedThePerfectRectangleEarlier)
            {
                numberOfFilesToMakeANiceRectangle++;
            }
            //Add a rank if the rectangle is still too small.
            if (aliveEnemyCount > numberOfFilesToMakeANiceRectangle * numberOfRanksToMakeANiceRectangle)
            {
                numberOfRanksToMakeANiceRectangle++;
            }
            //And once more if it is still too small.
            if (aliveEnemyCount > numberOfFilesToMakeANiceRectangle * numberOfRanksToMakeANiceRectangle)
            {
                numberOfRanksToMakeANiceRectangle++;
            }
            int newEnemyCount = numberOfFilesToMakeANiceRectangle * numberOfRanksToMakeANiceRectangle - aliveEnemyCount;
            // Indexing here relies on the count of enabled colliders matching aliveEnemyCount.
            GameObject[] aliveEnemiesFlat = new GameObject[aliveEnemyCount];
            int flatCount = 0;
            foreach (List<GameObject> file in enemies)
            {
                foreach (GameObject enemy in file)
                {
                    if (enemy.collider2D.enabled)
                    {
                        aliveEnemiesFlat[flatCount++] = enemy;
                    }
                }
            }
            enemies = new List<List<GameObject>>();
            flatCount = 0;
            int enemiesAdded = 0;
            for (int i = 0; i < numberOfFilesToMakeANiceRectangle; i++)
            {
                enemies.Add(new List<GameObject>());
                for (int j = 0; j < numberOfRanksToMakeANiceRectangle; j++)
                {
                    if (flatCount < aliveEnemyCount)
                    {
                        // Half the placeholders, rounded down, go at the start of the last list
                        // and the rest at its end. With 2 placeholders there is one at each end.
                        if (i == numberOfFilesToMakeANiceRectangle - 1 && enemiesAdded < newEnemyCount / 2)
                        {
                            //We need the new positions to be around the center of the scene, so that when the last rank comes towards the player
                            //they're still within the background or none of them come towards the player at all.
                            enemies[i].Add(enemyPool.GetPooledObject());
                            enemies[i][j].collider2D.enabled = false;
                            enemiesAdded++;
                        }
                        else
                        {
                            enemies[i].Add(aliveEnemiesFlat[flatCount++]);
                        }
                    }
                    else
                    {
                        // Placeholders come from the pool but stay inactive with the collider off,
                        // so every loop that checks colliders treats them as dead.
                        enemies[i].Add(enemyPool.GetPooledObject());
                        enemies[i][j].collider2D.enabled = false;
                    }
                }
            }
            currentEnemiesPerFile = numberOfFilesToMakeANiceRectangle;
            currentEnemiesPerRank = numberOfRanksToMakeANiceRectangle;
            // Firing columns are rebuilt for the new inner size.
            ConstructFilesRemaining();
        }
    }

    private void Spawn()
    {
        float startAngle = Mathf.PI;
        float angle = startAngle;
        // With 11 per list, enemies are HALFPI / 11 ≈ 0.143 rad apart, spread clockwise from PI.
        float angleMovementPerEnemy = MathsUtils.HALFPI / currentEnemiesPerRank;
        // Spawned outside radiusOfFirstRank, and the first formation then draws them inward.
        float radius = 10;

        for (int i = 0; i < currentEnemiesPerFile; i++)
        {
            enemies.Add(new List<GameObject>());
            for (int j = 0; j < currentEnemiesPerRank; j++)
            {
                enemies[i].Add(enemyPool.GetPooledObject());
                enemies[i][j].transform.position = new Vector3(10, 10, 0);
                enemies[i][j].GetComponent<BaseObject>().MaxStrafeVelocity = startingMaxStrafeVelocity;
                enemies[i][j].GetComponent<BaseObject>().SpeedMultiplier = enemySpeed;
                enemies[i][j].GetComponent<BaseObject>().Angle = angle;
                enemies[i][j].GetComponent<BaseObject>().Radius = radius;
                angle -= angleMovementPerEnemy;
                enemies[i][j].SetActive(true);
            }
            radius += distanceBetweenRanks;
            angle = startAngle;
        }
    }

    /// <summary>
    /// Picks a random file that hasn't been chosen yet, and forbid others from being chosen until all of them
    /// have been chosen.
    /// </summary>
    private void Fire()
    {
        bool fired = false;
        // Each pick fires from the first active enemy in that column, at the lowest outer index,
        // which Spawn and SpreadOutOverAngle place innermost. A column is dropped only when it has
        // no active enemy. Once all columns are dropped, nobody fires until the list is rebuilt.
        while (!fired && filesRemaining.Count > 0)
        {
            int randomchoice = Random.Range(0, filesRemaining.Count);
            for (int j = 0; j < currentEnemiesPerFile; j++)
            {
                if (enemies[j][filesRemaining[randomchoice]].gameObject.activeInHierarchy)
                {
                    enemies[j][filesRemaining[randomchoice]].GetComponent<BaseObject>().Fire();
                    fired = true;
                    break;
                }
            }
            if (!fired)
            {
                filesRemaining.RemoveAt(randomchoice);
            }
        }
    }

    private void ReverseStrafeDirection()
    {
        foreach (List<GameObject> file in enemies)
        {
            foreach (GameObject enemy in file)
            {
                if (enemy.collider2D.enabled)
                {
                    enemy.GetComponent<EnemyController>().ReverseStrafeDirection();
                }
            }
        }
    }

    private void Advance()
    {
        // Formations placed after this use the reduced radius for their first rank.
        currentRadius -= distanceBetweenRanks;
        foreach (List<GameObject> file in enemies)
        {
            foreach (GameObject enemy in file)
            {
                if (enemy.collider2D.enabled)
                {
                    enemy.GetComponent<EnemyController>().ChangeRadius(distanceBetweenRanks);
                }
            }
        }
    }

    /// <summary>
    /// All enemies pursue the player, lining up in a straight row, irrespective of radius.  Includes reshuffling for issue #26.
    /// </summary>
    /// <param name="spreadAngle">The arc available for all enemies to spread out across.</param>
    private void SpreadOutOverAngle(float spreadAngle)
    {
        ReshuffleRanksAndFiles();
        // Stays float.MaxValue when no enemy is alive, and then the placement loop below touches
        // nothing.
        float MaxAngle = float.MaxValue;
        //Just get the angle of the first remaining enemy in the array (two lazy loops).
        //Avoids a big nested loop to find the mean or min of the enemies' angles.
        for (int i = 0; i < currentEnemiesPerFile; i++)
        {
            for (int j = 0; j < currentEnemiesPerRank; j++)
            {
                if (enemies[i][j].collider2D.enabled)
                {
                    MaxAngle = enemies[i][j].GetComponent<BaseObject>().Angle;
                    break;
                }
            }
            if (MaxAngle != float.MaxValue)
            {
                break; //the outer loop
            }
        }

        float angle = MaxAngle;
        // Classic: HALFPI / 11 ≈ 0.143 rad per slot. Surround: TWOPI / 11 ≈ 0.571 rad.
        float angleMovementPerEnemy = spreadAngle / currentEnemiesPerRank;
        float radius = currentRadius;
        for (int i = 0; i < currentEnemiesPerFile; i++)
        {
            for (int j = 0; j < currentEnemiesPerRank; j++)
            {
                if (enemies[i][j].collider2D.enabled)
                {
                    // Doubles angleChangeSpeed for 5 seconds while the enemies regroup.
                    enemies[i][j].GetComponent<EnemyController>().AngleSpeedBoost(5);
                    enemies[i][j].GetComponent<EnemyController>().NewTargetAngle(angle);
                    enemies[i][j].GetComponent<EnemyController>().NewTargetRadius(radius);
                }
                // Steps past dead slots too, so gaps keep their place in the line.
                angle -= angleMovementPerEnemy;
            }
            radius += distanceBetweenRanks;
            angle = MaxAngle;
        }
    }

    /// <summary>
    /// All enemies loop round the player to face them.
    /// </summary>
    private void Surround()
    {
        SpreadOutOverAngle(MathsUtils.TWOPI);
    }

    private void EndSurround()
    {
    }

    /// <summary>
    /// Instead of being naturally patterned or highly randomised, the classic formation has all enemies advance towards the player,
    /// in line with their file, with their distance to the player appropriate to their rank.
    /// </summary>
    private void Classic()
    {
        SpreadOutOverAngle(MathsUtils.HALFPI);
    }

    private void EndClassic() { }

    /// <summary>
    /// Alternately reverses the every second rank's angle of rotation.  Makes it hard to get a clear shot.
    /// </summary>
    private void StartAndEndTwistingRanks()
    {
        // Reverses every other outer list. Running it twice restores the directions, so the same
        // method serves as both start and end.
        for (int i = 0; i < enemies.Count; i += 2)
        {
            for (int j = 0; j < enemies[i].Count; j++)
            {
                if (enemies[i][j].collider2D.enabled)
                {
                    enemies[i][j].GetComponent<BaseObject>().SpeedMultiplier *= -1;
                }
            }
        }
    }

    private void TwistingRanks()
    {
        StartAndEndTwistingRanks();
    }

    private void EndTwistingRanks()
    {
        StartAndEndTwistingRanks();
    }

    /// <summary>
    /// All enemies move freely from left to right, or right to left, while their files radially rise and fall.
    /// </summary>
    private void Writhe()
    {
        float wobbleInterval = 0.1f;
        for (int i = 0; i < enemies.Count; i++)
        {
            for (int j = 0; j < enemies[i].Count; j++)
            {
                if (enemies[i][j].collider2D.enabled)
                {
                    // Starts are staggered 0.1 s apart per alive enemy, each wobbling by 0.5 every
                    // 0.4 s, so the motion ripples through the formation.
                    enemies[i][j].GetComponent<EnemyController>().FileWobble(0.5f, 0.4f, wobbleInterval);
                    wobbleInterval += 0.1f;
                }
            }
        }
    }

    private void EndWrithe()
    {
        for (int i = 0; i < enemies.Count; i++)
        {
            for (int j = 0; j < enemies[i].Count; j++)
            {
                if (enemies[i][j].collider2D.enabled)
                {
                    enemies[i][j].GetComponent<EnemyController>().EndFileWobble();
                    // Puts each outer list back on its rank radius: currentRadius plus i steps of
                    // distanceBetweenRanks.
                    enemies[i][j].GetComponent<EnemyController>().NewTargetRadius(currentRadius + i * distanceBetweenRanks);
                }
            }
        }
    }
}
