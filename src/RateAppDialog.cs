/*
 * A rating dialog that sends analytics on opening, on rating and on closing, each keyed by
 * CurrentProgress. Rate opens the store page, shows the chosen stars and sets AppRated so the
 * dialog stops being offered. It then destroys the parent object.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateAppDialog : MonoBehaviour
{
    public GameObject LayoutStars;
    public Sprite StarActive;
    public Sprite StarInctive;

    void Start()
    {
        string key = "Rating_Open_Story_" + GameData.GetGameData().CurrentProgress;
        MediatorUnityAnalytics.SendEvent(key, AnalyticEventOnBtnUp.dictionryForAnalityc);
    }

    public void Rate(int rating)
    {
        string key = "Rating_Story_" + GameData.GetGameData().CurrentProgress + "_Mark_" + rating;
        MediatorUnityAnalytics.SendEvent(key, AnalyticEventOnBtnUp.dictionryForAnalityc);
        Application.OpenURL("market://details?id=com.example.app");
        Preview(rating);
        PlayerPrefs.SetInt("AppRated", 1);

        Destroy(transform.parent.gameObject);
    }

    public void Preview(int rating)
    {
        foreach (Transform star in LayoutStars.transform)
        {
            // The post-decrement lights the first rating stars in child order: a rating of 3 with
            // five stars lights three and dims two.
            if (rating-- > 0)
            {
                star.GetComponent<Image>().sprite = StarActive;
            }
            else
            {
                star.GetComponent<Image>().sprite = StarInctive;
            }
        }
    }

    public void Close()
    {
        string key = "Rating_Close_Story_" + GameData.GetGameData().CurrentProgress;
        MediatorUnityAnalytics.SendEvent(key, AnalyticEventOnBtnUp.dictionryForAnalityc);
        Destroy(transform.parent.gameObject);
    }

}
