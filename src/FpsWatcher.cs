using UnityEngine;

/// <summary>
/// Measures a battle's frame rate in real time: the slowest whole second and the average, ready
/// after a few seconds.
/// </summary>
public class FpsWatcher : MonoBehaviour
{
    private const float _warmUpSeconds = 3;

    public static bool Availible;
    public static float SecondMinFps;
    public static float AverageFps;

    private float _time;
    private int _frames;
    private float _secondTime;
    private int _secondFrames;

    private void Start()
    {
        Availible = false;
        SecondMinFps = float.MaxValue;
        AverageFps = 0;
    }

    private void Update()
    {
        _time += Time.unscaledDeltaTime;
        _frames++;
        _secondTime += Time.unscaledDeltaTime;
        _secondFrames++;
        if (_secondTime >= 1)
        {
            SecondMinFps = Mathf.Min(SecondMinFps, _secondFrames / _secondTime);
            _secondTime = 0;
            _secondFrames = 0;
        }
        AverageFps = _frames / _time;
        Availible = _time >= _warmUpSeconds;
    }
}
