/*
 * Teaches the basic attack. After one second it enables the time-scale limit, logs analytics, and
 * shows a message, a button hint and the attack button, then listens for the button's click. A
 * click lifts the limit, hides the button, logs and completes the step. OnStepFinished hides the
 * message, removes the click listener and destroys the hint if it exists.
 */
using BattleGenerator.Tutorial;
using DZTimeScale;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TSSimpleAttack : TutorialStep
{
    [SerializeField] private ButtonClickHint _buttonClickHintPrefab;

    private TimeScaleLimitContainer _timeScaleLimit;
    private ButtonClickHint _buttonClickHintInstance;
    private Button _attackButton;

    protected override void OnStepStart()
    {
        _attackButton = FindObjectOfType<TutorialInitializer>().AttackButton;

        _timeScaleLimit = GetComponent<TimeScaleLimitContainer>();

        StartCoroutine(StartStepCoroutine());
    }

    private IEnumerator StartStepCoroutine()
    {
        yield return new WaitForSeconds(1f);

        _timeScaleLimit.enabled = true;

        MediatorUnityAnalytics.SendEvent("Tutorial_Step_Pause1", AnalyticEventOnBtnUp.dictionryForAnalityc);

        MessagesManager.ShowMessage(XLocalization.Get("tutorial00"));

        _buttonClickHintInstance = Instantiate(_buttonClickHintPrefab, FindObjectOfType<Canvas>().transform);

        _buttonClickHintInstance.Target = _attackButton.GetComponent<RectTransform>();
        _buttonClickHintInstance.TimeOnButton = .5f;

        _attackButton.gameObject.SetActive(true);
        // The listener is added alongside the button's other handlers and removed in
        // OnStepFinished, so later clicks do not complete this step again.
        _attackButton.onClick.AddListener(AttackClick);
    }

    private void AttackClick()
    {
        _timeScaleLimit.enabled = false;
        // The button stays hidden until a later step shows it again.
        _attackButton.gameObject.SetActive(false);

        MediatorUnityAnalytics.SendEvent("Tutorial_Step_Attack", AnalyticEventOnBtnUp.dictionryForAnalityc);

        StepCompleted();
    }

    protected override void OnStepFinished()
    {
        MessagesManager.HideMessage(0f);

        _attackButton.onClick.RemoveListener(AttackClick);

        // The hint is null if the step is skipped before the coroutine creates it.
        if (_buttonClickHintInstance != null)
            Destroy(_buttonClickHintInstance.gameObject);
    }
}
