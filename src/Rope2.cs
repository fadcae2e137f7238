using UnityEngine;

/// <summary>
/// Rope variant that holds the player kinematic, only simulates while occupied, eases back to rest
/// when empty and launches the player with a clamped jump speed.
/// </summary>
public class Rope2 : MonoBehaviour
{
    public float ropeLength = 3f;
    public float maxSwingAngle = 60f;
    public float swingSpeed = 2f; // Reduced to prevent bucking
    public float damping = 0.98f;
    public float grabRadius = 0.5f;
    
    [Header("Jump Settings")]
    public float jumpForceMultiplier = 1.2f;
    public float minJumpForce = 8f;
    public float maxJumpForce = 15f;
    
    /// <summary>
    /// Much shorter than in Rope, so the player can grab again almost at once after jumping off.
    /// </summary>
    float releaseCooldown = 0.1f;
    
    [Header("Rope Settings")]
    public Transform ropePivot;
    public Transform ropeEnd;
    public Transform ropeVisual;
    public LayerMask playerLayer;

    private Transform attachedPlayer;
    private Rigidbody2D attachedRb;
    private float attachedGravityScale;
    /// <summary>
    /// Rest positions the rope eases back to once the player leaves.
    /// </summary>
    private Vector3 initialRopeEndLocalPos;
    private Vector3 initialRopeVisualLocalPos;
    private float currentAngle = 0f;
    private float angularVelocity = 0f;
    private Vector3 lastPlayerPos;
    private float lastReleaseTime;

    void Awake()
    {
        // Auto-find ropePivot if not assigned
        if (ropePivot == null)
        {
            // With no pivot assigned, this object's own transform is the swing centre.
            ropePivot = transform;
        }
        
        // Auto-create ropeEnd if not assigned
        if (ropeEnd == null)
        {
            GameObject endPoint = new GameObject("RopeEnd");
            // Parented to the pivot so its rest position stays relative to it.
            endPoint.transform.SetParent(ropePivot);
            endPoint.transform.localPosition = Vector3.down * ropeLength;
            ropeEnd = endPoint.transform;
        }
        
        // Store initial local position of ropeEnd (relative to pivot)
        initialRopeEndLocalPos = ropeEnd.localPosition;
        
        // Store initial local position of ropeVisual (relative to pivot)
        if (ropeVisual != null)
        {
            // Saved before the visual is moved onto the pivot, so rest pose is the authored
            // layout.
            initialRopeVisualLocalPos = ropeVisual.localPosition;
            // Initialize visual to pivot position
            ropeVisual.position = ropePivot.position;
        }
    }

