/*
 * Scene tests for the flying-craft stage, covering movement gated by EnableControl, boarding
 * handing control from the walking player to the craft, timed enemy spawns draining its lives into
 * a game over, and the level timer stopping spawns. Each test builds its objects in code, drives
 * time with Hold or Host.Run, and checks positions, flags and texts.
 */
using TMPro;
using UnityEngine;
using Xunit;

public class NloTests : SceneTest
{
    [Fact]
    public void NloController_MovesWithWasdOnlyAfterEnableControl()
    {
        var nlo = new GameObject("NLO").AddComponent<NLOController>();
        // Before EnableControl, holding D changes nothing. Afterwards 0.2 s gives one unit, so the
        // speed is 5 units per second. A for 0.4 s then takes x from 1 to -1.
        Hold(KeyCode.D, 0.2f);
        Assert.Equal(0f, nlo.transform.position.x);

        nlo.EnableControl();
        Hold(KeyCode.D, 0.2f);
        Hold(KeyCode.W, 0.2f);
        Assert.Equal(1f, nlo.transform.position.x, 3);
        Assert.Equal(1f, nlo.transform.position.y, 3);
        Hold(KeyCode.A, 0.4f);
        Hold(KeyCode.S, 0.2f);
        Assert.Equal(-1f, nlo.transform.position.x, 3);
        Assert.Equal(0f, nlo.transform.position.y, 3);
    }

    /// <summary>
    /// A bare transform, used where a component only needs a target position.
    /// </summary>
    static Transform Point(float x, float y)
    {
        var point = new GameObject("Point").transform;
        point.position = new Vector3(x, y);
        return point;
    }

    [Fact]
    public void Boarding_HidesThePlayer_FliesTheNloUpAndIntoTheTeleporter_ThenHandsOverControl()
    {
        Ground();
        GameObject player = Player();
        GameObject nlo = Box("NLO", 3f, 1f);
        nlo.AddComponent<Rigidbody2D>().isKinematic = true;
        nlo.AddComponent<Teleportable2D>();
        nlo.AddComponent<NLOController>();
        var teleporter = Box("Teleporter", 10f, 6f, trigger: true).AddComponent<Teleporter2D>();
        Host.Set(teleporter, "destination", Point(30f, 6f));
        var ending = new GameObject("Ending").AddComponent<NLOEndingManager>();
        ending.endingPanel = Hidden("EndingPanel");
        ending.levelDuration = 1f;
        var board = Box("Boarding", 1.5f, 1f, trigger: true).AddComponent<NLOEntryTrigger>();
        board.playerObject = player;
        board.playerMovement = player.AddComponent<PlayerMovement>();
        board.nlo = nlo;
        board.playerTextLives = new GameObject("PlayerLivesText");
        board.nloTextLives = Hidden("NLOLivesText");
        board.flyUpTarget = Point(3f, 6f);
        board.teleportTarget = Point(10f, 6f);
        board.vcam = new GameObject("Camera").AddComponent<Unity.Cinemachine.CinemachineCamera>();
        board.teleporter = teleporter;
        board.endingManager = ending;

        // The player starts at x = 0 and the boarding trigger spans x 1 to 2. About 0.2 s of
        // walking right at 5 units per second brings the player's right edge into it.
        Hold(KeyCode.D, 0.2f);
        Assert.False(player.activeSelf);
        Assert.False(board.playerTextLives.activeSelf);
        Assert.True(board.nloTextLives.activeSelf);
        Assert.Same(nlo.transform, board.vcam.Follow);

        // With levelDuration 1, the ending panel is showing one second after boarding, and by then
        // the craft has reached flyUpTarget (3, 6).
        Host.Run(1f);
        Assert.Equal(6f, nlo.transform.position.y, 3);
        Assert.Equal(3f, nlo.transform.position.x, 3);
        Assert.True(ending.endingPanel.activeSelf);
        // The craft is still at x = 3 at 1.9 s, so the teleport had not happened yet.
        Host.Run(0.9f);
        Assert.Equal(3f, nlo.transform.position.x, 3);
        // At 2.9 s the craft is at the teleporter's destination x of 30, with y at 6.25 rather
        // than the destination's 6.
        Host.Run(1f);
        Assert.Equal(30f, nlo.transform.position.x, 3);
        Assert.Equal(6.25f, nlo.transform.position.y, 3);

        // One more unit in 0.2 s shows the craft now answers WASD.
        Hold(KeyCode.D, 0.2f);
        Assert.Equal(31f, nlo.transform.position.x, 3);
    }

