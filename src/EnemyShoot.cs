/*
 * Fires projectiles at a fixed interval while the object tagged Player is within shootingRange.
 * Start finds the player once, and Update then counts time only while in range. Update can also
 * turn the sprite toward the player, and calls Shoot once the timer reaches shootInterval. Shoot
 * spawns the prefab and sends its Rigidbody2D straight at the player or horizontally along
 * faceRight. FlipTowardsPlayer writes faceRight and Shoot reads it.
 */
using UnityEngine;

public class EnemyShoot : MonoBehaviour
{
    [Header("Shooting Settings")]
    public GameObject projectilePrefab;
    public Transform shootPoint;
    public float shootInterval = 2f;
    public float projectileSpeed = 6f;

    [Header("Direction Settings")]
    public bool faceRight = true; // Enemy's looking direction
    public bool aimAtPlayer = false; // Should it aim at player?
    public bool flipSprite = true; // Should sprite flip when aiming?

    [Header("Range Settings")]
    public float shootingRange = 10f;

    private float shootTimer;
    private Transform player;
    private SpriteRenderer spriteRenderer;

    void Start()
    {
        // The lookup runs only here; while player stays null, Update returns at once every frame.
        if (aimAtPlayer || shootingRange > 0f)
        {
            GameObject p = GameObject.FindGameObjectWithTag("Player");
            if (p != null) player = p.transform;
        }

        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (player == null) return;

        // Check range
        if (Vector2.Distance(transform.position, player.position) > shootingRange)
            return;

        // Time counts only while in range, and a partial count is kept across leaving and
        // re-entering range.
        shootTimer += Time.deltaTime;

        if (aimAtPlayer && flipSprite)
        {
            // Flip toward player
            FlipTowardsPlayer();
        }

        if (shootTimer >= shootInterval)
        {
            Shoot();
            // Reset to zero rather than reduced by shootInterval, so any overshoot past the
            // interval is dropped.
            shootTimer = 0;
        }
    }

    void FlipTowardsPlayer()
    {
        // A player at exactly the same x counts as being to the right.
        if (player.position.x < transform.position.x)
        {
            faceRight = false;
            if (spriteRenderer != null) spriteRenderer.flipX = true;
        }
        else
        {
            faceRight = true;
            if (spriteRenderer != null) spriteRenderer.flipX = false;
        }
    }

    void Shoot()
    {
        if (projectilePrefab == null || shootPoint == null)
        {
            Debug.LogWarning("EnemyShoot missing projectilePrefab or shootPoint!");
            return;
        }

        // Instantiate projectile
        GameObject proj = Instantiate(projectilePrefab, shootPoint.position, Quaternion.identity);
        Rigidbody2D rb = proj.GetComponent<Rigidbody2D>();
        
        if (rb != null)
        {
            Vector2 shootDirection;

            // The aimed direction runs from shootPoint to the player, normalised: a player 3 right
            // and 4 above gives (0.6, 0.8), and projectileSpeed 6 makes that (3.6, 4.8).
            if (aimAtPlayer && player != null)
            {
                // Aim at player
                shootDirection = (player.position - shootPoint.position).normalized;
            }
            else
            {
                // Shoot toward enemy's facing direction
                float directionX = faceRight ? 1f : -1f;
                shootDirection = new Vector2(directionX, 0f);
            }

            rb.linearVelocity = shootDirection * projectileSpeed;
        }

        // Optional: Flip projectile sprite to match shooting direction
        float shootingDirection = aimAtPlayer && player != null 
            ? (player.position.x < transform.position.x ? -1f : 1f)
            : (faceRight ? 1f : -1f);

        // Only unaimed leftward shots are mirrored, by negating the projectile's x scale.
        if (shootingDirection < 0 && !aimAtPlayer)
        {
            Vector3 scale = proj.transform.localScale;
            scale.x *= -1;
            proj.transform.localScale = scale;
        }
    }
}
