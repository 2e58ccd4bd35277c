using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Disabled until the GDPR check enables it; then tells, from the device's region settings,
/// whether the player is in the EU, the EEA or the UK.
/// </summary>
public class GeoCountry : MonoBehaviour
{
    private static readonly string[] _gdprCountries =
    {
        "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT", "LV", "LT", "LU", "MT",
        "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "IS", "LI", "NO", "GB"
    };

    public Action OnCountryApproved;
    public Action OnGDPRCountryDetected;
    public Action OnFailedDetectCountry;

    private void OnEnable()
    {
        string country = null;
        try
        {
            country = new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName;
        }
        catch (ArgumentException)
        {
        }

        var handler = string.IsNullOrEmpty(country) ? OnFailedDetectCountry
            : _gdprCountries.Contains(country) ? OnGDPRCountryDetected : OnCountryApproved;
        if (handler != null) handler();
    }
}