    static FlyingEnemySpawner Spawner(GameObject nlo)
    {
        // The prefab is inactive, which keeps the template itself out of play. It moves at 10
        // units per second inside a trigger box, and spawns come once a second with y between -0.4
        // and 0.4.
        GameObject prefab = Hidden("FlyingEnemy");
        prefab.AddComponent<BoxCollider2D>().isTrigger = true;
        prefab.AddComponent<Rigidbody2D>().isKinematic = true;
        Add<FlyingEnemy>(prefab, ("speed", 10f));
        var spawner = new GameObject("Spawner").AddComponent<FlyingEnemySpawner>();
        spawner.flyingEnemyPrefab = prefab;
        spawner.spawnInterval = 1f;
        spawner.minY = -0.4f;
        spawner.maxY = 0.4f;
        spawner.nlo = nlo;
        return spawner;
    }

    [Fact]
    public void FlyingEnemies_SpawnOnTimer_DamageTheNlo_AndItsDeathEndsTheGame()
    {
        GameObject nlo = Box("NLO", 0f, 0f);
        var damage = Add<NLODamage>(nlo, ("maxLives", 2));
        nlo.AddComponent<PlayerFlicker>();
        Spawner(nlo);
        var text = new GameObject("NLOLives").AddComponent<TextMeshProUGUI>();
        var livesUI = new GameObject("NLO_LivesUI").AddComponent<NLO_LivesUI>();
        livesUI.nloDamage = damage;
        livesUI.livesText = text;
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.nloDamage = damage;
        manager.gameOverPanel = new GameObject("GameOver");

        // Just after the first one-second tick, exactly one enemy exists. Its x of 8.5 to 10
        // allows a spawn near x = 10 that has flown left for part of 0.1 s.
        Host.Run(1.1f);
        FlyingEnemy enemy = Assert.Single(Object.FindObjectsByType<FlyingEnemy>(FindObjectsSortMode.None));
        Assert.InRange(enemy.transform.position.x, 8.5f, 10f);
        Assert.InRange(enemy.transform.position.y, -0.4f, 0.4f);
        Assert.Equal("Lives: 2", text.text);

        // By 2.0 s the enemy has reached the craft at the origin and been destroyed. It cost one
        // life, updated the text and knocked the craft off x = 0.
        Host.Run(0.9f);
        Assert.True(enemy == null);
        Assert.Equal(1, damage.CurrentLives);
        Assert.Equal("Lives: 1", text.text);
        Assert.NotEqual(0f, nlo.transform.position.x);

        Host.Run(1.2f);
        Assert.Equal(0, damage.CurrentLives);
        Assert.True(manager.gameOverPanel.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(text.gameObject.activeSelf);
        // A hit after death does not log a second "Game Over!".
        damage.TakeDamage();
        Assert.Equal(1, Count("Game Over!"));

        // AddLife(5) from zero ends at 2, the maxLives value.
        damage.AddLife(5);
        Assert.Equal(2, damage.CurrentLives);
    }

    [Fact]
    public void EndingManager_AfterTheLevelDuration_StopsSpawningAndShowsThePanel()
    {
        // The craft at x = -50 is beyond where these enemies fly in the test's time, so none is
        // destroyed by hitting it.
        FlyingEnemySpawner spawner = Spawner(Box("NLO", -50f, 0f));
        var ending = new GameObject("Ending").AddComponent<NLOEndingManager>();
        ending.spawner = spawner;
        ending.levelDuration = 2.5f;
        ending.endingPanel = Hidden("EndingPanel");

        ending.BeginLevelTimer();
        // Spawns at 1 s and 2 s give two enemies at 2.4 s, just before the 2.5 s duration ends.
        Host.Run(2.4f);
        Assert.Equal(2, Object.FindObjectsByType<FlyingEnemy>(FindObjectsSortMode.None).Length);
        Assert.False(ending.endingPanel.activeSelf);

        Host.Run(0.2f);
        Assert.True(ending.endingPanel.activeSelf);
        // At one spawn a second, new spawns would exist two seconds after the panel. An empty list
        // means spawning stopped and the earlier enemies are gone too.
        Host.Run(2f);
        Assert.Empty(Object.FindObjectsByType<FlyingEnemy>(FindObjectsSortMode.None));
    }
}
