using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Side-scrolling movement: WASD / space / wall-climb.
///
/// Player requirements:
///   - CapsuleCollider2D or BoxCollider2D.
///   - Rigidbody2D: gravity &gt; 0, freeze rotation Z, small linear drag.
///
/// Ground: any Collider2D on an object with the ground tag. Walls: any Collider2D with a ClimbableWall component.
///
/// Ground detection: a surface below the player has a contact normal pointing UP (+Y). Side surfaces use horizontal
/// normals (for wall climb).
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
[DisallowMultipleComponent]
public class PlayerMovement : MonoBehaviour
{
    [Header("Movement")]
    [SerializeField] private float moveSpeed = 5f;

    [Header("Jump")]
    [SerializeField] private float jumpForce = 7f;
    [SerializeField] private bool canDoubleJump = false;
    private bool _hasDoubleJumped = false;

    [Header("Audio")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip jumpClip;
    [SerializeField] private AudioClip landingClip;
    [SerializeField] private AudioClip[] footstepClips;
    [SerializeField] private AudioClip[] hurtClips;
    [SerializeField] private float hurtCooldown = 2f;
    private float _lastHurtTime = -10f;
    private int footstepIndex = 0;

    [Header("Coyote Time")]
    [SerializeField] private float coyoteTime = 0.15f;
    [SerializeField] private float jumpBufferTime = 0.12f;

    private float coyoteTimer;
    private float jumpBufferTimer;
    private Rigidbody2D _rb;
    // The body's configured gravity, given back whenever climbing does not hold it at zero.
    private float _gravityScale;
    private PlayerControlMode _control;
    private CapsuleCollider2D _capsuleCollider;
    private BoxCollider2D _boxCollider;
    private float _originalColliderHeight;
    private Vector2 _originalColliderOffset;

    [Header("Crouch")]
    [SerializeField] private float crouchSpeed = 2.5f;
    [SerializeField] private float crouchColliderHeight = 1f;
    [SerializeField] private float standCheckDistance = 0.2f;

    private bool _isCrouching = false;
    private bool _wasGroundedLastFrame = true;

    [Header("Ground Check")]
    [SerializeField] private string groundTag = "Ground";

    [Header("Wall Climbing")]
    [SerializeField] private bool canClimbWalls = true;

    private bool _isGrounded = true;
    // Ground objects touched from above; grounded stays true until the last one is left.
    private readonly HashSet<GameObject> _groundContacts = new HashSet<GameObject>();
    private ClimbableWall _currentClimbableWall;
    private bool _isClimbing = false;

    private float _inputX;
    private bool _jumpRequested;
    private bool _crouchHeld;
    private float footstepTimer = 0f;
    private float footstepCooldown = 0.22f;

    private void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
        _gravityScale = _rb.gravityScale;
        _control = GetComponent<PlayerControlMode>();
        if (_control == null)
            _control = gameObject.AddComponent<PlayerControlMode>();
        _capsuleCollider = GetComponent<CapsuleCollider2D>();
        _boxCollider = GetComponent<BoxCollider2D>();
        
        // Store original collider dimensions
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
        
        // Automatically assign AudioSource if not manually set
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }
    }

    private void Update()
    {
        _inputX = _control.GetHorizontalInputRaw();
        if (_control.GetJumpPressed())
        {
            _jumpRequested = true;
            // Input is read in Update but used in FixedUpdate; the buffer keeps a press alive for
            // jumpBufferTime so a frame with no physics step does not drop it.
            jumpBufferTimer = jumpBufferTime;
        }
        else
        {
            jumpBufferTimer -= Time.deltaTime;
        }

        _crouchHeld = _control.GetCrouchHeld();
        HandleCrouch();
    }

    private void FixedUpdate()
    {
        // Play landing sound when touching ground
        if (!_wasGroundedLastFrame && _isGrounded)
        {
            PlayLandingSound();
        }

        _wasGroundedLastFrame = _isGrounded;

        // Check if we should stop climbing (released walls)
        UpdateClimbingState();

        // Coyote time lets a jump start up to coyoteTime after leaving ground. Example: with 0.15
        // and a 0.02 step, about 7 steps.
        if (_isGrounded)
            coyoteTimer = coyoteTime;
        else
            coyoteTimer -= Time.fixedDeltaTime;

        // Handle climbing
        if (_isClimbing)
        {
            // Allow vertical movement while climbing
            float verticalInput = _control.GetVerticalInputRaw();
            // Climbing replaces velocity outright, so horizontal input and gravity have no effect
            // until the climb ends.
            _rb.linearVelocity = new Vector2(0f, verticalInput * _currentClimbableWall.ClimbSpeed);
            _rb.gravityScale = 0f; // Disable gravity while climbing

            // Jump off wall
            if (_jumpRequested)
            {
                _isClimbing = false;
                _rb.gravityScale = _gravityScale;
                // Pushes away from the wall centre at half the jump force sideways.
                float jumpDirection = transform.position.x < _currentClimbableWall.transform.position.x ? -1f : 1f;
                _rb.AddForce(new Vector2(jumpDirection * jumpForce * 0.5f, jumpForce), ForceMode2D.Impulse);
                // The press is used up, so the next step does not spend the double jump on it, and
                // input is frozen briefly so the sideways push carries the player off the wall.
                jumpBufferTimer = 0f;
                StartCoroutine(KnockbackFreeze(0.2f));
            }
        }
        else
        {
            _rb.gravityScale = _gravityScale;
            float currentSpeed = _isCrouching ? crouchSpeed : moveSpeed;
            if (_control.enabled)
                _rb.linearVelocity = new Vector2(_inputX * currentSpeed, _rb.linearVelocity.y);
            
            // Footsteps: play when moving on the ground
            if (_isGrounded && !_isCrouching && Mathf.Abs(_inputX) > 0.1f)
            {
                PlayFootstep();
            }

            // Crouching blocks both jumps. The coyote check comes first, so a double jump is used
            // only once coyote time runs out.
            if (jumpBufferTimer > 0f && !_isCrouching)
            {
                if (coyoteTimer > 0f)
                {
                    DoJump();
                }
                else if (canDoubleJump && !_hasDoubleJumped)
                {
                    DoDoubleJump();
                }
            }
        }

        // Cleared every step; ground jumps rely on jumpBufferTimer instead.
        _jumpRequested = false;
    }

    /// <summary>Clears vertical velocity before applying jump / double-jump impulses so each jump is full height.</summary>
    private void DoJump()
    {
        _rb.linearVelocity = new Vector2(_rb.linearVelocity.x, 0f);
        _rb.AddForce(Vector2.up * jumpForce, ForceMode2D.Impulse);
        _isGrounded = false;
        _hasDoubleJumped = false;
        jumpBufferTimer = 0f;
        // Zeroed so the same coyote window cannot give a second ground jump.
        coyoteTimer = 0f;
        PlayJumpSound();
    }

    private void DoDoubleJump()
    {
        _rb.linearVelocity = new Vector2(_rb.linearVelocity.x, 0f);
        _rb.AddForce(Vector2.up * jumpForce, ForceMode2D.Impulse);
        _hasDoubleJumped = true;
        jumpBufferTimer = 0f;
        PlayJumpSound();
    }

    private void PlayJumpSound()
    {
        if (audioSource != null && jumpClip != null)
        {
            audioSource.PlayOneShot(jumpClip);
        }
    }

    private void PlayLandingSound()
    {
        if (audioSource != null && landingClip != null)
        {
            audioSource.PlayOneShot(landingClip);
        }
    }

    private void PlayFootstep()
    {
        footstepTimer -= Time.fixedDeltaTime;
        if (footstepTimer > 0f || audioSource == null || footstepClips == null || footstepClips.Length == 0) return;
        audioSource.PlayOneShot(footstepClips[footstepIndex]);
        // Cycles through footstep clips in order, wrapping with modulo.
        footstepIndex = (footstepIndex + 1) % footstepClips.Length;
        footstepTimer = footstepCooldown;
    }

    public void PlayHurtSound()
    {
        // Hurt voice is rate-limited to one per hurtCooldown seconds. The initial -10 lets the
        // first hit play.
        if (Time.time < _lastHurtTime + hurtCooldown) return;
        if (audioSource == null || hurtClips == null || hurtClips.Length == 0) return;
        int index = Random.Range(0, hurtClips.Length);
        audioSource.PlayOneShot(hurtClips[index]);
        _lastHurtTime = Time.time;
    }

    private void HandleCrouch()
    {
        // Prevent crouch while climbing
        if (_isClimbing)
            return;

        // Crouch: start crouching
        if (_crouchHeld && !_isCrouching)
        {
            StartCrouch();
        }
        // Uncrouch: check if we can stand up
        else if (!_crouchHeld && _isCrouching && CanStandUp())
        {
            StopCrouch();
        }
    }

    private void StartCrouch()
    {
        _isCrouching = true;
        
        // Resize collider to crouch height
        if (_capsuleCollider != null)
        {
            Vector2 newSize = _capsuleCollider.size;
            float heightReduction = newSize.y - crouchColliderHeight;
            newSize.y = crouchColliderHeight;
            _capsuleCollider.size = newSize;
            
            // Adjust offset to keep feet on ground
            Vector2 newOffset = _capsuleCollider.offset;
            // Lowers the centre by half the height lost so the bottom edge stays put. Example:
            // height 2 to 1 moves the offset down 0.5.
            newOffset.y = _originalColliderOffset.y - (heightReduction / 2f);
            _capsuleCollider.offset = newOffset;
        }
        else if (_boxCollider != null)
        {
            Vector2 newSize = _boxCollider.size;
            float heightReduction = newSize.y - crouchColliderHeight;
            newSize.y = crouchColliderHeight;
            _boxCollider.size = newSize;
            
            // Adjust offset to keep feet on ground
            Vector2 newOffset = _boxCollider.offset;
            newOffset.y = _originalColliderOffset.y - (heightReduction / 2f);
            _boxCollider.offset = newOffset;
        }
    }

    private void StopCrouch()
    {
        _isCrouching = false;
        
        // Restore original collider dimensions
        if (_capsuleCollider != null)
        {
            _capsuleCollider.size = new Vector2(_capsuleCollider.size.x, _originalColliderHeight);
            _capsuleCollider.offset = _originalColliderOffset;
        }
        else if (_boxCollider != null)
        {
            _boxCollider.size = new Vector2(_boxCollider.size.x, _originalColliderHeight);
            _boxCollider.offset = _originalColliderOffset;
        }
    }

    private bool CanStandUp()
    {
        // Raycast upward from the top of the crouched collider to check for ceiling obstruction
        float headY = _capsuleCollider != null ? _capsuleCollider.offset.y + (_capsuleCollider.size.y / 2f) : _boxCollider.offset.y + (_boxCollider.size.y / 2f);
        Vector2 rayStart = (Vector2)transform.position + Vector2.up * headY;
        // Checks the height regained on standing plus a margin. Example: 2 standing, 1 crouched
        // and 0.2 margin gives 1.2.
        float rayDistance = (_originalColliderHeight - (_capsuleCollider != null ? _capsuleCollider.size.y : _boxCollider.size.y)) + standCheckDistance;
        // Excludes the Player layer so the ray does not hit the player's own collider.
        int layerMask = ~LayerMask.GetMask("Player"); // Everything except Player layer

        RaycastHit2D hit = Physics2D.Raycast(rayStart, Vector2.up, rayDistance, layerMask);
        return hit.collider == null;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Check for climbable wall contact (only first contact)
        ClimbableWall climbableWall = collision.gameObject.GetComponent<ClimbableWall>();
        if (climbableWall != null)
        {
            if (HasSideContact(collision))
            {
                _currentClimbableWall = climbableWall;
            }
        }

        // Check ground contact
        if (collision.gameObject.CompareTag(groundTag))
        {
            if (HasUpwardContact(collision))
            {
                _groundContacts.Add(collision.gameObject);
                _isGrounded = true;
                // Only first ground contact cancels climbing and resets the double jump; Stay only
                // keeps grounded true.
                _isClimbing = false; // Ensure climbing stops on ground contact
                _hasDoubleJumped = false; // Reset double jump when landing
            }
        }
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        // Check for climbable wall contact
        ClimbableWall climbableWall = collision.gameObject.GetComponent<ClimbableWall>();
        if (climbableWall != null)
        {
            if (HasSideContact(collision))
            {
                _currentClimbableWall = climbableWall;
            }
        }

        // Check ground contact
        if (collision.gameObject.CompareTag(groundTag))
        {
            if (HasUpwardContact(collision))
            {
                _groundContacts.Add(collision.gameObject);
                _isGrounded = true;
            }
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        // Check for climbable wall exit
        ClimbableWall climbableWall = collision.gameObject.GetComponent<ClimbableWall>();
        if (climbableWall != null && climbableWall == _currentClimbableWall)
        {
            _currentClimbableWall = null;
            _isClimbing = false;
        }

        // Check ground exit
        if (collision.gameObject.CompareTag(groundTag))
        {
            // Grounded only while another ground object is still touched from above.
            _groundContacts.Remove(collision.gameObject);
            _isGrounded = _groundContacts.Count > 0;
        }
    }

    private bool HasUpwardContact(Collision2D collision)
    {
        foreach (var contact in collision.contacts)
        {
            // A normal above 0.5 in y counts as floor, which allows slopes up to roughly 60
            // degrees.
            if (contact.normal.y > 0.5f)
            {
                return true;
            }
        }
        return false;
    }

    private bool HasSideContact(Collision2D collision)
    {
        foreach (var contact in collision.contacts)
        {
            if (Mathf.Abs(contact.normal.x) > 0.7f)
            {
                return true;
            }
        }
        return false;
    }

    private void UpdateClimbingState()
    {
        if (!canClimbWalls || _currentClimbableWall == null)
        {
            _isClimbing = false;
            return;
        }

        // Start climbing if pressing up/down and touching a climbable wall
        if (Mathf.Abs(_control.GetVerticalInputRaw()) > 0.1f && !_isGrounded)
        {
            _isClimbing = true;
        }
    }

    /// <summary>
    /// Applies a non-destructive knockback force away from a damage source.
    /// </summary>
    /// <param name="hitSourcePosition">World position of the damage source (used to determine push direction).</param>
    /// <param name="force">Horizontal push force.</param>
    /// <param name="upForce">Vertical lift force (applied upward).</param>
    public void ApplyKnockback(Vector2 hitSourcePosition, float force = 6f, float upForce = 4f)
    {
        if (_rb == null) return;

        // Push away: direction from source to player, force applied horizontally
        float dirX = transform.position.x < hitSourcePosition.x ? -1f : 1f;

        // Reset velocity then apply knockback impulse
        _rb.linearVelocity = Vector2.zero;
        _rb.AddForce(new Vector2(dirX * force, upForce), ForceMode2D.Impulse);

        // Briefly disable the control mode component
        StartCoroutine(KnockbackFreeze(0.2f));
    }

    private System.Collections.IEnumerator KnockbackFreeze(float duration)
    {
        // While PlayerControlMode is disabled, FixedUpdate leaves the horizontal velocity to the
        // knockback or wall-jump push.
        _control.enabled = false;
        yield return new WaitForSeconds(duration);
        _control.enabled = true;
    }

    // Public API for enabling/disabling double jump
    public void EnableDoubleJump(bool enable)
    {
        canDoubleJump = enable;
    }

    // Public getters
    public bool IsGrounded => _isGrounded;
    public bool IsClimbing => _isClimbing;
    public bool IsCrouching => _isCrouching;
    public float HorizontalVelocity => _rb.linearVelocity.x;
    public float VerticalVelocity => _rb.linearVelocity.y;
}
