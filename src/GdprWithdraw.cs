/*
 * Hides GDPR-only controls when the stored state is NotEuCountry. Withdraw stores Rejected, which
 * GdprDialog treats like an undecided state on its next check.
 */
using UnityEngine;

public class GdprWithdraw : MonoBehaviour
{
    public GameObject[] HideIfNotGdpr;

    private void Start()
    {
        if (PlayerPrefs.GetInt("GdprState") == (int)GdprState.NotEuCountry)
        {
            foreach (GameObject obj in HideIfNotGdpr)
            {
                obj.SetActive(false);
            }
        }
    }

    public void Withdraw()
    {
        PlayerPrefs.SetInt("GdprState", (int)GdprState.Rejected);
        SceneSwitcher.SwitchScene(Scene.MainMenu);
    }

    public void OpenPrivacyPolicy()
    {
        Application.OpenURL("http://studio.example/PrivacyPolicy.pdf");
    }
}
