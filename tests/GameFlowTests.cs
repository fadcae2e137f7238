/*
 * Drives the game-flow scripts through the test host: each test assembles a small scene from
 * GameObjects and components, advances time with Host.Frame and Host.Run, presses keys or clicks
 * Buttons through onClick.Invoke, and checks component state, Time.timeScale and the sound lines
 * in Output. Helpers such as Lives, Shot, Shooter and Teleporter build the objects that several
 * tests repeat. Tests that restart or reload register a builder with Host.AddScene and load it
 * through SceneManager, so each load runs the builder again and reassigns the locals it captures.
 */
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using Xunit;

public class GameFlowTests : SceneTest
{
    /// <summary>
    /// Builds a trigger pickup at height 1, keyed by id. Pickups that share an id are twins in the
    /// achievement test, and the GameObject is returned so that its activeSelf can be checked.
    /// </summary>
    static GameObject Pickup(string id, float x) => Add<AchievementPickup2D>(Box("Pickup " + id, x, 1f, trigger: true), ("id", id)).gameObject;

    /// <summary>
    /// The flicker, audio and movement components go on the player before PlayerLives. The
    /// movement's single hurt clip is named "hurt", which is the line the lives test looks for in
    /// Output.
    /// </summary>
    static PlayerLives Lives(GameObject player)
    {
        player.AddComponent<PlayerFlicker>();
        player.AddComponent<AudioSource>();
        Add<PlayerMovement>(player, ("hurtClips", new[] { Clip("hurt") }));
        return player.AddComponent<PlayerLives>();
    }

    static GameObject Shot(float x, float y)
    {
        GameObject shot = Box("Shot", x, y, 0.2f, 0.2f, trigger: true);
        shot.AddComponent<Rigidbody2D>().gravityScale = 0f;
        shot.AddComponent<Projectile>();
        return shot;
    }

