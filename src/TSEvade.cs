/*
 * Teaches the dodge. It finds the enemy and player among the interactive objects, waits, makes the
 * enemy attack, then enables the time-scale limit and shows a message, a swipe hint and the move
 * joystick. A horizontal joystick push beyond 0.3 lifts the limit, hides the joystick and hint,
 * dodges toward the push, and completes the step one second later. The enemy is healed to full
 * every frame for the whole step.
 */
using BattleGenerator.Tutorial;
using DZTimeScale;
using System.Collections;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class TSEvade : TutorialStep
{
    [SerializeField] private JoystickSwipeHint _joystickSwipeHintPrefab;

    private Human _enemy;
    private DZ_RPG_Engine.HumanCharacter _enemyCharacter;
    private Human _player;
    private TimeScaleLimitContainer _timeScaleLimit;
    private JoystickSwipeHint _joystickSwipeHintInstance;
    private GameObject _blockJoystick;
    private bool _evadeNextFrame;
    private bool _evadeNextFrameLeft;

    private float _cooldownToAttack = 2f;

    protected override void OnStepStart()
    {
        // Each human is sorted by its RPG object's ControlledByPlayer flag; if several of either
        // kind exist, the last one found is kept.
        foreach (var interactiveObject in InteractiveObject.GetAll())
        {
            var human = interactiveObject as Human;
            if (human != null && !human.ObjTransform.GetComponent<AdapterRPGtoTPC.HumanAdapter>().HumanRPGObject.ControlledByPlayer)
            {
                _enemy = human;
                _enemyCharacter = human.ObjTransform.GetComponent<AdapterRPGtoTPC.HumanAdapter>().HumanRPGObject;
            }

            if (human != null && human.ObjTransform.GetComponent<AdapterRPGtoTPC.HumanAdapter>().HumanRPGObject.ControlledByPlayer)
            {
                _player = human;
            }
        }

        // The joystick is found here but is only shown at the end of the coroutine.
        _blockJoystick = FindObjectOfType<TutorialInitializer>().MoveJoystick;

        _timeScaleLimit = GetComponent<TimeScaleLimitContainer>();

        StartCoroutine(StartStepCoroutine());
    }

    private IEnumerator StartStepCoroutine()
    {
        yield return new WaitForSeconds(3f);

        _enemy.Actions.Attacks.AnyAttack.StartAction(null); //Then enemy doing first attack.

        yield return new WaitForSeconds(0.2f);

        MediatorUnityAnalytics.SendEvent("Tutorial_Step_Pause2", AnalyticEventOnBtnUp.dictionryForAnalityc);

        _timeScaleLimit.enabled = true;

        // Once the limit is on, the wait uses real time, so it does not depend on the scaled
        // clock.
        yield return new WaitForSecondsRealtime(.5f);

        MessagesManager.ShowMessage(XLocalization.Get("tutorial01"));

        _joystickSwipeHintInstance = Instantiate(_joystickSwipeHintPrefab, FindObjectOfType<Canvas>().transform);
        // Index 0 is the joystick's own RectTransform, so index 1 is its first child
        // RectTransform.
        _joystickSwipeHintInstance.Target = _blockJoystick.GetComponentsInChildren<RectTransform>()[1];

        // OnStepUpdate accepts a swipe only while the joystick is active, so input before this
        // point is ignored.
        _blockJoystick.gameObject.SetActive(true);
    }

    protected override void OnStepFinished()
    {
        MessagesManager.HideMessage(0f);

        // Stopping the coroutines means a skip partway through does not later show the message,
        // hint or joystick.
        StopAllCoroutines();
    }

    protected override void OnStepUpdate(float deltaTime)
    {
        _enemyCharacter.CurrentHealth = _enemyCharacter.MaxHealth; //Heal enemy. He should stay untouched.

        if (_evadeNextFrame) //Trying to do evade action, if enemy blocking we need to wait, before dodge action will be avaiable.
        {
            DoEvade(_evadeNextFrameLeft);
        }

        // Example: an axis of -0.5 passes the threshold and, being negative, dodges left; 0.2 is
        // ignored.
        if (_blockJoystick.gameObject.activeSelf && Mathf.Abs(CrossPlatformInputManager.GetAxis("Horizontal")) > 0.3f)
        {
            _timeScaleLimit.enabled = false;

            _blockJoystick.gameObject.SetActive(false);

            DoEvade(CrossPlatformInputManager.GetAxis("Horizontal") < 0);

            MessagesManager.HideMessage(0f);

            MediatorUnityAnalytics.SendEvent("Tutorial_Step_Avoid", AnalyticEventOnBtnUp.dictionryForAnalityc);

            Destroy(_joystickSwipeHintInstance.gameObject);

            // Completion waits one second; the joystick is now inactive, so this block cannot run
            // again in the meantime.
            Invoke("StepCompleted", 1f);
        }
    }

    private void DoEvade(bool left)
    {
        // Without a Moving action the dodge is deferred, and _evadeNextFrameLeft keeps its
        // direction so the retry goes the same way.
        if (_player.Actions.Moving != null)
        {
            if (left)
            {
                _player.Actions.Moving.Move.DodgeToLeft();
            }
            else
            {
                _player.Actions.Moving.Move.DodgeToRight();
            }

            _evadeNextFrame = false;
        }
        else
        {
            _evadeNextFrame = true;
            _evadeNextFrameLeft = left;
        }
    }
}
