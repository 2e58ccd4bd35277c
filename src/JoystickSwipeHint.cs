/*
 * Shows a looping swipe hint on a joystick area. The hint sits on Target, then its finger turns
 * around and slides right by half the target's width over half a second of unscaled time, holds,
 * and snaps back. Distances are scaled by the first canvas found in the scene, so the slide
 * follows the target's on-screen width.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JoystickSwipeHint : MonoBehaviour
{
    public RectTransform Target;
    public float TimeOnSide = 0.5f;

    private RectTransform _rectTransform;
    private Color _buttonImageNormalColor;
    private Animator _animator;
    private Canvas _canvas;

    private void Start()
    {
        _rectTransform = GetComponent<RectTransform>();
        _rectTransform.position = Target.position;
        _animator = GetComponentInChildren<Animator>();
        _canvas = FindObjectOfType<Canvas>();

        StartCoroutine(WorkCoroutine());
    }

    private IEnumerator WorkCoroutine()
    {
        while (true)
        {
            // join button
            _animator.enabled = false;
            yield return new WaitForSecondsRealtime(TimeOnSide);

            _animator.enabled = true;
            _animator.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 180);
            _animator.SetTrigger("reset");
            // i falls from 0 to -1 at twice the unscaled frame time, so the slide takes about 0.5
            // s; with a 200-unit-wide target and scale factor 1, it ends about 100 pixels to the
            // right.
            for (float i = 0; i > -1; i -= Time.unscaledDeltaTime * 2)
            {
                float dist = -i * Target.rect.width * _canvas.scaleFactor * 0.5f;
                _rectTransform.position = Target.position + new Vector3(dist, 0);
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSecondsRealtime(TimeOnSide);
            _animator.gameObject.transform.localRotation = Quaternion.identity;
            _rectTransform.position = Target.position;
        }
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }
}
