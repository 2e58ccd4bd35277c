using UnityEngine;

/// <summary>
/// Asks for consent in the EU, or where the country is unknown, until the player has accepted; a
/// prior acceptance is kept silently.
/// </summary>
public class GdprDialog : MonoBehaviour
{
    public SceneSwitcher Switcher;
    public GameObject Dialog;

    public void Start()
    {
        // A missing key reads as 0, which is assumed to map to NotChecked.
        GdprState state = (GdprState)PlayerPrefs.GetInt("GdprState");

        GeoCountry geoCountry = GetComponent<GeoCountry>();
        switch (state)
        {
            case GdprState.Accepted:
                // Already decided: an EU country or failed detection counts as accepted without
                // asking again.
                geoCountry.OnCountryApproved += CountryApproved;
                geoCountry.OnGDPRCountryDetected += Accept;
                geoCountry.OnFailedDetectCountry += Accept;
                break;

            case GdprState.NotChecked:
            case GdprState.NotEuCountry:
            case GdprState.Rejected:
                // Undecided, or only seen outside the EU before: an EU country or failed detection
                // shows the dialog instead.
                geoCountry.OnCountryApproved += CountryApproved;
                geoCountry.OnGDPRCountryDetected += CountryRejected;
                geoCountry.OnFailedDetectCountry += CountryRejected;
                break;
        }

        // Detection starts only once the handlers are attached.
        geoCountry.enabled = true;
    }

    private void CountryRejected()
    {
        PlayerPrefs.SetInt("GdprState", (int)GdprState.Rejected);
        Dialog.SetActive(true);
    }

    private void CountryApproved()
    {
        PlayerPrefs.SetInt("GdprState", (int)GdprState.NotEuCountry);
        Switcher.GdprReady = true;
    }

    public void Accept()
    {
        PlayerPrefs.SetInt("GdprState", (int)GdprState.Accepted);
        Switcher.GdprReady = true;
    }

    public void OpenPrivacyPolicy()
    {
        Application.OpenURL("http://studio.example/PrivacyPolicy.pdf");
    }
}
