using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles platformer movement for the player using Unity Rigidbody2D.
/// 
/// Supports:
/// - Horizontal movement
/// - Jumping
/// - Crouching (reduces speed and collider height)
/// - Ground detection based on collision contacts
/// - Wall climbing detection
/// 
/// Requires:
/// - Rigidbody2D
/// - PlayerControlMode (external input abstraction)
/// - CapsuleCollider2D or BoxCollider2D
/// - ClimbableWall component for climbable walls
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
[DisallowMultipleComponent]
public class PlayerMovementBackup : MonoBehaviour
{
    // ========================= Movement =========================
    [Header("Movement")]
    [SerializeField] private float moveSpeed = 5f;

    // ========================= Jump / Gravity =========================
    [Header("Jump")]
    [SerializeField] private float jumpForce = 7f;
    /// <summary>
    /// Can also be changed at runtime through EnableDoubleJump.
    /// </summary>
    [SerializeField] private bool canDoubleJump = false;

    // ========================= Crouch =========================
    [Header("Crouch")]
    [SerializeField] private float crouchSpeed = 2.5f;
    /// <summary>
    /// Crouch size is an absolute height, not a fraction of the standing height.
    /// </summary>
    [SerializeField] private float crouchColliderHeight = 1f;
    /// <summary>
    /// Extra clearance above standing height that must be free before standing up.
    /// </summary>
    [SerializeField] private float standCheckDistance = 0.2f; // Distance to check for obstacles when standing up
    /// <summary>
    /// Only hits on these tags block standing; anything else overhead is ignored.
    /// </summary>
    [SerializeField] private string[] obstacleTags = { "Ground" }; // Tags to check for obstacles

    // ========================= Ground Check =========================
    [Header("Ground Check")]
    [SerializeField] private string groundTag = "Ground";
    /// <summary>
    /// Starts true so the first frame allows jumping and crouching before any collision callback
    /// runs.
    /// </summary>
    private bool _isGrounded = true;
    /// <summary>
    /// Ground objects touched from above; grounding lasts until the last one is left.
    /// </summary>
    private readonly HashSet<GameObject> _groundContacts = new HashSet<GameObject>();

    // ========================= Wall Climbing =========================
    [Header("Wall Climbing")]
    [SerializeField] private bool canClimbWalls = true;
    /// <summary>
    /// Cleared on landing or on a ground jump, set after the one extra jump in the air.
    /// </summary>
    private bool _hasDoubleJumped = false; // Reset on ground

    // References
    private Rigidbody2D _rb;
    /// <summary>
    /// The body's configured gravity, given back whenever climbing does not hold it at zero.
    /// </summary>
    private float _gravityScale;
    private PlayerControlMode _control;
    private CapsuleCollider2D _capsuleCollider;
    private BoxCollider2D _boxCollider;

    // Crouch state
    private float _originalScaleY;
    /// <summary>
    /// Standing collider size and offset, taken once in Awake and restored on stand-up.
    /// </summary>
    private float _originalColliderHeight;
    private Vector2 _originalColliderOffset;
    private bool _isCrouching = false;

    // Climbing state
    private ClimbableWall _currentClimbableWall;
    private bool _isClimbing = false;

    // Internal input state (read in Update, applied in FixedUpdate)
    private float _inputX;
    /// <summary>
    /// Set in Update and cleared after every physics step, so a press between fixed steps is not
    /// lost and never carries over to a later step.
    /// </summary>
    private bool _jumpRequested;
    private bool _crouchHeld;

    /// <summary>
    /// A capsule collider is preferred; a box collider is used only if there is no capsule.
    /// </summary>
    private void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
        _gravityScale = _rb.gravityScale;
        _control = GetComponent<PlayerControlMode>();
        // Added on the spot so input reads never hit a null reference.
        if (_control == null)
        {
            _control = gameObject.AddComponent<PlayerControlMode>();
        }

        // Get colliders for crouch
        _capsuleCollider = GetComponent<CapsuleCollider2D>();
        _boxCollider = GetComponent<BoxCollider2D>();
        
