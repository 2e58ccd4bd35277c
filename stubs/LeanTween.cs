// Stand-in for the LeanTween tweening library: colour value tweens, run every frame by a hidden
// runner object, with ping-pong loops and unscaled time.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LTDescr
{
    static int _lastId;
    public readonly int uniqueId = ++_lastId;
    internal GameObject target;
    internal Action<Color> onUpdate;
    internal Color from, to;
    internal float time, passed;
    internal int legs = 1;
    internal bool ignoreTimeScale;

    // One loop goes there and back; with no count it goes on until cancelled.
    public LTDescr setLoopPingPong(int loops = -1) { legs = loops < 0 ? -1 : loops * 2; return this; }
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { ignoreTimeScale = useUnScaledTime; return this; }
}

public class LeanTween : MonoBehaviour
{
    static readonly List<LTDescr> _tweens = new List<LTDescr>();
    static LeanTween _runner;

    public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
    {
        if (!_runner)
        {
            var go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            _runner = go.AddComponent<LeanTween>();
        }
        var d = new LTDescr { target = gameObject, onUpdate = callOnUpdate, from = from, to = to, time = time };
        _tweens.Add(d);
        return d;
    }

    public static void cancel(int uniqueId) => _tweens.RemoveAll(t => t.uniqueId == uniqueId);

    void Update()
    {
        foreach (var t in _tweens.ToList())
        {
            if (!t.target) { _tweens.Remove(t); continue; }
            t.passed += t.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            int leg = (int)(t.passed / t.time);
            bool done = t.legs >= 0 && leg >= t.legs;
            float k = done ? (t.legs % 2 == 0 ? 0 : 1) : t.passed / t.time - leg;
            if (leg % 2 == 1 && !done) k = 1 - k;
            t.onUpdate(Color.Lerp(t.from, t.to, k));
            if (done) _tweens.Remove(t);
        }
    }
}
