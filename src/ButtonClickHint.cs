/*
 * Plays a looping tap hint over a target UI element. A finger animation presses down, the target
 * button's image is tinted with its pressed color, and an optional circle is shown for
 * TimeOnButton seconds. Then the finger lifts and the cycle pauses for a second. All waits use
 * unscaled time, so the hint keeps playing while the game is paused, and OnDestroy restores the
 * button's original image color.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ButtonClickHint : MonoBehaviour
{
    public RectTransform Target;
    public bool DrawCircle;
    public float TimeOnButton = 0.5f;

    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private GameObject _circle;

    private RectTransform _rectTransform;
    private Button _targetButton;
    private Color _buttonImageNormalColor;

    private void Start()
    {
        // The hint is snapped to Target once, at start, and does not follow later moves; the
        // button color is captured before any tinting so it can be restored each cycle.
        _rectTransform = GetComponent<RectTransform>();
        _rectTransform.position = Target.position;
        _targetButton = Target.GetComponent<Button>();
        if (_targetButton != null)
        {
            _buttonImageNormalColor = _targetButton.GetComponent<Image>().color;
        }

        StartCoroutine(WorkCoroutine());
    }

    private IEnumerator WorkCoroutine()
    {
        while (true)
        {
            // join button
            _animator.SetBool("down", true);
            // The short real-time delay gives the animator time to react to the "down" parameter
            // before the loop below waits for the "FingerDown" state to reach normalized time 1,
            // that is, to play to its end.
            yield return new WaitForSecondsRealtime(0.1f);

            // wait animation comlete
            while (!_animator.GetCurrentAnimatorStateInfo(0).IsName("FingerDown") || _animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            {
                yield return new WaitForEndOfFrame();
            }

            if (_targetButton != null)
            {
                var img = _targetButton.GetComponent<Image>();
                // Multiplying by the pressed color darkens the current color; restoring the saved
                // color later in the cycle keeps repeated cycles from compounding the tint.
                img.color *= _targetButton.colors.pressedColor;
            }

            if (DrawCircle)
            {
                _circle.SetActive(true);
            }

            yield return new WaitForSecondsRealtime(TimeOnButton);

            if (DrawCircle)
            {
                _circle.SetActive(false);
            }

            if (_targetButton != null)
            {
                _targetButton.GetComponent<Image>().color = _buttonImageNormalColor;
            }

            // press button
            _animator.SetBool("down", false);

            yield return new WaitForSecondsRealtime(0.1f);

            // wait animation comlete
            while (!_animator.GetCurrentAnimatorStateInfo(0).IsName("FingerUp") || _animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            {
                yield return new WaitForEndOfFrame();
            }

            // stop on time
            yield return new WaitForSecondsRealtime(1);
        }
    }

    private void OnDestroy()
    {
        if (_targetButton != null)
        {
            _targetButton.GetComponent<Image>().color = _buttonImageNormalColor;
        }
        StopAllCoroutines();
    }
}