    void Update()
    {
        if (attachedPlayer == null)
        {
            CheckForGrab();
        }
        else
        {
            // Jump off with W or Space
            if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.Space))
            {
                JumpFromRope();
            }
        }
    }

    void FixedUpdate()
    {
        if (attachedPlayer != null)
        {
            // Captured before the swing step so jump velocity covers exactly one fixed step.
            Vector3 previousEndPos = ropeEnd.position;

            HandleSwingPhysics();
            
            // Keep player kinematic and smoothly follow rope (NO DRIFT)
            if (attachedRb != null)
            {
                // Moves 30% of the remaining gap each step, so the player trails the rope end
                // rather than snapping to it.
                attachedRb.MovePosition(Vector2.Lerp(attachedRb.position, ropeEnd.position, 0.3f));
            }
            
            // Update last position for velocity calculation
            lastPlayerPos = previousEndPos;
        }
        else
        {
            // Smoothly return rope to initial position when no player is attached
            // This simulates a bungee cord resetting to neutral state
            ropeEnd.localPosition = Vector3.Lerp(ropeEnd.localPosition, initialRopeEndLocalPos, 0.2f);
            
            // Smoothly return visual to initial position (NO JERK)
            if (ropeVisual != null)
            {
                // Both the position and rotation ease back at 20% of the remaining gap per step.
                ropeVisual.localPosition = Vector3.Lerp(ropeVisual.localPosition, initialRopeVisualLocalPos, 0.2f);
                ropeVisual.rotation = Quaternion.Lerp(ropeVisual.rotation, Quaternion.identity, 0.2f);
            }
        }
    }

    /// <summary>
    /// Same grab rules as Rope: cooldown elapsed and a player-layer collider with a Rigidbody2D.
    /// </summary>
    private void CheckForGrab()
    {
        // Check cooldown
        if (Time.time < lastReleaseTime + releaseCooldown)
        {
            return;
        }
        
        // Check for player in grab radius
        Collider2D[] hits = Physics2D.OverlapCircleAll(ropeEnd.position, grabRadius, playerLayer);
        
        // First collider with a Rigidbody2D wins.
        foreach (var hit in hits)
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
        attachedPlayer = player;
        attachedRb = rb;
        
        // Disable gravity AND velocity BEFORE making kinematic
        attachedGravityScale = attachedRb.gravityScale;
        attachedRb.gravityScale = 0f;
        // Cleared while still dynamic, so the body is left with no velocity when it turns
        // kinematic.
        attachedRb.linearVelocity = Vector2.zero;
        
        // Make kinematic so rope controls position
        attachedRb.isKinematic = true;
        
        // Calculate initial angle - preserve the direction player was moving
        Vector2 toPlayer = attachedPlayer.position - ropePivot.position;
        // Atan2(x, -y) gives zero degrees straight below the pivot, matching the swing offset
        // formula.
        currentAngle = Mathf.Atan2(toPlayer.x, -toPlayer.y) * Mathf.Rad2Deg;
        angularVelocity = 0f;
        
        // Lock player to rope position immediately
        lastPlayerPos = attachedPlayer.position;
    }

    /// <summary>
    /// Speed is the swing speed times the multiplier, clamped between the min and max jump force,
    /// then half of it is added straight up.
    /// </summary>
    private void JumpFromRope()
    {
        // Does nothing if no player or body is attached.
        if (attachedPlayer == null || attachedRb == null) return;
        
        // Calculate velocity based on swing motion
        Vector2 velocity = (ropeEnd.position - lastPlayerPos) / Time.fixedDeltaTime;
        
        // CLAMP velocity to prevent insane speed
        float speed = Mathf.Clamp(velocity.magnitude * jumpForceMultiplier, minJumpForce, maxJumpForce);
        
        // Re-enable physics FIRST
        attachedRb.isKinematic = false;
        // The player's own gravity scale from before the grab.
        attachedRb.gravityScale = attachedGravityScale;
        
        // Apply clamped velocity with upward boost
        attachedRb.linearVelocity = velocity.normalized * speed + new Vector2(0, speed * 0.5f);
        
        // Cleared last, so the release time below starts the re-grab cooldown.
        attachedPlayer = null;
        attachedRb = null;
        
        lastReleaseTime = Time.time;
    }

    /// <summary>
    /// Same pendulum as Rope but with tunable damping; only called while a player is attached.
    /// </summary>
    private void HandleSwingPhysics()
    {
        // Get input for swing
        float input = 0f;
        if (Input.GetKey(KeyCode.A))
            input = -1f;
        // When both keys are held, D wins because it is checked last.
        if (Input.GetKey(KeyCode.D))
            input = 1f;
        
        // Apply swing force
        angularVelocity += input * swingSpeed;
        
        // Gravity affects the swing
        float gravityEffect = -Physics2D.gravity.magnitude / ropeLength * Mathf.Sin(currentAngle * Mathf.Deg2Rad) * 50f;
        // Pull toward the bottom grows with the sine of the angle; 50 scales it into degrees per
        // second.
        angularVelocity += gravityEffect * Time.fixedDeltaTime;
        
        // Damping
        angularVelocity *= damping;
        
        // Update angle
        currentAngle += angularVelocity * Time.fixedDeltaTime;
        
        // Clamp to max swing
        currentAngle = Mathf.Clamp(currentAngle, -maxSwingAngle, maxSwingAngle);
        
        // Calculate rope end position
        float angleRad = currentAngle * Mathf.Deg2Rad;
        Vector3 offset = new Vector3(
            Mathf.Sin(angleRad) * ropeLength,
            -Mathf.Cos(angleRad) * ropeLength,
            0f
        );
        
        // Set in world space each step, overriding the eased rest position used while empty.
        ropeEnd.position = ropePivot.position + offset;
        
        // LOCK visual pivot point at ropePivot (NO JERK)
        if (ropeVisual != null)
        {
            // Visual stays on the pivot and only rotates, so its top end never drifts.
            ropeVisual.position = ropePivot.position;
            ropeVisual.rotation = Quaternion.Euler(0f, 0f, currentAngle);
        }
    }

    // Visual debug
    private void OnDrawGizmos()
    {
        // Pivot is assigned in Awake, so in the editor nothing is drawn without one.
        if (ropePivot == null)
        {
            return;
        }
        
        // Draw pivot
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(ropePivot.position, 0.1f);
        
        if (ropeEnd != null)
        {
            // Draw grab radius (should be near rope end)
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(ropeEnd.position, grabRadius);
            
            // Draw rope line
            Gizmos.DrawLine(ropePivot.position, ropeEnd.position);
        }
    }
}
