/*
 * Trigger-based 2D portal: an entering object that has Teleportable2D and passes its lock is moved
 * to the destination plus an offset. It can optionally be stopped and given a new control layout,
 * and is then locked against bouncing back through the receiver. After firing the event, the
 * portal can open a reward panel after a real-time delay; the panel freezes time until a button is
 * clicked. A click calls PlayerLives or PlayerMovement on the teleported object and then closes
 * the panel, which sets the time scale back to 1.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

[DisallowMultipleComponent]
[RequireComponent(typeof(Collider2D))]
public class Teleporter2D : MonoBehaviour
{
    [Header("Teleport Destination")]
    [SerializeField] private Transform destination;
    /// <summary>
    /// Passed as the receiver to the lock; when left empty, the object cannot enter any teleporter
    /// during the cooldown.
    /// </summary>
    [SerializeField] private Teleporter2D destinationTeleporter;

    [Header("Behavior")]
    [SerializeField] private float cooldownSeconds = 0.25f;
    [SerializeField] private bool zeroVelocityOnTeleport = true;
    /// <summary>
    /// Added to the destination position, so by default the object lands 0.25 units above it.
    /// </summary>
    [SerializeField] private Vector2 exitOffset = new Vector2(0.0f, 0.25f);

    [Header("Control Switch On Arrival")]
    [SerializeField] private bool switchControlsOnArrival = false;
    [SerializeField] private PlayerControlMode.ControlLayout arrivalLayout = PlayerControlMode.ControlLayout.Swapped;

    [Header("Power-Up Choice On Arrival")]
    [SerializeField] private bool showPowerUpChoice = false;
    [SerializeField] private GameObject powerUpUIPanel;
    [SerializeField] private TextMeshProUGUI powerUpMessage;
    [SerializeField] private float delayBeforeUISeconds = 0.3f;

    /// <summary>
    /// Static, so it is shared by every teleporter: once double jump is picked, that button stays
    /// hidden at all portals. Cleared in OnDestroy, so a reloaded scene's new player can pick it.
    /// </summary>
    private static bool doubleJumpAlreadyChosen = false;

    [Header("Events")]
    [SerializeField] public UnityEvent OnTeleportEvent;

    private void OnDestroy()
    {
        doubleJumpAlreadyChosen = false;
    }

    /// <summary>
    /// Editor Reset hook: makes the required collider a trigger so OnTriggerEnter2D fires.
    /// </summary>
    void Reset()
    {
        Collider2D c = GetComponent<Collider2D>();
        if (c != null) c.isTrigger = true;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (destination == null) return;

        // Searches parents, so a child collider of the teleportable object also triggers it.
        Teleportable2D teleportable = other.GetComponentInParent<Teleportable2D>();
        if (teleportable == null) return;

        if (!teleportable.CanEnterTeleporter(this)) return;

        teleportable.transform.position = destination.position + (Vector3)exitOffset;

        var rb = teleportable.GetComponent<Rigidbody2D>();
        if (zeroVelocityOnTeleport && rb != null)
        {
            rb.linearVelocity = Vector2.zero;
            rb.angularVelocity = 0f;
        }

        if (switchControlsOnArrival)
        {
            var mode = teleportable.GetComponent<PlayerControlMode>();
            if (mode != null)
            {
                mode.SetBaseLayout(arrivalLayout);
            }
        }

        // The cooldown uses unscaled time, so it keeps running while the reward panel freezes
        // time.
        teleportable.LockAfterTeleport(this, destinationTeleporter, cooldownSeconds);
        OnTeleportEvent?.Invoke();

        if (showPowerUpChoice && powerUpUIPanel != null)
        {
            StartCoroutine(ShowPowerUpUIAfterDelay(teleportable));
        }
    }

    private IEnumerator ShowPowerUpUIAfterDelay(Teleportable2D teleportable)
    {
        // Real-time wait, so the delay is unaffected by the current time scale.
        yield return new WaitForSecondsRealtime(delayBeforeUISeconds);

        powerUpUIPanel.SetActive(true);
        Time.timeScale = 0f;

        if (powerUpMessage != null)
            powerUpMessage.text = "Choose Your Reward!";

        SetupPowerUpButtons(teleportable);
    }

    private void SetupPowerUpButtons(Teleportable2D teleportable)
    {
        var lives = teleportable.GetComponent<PlayerLives>();
        var movement = teleportable.GetComponent<PlayerMovement>();

        // Includes inactive buttons, so a button hidden at an earlier portal is found again.
        Button[] buttons = powerUpUIPanel.GetComponentsInChildren<Button>(true);

        foreach (var btn in buttons)
        {
            if (btn.name == "ExtraLifeButton" && lives != null)
            {
                btn.gameObject.SetActive(true);
                // Listeners are cleared first because this runs on every arrival; otherwise one
                // click would also fire earlier closures, e.g. granting several lives.
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() =>
                {
                    lives.AddLife(1);
                    HidePowerUpUI();
                });
            }
            else if (btn.name == "DoubleJumpButton" && movement != null)
            {
                if (!doubleJumpAlreadyChosen)
                {
                    btn.gameObject.SetActive(true);
                    btn.onClick.RemoveAllListeners();
                    btn.onClick.AddListener(() =>
                    {
                        movement.EnableDoubleJump(true);
                        doubleJumpAlreadyChosen = true;
                        HidePowerUpUI();
                    });
                }
                else
                {
                    btn.gameObject.SetActive(false);
                }
            }
        }
    }

    private void HidePowerUpUI()
    {
        if (powerUpUIPanel != null)
            powerUpUIPanel.SetActive(false);

        Time.timeScale = 1f;
    }
}
