using UnityEngine;

/// <summary>
/// Flies left from where FlyingEnemySpawner makes it; touching the NLO costs it damage and destroys the enemy.
/// </summary>
public class FlyingEnemy : MonoBehaviour
{
    [SerializeField] private float speed = 3f;
    [SerializeField] private int damage = 1;
    [SerializeField] private float lifetime = 10f;

    private void Start()
    {
        // Timed destroy so enemies that miss are cleaned up.
        Destroy(gameObject, lifetime);
    }

    private void Update()
    {
        transform.position += Vector3.left * speed * Time.deltaTime;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        NLODamage nlo = other.GetComponent<NLODamage>();
        if (nlo == null) return;

        nlo.TakeDamage(damage);
        Destroy(gameObject);
    }
}
