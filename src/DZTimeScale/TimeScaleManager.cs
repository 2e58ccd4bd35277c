/*
 * Each registered TimeScaleLimit caps Time.timeScale, and every Add or Remove recomputes it as the
 * smallest MaxScale in force. TimeScaleLimitContainer registers its own limit while enabled; the
 * default of 0 stops scaled time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DZTimeScale
{
    [Serializable]
    public class TimeScaleLimit
    {
        public float MaxScale = 1;

        public TimeScaleLimit(float maxScale)
        {
            MaxScale = maxScale;
        }
    }

    /// <summary>
    /// Time runs at the lowest limit in force, at 1 with none.
    /// </summary>
    public static class TimeScaleManager
    {
        private static readonly List<TimeScaleLimit> _limits = new List<TimeScaleLimit>();

        public static void Add(TimeScaleLimit limit)
        {
            if (limit == null) return;
            // The same instance added twice is listed twice and needs two Remove calls to lift.
            _limits.Add(limit);
            Apply();
        }

        public static void Remove(TimeScaleLimit limit)
        {
            _limits.Remove(limit);
            Apply();
        }

        private static void Apply()
        {
            // With limits 0.5 and 0.2 in force, time runs at 0.2.
            Time.timeScale = _limits.Count == 0 ? 1 : _limits.Min(l => l.MaxScale);
        }
    }

    /// <summary>
    /// Its limit is in force while the component is enabled.
    /// </summary>
    public class TimeScaleLimitContainer : MonoBehaviour
    {
        [SerializeField] private TimeScaleLimit _limit = new TimeScaleLimit(0);

        private void OnEnable()
        {
            TimeScaleManager.Add(_limit);
        }

        private void OnDisable()
        {
            TimeScaleManager.Remove(_limit);
        }
    }
}
