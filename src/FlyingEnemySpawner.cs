using UnityEngine;

/// <summary>
/// Spawns enemies at fixed X and random height on a timer until StopSpawning is called.
/// </summary>
public class FlyingEnemySpawner : MonoBehaviour
{
    [Header("Spawn Settings")]
    public GameObject flyingEnemyPrefab;
    public float spawnInterval = 2f;
    public float minY = -3f;
    public float maxY = 3f;
    public float spawnX = 10f;

    [Header("Target")]
    public GameObject nlo;

    private float timer;
    /// <summary>
    /// Once cleared, spawning is never re-enabled by this class.
    /// </summary>
    private bool canSpawn = true;

    void Update()
    {
        // Do not run if no prefab or NLO is specified
        if (flyingEnemyPrefab == null || nlo == null || !canSpawn)
            return;

        // Enemy creation timer
        timer += Time.deltaTime;

        if (timer >= spawnInterval)
        {
            SpawnEnemy();
            // The timer is reset to zero, so any overshoot past the interval is dropped.
            timer = 0f;
        }
    }

    void SpawnEnemy()
    {
        // Randomly selects an altitude within a given range
        float randomY = Random.Range(minY, maxY);

        Instantiate(
            flyingEnemyPrefab,
            new Vector3(spawnX, randomY, 0),
            Quaternion.identity
        );
    }
    
    public void StopSpawning()
    {
        canSpawn = false;
        ClearActiveEnemies();
    }

    private void ClearActiveEnemies()
    {
        // Find all FlyingEnemy scripts and destroy their gameObjects
        FlyingEnemy[] enemies = Object.FindObjectsByType<FlyingEnemy>(FindObjectsSortMode.None);
        foreach (var enemy in enemies)
        {
            Destroy(enemy.gameObject);
        }
    }
}
