/*
 * Shows a localized title and description for a rewarded-ad error. When created with timer set, it
 * appends a live HH:MM:SS countdown to InAppsAdReward's next-reward time every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
public class InAppsAdErrorPanel : MonoBehaviour
{
    [SerializeField] private Text _errorTitleText;
    [SerializeField] private Text _errorDescriptionText;

    private string _description;
    private bool _timer;

    public void SetAdErrorPanel(string title, string description, bool timer = false)
    {
        _errorTitleText.text = XLocalization.Get(title);
        // The localized base text is kept separately, so each frame appends the countdown to it
        // rather than to last frame's string.
        _timer = timer;
        _description = XLocalization.Get(description);
        _errorDescriptionText.text = _description;
    }

    void Start()
    {

    }

    void Update()
    {
        if (_timer)
        {
            // Once the reward time passes, updates stop and the last countdown stays shown; a
            // remainder of 2h 5m 9s displays as "02:05:09".
            if (InAppsAdReward.Instance.BenchmarkTimer >= DateTime.Now)
            {
                TimeSpan timer = InAppsAdReward.Instance.BenchmarkTimer - DateTime.Now;
                _errorDescriptionText.text = string.Format("{0} {1:00}:{2:00}:{3:00}", _description, timer.Hours, timer.Minutes, timer.Seconds);
            }
        }
    }

    public void OnClose()
    {
        Destroy(this.gameObject);
    }
}
