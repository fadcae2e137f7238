/*
 * Mirrors LivesUI for the NLO: it writes NLODamage.CurrentLives into the text every frame and
 * hides the text when onNLODeath fires.
 */
using UnityEngine;
using TMPro;

public class NLO_LivesUI : MonoBehaviour
{
    public NLODamage nloDamage;
    public TextMeshProUGUI livesText;

    private void Start()
    {
        UpdateLivesText();

        if (nloDamage != null)
        {
            nloDamage.onNLODeath.AddListener(OnNLODeath);
        }
    }

    private void Update()
    {
        UpdateLivesText();
    }

    private void UpdateLivesText()
    {
        // Both references are checked because either one can be left unassigned in the Inspector.
        if (livesText != null && nloDamage != null)
        {
            livesText.text = "Lives: " + nloDamage.CurrentLives;
        }
    }

    private void OnNLODeath()
    {
        if (livesText != null)
        {
            livesText.gameObject.SetActive(false);
        }
    }
}
