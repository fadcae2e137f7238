using UnityEngine;

/// <summary>
/// Ends the NLO level: once the level duration has passed after BeginLevelTimer, spawning stops and the
/// ending panel shows.
/// </summary>
public class NLOEndingManager : MonoBehaviour
{
    public FlyingEnemySpawner spawner;
    public GameObject endingPanel;
    public float levelDuration = 30f;

    private bool timerRunning;
    private float timer;

    public void BeginLevelTimer()
    {
        timer = levelDuration;
        timerRunning = true;
    }

    private void Update()
    {
        if (!timerRunning) return;

        timer -= Time.deltaTime;
        if (timer > 0f) return;

        timerRunning = false;
        if (spawner != null) spawner.StopSpawning();
        if (endingPanel != null) endingPanel.SetActive(true);
    }
}
