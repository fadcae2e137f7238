/*
 * Shows the player's lives as text, refreshing it every frame, and hides the text once the
 * player's death event fires.
 */
using UnityEngine;
using TMPro;

public class LivesUI : MonoBehaviour
{
    public PlayerLives playerLives;
    public TextMeshProUGUI livesText;

    private void Start()
    {
        UpdateLivesText();

        if(playerLives != null)
        {
            playerLives.onPlayerDeath.AddListener(OnPlayerDeath);
        }
    }

    private void Update()
    {
        UpdateLivesText();
    }

    private void UpdateLivesText()
    {
        if(livesText != null && playerLives != null)
        {
            livesText.text = "Lives: " + playerLives.CurrentLives;
        }
    }

    private void OnPlayerDeath()
    {
        if (livesText != null)
        {
            // Hiding the object stops the text from showing, even though Update keeps writing to
            // it.
            livesText.gameObject.SetActive(false);
        }
    }
}