        if (_capsuleCollider != null)
        {
            _originalColliderHeight = _capsuleCollider.size.y;
            _originalColliderOffset = _capsuleCollider.offset;
        }
        else if (_boxCollider != null)
        {
            _originalColliderHeight = _boxCollider.size.y;
            _originalColliderOffset = _boxCollider.offset;
        }
    }

    /// <summary>
    /// Input is read every frame so short presses are caught, while forces are applied in
    /// FixedUpdate.
    /// </summary>
    private void Update()
    {
        // Cache horizontal movement input every frame (works for keyboard and UI)
        _inputX = _control.GetHorizontalInputRaw();

        // Cache jump press (works for keyboard and UI) so we don't miss events
        if (_control.GetJumpPressed())
        {
            _jumpRequested = true;
        }

        // Cache crouch key
        _crouchHeld = _control.GetCrouchHeld();
        
        // Handle crouch state
        HandleCrouch();
    }

    /// <summary>
    /// Climbing state is decided before movement so this step uses it.
    /// </summary>
    private void FixedUpdate()
    {
        // Check if we should start climbing
        UpdateClimbingState();
        
        if (_isClimbing)
        {
            // Climbing movement - vertical only
            float verticalInput = _control.GetVerticalInputRaw();
            // Horizontal velocity is zeroed, pinning the player to the wall while climbing.
            _rb.linearVelocity = new Vector2(0f, verticalInput * _currentClimbableWall.ClimbSpeed);
            _rb.gravityScale = 0f; // No gravity while climbing
            
            // Allow jump off wall
            if (_jumpRequested)
            {
                // Climbing is cleared here, but UpdateClimbingState sets it again the next step
                // while the wall is still touched and vertical input is held.
                _isClimbing = false;
                _rb.gravityScale = _gravityScale;
                // Jump away from wall
                float jumpDirection = transform.position.x < _currentClimbableWall.transform.position.x ? -1f : 1f;
                _rb.AddForce(new Vector2(jumpDirection * jumpForce * 0.5f, jumpForce), ForceMode2D.Impulse);
            }
        }
        else
        {
            // Normal platformer movement
            _rb.gravityScale = _gravityScale;
            
            // Calculate movement speed (reduced when crouching)
            float currentMoveSpeed = _isCrouching ? crouchSpeed : moveSpeed;

            // Horizontal movement
            _rb.linearVelocity = new Vector2(_inputX * currentMoveSpeed, _rb.linearVelocity.y);

            // Jump - only process once per input press
            if (_jumpRequested && !_isCrouching)
            {
                if (_isGrounded)
                {
                    _rb.AddForce(Vector2.up * jumpForce, ForceMode2D.Impulse);
                    // Cleared so that contacts staying on between steps cannot trigger a second
                    // ground jump at once.
                    _isGrounded = false; // Prevent multiple jumps from the same frame contact state
                    _hasDoubleJumped = false; // Reset double jump on normal jump
                }
                else if (canDoubleJump && !_hasDoubleJumped)
                {
                    // Double jump
                    _rb.linearVelocity = new Vector2(_rb.linearVelocity.x, 0); // Reset vertical velocity
                    _rb.AddForce(Vector2.up * jumpForce, ForceMode2D.Impulse);
                    _hasDoubleJumped = true;
                }
            }
        }

        // Reset jump request after processing (whether jump happened or not)
        _jumpRequested = false;
    }

    /// <summary>
    /// Handles crouch state and collider resizing.
    /// </summary>
    private void HandleCrouch()
    {
        // Only allow crouch when grounded and not climbing
        if (!_isGrounded || _isClimbing)
        {
            if (_isCrouching)
            {
                StopCrouch();
            }
            return;
        }

        if (_crouchHeld && !_isCrouching)
        {
            StartCrouch();
        }
        else if (!_crouchHeld && _isCrouching)
        {
            // Check if player can stand up (no obstacles overhead)
            if (CanStandUp())
            {
                StopCrouch();
            }
            // If can't stand, stay crouched
        }
    }

    /// <summary>
    /// Starts crouching - resizes collider.
    /// </summary>
    private void StartCrouch()
    {
        // Offset is lowered by half the height lost so the collider's bottom edge stays where it
        // was: going from 2 to 1 tall moves the offset down 0.5.
        _isCrouching = true;
        
        if (_capsuleCollider != null)
        {
            Vector2 newSize = _capsuleCollider.size;
            float deltaHeight = newSize.y - crouchColliderHeight;
            newSize.y = crouchColliderHeight;
            _capsuleCollider.size = newSize;
            
            Vector2 newOffset = _capsuleCollider.offset;
            newOffset.y = _originalColliderOffset.y - deltaHeight / 2f;
            _capsuleCollider.offset = newOffset;
        }
        else if (_boxCollider != null)
        {
            Vector2 newSize = _boxCollider.size;
            float deltaHeight = newSize.y - crouchColliderHeight;
            newSize.y = crouchColliderHeight;
            _boxCollider.size = newSize;
            
            Vector2 newOffset = _boxCollider.offset;
            newOffset.y = _originalColliderOffset.y - deltaHeight / 2f;
            _boxCollider.offset = newOffset;
        }
    }

    /// <summary>
    /// Stops crouching - restores collider size.
    /// </summary>
    private void StopCrouch()
    {
        _isCrouching = false;
        
        // Restores the exact height and offset saved in Awake, not the value before this crouch.
        if (_capsuleCollider != null)
        {
            Vector2 newSize = _capsuleCollider.size;
            newSize.y = _originalColliderHeight;
            _capsuleCollider.size = newSize;
            _capsuleCollider.offset = _originalColliderOffset;
        }
        else if (_boxCollider != null)
        {
            Vector2 newSize = _boxCollider.size;
            newSize.y = _originalColliderHeight;
            _boxCollider.size = newSize;
            _boxCollider.offset = _originalColliderOffset;
        }
    }

    /// <summary>
    /// Checks if the player can stand up without bumping into obstacles.
    /// </summary>
    private bool CanStandUp()
    {
        // Cast a ray upward from the player's head
        Vector2 rayOrigin = (Vector2)transform.position + Vector2.up * (_originalColliderOffset.y - _originalColliderHeight / 2f + crouchColliderHeight + 0.01f);
        // Covers the height to be regained above the crouched top, plus the clearance: going from
        // 2 to 1 tall with 0.2 clearance gives 1.2.
        float rayDistance = _originalColliderHeight - crouchColliderHeight + standCheckDistance;
        
        // Every hit is tested, so an untagged collider nearer than a tagged obstacle does not hide
        // it.
        foreach (RaycastHit2D hit in Physics2D.RaycastAll(rayOrigin, Vector2.up, rayDistance))
        {
            if (hit.collider != null)
            {
                // Check if it's an obstacle tag
                foreach (string tag in obstacleTags)
                {
                    if (hit.collider.CompareTag(tag))
                    {
                        return false;
                    }
                }
            }
        }
        
        return true;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Check for climbable wall
        ClimbableWall wall = collision.gameObject.GetComponent<ClimbableWall>();
        // Only a side-on touch counts, so landing on top of a climbable block does not register a
        // wall.
        if (wall != null && HasSideContact(collision))
        {
            _currentClimbableWall = wall;
        }

        if (collision.gameObject.CompareTag(groundTag) && HasUpwardContact(collision))
        {
            // Landing also cancels climbing and makes the double jump available again.
            _groundContacts.Add(collision.gameObject);
            _isGrounded = true;
            _isClimbing = false;
            _hasDoubleJumped = false; // Reset double jump when grounded
        }
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        // Check for climbable wall
        ClimbableWall wall = collision.gameObject.GetComponent<ClimbableWall>();
        if (wall != null && HasSideContact(collision))
        {
            _currentClimbableWall = wall;
        }

        if (collision.gameObject.CompareTag(groundTag) && HasUpwardContact(collision))
        {
            _groundContacts.Add(collision.gameObject);
            _isGrounded = true;
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        ClimbableWall wall = collision.gameObject.GetComponent<ClimbableWall>();
        if (wall != null && wall == _currentClimbableWall)
        {
            _currentClimbableWall = null;
            _isClimbing = false;
        }

        // Leaving a ground-tagged object clears grounding only when no other ground contact is
        // still held.
        if (collision.gameObject.CompareTag(groundTag))
        {
            _groundContacts.Remove(collision.gameObject);
            _isGrounded = _groundContacts.Count > 0;
        }
    }

    /// <summary>
    /// Checks if any contact is clearly upward (ground-like).
    /// </summary>
    private bool HasUpwardContact(Collision2D collision)
    {
        foreach (var contact in collision.contacts)
        {
            // Normal y above 0.5 means a surface within about 60 degrees of flat.
            if (contact.normal.y > 0.5f)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks if any contact is from the side (wall-like).
    /// </summary>
    private bool HasSideContact(Collision2D collision)
    {
        foreach (var contact in collision.contacts)
        {
            // Normal x beyond 0.7 means a surface within about 45 degrees of vertical.
            if (Mathf.Abs(contact.normal.x) > 0.7f)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Updates climbing state based on input.
    /// </summary>
    private void UpdateClimbingState()
    {
        if (!canClimbWalls || _currentClimbableWall == null)
        {
            _isClimbing = false;
            return;
        }

        // Start climbing when pressing up or down while touching wall in the air
        if (Mathf.Abs(_control.GetVerticalInputRaw()) > 0.1f && !_isGrounded)
        {
            _isClimbing = true;
        }
    }

    /// <summary>
    /// Optional public method to enable/disable double jump.
    /// </summary>
    public void EnableDoubleJump(bool enable)
    {
        canDoubleJump = enable;
    }

    /// <summary>
    /// Public accessors for animation/UI (optional).
    /// </summary>
    public bool IsGrounded => _isGrounded;
    public bool IsClimbing => _isClimbing;
    public bool IsCrouching => _isCrouching;
    /// <summary>
    /// Reads straight from the body each time, so values match the latest physics step.
    /// </summary>
    public float HorizontalVelocity => _rb.linearVelocity.x;
    public float VerticalVelocity => _rb.linearVelocity.y;
}
