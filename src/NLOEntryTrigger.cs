using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Cutscene trigger: when the player collides with this object, the player is hidden and the NLO flies up,
/// then flies to a teleporter and waits for it to fire. Attach to the object that has the trigger collider (the object to the left of the NLO).
/// </summary>
public class NLOEntryTrigger : MonoBehaviour
{
    [Header("References")]
    public GameObject playerObject;
    public PlayerMovement playerMovement;
    public GameObject nlo;
    public GameObject playerTextLives;
    public GameObject nloTextLives;

    [Header("Fly Up & Teleport")]
    public Transform flyUpTarget;
    public Transform teleportTarget;
    public float flyUpSpeed = 5f;

    [Tooltip("Seconds to wait at the flyUpTarget before proceeding")]
    public float flyUpWaitTime = 1f;
    public float flyToTeleportSpeed = 7f;

    [Header("Camera")]
    public CinemachineCamera vcam;

    [Header("Teleporter")]
    public Teleporter2D teleporter;

    [Header("Ending Manager")]
    public NLOEndingManager endingManager;

    // Runtime
    private enum State { Idle, FlyingUp, WaitingAtFlyUp, FlyingToTeleporter, WaitingForTeleport, Done }
    private State currentState = State.Idle;
    private bool triggered;
    private float waitTimer;
    private bool animationPlayed;
    private float animationTimer;

    private void OnEnable()
    {
        if (teleporter != null)
        {
            // Remove first so enabling the component twice never leaves two subscriptions that
            // would each call OnTeleported.
            teleporter.OnTeleportEvent.RemoveListener(OnTeleported);
            teleporter.OnTeleportEvent.AddListener(OnTeleported);
        }
    }

    private void OnDisable()
    {
        if (teleporter != null)
        {
            teleporter.OnTeleportEvent.RemoveListener(OnTeleported);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // One-shot: later contacts, including from other Player-tagged colliders, are ignored once
        // the cutscene has started.
        if (triggered) return;
        if (!other.CompareTag("Player")) return;

        // Ignore colliders that are not attached to a Rigidbody2D
        if (other.attachedRigidbody == null)
            return;

        // Set before the side effects below so a second overlap in the same physics step cannot
        // rerun them.
        triggered = true;
        
        // Start the level timer for NLO ending
        if (endingManager != null)
        {
            endingManager.BeginLevelTimer();
        }

        // Hide player
        if (playerMovement != null) playerMovement.enabled = false;
        if (playerObject != null) playerObject.SetActive(false);
        if (playerTextLives != null) playerTextLives.SetActive(false);
        if (nloTextLives != null) nloTextLives.SetActive(true);

        // Switch camera to follow NLO
        if (vcam != null && nlo != null)
        {
            vcam.Follow = nlo.transform;
        }

        // From here Update drives the NLO; flyUpTarget and teleportTarget must be assigned or
        // Update throws once it reads them.
        currentState = State.FlyingUp;

        // Subscribe the teleport event in case teleporter triggers while we wait
        if (teleporter != null)
        {
            // Covers a teleporter assigned after OnEnable ran; remove-then-add keeps a single
            // subscription.
            teleporter.OnTeleportEvent.RemoveListener(OnTeleported);
            teleporter.OnTeleportEvent.AddListener(OnTeleported);
        }
    }

    private void Update()
    {
        // Idle and Done do no work, so the NLO is only moved between the trigger and the teleport
        // callback.
        if (currentState == State.Idle || currentState == State.Done) return;
        if (nlo == null) return;

        switch (currentState)
        {
            case State.FlyingUp:
                nlo.transform.position = Vector3.MoveTowards(nlo.transform.position, flyUpTarget.position, flyUpSpeed * Time.deltaTime);
                // Arrival uses a 0.05 tolerance because MoveTowards may stop just short of the
                // target depending on the frame step.
                if (Vector3.Distance(nlo.transform.position, flyUpTarget.position) < 0.05f)
                {
                    // Wait a bit before continuing
                    waitTimer = Mathf.Max(0f, flyUpWaitTime);
                    // A negative flyUpWaitTime is clamped to 0, so the next frame moves straight
                    // on to FlyingToTeleporter.
                    currentState = State.WaitingAtFlyUp;
                }
                break;

            case State.WaitingAtFlyUp:
                waitTimer -= Time.deltaTime;
                if (waitTimer <= 0f)
                {
                    currentState = State.FlyingToTeleporter;
                }
                break;

            case State.FlyingToTeleporter:
                nlo.transform.position = Vector3.MoveTowards(nlo.transform.position, teleportTarget.position, flyToTeleportSpeed * Time.deltaTime);
                // Looser 0.1 tolerance than the fly-up check; the teleporter may also fire before
                // this is reached.
                if (Vector3.Distance(nlo.transform.position, teleportTarget.position) < 0.1f)
                {
                    // Arrived at teleporter — wait for teleporter to fire (it will call OnTeleported)
                    currentState = State.WaitingForTeleport;
                }
                break;

            case State.WaitingForTeleport:
                // nothing by default; teleporting callback will advance
                break;
        }
    }

    private void OnTeleported()
    {
        // Accepting FlyingToTeleporter too means a teleport that fires before the NLO comes within
        // 0.1 still ends the cutscene; earlier states ignore it.
        if (currentState == State.WaitingForTeleport || currentState == State.FlyingToTeleporter)
        {
            currentState = State.Done;
            
            // Re-enable control so the player can fly the NLO.
            var controller = nlo.GetComponent<NLOController>();
            // Needs nlo to be set here; Update stops moving the NLO when nlo is null, but this
            // callback still reads it.
            if (controller != null)
                controller.EnableControl();
            // Remove listener
            if (teleporter != null) teleporter.OnTeleportEvent.RemoveListener(OnTeleported);
        }
    }
}
