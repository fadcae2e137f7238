// The example start: plays the engine's part for one short level built in code from the game's classes,
// then plays it as a player would. The game's log lines and sounds print as they come.
using System;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

GameObject player = null, nlo = null;
GameManager manager = null;
LivesUI livesUI = null;
CinemachineCamera vcam = null;
Button startButton = null, quitButton = null;

GameObject Box(string name, float x, float y, float width, float height, bool trigger = false)
{
    var go = new GameObject(name);
    go.transform.position = new Vector3(x, y);
    var box = go.AddComponent<BoxCollider2D>();
    box.size = new Vector2(width, height);
    box.isTrigger = trigger;
    return go;
}

AudioClip Clip(string name) => AudioClip.Create(name, 22050, 1, 44100, false);

Host.AddScene(0, () =>
{
    Box("Ground", 20f, -0.5f, 50f, 1f).tag = "Ground";

    player = Box("Player", 0f, 1f, 1f, 2f);
    player.tag = "Player";
    player.layer = 6;
    player.AddComponent<Rigidbody2D>();
    player.AddComponent<AudioSource>();
    player.AddComponent<PlayerControlMode>();
    var movement = player.AddComponent<PlayerMovement>();
    Host.Set(movement, "jumpClip", Clip("jump"));
    Host.Set(movement, "landingClip", Clip("landing"));
    Host.Set(movement, "hurtClips", new[] { Clip("ouch") });
    var lives = player.AddComponent<PlayerLives>();
    player.AddComponent<PlayerFlicker>();
    player.AddComponent<Teleportable2D>();

    nlo = Box("NLO", 40f, 4f, 3f, 1f);
    nlo.AddComponent<NLODamage>();

    var camera = new GameObject("Camera");
    vcam = camera.AddComponent<CinemachineCamera>();
    camera.AddComponent<CinemachineFollow>().TrackerSettings.PositionDamping = new Vector3(1f, 1f, 1f);

    manager = new GameObject("GameManager").AddComponent<GameManager>();
    manager.playerLives = lives;
    manager.nloDamage = nlo.GetComponent<NLODamage>();
    manager.startMenuPanel = new GameObject("StartMenu");
    manager.pausePanel = new GameObject("PausePanel");
    manager.gameOverPanel = new GameObject("GameOverPanel");
    manager.pickupText = new GameObject("ItemsText").AddComponent<TextMeshProUGUI>();
    manager.nloGameObject = nlo;
    manager.vcam = vcam;
    manager.playerTarget = player.transform;
    manager.nloTarget = nlo.transform;
    startButton = new GameObject("StartButton").AddComponent<Button>();
    startButton.transform.SetParent(manager.startMenuPanel.transform);
    startButton.onClick.AddListener(manager.StartGame);
    quitButton = new GameObject("QuitButton").AddComponent<Button>();
    quitButton.onClick.AddListener(manager.QuitGame);

    livesUI = new GameObject("LivesUI").AddComponent<LivesUI>();
    livesUI.playerLives = lives;
    livesUI.livesText = new GameObject("LivesText").AddComponent<TextMeshProUGUI>();

    new GameObject("PickupLinks").AddComponent<PickupLinkManager>();
    string[] ids = { "gem", "star", "moon" };
    for (int i = 0; i < ids.Length; i++)
        Host.Set(Box("Pickup " + ids[i], 2f + 7f * i, 1f, 0.5f, 0.5f, true).AddComponent<AchievementPickup2D>(), "id", ids[i]);
    Box("ExtraLife", 19f, 1f, 0.5f, 0.5f, true).AddComponent<LifePickup>();

    var shot = Box("Shot", 0f, 0f, 0.3f, 0.3f, true);
    shot.SetActive(false);
    shot.AddComponent<Rigidbody2D>().gravityScale = 0f;
    shot.AddComponent<Projectile>();
    var enemy = new GameObject("Enemy");
    enemy.transform.position = new Vector3(26f, 1f);
    var shooter = enemy.AddComponent<EnemyShoot>();
    shooter.projectilePrefab = shot;
    shooter.shootPoint = enemy.transform;
    shooter.faceRight = false;
    shooter.shootInterval = 1.5f;
});

SceneManager.LoadScene(0);

int frames = 0;
void Play(float seconds)
{
    for (int i = (int)Math.Round(seconds / 0.02f); i > 0 && !Host.QuitRequested; i--)
    {
        Host.Frame(0.02f);
        if (++frames % 50 != 0) continue;
        Vector3 p = player.transform.position;
        Console.WriteLine($"[{frames / 50}s] player ({p.x:F1}, {p.y:F1}) | {livesUI.livesText.text} | {manager.pickupText.text} | " +
            $"time scale {Time.timeScale} | NLO {(nlo.activeSelf ? "shown" : "hidden")} | camera on {vcam.Follow?.name}");
    }
}

void Player(string action) => Console.WriteLine("> " + action);

Play(1f);
Player("clicks Start");
startButton.onClick.Invoke();
Player("holds D");
Host.Press(KeyCode.D);
Play(0.6f);
Player("jumps with W");
Host.Press(KeyCode.W);
Play(5.4f);
Player("lets go of D");
Host.Release(KeyCode.D);
Play(1f);
Player("presses P to pause");
Host.Press(KeyCode.P);
Play(2f);
Player("presses P to resume");
Host.Press(KeyCode.P);
Play(2f);
Player("clicks Quit");
quitButton.onClick.Invoke();
Play(1f);
Console.WriteLine(Host.QuitRequested ? "The game quit; the run ends." : "The game did not quit.");
