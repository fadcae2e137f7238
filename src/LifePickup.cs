/*
 * Adds lifeAmount lives to any entering collider that has PlayerLives, then destroys itself. Other
 * colliders are ignored.
 */
using UnityEngine;

public class LifePickup : MonoBehaviour
{
    [SerializeField] private int lifeAmount = 1;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        PlayerLives player = collision.GetComponent<PlayerLives>();

        if(player != null)
        {
            player.AddLife(lifeAmount);
            Destroy(gameObject);
        }
    }
}
