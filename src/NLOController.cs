using UnityEngine;

/// <summary>
/// Lets the player fly the NLO with W, A, S and D once NLOEntryTrigger hands over control.
/// </summary>
public class NLOController : MonoBehaviour
{
    [SerializeField] private float moveSpeed = 5f;

    private bool controlEnabled;

    public void EnableControl()
    {
        controlEnabled = true;
    }

    private void Update()
    {
        if (!controlEnabled) return;

        Vector3 move = Vector3.zero;
        if (Input.GetKey(KeyCode.W)) move.y += 1f;
        if (Input.GetKey(KeyCode.S)) move.y -= 1f;
        if (Input.GetKey(KeyCode.A)) move.x -= 1f;
        if (Input.GetKey(KeyCode.D)) move.x += 1f;

        transform.position += move * moveSpeed * Time.deltaTime;
    }
}
