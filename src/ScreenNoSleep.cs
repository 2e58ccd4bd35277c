using UnityEngine;

public class ScreenNoSleep : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Keeps the display awake for the rest of the app's run; nothing here restores the
        // previous setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
