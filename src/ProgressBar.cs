/*
 * Shows progress as a row of child Image segments, taking the first child's sprite as the lit one
 * and the last child's as the unlit one. With Marquee off, Update lights a share of the segments
 * that matches Progress. With Marquee on, a repeating 0.1 s tick moves a block of lit segments
 * along the row.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
    private const int         _marqueeLength   =  4;
    private const float       _marqueeTimeout  =  0.1f;

    public        bool        Marquee          = false;

    private Image[]           _images;
    private Sprite            _spriteOn;
    private Sprite            _spriteOff;
    private int               _currentProgress = -1;
    private int               _marqueePosition = 100;
    public  float             Progress         = 0;

    private void Start()
    {
        _images     = GetComponentsInChildren<Image>();
        _spriteOn   = _images[0].sprite;
        _spriteOff  = _images[_images.Length - 1].sprite;
        foreach (var i in _images) i.sprite = _spriteOff;
        InvokeRepeating("TickMarquee", 0.0f, _marqueeTimeout);
    }

    private void Update()
    {
        if (!Marquee) UpdateNotMarquee();
    }

    private void TickMarquee()
    {
        if (!Marquee) return;

        _marqueePosition++;

        for (var i = 0; i < _images.Length; i++)
        {
            // Example with 10 segments and position 101: segment 2 gives -9 + 10 = 1 and segment 5
            // gives -6 + 10 = 4, so segments 2 to 5 are lit.
            var isActive = ((i - _marqueePosition) % _images.Length + _images.Length) <= _marqueeLength;
            _images[i].sprite = isActive ? _spriteOn : _spriteOff;
        }
    }

    private void UpdateNotMarquee()
    {
        var newProgress = (int)(Progress * _images.Length);
        newProgress = Mathf.Clamp(newProgress, 0, _images.Length);
        if (newProgress == _currentProgress) return;
        // The lit count only grows; a smaller non-zero value is ignored, while zero clears the
        // bar.
        if (newProgress > 0 && newProgress <= _currentProgress) return;
        for (var i = 0; i < _images.Length; i++) _images[i].sprite = i < newProgress ? _spriteOn : _spriteOff;
        _currentProgress = newProgress;
    }
}
