/*
 * Drives the combat rules directly in the test process. Each test gets a fresh empty scene from
 * the constructor, builds fighters with Fighter, starts their actions by hand and advances
 * simulated time with Host.Run before checking health, state and events. Fighter spawns everyone
 * on the z axis at x 0, so distances are just differences of z. Only the AI test enables the AI
 * adapter; elsewhere nothing acts unless the test starts an action.
 */
using System.Collections.Generic;
using System.Linq;
using AdapterRPGtoTPC;
using DZ_RPG_Engine;
using DZTimeScale;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;
using Xunit;

/// <summary>
/// The combat rules, with fighters spawned in an empty scene and the frames run.
/// </summary>
public class CombatTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each one starts from Game.FreshScene: a new
    /// save folder, an empty scene and a time scale of 1.
    /// </summary>
    public CombatTests()
    {
        Game.FreshScene();
    }

    /// <summary>
    /// fraction becomes the FractionMask, which decides who fights whom. ClothArmor items go to the
    /// clothes slot and every other item to the right hand, and the result of TryCarryObject is not
    /// checked. The AI adapter is set from ai, so non-AI fighters stay still.
    /// </summary>
    static Human Fighter(int fraction, float z, float health = 10, bool ai = false, params RPGGameObject[] items)
    {
        var character = new HumanCharacter(new Vector3(0, 0, z), Quaternion.identity, health, 80) { FractionMask = fraction };
        foreach (var item in items)
            character.ClosedOnHuman.TryCarryObject(item is ClothArmor ? CarringType.Clothes : CarringType.RightWeapon, item);
        var human = SpawnerRPGObjects.Spawn(character);
        human.GetComponent<AICharacterAdapter>().enabled = ai;
        return human;
    }

    /// <summary>
    /// The damage checks below take this sword's hit as 2.5 and the armour's reduction as 1.
    /// </summary>
    static Weapon Sword => RPGObjectsAsset.Instance.GetWeapon(4, WeaponType.CloseCombat);
    static ClothArmor Armour => RPGObjectsAsset.Instance.GetCloth(1);

    [Fact]
    public void HitTakesPowerLessTheStrongestArmourAndAPowerAttackDoubles()
    {
        var attacker = Fighter(1, 0, items: Sword);
        var target = Fighter(2, 1.5f, items: Armour);

        // A power attack is not offered until StartPrepering has run; while an attack is under way
        // AnyAttack and Moving are null, so neither another attack nor a move can start.
        Assert.Null(attacker.Actions.Attacks.AttackToForward);
        attacker.Actions.Attacks.AnyAttack.StartAction(null);
        Assert.Null(attacker.Actions.Attacks.AnyAttack);
        Assert.Null(attacker.Actions.Moving);
        Host.Run(0.6f);
        // The target stands 1.5 ahead: 2.5 less 1 of armour is 1.5 damage, so 10 becomes 8.5.
        Assert.Equal(10 - (2.5f - 1), target.Character.CurrentHealth, 3);

        attacker.Actions.Attacks.StartPrepering.StartAction(null);
        Host.Run(0.7f);
        Assert.Null(attacker.Actions.Attacks.StartPrepering);
        attacker.Actions.Attacks.AttackToForward.StartAction(null);
        Host.Run(0.6f);
        // After 0.7 s of preparing, the power attack doubles the weapon before the armour counts:
        // 2 × 2.5 − 1 = 4 off 8.5 leaves 4.5.
        Assert.Equal(8.5f - (2 * 2.5f - 1), target.Character.CurrentHealth, 3);

        var bare = Fighter(2, -1);
        bare.Actions.Attacks.AnyAttack.StartAction(null);
        Host.Run(0.6f);
        // An unarmed fighter of the other fraction, one unit behind the attacker and facing it,
        // deals 1 to the attacker, who wears no armour.
        Assert.Equal(10 - 1f, attacker.Character.CurrentHealth, 3);
    }

    [Fact]
    public void BlockStopsNormalHitsButNotPowerAttacksAndADodgeMakesHitsMiss()
    {
        var attacker = Fighter(1, 0, items: Sword);
        var target = Fighter(2, 1.5f);
        target.Actions.Attacks.BlockStart.StartAction(null);
        // Unlike an attack, blocking leaves Moving available; the normal hit that follows takes
        // nothing off.
        Assert.NotNull(target.Actions.Moving);
        attacker.Actions.Attacks.AnyAttack.StartAction(null);
        Host.Run(0.6f);
        Assert.Equal(10, target.Character.CurrentHealth);

        attacker.Actions.Attacks.StartPrepering.StartAction(null);
        Host.Run(1.2f);
        target.Actions.Attacks.BlockStart.StartAction(null);
        attacker.Actions.Attacks.AttackToForward.StartAction(null);
        Host.Run(0.6f);
        Assert.Equal(HumanState.Blocking, target.State);
        // The 1.2 s of preparing ends with the target blocking again; the power attack goes
        // through the block with its full 2 × 2.5 = 5, since this target has no armour.
        Assert.Equal(10 - 5f, target.Character.CurrentHealth, 3);

        Host.Run(2);
        attacker.Actions.Attacks.AnyAttack.StartAction(null);
        Host.Run(0.3f);
        // The dodge comes 0.3 s into the swing, before the 0.6 s the earlier hits were given to
        // land, so health stays at 5.
        target.Actions.Moving.Move.DodgeToLeft();
        Host.Run(0.3f);
        Assert.Equal(5, target.Character.CurrentHealth, 3);
    }

    [Fact]
    public void DeathFiresOnceDropsTheWeaponsAndUndeadDelayIgnoresDamage()
    {
        var kills = new List<(HumanCharacter killer, HumanCharacter killed)>();
        void Killed(HumanCharacter killer, HumanCharacter killed) => kills.Add((killer, killed));
        // OnKillingHum is static, so the handler is removed in finally to keep later tests from
        // adding to this list.
        HumanAdapter.OnKillingHum += Killed;
        try
        {
            var attacker = Fighter(1, 0, items: Sword);
            var target = Fighter(2, 1.5f, health: 1, items: Sword);
            // With UndeadDelay 1 the sword's hit at 0.6 s is ignored and the 1 health stays.
            target.GetComponent<HumanAdapter>().UndeadDelay = 1;
            attacker.Actions.Attacks.AnyAttack.StartAction(null);
            Host.Run(0.6f);
            Assert.Equal(1, target.Character.CurrentHealth);

            Host.Run(1);
            for (int i = 0; i < 2; i++)
            {
                // Two swings after the delay; ?. skips a start when AnyAttack is null, and the
                // single entry in kills shows the death is reported once.
                attacker.Actions.Attacks.AnyAttack?.StartAction(null);
                Host.Run(0.6f);
            }
            Assert.Equal((attacker.Character, target.Character), Assert.Single(kills));
            Assert.Equal(HumanState.Down, target.State);
            Assert.NotNull(target.Actions.Moving);
            // A fighter with no health lies down and cannot stand: RagdollToStand is null until
            // health is restored below.
            Assert.Null(target.Actions.Moving.RagdollToStand);
            // The dropped weapon still names the target as Holder, which is how it is found; it
            // has no parent and no interactions while the target lies dead.
            var dropped = Object.FindObjectsOfType<MeleeWeapon>().Single(w => w.Holder == target);
            Assert.Null(dropped.transform.parent);
            Assert.Empty(dropped.ActiveInteractions);

            target.Character.CurrentHealth = 1;
            // With health back at 1 RagdollToStand is offered again, and standing up gives the
            // dropped weapon one active interaction.
            target.Actions.Moving.RagdollToStand.StartAction(null);
            Assert.Single(dropped.ActiveInteractions);

            var fallen = Fighter(1, 5);
            // A 1000 damage interaction naming the fighter itself kills it, and the kill is
            // reported with it as both killer and killed.
            fallen.AddActiveInteraction(new DamageInteraction(null, new DamageParameters(fallen, 1000, Vector3.up, Vector3.zero, 0), null, fallen));
            Assert.Equal((fallen.Character, fallen.Character), kills.Last());
        }
        finally
        {
            HumanAdapter.OnKillingHum -= Killed;
        }
    }

    [Fact]
    public void AiAttacksTheNearestLivingOpponentInSightOrWalksToTheCentre()
    {
        var bot = Fighter(2, 0, ai: true, items: Sword);
        var fallen = Fighter(1, 2);
        fallen.Character.CurrentHealth = 0;
        var friend = Fighter(2, 3);
        var far = Fighter(1, 8);
        // From z 0 with 5: the opponent at 2 has no health, the fighter at 3 shares the bot's
        // fraction and the living opponent at 8 is beyond 5, so the bot stays where it is.
        bot.SetVisibleParameters(5);
        Host.Run(3);
        Assert.Equal(0, bot.ObjTransform.position.z, 3);

        // With 50 the opponent at 8 is in reach; after 6 s it has been hit and the friend has not.
        bot.SetVisibleParameters(50);
        Host.Run(6);
        Assert.True(far.Character.CurrentHealth < 10);
        Assert.Equal(10, friend.Character.CurrentHealth);

        var wanderer = Fighter(3, 0, ai: true);
        wanderer.ObjTransform.position = new Vector3(30, 0, 0);
        wanderer.SetVisibleParameters(5);
        // No one is within 5 of x 30, so with this flag set the wanderer walks toward the centre
        // and is below x 25 after 4 s.
        wanderer.GetComponent<AICharacterAdapter>().IsCharacterTargetsCenter = true;
        Host.Run(4);
        Assert.True(wanderer.ObjTransform.position.x < 25);
    }

    [Fact]
    public void TimeRunsAtTheLowestLimitInForce()
    {
        // The manager applies the lowest limit among those added, whatever the order: 0 over 0.3,
        // then 0.3 once the pause is removed. Removing null changes nothing, and with no limits
        // left the scale is back to 1.
        var pause = new TimeScaleLimit(0);
        var slow = new TimeScaleLimit(0.3f);
        TimeScaleManager.Add(slow);
        TimeScaleManager.Add(pause);
        Assert.Equal(0, Time.timeScale);
        TimeScaleManager.Remove(pause);
        Assert.Equal(0.3f, Time.timeScale);
        TimeScaleManager.Remove(null);
        TimeScaleManager.Remove(slow);
        Assert.Equal(1, Time.timeScale);

        // A TimeScaleLimitContainer applies a limit of 0 as soon as it is added and drops it when
        // disabled.
        var container = new GameObject("Pause").AddComponent<TimeScaleLimitContainer>();
        Assert.Equal(0, Time.timeScale);
        container.enabled = false;
        Assert.Equal(1, Time.timeScale);
    }
}
