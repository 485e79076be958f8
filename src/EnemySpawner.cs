/*
 * Spawns creatures one at a time on timers and keeps them in an enemies list. It sends batches of
 * groupCount creatures to the obelisk as scouts, tracked in a static counter shared by all
 * spawners. AllowSpawn(true) starts the cycle, and every spawn and every kill calls
 * CheckSpawnNewEnemies, which arms the next timer. When the player enters this spawner's trigger,
 * spawning and sending pause, every creature is sent at the player and the scouts are recalled.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{

    public int limitPerWave;
    public float waveSpawnTime;
    public int groupCount;

    public float enemySpawnTime;
    private float enemySpawnDeltaTime;

    private float enemiesWaveSpawnDeltaTime;

    public float sendGroupToObeliskTime;
    private float enemiesSendToObeliskDeltaTime;

    public GameObject enemyPrefab;
    private bool allowSpawn;
    private bool spawnNewWave;
    private bool spawnNewEnemy;
    private bool allowSendToObelisk = true;
    private bool sendGroupToObelisk;

    /// <summary>
    /// Each creature is held in one of these lists at a time; sending it to the obelisk or
    /// recalling it moves it between them.
    /// </summary>
    List<Enemy> enemies;
    List<Enemy> scouts;

    public Transform obelisk;

    /// <summary>
    /// Scout counts are static and shared by every spawner and creature; the count starts from zero
    /// when a level's spawners start.
    /// </summary>
    public static int currentScoutsCount = 0;
    public static int totalScoutsCount = 10;
    void Start()
    {
        currentScoutsCount = 0;
        enemies = new List<Enemy>();
        scouts = new List<Enemy>();
    }

    public void AllowSpawn(bool value)
    {
        allowSpawn = value;
        if (allowSpawn)
            CheckSpawnNewEnemies();
    }

    /// <summary>
    /// Places the creature 15 to 30 degrees past the player's angle and sends it straight at the
    /// player, without touching the spawn timers.
    /// </summary>
    public void TutorialSpawn()
    {
        GameObject mob = Instantiate(enemyPrefab);
        mob.transform.position = Vector3.zero;
        mob.transform.parent = transform;

        float randomOffset = Random.Range(15f, 30f);

        Enemy enemy = mob.GetComponentInChildren<Enemy>();
        enemy.Init(this);
        enemy.Move(PlayerAction.Instance.transform.eulerAngles.z + randomOffset);
        enemies.Add(enemy);

        enemy.SendTo(PlayerAction.Instance.actualTransform);
    }

    /// <summary>
    /// Each timer is one-shot: its flag is cleared when it fires, and only CheckSpawnNewEnemies
    /// arms it again.
    /// </summary>
    void Update()
    {
        if (!allowSpawn)
            return;

        if (spawnNewEnemy)
        {
            enemySpawnDeltaTime += Time.deltaTime;
            if (enemySpawnDeltaTime >= enemySpawnTime)
            {
                enemySpawnDeltaTime = 0;
                spawnNewEnemy = false;
                SpawnNewEnemy();
            }
        }

        // The wave timer is armed only when the list is empty. It spawns a single creature, after
        // which the per-creature timer fills up to limitPerWave: with a limit of 5 that means 1
        // wave spawn plus 4 timed ones.
        if (spawnNewWave)
        {
            enemiesWaveSpawnDeltaTime += Time.deltaTime;
            if (enemiesWaveSpawnDeltaTime >= waveSpawnTime)
            {
                enemiesWaveSpawnDeltaTime = 0;
                spawnNewWave = false;
                SpawnNewEnemy();
            }
        }


        if (sendGroupToObelisk)
        {
            enemiesSendToObeliskDeltaTime += Time.deltaTime;
            if (enemiesSendToObeliskDeltaTime >= sendGroupToObeliskTime)
            {
                enemiesSendToObeliskDeltaTime = 0;
                sendGroupToObelisk = false;
                // The cap is checked again at firing time: with a total of 10 and a group of 3, a
                // group is sent only while the count is 7 or lower.
                if (currentScoutsCount <= totalScoutsCount - groupCount)
                {
                    SendGroupToObelisk();
                }
            }
        }
    }

    void SpawnNewEnemy()
    {
        GameObject mob = Instantiate(enemyPrefab);
        mob.transform.position = Vector3.zero;
        mob.transform.parent = transform;

        float randomOffset = Random.Range(-10f, 10f);

        Enemy enemy = mob.GetComponentInChildren<Enemy>();
        enemy.Init(this);
        // New creatures spread within 10 degrees either side of the spawner's own angle.
        enemy.Move(transform.eulerAngles.z + randomOffset);
        enemies.Add(enemy);

        CheckSpawnNewEnemies();
    }

    /// <summary>
    /// Once the count reaches limitPerWave neither spawn flag is set, so spawning stops until a
    /// kill calls this again.
    /// </summary>
    void CheckSpawnNewEnemies()
    {
        if (enemies.Count == 0)
        {
            spawnNewEnemy = false;
            spawnNewWave = true;
        }
        else if (enemies.Count < limitPerWave)
        {
            spawnNewEnemy = true;
        }

        if (allowSendToObelisk)
        {
            if (currentScoutsCount <= totalScoutsCount - groupCount)
            {
                CheckSendGroupToObelisk();
            }
        }

    }

    /// <summary>
    /// Called from Enemy.Die; freeing a scout slot lowers the shared count, and the follow-up check
    /// may arm new spawns.
    /// </summary>
    public void EnemyKilledEvent(Enemy enemy)
    {
        if (enemies.Contains(enemy))
        {
            enemies.Remove(enemy);
        }

        if (scouts.Contains(enemy))
        {
            scouts.Remove(enemy);
            currentScoutsCount -= 1;
        }

        CheckSpawnNewEnemies();
    }

    void CheckSendGroupToObelisk()
    {
        if (enemies.Count >= groupCount)
        {
            sendGroupToObelisk = true;
        }
    }

    /// <summary>
    /// Takes the newest creatures first, from the end of the list. Destroyed objects compare equal
    /// to null in Unity and are skipped.
    /// </summary>
    void SendGroupToObelisk()
    {
        int count = 0;
        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            if (count >= groupCount)
                break;

            if (enemies[i] != null)
            {
                enemies[i].SendTo(obelisk.transform);
                currentScoutsCount += 1;
                scouts.Add(enemies[i]);
                enemies.RemoveAt(i);
                count += 1;
            }
        }
    }

    /// <summary>
    /// Recalled scouts head for the player, rejoin the enemies list and free their shared slots.
    /// </summary>
    void CallAllScoutsBackHome()
    {
        if (scouts.Count > 0)
        {
            for (int i = scouts.Count - 1; i >= 0; i--)
            {
                scouts[i].SendTo(PlayerAction.Instance.actualTransform);
                enemies.Add(scouts[i]);
                scouts.RemoveAt(i);
                currentScoutsCount -= 1;
            }
        }
    }

    void AttackPlayer()
    {
        foreach (Enemy enemy in enemies)
        {
            enemy.SendTo(PlayerAction.Instance.actualTransform);
        }
    }



    void OnTriggerEnter2D(Collider2D other)
    {
        CheckTrigger(other);
    }

    /// <summary>
    /// A player inside the trigger stops spawning and sending, and turns every creature on the
    /// player.
    /// </summary>
    void CheckTrigger(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            allowSpawn = false;
            allowSendToObelisk = false;

            AttackPlayer();
            CallAllScoutsBackHome();
            if(enemies.Count >0)
            {
                SoundManager.Instance.PlayRandomSoundIfCan("speech", 1, 13);
            }
        }
    }

    /// <summary>
    /// Only the permissions are restored; any timers that were already armed resume in Update.
    /// </summary>
    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            allowSpawn = true;
            allowSendToObelisk = true;
        }
    }

    /// <summary>
    /// Loops run backwards because Damage can reach Die, which calls EnemyKilledEvent and removes
    /// entries from these very lists.
    /// </summary>
    public void KillAllAttackingObeliskEnemies()
    {
        for (int i = scouts.Count - 1; i >= 0; i--)
        {
            // The z of the cross product equals the two distances from the origin times the sine
            // of the angle between them, so it is small when a creature is near the obelisk's
            // direction.
            if (Mathf.Abs(Vector3.Cross(scouts[i].transform.position, obelisk.position).z) <= 60)
            {
                // Twice the current hp brings any positive hp to zero or below, which starts Die.
                scouts[i].Damage(scouts[i].hp * 2);
            }
        }

        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            if (Mathf.Abs(Vector3.Cross(enemies[i].transform.position, obelisk.position).z) <= 60)
            {
                enemies[i].Damage(enemies[i].hp * 2);
            }
        }
    }
}
