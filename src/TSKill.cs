/*
 * Runs the last combat step. The enemy is kept at full health for 2.5 seconds; then its AI is
 * switched on, the attack button, joystick and enemy health bar are shown, and a message appears
 * for three seconds. When the kill event fires, the step logs analytics, enables the time-scale
 * limit for one second of scaled time and then completes. The kill handler is subscribed in
 * OnStepStart and removed in OnStepFinished.
 */
using BattleGenerator.Tutorial;
using DZTimeScale;
using System.Collections;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;

public class TSKill : TutorialStep
{
    private Human _enemy;
    private DZ_RPG_Engine.HumanCharacter _enemyCharacter;
    private Human _player;
    private TimeScaleLimitContainer _timeScaleLimit;
    private bool _isHealingEnemy = true;

    protected override void OnStepStart()
    {
        // The break keeps only the first non-player human found.
        foreach (var interactiveObject in InteractiveObject.GetAll())
        {
            var human = interactiveObject as Human;
            if (human != null && !human.ObjTransform.GetComponent<AdapterRPGtoTPC.HumanAdapter>().HumanRPGObject.ControlledByPlayer)
            {
                _enemy = human;
                _enemyCharacter = human.ObjTransform.GetComponent<AdapterRPGtoTPC.HumanAdapter>().HumanRPGObject;
                break;
            }
        }

        _timeScaleLimit = GetComponent<TimeScaleLimitContainer>();

        // The event is static, so OnStepFinished unsubscribes to stop later kills from reaching
        // this step.
        AdapterRPGtoTPC.HumanAdapter.OnKillingHum += OnKillingHum;

        // Until the delayed start runs, OnStepUpdate keeps the enemy at full health.
        Invoke("StartStepDelayed", 2.5f);
    }

    private void StartStepDelayed()
    {
        _enemy.ObjTransform.GetComponent<AdapterRPGtoTPC.AICharacterAdapter>().enabled = true;

        var initializer = FindObjectOfType<TutorialInitializer>();

        initializer.AttackButton.gameObject.SetActive(true);
        initializer.MoveJoystick.gameObject.SetActive(true);
        initializer.EnemyHpBar.SetActive(true);

        // A final heal before healing stops, so the fight begins at full health.
        _enemyCharacter.CurrentHealth = _enemyCharacter.MaxHealth;
        _isHealingEnemy = false;

        MessagesManager.ShowMessage(XLocalization.Get("tutorial03"));
        MessagesManager.HideMessage(3);

        MediatorUnityAnalytics.SendEvent("Tutorial_Step_Pause4", AnalyticEventOnBtnUp.dictionryForAnalityc);
    }

    protected override void OnStepUpdate(float deltaTime)
    {
        if (_isHealingEnemy)
        {
            _enemyCharacter.CurrentHealth = _enemyCharacter.MaxHealth;
        }
    }

    /// <summary>
    /// Both arguments are ignored; any kill the adapter reports ends the step.
    /// </summary>
    private void OnKillingHum(DZ_RPG_Engine.HumanCharacter humanCharacter, DZ_RPG_Engine.HumanCharacter character)
    {
        MediatorUnityAnalytics.SendEvent("Tutorial_Step_Finish", AnalyticEventOnBtnUp.dictionryForAnalityc);
        StartCoroutine(SlowMoKillCoroutine());
    }

    private IEnumerator SlowMoKillCoroutine()
    {
        _timeScaleLimit.enabled = true;

        // WaitForSeconds counts scaled time, so the real length of this second depends on the
        // scale the limit applies.
        yield return new WaitForSeconds(1f);

        _timeScaleLimit.enabled = false;

        StepCompleted();
    }

    protected override void OnStepFinished()
    {
        AdapterRPGtoTPC.HumanAdapter.OnKillingHum -= OnKillingHum;

        MessagesManager.HideMessage(0f);
    }
}
