/*
 * Teaches the held attack. It finds the enemy and player, waits until the enemy can block and
 * makes it block, then enables the time-scale limit and shows a message, a button hint and the
 * attack button. It swaps the button's EventTrigger entries for its own pointer down and up
 * handlers, which time how long the button is held. Once the hold passes 0.2 real seconds, the
 * limit lifts and the player prepares, or attacks forward once preparing is unavailable. The next
 * attack interaction then gets a power multiplier of 3 and completes the step. Throughout, the
 * enemy is healed and turned toward the player; OnStepFinished unsubscribes and restores the saved
 * entries.
 */
using BattleGenerator.Tutorial;
using DZTimeScale;
using System.Collections;
using System.Collections.Generic;
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TSPowerAttack : TutorialStep
{
    [SerializeField] private ButtonClickHint _buttonClickHintPrefab;

    private Human _enemy;
    private DZ_RPG_Engine.HumanCharacter _enemyCharacter;
    private Human _player;
    private TimeScaleLimitContainer _timeScaleLimit;
    private ButtonClickHint _buttonClickHintInstance;
    private Button _attackButton;
    private float _pressTime;
    private bool _pressed;

    /// <summary>
    /// Holds the button's original EventTrigger entries between the swap in the coroutine and the
    /// restore in OnStepFinished.
    /// </summary>
    private readonly List<EventTrigger.Entry> _attackButtonEvents = new List<EventTrigger.Entry>();

    protected override void OnStepStart()
    {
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

        // The event is static, so OnStepFinished removes this handler.
        TPCStaticActionListner.TPCHuman.OnAddActiveInteraction += OnAddActiveInteraction;

        _timeScaleLimit = GetComponent<TimeScaleLimitContainer>();

        _attackButton = FindObjectOfType<TutorialInitializer>().AttackButton;

        StartCoroutine(StartStepCoroutine());
    }

    private void OnAddActiveInteraction(Interaction obj)
    {
        // Interactions are ignored while the button is down and held for under 0.2 seconds; they
        // count once it is released or held longer.
        if (_pressed && _pressTime < 0.2f)
        {
            return;
        }

        var attackInteraction = obj as AttackInteraction;
        if (attackInteraction != null)
        {
            // The multiplier is set on the arriving attack before the step ends, so this attack
            // hits three times as hard.
            attackInteraction.PowerMultiplier = 3f;
            StepCompleted();
        }
    }

    private IEnumerator StartStepCoroutine()
    {
        // BlockStart is null while blocking is unavailable; the loop polls once per physics step
        // until it appears.
        while (_enemy.Actions.Attacks.BlockStart == null)
        {
            yield return new WaitForFixedUpdate();
        }

        _enemy.Actions.Attacks.BlockStart.StartAction(null); //Enemy should block.

        yield return new WaitForSeconds(1f);

        _timeScaleLimit.enabled = true; //Then pause.

        MediatorUnityAnalytics.SendEvent("Tutorial_Step_Pause3", AnalyticEventOnBtnUp.dictionryForAnalityc);

        // Real-time wait, so it is unaffected by the time-scale limit just enabled.
        yield return new WaitForSecondsRealtime(.5f);

        MessagesManager.ShowMessage(XLocalization.Get("tutorial02"));

        _buttonClickHintInstance = Instantiate(_buttonClickHintPrefab, FindObjectOfType<Canvas>().transform);
        _buttonClickHintInstance.Target = _attackButton.GetComponent<RectTransform>();
        _buttonClickHintInstance.TimeOnButton = 2f;
        _buttonClickHintInstance.DrawCircle = true;

        _attackButton.gameObject.SetActive(true); //Allow attack button and wait.

        // Clearing the original triggers means a press only updates _pressed and _pressTime
        // instead of running the button's usual handlers.
        var eventTrigger = _attackButton.GetComponent<EventTrigger>();

        //Saving initial button events.

        foreach (var entry in eventTrigger.triggers)
        {
            _attackButtonEvents.Add(entry);
        }

        eventTrigger.triggers.Clear();

        var down = new EventTrigger.Entry();
        down.callback.AddListener((data) =>
        {
            _pressed = true;
            // Each press restarts the hold timer from zero.
            _pressTime = 0f;
        });
        down.eventID = EventTriggerType.PointerDown;

        eventTrigger.triggers.Add(down);

        var up = new EventTrigger.Entry();
        up.callback.AddListener((data) =>
        {
            _pressed = false;
        });
        up.eventID = EventTriggerType.PointerUp;

        eventTrigger.triggers.Add(up);
    }

    protected override void OnStepUpdate(float deltaTime)
    {
        _enemyCharacter.CurrentHealth = _enemyCharacter.MaxHealth; //Heal enemy.

        RotateEnemy();

        if (_pressed)
        {
            // Unscaled time keeps the 0.2-second hold independent of the time-scale limit active
            // when the press begins.
            _pressTime += Time.unscaledDeltaTime;

            if (_pressTime > 0.2f) //If pressed, tell to player that we need power attack.
            {
                _timeScaleLimit.enabled = false;

                // StartPrepering is restarted every frame of the hold; once it is null and
                // AttackToForward exists, the forward attack fires once and _pressed is reset so
                // it does not repeat.
                if (_player.Actions.Attacks.StartPrepering != null)
                {
                    _player.Actions.Attacks.StartPrepering.StartAction(null);
                }
                else if (_player.Actions.Attacks.AttackToForward != null)
                {
                    _pressed = false;

                    _player.Actions.Attacks.AttackToForward.StartAction(null);

                    MediatorUnityAnalytics.SendEvent("Tutorial_Step_ForceAttack", AnalyticEventOnBtnUp.dictionryForAnalityc);
                }
            }
        }
    }

    /// <summary>
    /// Rotate enemy to the player.
    /// </summary>
    
    private void RotateEnemy() 
    {
        // Turning needs the Moving action; without it the enemy is left unturned this frame.
        if (_enemy.Actions.Moving == null) return;

        // The player's position in the enemy's local space: positive z is in front, and x gives
        // the side.
        Vector3 dif = _enemy.ObjTransform.InverseTransformPoint(_player.ObjTransform.position);

        if (dif.z > 0)
        {
            // In front, the turn is proportional; for example, local (3, 0, 4) normalizes to x
            // 0.6, a moderate right turn.
            _enemy.Actions.Moving.Move.TurnAxis = dif.normalized.x * 1.0f;
        }
        else
        {
            // Behind, the enemy turns at full rate toward the player's side; Mathf.Sign(0) is 1,
            // so a player straight behind turns it right.
            _enemy.Actions.Moving.Move.TurnAxis = Mathf.Sign(dif.x) * 1.0f;
        }
    }

    protected override void OnStepFinished()
    {
        TPCStaticActionListner.TPCHuman.OnAddActiveInteraction -= OnAddActiveInteraction;

        MessagesManager.HideMessage(0f);

        // RotateEnemy stops running with the step, so the turn axis is zeroed to stop the enemy
        // spinning.
        if (_enemy.Actions.Moving != null)
            _enemy.Actions.Moving.Move.TurnAxis = 0f;

        if (_buttonClickHintInstance != null)
            Destroy(_buttonClickHintInstance.gameObject);

        // The down and up handlers are discarded and the saved entries are put back in their
        // original order.
        var eventTrigger = _attackButton.GetComponent<EventTrigger>();

        eventTrigger.triggers.Clear();

        foreach (var entry in _attackButtonEvents)
        {
            eventTrigger.triggers.Add(entry);
        }
    }
}
