/*
 * Swings an end point around this object as a pendulum and carries a grabbed body with it. Update
 * looks for a grab while free and polls Space or W to release while attached. FixedUpdate advances
 * the swing every step, attached or not, and then sets the attached body's position to the end
 * point. A grab zeroes the body's gravity and velocity and sets the angle from its position. A
 * release restores gravity, sets velocity from the end's last step of motion, and starts a
 * cooldown against regrabbing.
 */
using UnityEngine;

public class Rope : MonoBehaviour
{
    [SerializeField] 
    [Tooltip("Length of the rope from pivot to grab point")]
    private float ropeLength = 3f;
    
    [SerializeField] 
    [Tooltip("How fast the rope swings")]
    private float swingSpeed = 5f;
    
    [SerializeField] 
    [Tooltip("Maximum swing angle in degrees")]
    private float maxSwingAngle = 60f;
    
    [Header("Rope Settings")]
    [SerializeField] 
    [Tooltip("The point where player grabs (usually at the bottom of the rope)")]
    private Transform ropeEndPoint;
    
    [Header("Grab Detection")]
    [SerializeField] 
    [Tooltip("Radius around rope end where player can grab")]
    private float grabRadius = 0.5f;
    
    [Header("Visual")]
    [SerializeField] 
    [Tooltip("Optional: Visual rope sprite that will rotate with the swing")]
    private Transform ropeVisual;
    
    [SerializeField] 
    [Tooltip("Layer of the player")]
    private LayerMask playerLayer;

    // Internal state
    private float _currentAngle = 0f;
    /// <summary>
    /// In degrees per second; A and D add to it directly, and gravity and damping change it each
    /// physics step.
    /// </summary>
    private float _angularVelocity = 0f;
    private Transform _attachedPlayer;
    private Rigidbody2D _attachedRb;
    /// <summary>
    /// The attached body's own gravity scale, given back on release.
    /// </summary>
    private float _attachedGravityScale;
    /// <summary>
    /// End-point position from before the latest swing step, paired with the current one to derive
    /// release velocity.
    /// </summary>
    private Vector2 _lastPosition;
    private float _releaseTime;
    
    /// <summary>
    /// In seconds; a released body still sits inside grabRadius, so without this wait the next
    /// Update would grab it again.
    /// </summary>
    private const float RELEASE_COOLDOWN = 1f; // Prevents instant re-grab

    void Awake()
    {
        // Create rope end point if not set
        if (ropeEndPoint == null)
        {
            // The created end starts ropeLength straight below the pivot, but UpdateSwing
            // overwrites its world position every physics step.
            GameObject endPoint = new GameObject("RopeEnd");
            endPoint.transform.SetParent(transform);
            ropeEndPoint = endPoint.transform;
            ropeEndPoint.localPosition = Vector3.down * ropeLength;
        }
    }

