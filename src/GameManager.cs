/*
 * Runs the game's top-level state through Time.timeScale, which is zero behind the start menu,
 * pause and game-over panels and one during play. The death of either the player or the NLO shows
 * game over. Pickups are counted, and reaching the target enables the NLO and runs a coroutine
 * that swings the single Cinemachine camera to it and back, swapping follow damping along the way.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Unity.Cinemachine;
using System.Collections;
using TMPro;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake with no duplicate check, so the last GameManager to wake is the one other
    /// scripts reach.
    /// </summary>
    public static GameManager Instance;

    [Header("References")]
    public PlayerLives playerLives;
    public NLODamage nloDamage;

    [Header("Game Over UI")]
    public GameObject gameOverPanel;

    [Header("Menu UI")]
    public GameObject startMenuPanel;

    [Header("Pickup UI")]
    public TextMeshProUGUI pickupText;

    [Header("Exit Logic")]
    [Tooltip("The entire NLO GameObject. Start with this disabled!")]
    public GameObject nloGameObject;

    [Header("Pause UI")]
    public GameObject pausePanel;
    private bool isPaused = false;

    [Header("Pickup Settings")]
    [Tooltip("How many objects must be collected to trigger the camera move")]
    public int required = 3;
    [Tooltip("How many objects the player has collected")]
    public int collected = 0;

    [Header("Cinemachine")]
    [Tooltip("Your ONE Cinemachine virtual camera")]
    public CinemachineCamera vcam;
    [Tooltip("The object the camera normally follows (player)")]
    public Transform playerTarget;
    [Tooltip("The object the camera should focus on AFTER collecting all pickups (NLO/Plane)")]
    public Transform nloTarget;

    [Header("Camera Settings")]
    [Tooltip("How long the camera stays focused on the NLO")]
    public float holdTime = 2f;
    [Tooltip("Transition speed to NLO ship: 1 is slow, 10 is very fast")]
    public float cameraTransitionSpeed = 2f;
    [Tooltip("Return speed back to Player: 1 is slow, 10 is very fast")]
    public float cameraReturnSpeed = 5f;
    [Tooltip("How long to wait for the camera to finish returning before resetting damping")]
    public float returnWaitTime = 2f;

    /// <summary>
    /// Read at Start so that CameraSequence can restore the normal follow damping after using its
    /// temporary values.
    /// </summary>
    private Vector3 _gameplayDamping;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (gameOverPanel != null) gameOverPanel.SetActive(false);
        if (nloGameObject != null) nloGameObject.SetActive(false);
        if (pausePanel != null) pausePanel.SetActive(false);

        if (startMenuPanel != null)
        {
            startMenuPanel.SetActive(true);
            Time.timeScale = 0f;
        }

        if (playerLives != null) playerLives.onPlayerDeath.AddListener(OnPlayerDeath);
        // NLO destruction reuses the player-death handler, so losing either one ends the game the
        // same way.
        if (nloDamage != null) nloDamage.onNLODeath.AddListener(OnPlayerDeath);

        if (vcam != null)
        {
            vcam.Follow = playerTarget;
            CinemachineFollow vcamFollow = vcam.GetComponent<CinemachineFollow>();
            // Without a CinemachineFollow component this stays zero, and every damping change in
            // CameraSequence is skipped.
            if (vcamFollow != null) _gameplayDamping = vcamFollow.TrackerSettings.PositionDamping;
        }

        UpdatePickupUI();
    }

    void Update()
    {
        // While the start menu is showing, the pause keys are ignored, so ResumeGame cannot
        // unfreeze time behind the menu.
        if (startMenuPanel != null && startMenuPanel.activeSelf)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Escape))
        {
            if (isPaused) ResumeGame();
            else PauseGame();
        }
    }

    public void PauseGame()
    {
        // Pausing over the game-over panel is refused, because resuming would otherwise set time
        // back to 1 behind it.
        if (gameOverPanel != null && gameOverPanel.activeSelf) return;

        isPaused = true;
        if (pausePanel != null) pausePanel.SetActive(true);
        Time.timeScale = 0f;
    }

    public void ResumeGame()
    {
        isPaused = false;
        if (pausePanel != null) pausePanel.SetActive(false);
        Time.timeScale = 1f;
    }

    public void StartGame()
    {
        if (startMenuPanel != null) startMenuPanel.SetActive(false);
        Time.timeScale = 1f;
    }

    void OnPlayerDeath()
    {
        Debug.Log("Game Over!");
        if (gameOverPanel != null) gameOverPanel.SetActive(true);
        Time.timeScale = 0f;
    }

    public void RestartLevel()
    {
        // Loading a scene does not reset Time.timeScale, so it must be set back to 1 before
        // reloading from a frozen state.
        Time.timeScale = 1f;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void RegisterPickup()
    {
        collected++;
        UpdatePickupUI();

        // Any pickup at or past the target starts the sequence. For example, with required set to
        // 3, the third pickup enables the NLO.
        if (collected >= required)
        {
            if (nloGameObject != null) nloGameObject.SetActive(true);
            StartCoroutine(CameraSequence());
        }
    }

    void UpdatePickupUI()
    {
        if (pickupText != null)
            pickupText.text = "Items: " + collected + " / " + required;
    }

    IEnumerator CameraSequence()
    {
        CinemachineFollow vcamFollow = vcam.GetComponent<CinemachineFollow>();
        // Maps a speed of 0-10 onto damping of 10-0, and Lerp clamps t. Speed 2 gives damping 8,
        // speed 5 gives 5, and 10 or more gives 0.
        float fastDamping = Mathf.Lerp(10f, 0f, cameraTransitionSpeed / 10f);
        if (vcamFollow != null) vcamFollow.TrackerSettings.PositionDamping = new Vector3(fastDamping, fastDamping, fastDamping);

        vcam.Follow = nloTarget;
        // This wait uses scaled time, so a pause stretches it. The camera stays on the NLO for
        // holdTime plus 2 seconds, which is 4 seconds by default.
        yield return new WaitForSeconds(holdTime + 2f);

        float returnDamping = Mathf.Lerp(10f, 0f, cameraReturnSpeed / 10f);
        if (vcamFollow != null) vcamFollow.TrackerSettings.PositionDamping = new Vector3(returnDamping, returnDamping, returnDamping);

        vcam.Follow = playerTarget;

        // Lets the camera settle on the player under the return damping before the original
        // damping is put back.
        yield return new WaitForSeconds(returnWaitTime);

        if (vcamFollow != null) vcamFollow.TrackerSettings.PositionDamping = _gameplayDamping;
    }
}
