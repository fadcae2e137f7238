/*
 * Removes itself lifetime seconds after Start or on its first trigger contact, whichever comes
 * first. A contact tagged Player also calls LoseLife with damage when that object has PlayerLives.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    [Header("Settings")]
    public float lifetime = 4f;
    public int damage = 1;

    private void Start()
    {
        Destroy(gameObject, lifetime);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            PlayerLives p = collision.GetComponent<PlayerLives>();
            if (p != null)
            {
                p.LoseLife(damage);
            }

            Destroy(gameObject);
        }
        else
        {
            Destroy(gameObject); // hit wall/objects
        }
    }
}