    void Update()
    {
        if (_attachedPlayer == null)
        {
            // No player attached - check for grab
            CheckForGrab();
        }
        else
        {
            // Player is attached - check for release
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.W))
            {
                ReleasePlayer();
            }
        }
    }

    void FixedUpdate()
    {
        // Taken before UpdateSwing, so the difference from the new end position spans exactly one
        // fixed step.
        Vector2 previousEndPosition = ropeEndPoint.position;

        // Always update the swing physics
        UpdateSwing();
        
        // If attached, move player with rope
        if (_attachedPlayer != null)
        {
            _lastPosition = previousEndPosition;
            // The transform is moved directly, not through the Rigidbody2D.
            _attachedPlayer.position = ropeEndPoint.position;
        }
    }

    private void CheckForGrab()
    {
        // Don't grab if we just released (cooldown)
        if (Time.time < _releaseTime + RELEASE_COOLDOWN)
        {
            // Within RELEASE_COOLDOWN seconds of the last release no overlap test is made.
            return;
        }
        
        // Check for player in grab radius
        Collider2D[] hits = Physics2D.OverlapCircleAll(ropeEndPoint.position, grabRadius, playerLayer);
        
        // Only colliders on playerLayer are returned; the first one with a Rigidbody2D is attached
        // and the rest are ignored.
        foreach (Collider2D hit in hits)
        {
            Rigidbody2D rb = hit.GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                AttachPlayer(hit.transform, rb);
                break;
            }
        }
    }

    private void AttachPlayer(Transform player, Rigidbody2D rb)
    {
        _attachedPlayer = player;
        _attachedRb = rb;
        
        // Disable player's physics
        _attachedGravityScale = _attachedRb.gravityScale;
        // The saved scale is put back in ReleasePlayer.
        _attachedRb.gravityScale = 0f;
        _attachedRb.linearVelocity = Vector2.zero;
        
        // Calculate initial angle based on player's current position
        Vector3 toPlayer = player.position - transform.position;
        // Atan2(x, -y) measures the angle from straight down, positive toward +x. A body 1 right
        // and 1 below the pivot gives 45 degrees, matching the sin and -cos offset UpdateSwing
        // uses.
        _currentAngle = Mathf.Atan2(toPlayer.x, -toPlayer.y) * Mathf.Rad2Deg;
        _angularVelocity = 0f;
        
        // Seeding with the body's position keeps release velocity defined before the first swing
        // step stores a value.
        _lastPosition = player.position;
        
        // Store rope state for visual
        if (ropeVisual != null)
        {
            ropeVisual.rotation = Quaternion.Euler(0f, 0f, _currentAngle);
        }
    }

    private void ReleasePlayer()
    {
        if (_attachedPlayer == null) return;
        
        // Calculate release velocity (tangential to the swing)
        Vector2 velocity = (ropeEndPoint.position - (Vector3)_lastPosition) / Time.fixedDeltaTime;
        
        // Re-enable player's physics
        _attachedRb.gravityScale = _attachedGravityScale;
        // Velocity is the end's displacement over one fixed step: 0.1 units in a 0.02 s step gives
        // 5 units per second. The release runs in Update, so this uses the last completed physics
        // step.
        _attachedRb.linearVelocity = velocity;
        
        _attachedPlayer = null;
        _attachedRb = null;
        
        // Starts the regrab cooldown checked in CheckForGrab.
        _releaseTime = Time.time;
    }

    private void UpdateSwing()
    {
        // Get input for swing direction (only if player is attached)
        float input = 0f;
        // Input is read only while attached, so a free rope moves under gravity and damping alone.
        if (_attachedPlayer != null)
        {
            if (Input.GetKey(KeyCode.A))
                input = -1f;
            // Checked after A, so holding both keys swings toward +x.
            if (Input.GetKey(KeyCode.D))
                input = 1f;
        }
        
        // Apply swing force
        _angularVelocity += input * swingSpeed;
        
        // Gravity affects the swing
        float gravityEffect = -Physics2D.gravity.magnitude / ropeLength * Mathf.Sin(_currentAngle * Mathf.Deg2Rad) * 50f;
        // The restoring term grows with the sine of the angle: gravity 9.81, length 3 and 30
        // degrees give about -81.75, or about -1.64 degrees per second over a 0.02 s step.
        _angularVelocity += gravityEffect * Time.fixedDeltaTime;
        
        // Damping
        _angularVelocity *= 0.98f;
        
        // Update angle
        _currentAngle += _angularVelocity * Time.fixedDeltaTime;
        
        // Clamp to max swing
        _currentAngle = Mathf.Clamp(_currentAngle, -maxSwingAngle, maxSwingAngle);
        
        // Calculate rope end position
        float angleRad = _currentAngle * Mathf.Deg2Rad;
        // The angle has just been clamped to plus or minus maxSwingAngle; 30 degrees with length 3
        // puts the end at about (1.5, -2.6) from the pivot.
        Vector3 offset = new Vector3(
            Mathf.Sin(angleRad) * ropeLength,
            -Mathf.Cos(angleRad) * ropeLength,
            0f
        );
        
        // Position rope end
        ropeEndPoint.position = transform.position + offset;
        
        // Update visual rotation
        if (ropeVisual != null)
        {
            // Z rotation equals the swing angle, so the visual should hang straight down at zero
            // degrees.
            ropeVisual.rotation = Quaternion.Euler(0f, 0f, _currentAngle);
        }
    }

    // Visual debug
    private void OnDrawGizmos()
    {
        Vector3 endPos;
        // Gizmos also draw in edit mode, before Awake may have created ropeEnd, so the resting end
        // position is used then.
        if (ropeEndPoint != null)
        {
            endPos = ropeEndPoint.position;
        }
        else
        {
            endPos = transform.position + Vector3.down * ropeLength;
        }
        
        // Draw rope
        Gizmos.color = new Color(0.6f, 0.4f, 0.2f);
        Gizmos.DrawLine(transform.position, endPos);
        
        // Draw pivot point
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, 0.1f);
        
        // Draw grab radius
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(endPos, grabRadius);
        Gizmos.color = new Color(1f, 1f, 0f, 0.3f);
        // A translucent fill over the wire outline marks the grab zone.
        Gizmos.DrawSphere(endPos, grabRadius);
        
        // Draw swing arc
        Gizmos.color = new Color(1f, 1f, 0f, 0.2f);
        // Rotating the down vector by plus or minus maxSwingAngle about z gives the same end
        // positions as the sin and -cos offset at the clamp limits.
        Vector3 leftEnd = transform.position + Quaternion.Euler(0, 0, -maxSwingAngle) * (Vector3.down * ropeLength);
        Vector3 rightEnd = transform.position + Quaternion.Euler(0, 0, maxSwingAngle) * (Vector3.down * ropeLength);
        Gizmos.DrawLine(transform.position, leftEnd);
        Gizmos.DrawLine(transform.position, rightEnd);
        
        // Draw arc
        for (int i = 0; i < 10; i++)
        {
            // The arc between the limits is drawn as ten straight segments at evenly spaced
            // angles.
            float t1 = i / 10f;
            float t2 = (i + 1) / 10f;
            float angle1 = Mathf.Lerp(-maxSwingAngle, maxSwingAngle, t1);
            float angle2 = Mathf.Lerp(-maxSwingAngle, maxSwingAngle, t2);
            
            Vector3 p1 = transform.position + Quaternion.Euler(0, 0, angle1) * (Vector3.down * ropeLength);
            Vector3 p2 = transform.position + Quaternion.Euler(0, 0, angle2) * (Vector3.down * ropeLength);
            Gizmos.DrawLine(p1, p2);
        }
    }

    void OnDrawGizmosSelected()
    {
        // Draw player position when attached
        Vector3 playerPos = ropeEndPoint != null ? ropeEndPoint.position : transform.position + Vector3.down * ropeLength;
        // Marks where an attached body is held.
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(playerPos, 0.15f);
    }
}