    [Fact]
    public void Lives_ProjectileHitsAndLoseLife_ShakeHurtAndEndTheGameAtZero()
    {
        Ground();
        GameObject player = Player();
        PlayerLives lives = Lives(player);
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.playerLives = lives;
        manager.gameOverPanel = new GameObject("GameOver");
        var livesUI = new GameObject("LivesUI").AddComponent<LivesUI>();
        livesUI.playerLives = lives;
        livesUI.livesText = new GameObject("LivesText").AddComponent<TMPro.TextMeshProUGUI>();
        Host.Run(0.1f);
        Assert.Equal("Lives: 3", livesUI.livesText.text);

        // The shot sits at (0, 1), on the player. Within one 0.02 s frame it is expected to be
        // destroyed, cost one of the three lives, shake the player off x 0 and play the hurt clip.
        GameObject shot = Shot(0f, 1f);
        Host.Frame(0.02f);
        Assert.True(shot == null);
        Assert.Equal(2, lives.CurrentLives);
        Assert.NotEqual(0f, player.transform.position.x);
        Assert.Contains("Sound: hurt", Output);
        // After 0.6 s the shake has settled back to exactly x 0, the label shows 2 lives, and the
        // game-over panel is still hidden.
        Host.Run(0.6f);
        Assert.Equal(0f, player.transform.position.x);
        Assert.Equal("Lives: 2", livesUI.livesText.text);
        Assert.False(manager.gameOverPanel.activeSelf);

        // Holding D while a life is lost checks that the hit does not pin the player: over 0.6 s
        // it is expected to end between x 2.6 and 3.1.
        Host.Press(KeyCode.D);
        lives.LoseLife();
        Host.Run(0.6f);
        Host.Release(KeyCode.D);
        Assert.InRange(player.transform.position.x, 2.6f, 3.1f);

        // Losing 5 with 2 left stops at 0 rather than going negative. Reaching 0 shows the
        // game-over panel, freezes time and hides the lives text, and a further loss must not
        // announce the game over again.
        lives.LoseLife(5);
        Assert.Equal(0, lives.CurrentLives);
        Assert.True(manager.gameOverPanel.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(livesUI.livesText.gameObject.activeSelf);
        lives.LoseLife();
        Assert.Equal(1, Count("Game Over!"));
    }

    [Fact]
    public void LifePickup_TouchedByThePlayer_AddsItsLivesAndDisappears()
    {
        Ground();
        PlayerLives lives = Lives(Player());
        GameObject pickup = Add<LifePickup>(Box("Life", 2f, 1f, trigger: true), ("lifeAmount", 2)).gameObject;
        Hold(KeyCode.D, 0.5f);
        Assert.Equal(5, lives.CurrentLives);
        Assert.True(pickup == null);
    }

    static EnemyShoot Shooter(GameObject enemy)
    {
        GameObject prefab = Shot(0f, 0f);
        // The prefab is deactivated so that it neither hits anything nor counts in Shots(). The
        // first shooter test expects no Projectile while only the prefab exists.
        prefab.SetActive(false);
        var shooter = enemy.AddComponent<EnemyShoot>();
        shooter.projectilePrefab = prefab;
        shooter.shootPoint = enemy.transform;
        shooter.shootInterval = 1f;
        return shooter;
    }

    static Projectile[] Shots() => Object.FindObjectsByType<Projectile>(FindObjectsSortMode.None);

    [Fact]
    public void EnemyShoot_FiresEveryIntervalInRange_FacingWay_AndMirrorsLeftShots()
    {
        GameObject player = Box("Player", 20f, 0f, tag: "Player");
        EnemyShoot shooter = Shooter(new GameObject("Enemy"));
        Host.Run(2f);
        Assert.Empty(Shots());

        // At (5, 5) the player is in range, after 2 s out of range. No shot is expected at 0.98 s
        // and exactly one by 1.02 s, so the first in-range shot waits a full interval rather than
        // firing on entry.
        player.transform.position = new Vector3(5f, 5f);
        Host.Run(0.98f);
        Assert.Empty(Shots());
        Host.Run(0.04f);
        Projectile right = Assert.Single(Shots());
        Assert.Equal(6f, right.GetComponent<Rigidbody2D>().linearVelocity.x);
        Assert.Equal(1f, right.transform.localScale.x);

        // With the shooter facing left, the shot 1.02 s later is expected at -6 with its x scale
        // flipped to -1. The first shot is still alive then, so the new one is picked out as the
        // projectile that is not right.
        shooter.faceRight = false;
        Host.Run(1.02f);
        Projectile left = Assert.Single(Shots(), p => p != right);
        Assert.Equal(-6f, left.GetComponent<Rigidbody2D>().linearVelocity.x);
        Assert.Equal(-1f, left.transform.localScale.x);
    }

    [Fact]
    public void EnemyShoot_AimedShotsFlyAtThePlayerAndFlipTheSprite()
    {
        // The player sits at (-3, 4) from an enemy at the origin: distance 5, direction (-0.6,
        // 0.8). At speed 6 the aimed velocity is (-3.6, 4.8), and the sprite flips because the
        // player is on the left.
        Box("Player", -3f, 4f, tag: "Player");
        var enemy = new GameObject("Enemy");
        var sprite = enemy.AddComponent<SpriteRenderer>();
        Shooter(enemy).aimAtPlayer = true;
        Host.Run(1.02f);
        Vector2 velocity = Assert.Single(Shots()).GetComponent<Rigidbody2D>().linearVelocity;
        Assert.Equal(-3.6f, velocity.x, 3);
        Assert.Equal(4.8f, velocity.y, 3);
        Assert.True(sprite.flipX);
    }

    [Fact]
    public void Projectile_IsDestroyedOnAnyOtherTriggerContact_AndAfterItsLifetime()
    {
        // The shots start 5 apart, so the one at the origin meets only the wall trigger and is
        // expected gone after one frame, while the one at x 5 touches nothing.
        Box("Wall", 0f, 0f, trigger: true);
        GameObject onWall = Shot(0f, 0f), flying = Shot(5f, 0f);
        Host.Frame(0.02f);
        Assert.True(onWall == null);
        // The free shot is alive at 3.92 s, counting the first frame, and gone by 4.02 s, which
        // brackets its lifetime.
        Host.Run(3.9f);
        Assert.True(flying != null);
        Host.Run(0.1f);
        Assert.True(flying == null);
    }

    static GameObject Panel(string name, Transform parent = null)
    {
        var panel = new GameObject(name);
        panel.transform.SetParent(parent);
        return panel;
    }

    [Fact]
    public void GameFlow_StartMenuPauseGameOverRestartAndQuit()
    {
        int builds = 0;
        GameManager manager = null;
        Host.AddScene(0, () =>
        {
            builds++;
            manager = new GameObject("GameManager").AddComponent<GameManager>();
            manager.startMenuPanel = Panel("StartMenu");
            manager.pausePanel = Panel("Pause");
            manager.gameOverPanel = Panel("GameOver");
            manager.playerLives = Player().AddComponent<PlayerLives>();
        });
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        // After the load, the start menu is up with time frozen, and P must not open the pause
        // panel over it.
        Host.Run(0.1f);
        Assert.True(manager.startMenuPanel.activeSelf);
        Assert.False(manager.pausePanel.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Host.Press(KeyCode.P);
        Host.Frame(0.02f);
        Assert.False(manager.pausePanel.activeSelf);

        var start = manager.startMenuPanel.AddComponent<UnityEngine.UI.Button>();
        start.onClick.AddListener(manager.StartGame);
        start.onClick.Invoke();
        Assert.False(manager.startMenuPanel.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Host.Press(KeyCode.P);
        Host.Frame(0.02f);
        Assert.True(manager.pausePanel.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Host.Press(KeyCode.Escape);
        Host.Frame(0.02f);
        Assert.False(manager.pausePanel.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        // Losing all three lives ends the game with time at 0. P must then leave the pause panel
        // closed.
        manager.playerLives.LoseLife(3);
        Host.Press(KeyCode.P);
        Host.Frame(0.02f);
        Assert.False(manager.pausePanel.activeSelf);
        Assert.Equal(0f, Time.timeScale);

        // RestartLevel reloads scene 0, whose builder reassigns manager. The old reference is kept
        // to check that it was destroyed, and a build count of 2 with time back at 1 shows a full
        // rebuild; QuitGame then goes to the new manager.
        GameManager old = manager;
        manager.RestartLevel();
        Assert.Equal(2, builds);
        Assert.True(old == null);
        Assert.Equal(1f, Time.timeScale);
        manager.QuitGame();
        Assert.True(Host.QuitRequested);
    }

    static Teleporter2D Teleporter(float x, Transform destination, params (string, object)[] fields)
    {
        var teleporter = Add<Teleporter2D>(Box("Teleporter", x, 1f, trigger: true), fields);
        Host.Set(teleporter, "destination", destination);
        return teleporter;
    }

    [Fact]
    public void Teleporting_LandsAtDestinationWithVelocityZeroed_SwitchesLayout_FiresTheEventAndSound()
    {
        GameObject player = Player(0f, 1f);
        player.GetComponent<Rigidbody2D>().gravityScale = 0f;
        player.GetComponent<Rigidbody2D>().linearVelocity = new Vector2(5f, 0f);
        player.AddComponent<Teleportable2D>();
        var mode = player.AddComponent<PlayerControlMode>();
        Teleporter2D receiver = Teleporter(20f, new GameObject("Back").transform);
        Teleporter2D source = Teleporter(2f, receiver.transform, ("destinationTeleporter", receiver), ("switchControlsOnArrival", true));
        source.gameObject.AddComponent<AudioSource>().clip = Clip("whoosh");
        source.gameObject.AddComponent<TeleportSFX>();
        int events = 0;
        // The listeners add 1 and 10, so the total tells the source's event apart from the
        // receiver's.
        source.OnTeleportEvent.AddListener(() => events++);
        receiver.OnTeleportEvent.AddListener(() => events += 10);

        Host.Run(0.3f);
        Assert.Equal(20f, player.transform.position.x);
        Assert.Equal(1.25f, player.transform.position.y);
        Assert.Equal(0f, player.GetComponent<Rigidbody2D>().linearVelocity.x);
        Assert.Equal(PlayerControlMode.ControlLayout.Swapped, mode.GetEffectiveLayout());
        // The player ends at the receiver's x 20. A total of 1 means only the source fired:
        // arriving inside the receiver, whose own destination is "Back", did not send the player
        // on. The whoosh plays once.
        Assert.Equal(1, events);
        Assert.Equal(1, Count("Sound: whoosh"));
    }

    [Fact]
    public void TeleportLock_RefusesOnlyTheReceiver_ForCooldownRealSeconds_OrEveryTeleporterWithoutOne()
    {
        Teleporter2D a = Teleporter(100f, null), b = Teleporter(200f, null);
        var body = new GameObject("Body").AddComponent<Teleportable2D>();
        // With timeScale at 0, the 0.25 s lock can only run out on real time, so b opening after
        // Run(0.26) shows that the cooldown counts real seconds.
        Time.timeScale = 0f;
        body.LockAfterTeleport(a, b, 0.25f);
        Assert.False(body.CanEnterTeleporter(b));
        Assert.True(body.CanEnterTeleporter(a));
        Host.Run(0.26f);
        Assert.True(body.CanEnterTeleporter(b));
        // With no receiver, the lock refuses a as well, the teleporter the body came from.
        body.LockAfterTeleport(a, null, 0.25f);
        Assert.False(body.CanEnterTeleporter(a));
    }

    [Fact]
    public void PowerUpChoice_OpensAfterARealDelay_RewardsCloseIt_AndDoubleJumpIsOfferedOncePerLoad()
    {
        PlayerLives lives = null;
        PlayerMovement movement = null;
        GameObject panel = null;
        UnityEngine.UI.Button extra = null, doubleJump = null;
        TextMeshProUGUI message = null;
        int arrivals = 0;
        Host.AddScene(0, () =>
        {
            Ground();
            GameObject player = Player();
            lives = player.AddComponent<PlayerLives>();
            movement = player.AddComponent<PlayerMovement>();
            player.AddComponent<Teleportable2D>();
            panel = Hidden("PowerUps");
            extra = Panel("ExtraLifeButton", panel.transform).AddComponent<UnityEngine.UI.Button>();
            doubleJump = Panel("DoubleJumpButton", panel.transform).AddComponent<UnityEngine.UI.Button>();
            message = new GameObject("Message").AddComponent<TextMeshProUGUI>();
            GameObject start = new GameObject("Start");
            start.transform.position = new Vector3(-2f, 1f);
            Teleporter(3f, start.transform, ("showPowerUpChoice", true), ("powerUpUIPanel", panel), ("powerUpMessage", message))
                .OnTeleportEvent.AddListener(() => arrivals++);
        });
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);

        void Enter()
        {
            int before = arrivals;
            Host.Press(KeyCode.D);
            // Enter holds D until the teleport fires, capped at 200 frames (4 s) so that a missed
            // teleport fails the asserts instead of looping forever.
            for (int frame = 0; frame < 200 && arrivals == before; frame++) Host.Frame(0.02f);
            Host.Release(KeyCode.D);
            // The panel is still hidden 0.26 s after arrival and open by 0.32 s with time frozen,
            // so the choice appears after a delay between those two times.
            Host.Run(0.26f);
            Assert.False(panel.activeSelf);
            Host.Run(0.06f);
            Assert.True(panel.activeSelf);
            Assert.Equal(0f, Time.timeScale);
        }

        Enter();
        Assert.Equal("Choose Your Reward!", message.text);
        extra.onClick.Invoke();
        Assert.Equal(4, lives.CurrentLives);
        Assert.False(panel.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        Enter();
        Assert.True(doubleJump.gameObject.activeSelf);
        // After choosing double jump, the player presses W, flies for 0.3 s and presses W again.
        // The second press is expected to lift the vertical velocity above 6 in mid-air.
        doubleJump.onClick.Invoke();
        Assert.False(panel.activeSelf);
        Host.Press(KeyCode.W);
        Host.Run(0.3f);
        Host.Press(KeyCode.W);
        Host.Run(0.04f);
        Assert.True(movement.VerticalVelocity > 6f);

        Host.Run(1.5f);
        Enter();
        Assert.False(doubleJump.gameObject.activeSelf);

        // Extra life is clicked first to close the open panel, which the first pass showed
        // restores time to 1. The reload then rebuilds the scene, and double jump is offered
        // again.
        extra.onClick.Invoke();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Enter();
        Assert.True(doubleJump.gameObject.activeSelf);
    }

    [Fact]
    public void AchievementPickups_CountOncePerId_HideTheirTwins_AndTurnTheCameraToTheNlo()
    {
        Ground();
        GameObject player = Player();
        player.AddComponent<PlayerMovement>();
        new GameObject("Links").AddComponent<PickupLinkManager>();
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.required = 2;
        manager.pickupText = new GameObject("Items").AddComponent<TextMeshProUGUI>();
        manager.nloGameObject = new GameObject("NLO");
        manager.nloTarget = manager.nloGameObject.transform;
        manager.playerTarget = player.transform;
        var vcamObject = new GameObject("Camera");
        manager.vcam = vcamObject.AddComponent<CinemachineCamera>();
        vcamObject.AddComponent<CinemachineFollow>().TrackerSettings.PositionDamping = new Vector3(1f, 1f, 1f);
        GameObject gem = Pickup("gem", 2f), twin = Pickup("gem", 20f), star = Pickup("star", 4f);

        Host.Run(0.1f);
        Assert.False(manager.nloGameObject.activeSelf);
        Assert.Equal("Items: 0 / 2", manager.pickupText.text);
        Host.Press(KeyCode.D);
        // Walking right for 0.5 s reaches only the gem at x 2, yet its twin at x 20 is hidden too
        // and the count rises to 1.
        Host.Run(0.5f);
        Assert.False(gem.activeSelf);
        Assert.False(twin.activeSelf);
        Assert.Equal("Items: 1 / 2", manager.pickupText.text);

        // By 0.9 s the star at x 4 is taken and the count reaches 2 of 2. The NLO then shows, and
        // the camera follows its target with an x damping of 8.
        Host.Run(0.4f);
        Host.Release(KeyCode.D);
        Assert.False(star.activeSelf);
        Assert.Equal("Items: 2 / 2", manager.pickupText.text);
        Assert.True(manager.nloGameObject.activeSelf);
        CinemachineFollow follow = vcamObject.GetComponent<CinemachineFollow>();
        Assert.Same(manager.nloTarget, manager.vcam.Follow);
        Assert.Equal(8f, follow.TrackerSettings.PositionDamping.x, 3);

        // Four seconds later the camera follows the player again with damping 5. Two more seconds
        // bring the damping back to the starting 1.
        Host.Run(4f);
        Assert.Same(player.transform, manager.vcam.Follow);
        Assert.Equal(5f, follow.TrackerSettings.PositionDamping.x, 3);
        Host.Run(2f);
        Assert.Equal(1f, follow.TrackerSettings.PositionDamping.x, 3);

        // A gem added afterwards is hidden on its first frame, since that id was already counted.
        GameObject late = Pickup("gem", 30f);
        Host.Frame(0.02f);
        Assert.False(late.activeSelf);
    }
}
