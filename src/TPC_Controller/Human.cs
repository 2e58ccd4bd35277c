/*
 * A melee fighter run as a timed state machine. Controllers ask HumanActions for an action, which
 * is null unless the current state and endurance allow it, and StartAction changes the state and
 * sets a timer that Update counts down. A swing costs endurance at its start, and when its timer
 * ends Land picks the nearest opponent in reach and adds a DamageInteraction to it.
 * ApplyInteraction ignores hits while dodging or down and blocks weaker hits, and passes the rest
 * to OnHit. Going down drops the held weapons, and standing up takes them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DZ_RPG_Engine;
using UnityEngine;

namespace TPC_Controller.DZInteractiveObject
{
    /// <summary>
    /// Standing and Down have no timer; every other state ends when _timer reaches zero in Update.
    /// </summary>
    public enum HumanState
    {
        Standing,
        Blocking,
        Swinging,
        Charging,
        Charged,
        Dodging,
        Down
    }

    /// <summary>
    /// Something a human can do; the action is null while the human cannot do it now.
    /// </summary>
    public class HumanAction
    {
        private readonly Action _start;

        public HumanAction(Action start)
        {
            _start = start;
        }

        /// <summary>
        /// The parameters are ignored.
        /// </summary>
        public void StartAction(object parameters)
        {
            _start();
        }
    }

    public class MoveControl
    {
        private readonly Human _human;
        public float TurnAxis;
        public float ForwardAxis;

        public MoveControl(Human human)
        {
            _human = human;
        }

        public void DodgeToLeft()
        {
            // The side multiplies the transform's right vector in Update, so -1 moves left and 1
            // moves right.
            _human.Dodge(-1);
        }

        public void DodgeToRight()
        {
            _human.Dodge(1);
        }
    }

    public class AttackActions
    {
        private readonly Human _h;
        private readonly HumanAction _anyAttack, _blockStart, _startPrepering, _attackToForward, _kick;

        public AttackActions(Human h)
        {
            _h = h;
            // The power attack costs no endurance here because Charge has already taken 2.
            _anyAttack = new HumanAction(() => h.Swing(1, Human.SwingTime, 1));
            _kick = new HumanAction(() => h.Swing(0.5f, Human.KickTime, 0.5f));
            _blockStart = new HumanAction(h.Block);
            _startPrepering = new HumanAction(h.Charge);
            _attackToForward = new HumanAction(() => h.Swing(2, Human.SwingTime, 0));
        }

        private bool Ready(float endurance)
        {
            // For example, with endurance 0.7 a kick (0.5) is offered but a swing (1) is not.
            return _h.State == HumanState.Standing && _h.Alive && _h.Character.CurrentEndurence >= endurance;
        }

        public HumanAction AnyAttack { get { return Ready(1) ? _anyAttack : null; } }
        public HumanAction Kick { get { return Ready(0.5f) ? _kick : null; } }
        public HumanAction BlockStart { get { return Ready(0) ? _blockStart : null; } }
        /// <summary>
        /// Still offered while Charging, so the controller can call it every frame; Charge ignores
        /// the repeats.
        /// </summary>
        public HumanAction StartPrepering { get { return Ready(2) || _h.State == HumanState.Charging ? _startPrepering : null; } }
        public HumanAction AttackToForward { get { return _h.State == HumanState.Charged ? _attackToForward : null; } }
    }

    public class MovingActions
    {
        private readonly Human _h;
        private readonly HumanAction _ragdollToStand;
        public readonly MoveControl Move;

        public MovingActions(Human h)
        {
            _h = h;
            Move = new MoveControl(h);
            _ragdollToStand = new HumanAction(h.StandUp);
        }

        public HumanAction RagdollToStand
        {
            // Health above zero is needed, so a killed human stays down.
            get { return _h.State == HumanState.Down && _h.Character.CurrentHealth > 0 ? _ragdollToStand : null; }
        }
    }

    public class HumanActions
    {
        private readonly Human _h;
        private readonly MovingActions _moving;
        public readonly AttackActions Attacks;

        public HumanActions(Human h)
        {
            _h = h;
            Attacks = new AttackActions(h);
            _moving = new MovingActions(h);
        }

        /// <summary>
        /// Null only while the human's own attack or dodge runs.
        /// </summary>
        public MovingActions Moving
        {
            get { return _h.State == HumanState.Standing || _h.State == HumanState.Blocking || _h.State == HumanState.Down ? _moving : null; }
        }
    }

    /// <summary>
    /// A fighter in the arena. A swing lands, at its end, on the nearest living opponent within reach;
    /// a block stops all but power attacks; a hit on a dodging human misses.
    /// </summary>
    public class Human : InteractiveObject
    {
        /// <summary>
        /// Times are in seconds; Update turns DodgeDistance into a speed of 2 / 0.4 = 5 units per
        /// second.
        /// </summary>
        public const float SwingTime = 0.5f;
        public const float KickTime = 0.3f;
        public const float ChargeTime = 0.6f;
        public const float ChargedHoldTime = 3f;
        public const float BlockTime = 1.5f;
        public const float DodgeTime = 0.4f;
        public const float DodgeDistance = 2f;
        public const float WalkSpeed = 3f;
        public const float TurnSpeed = 360f;

        /// <summary>
        /// A hit that got through: not dodged, not blocked.
        /// </summary>
        public Action<DamageInteraction> OnHit;

        public HumanState State { get; private set; }
        public float VisibleRange = 50;

        private HumanActions _actions;
        private AdapterRPGtoTPC.HumanAdapter _adapter;
        /// <summary>
        /// Every weapon this human has held; entries stay after a drop so StandUp can take them
        /// again.
        /// </summary>
        private readonly List<MeleeWeapon> _weapons = new List<MeleeWeapon>();
        private AttackInteraction _attack;
        /// <summary>
        /// Seconds left in the current timed state.
        /// </summary>
        private float _timer;
        private float _dodgeSide;

        public HumanActions Actions
        {
            get { return _actions ?? (_actions = new HumanActions(this)); }
        }

        public HumanCharacter Character
        {
            // The adapter is looked up once and cached; it must be on the same object.
            get { return (_adapter ?? (_adapter = GetComponent<AdapterRPGtoTPC.HumanAdapter>())).HumanRPGObject; }
        }

        public bool Alive
        {
            // A downed human counts as not alive even with health left.
            get { return Character.CurrentHealth > 0 && State != HumanState.Down; }
        }

        private MeleeWeapon HeldWeapon
        {
            // A dropped weapon has no active interaction and is skipped, so it adds no reach or
            // power.
            get { return _weapons.LastOrDefault(w => w != null && w.Holder == this && w.Weapon.Weapon_Type != WeaponType.Shield && w.ActiveInteractions.Length > 0); }
        }

        public float Reach
        {
            // For example, a weapon of length 0.8 gives a reach of 2.0; unarmed it is 1.2.
            get { return 1.2f + (HeldWeapon != null ? HeldWeapon.Weapon.Length : 0); }
        }

        /// <summary>
        /// The weapon's attack power, 1 unarmed, times the strength's multiplier.
        /// </summary>
        public float AttackPower
        {
            get
            {
                var w = HeldWeapon;
                float weaponPower = w != null ? MathFunctions.WeaponAttackPower(w.Weapon.Length, w.Weapon.Mass) : 1;
                return weaponPower * MathFunctions.AttackPowerMultiplier(Character.MaxSterngth);
            }
        }

        public void SetVisibleParameters(float range)
        {
            VisibleRange = range;
        }

        public void Hold(MeleeWeapon weapon)
        {
            // The list has no duplicates, but Take runs on every call.
            if (!_weapons.Contains(weapon)) _weapons.Add(weapon);
            weapon.Take(this);
        }

        public Human NearestOpponent(float range)
        {
            // Opponents are alive humans whose fraction mask differs from this one's, within
            // range, and nearest first; null when there are none.
            return GetAll().OfType<Human>()
                .Where(h => h != this && h.Alive && h.Character.FractionMask != Character.FractionMask)
                .Where(h => Vector3.Distance(h.ObjTransform.position, ObjTransform.position) <= range)
                .OrderBy(h => Vector3.Distance(h.ObjTransform.position, ObjTransform.position))
                .FirstOrDefault();
        }

        /// <summary>
        /// The turn axis that faces the point: -1 left .. 1 right.
        /// </summary>
        public float TurnAxisTo(Vector3 point)
        {
            var local = ObjTransform.InverseTransformPoint(point);
            // Atan2 of x over z is the angle from forward, positive to the right; dividing by 30
            // makes 15° give 0.5, and 30° or more gives full turn.
            float angle = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
            return Mathf.Clamp(angle / 30f, -1, 1);
        }

        private void TurnTo(Vector3 point)
        {
            var dir = point - ObjTransform.position;
            // Flattened so the human does not tilt; a near-zero direction is skipped because
            // LookRotation needs a non-zero vector.
            dir.y = 0;
            if (dir.sqrMagnitude > 0.0001f) ObjTransform.rotation = Quaternion.LookRotation(dir);
        }

        internal void Swing(float powerMultiplier, float time, float endurance)
        {
            State = HumanState.Swinging;
            // Endurance is paid now, even if nobody stands in reach.
            _timer = time;
            Character.CurrentEndurence -= endurance;
            var target = NearestOpponent(Reach);
            if (target != null) TurnTo(target.ObjTransform.position);
            // This marker interaction lets Land read the multiplier when the timer ends.
            _attack = new AttackInteraction { PowerMultiplier = powerMultiplier };
            AddActiveInteraction(_attack);
        }

        private void Land()
        {
            _activeInteractions.Remove(_attack);
            State = HumanState.Standing;
            // The target is picked again here, so an opponent who left reach during the swing is
            // missed.
            var target = NearestOpponent(Reach);
            if (target == null) return;
            TurnTo(target.ObjTransform.position);
            var direction = (target.ObjTransform.position - ObjTransform.position).normalized;
            // Power is AttackPower times the multiplier, e.g. 3 × 2 = 6 for a power attack; the
            // multiplier is also passed as Extra for the block check.
            var parameters = new DamageParameters(target, AttackPower * _attack.PowerMultiplier, direction, target.ObjTransform.position, _attack.PowerMultiplier);
            target.AddActiveInteraction(new DamageInteraction(this, parameters, HeldWeapon, target));
        }

        internal void Block()
        {
            State = HumanState.Blocking;
            _timer = BlockTime;
        }

        internal void Charge()
        {
            // Repeated calls while charging must not restart the timer or take endurance again.
            if (State == HumanState.Charging) return;
            State = HumanState.Charging;
            _timer = ChargeTime;
            Character.CurrentEndurence -= 2;
        }

        public void CancelCharge()
        {
            // The 2 endurance that Charge took is not given back.
            if (State == HumanState.Charging || State == HumanState.Charged) State = HumanState.Standing;
        }

        internal void Dodge(float side)
        {
            // A dodge can cut a block short, but not an attack.
            if (State != HumanState.Standing && State != HumanState.Blocking) return;
            State = HumanState.Dodging;
            _timer = DodgeTime;
            _dodgeSide = side;
        }

        public void GoDown()
        {
            State = HumanState.Down;
            // Down has no timer, so the interrupted swing never reaches Land.
            _activeInteractions.Remove(_attack);
            // The dropped weapons stay in _weapons for StandUp.
            foreach (var w in _weapons.Where(w => w != null && w.Holder == this)) w.Drop();
        }

        /// <summary>
        /// Up again, with its own weapons that still lie in the arena.
        /// </summary>
        internal void StandUp()
        {
            State = HumanState.Standing;
            // Every weapon in the list that still exists is taken again.
            foreach (var w in _weapons.Where(w => w != null)) w.Take(this);
        }

        protected override void ApplyInteraction(Interaction interaction)
        {
            var damage = interaction as DamageInteraction;
            if (damage == null) return;
            // Removed at once, so damage interactions do not pile up on the human.
            _activeInteractions.Remove(damage);
            if (State == HumanState.Dodging || State == HumanState.Down)
            {
                return;
            }
            // A swing (1) or kick (0.5) is blocked; a power attack (2) passes.
            if (State == HumanState.Blocking && damage.Source != null && damage.Parameters.Extra <= 1)
            {
                return;
            }
            // The human applies no damage itself; OnHit handlers do.
            if (OnHit != null) OnHit(damage);
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            // Moving is null during attacks, charges and dodges, so the human cannot steer then.
            var move = Actions.Moving != null ? Actions.Moving.Move : null;
            if (move != null && State != HumanState.Down)
            {
                ObjTransform.Rotate(Vector3.up, Mathf.Clamp(move.TurnAxis, -1, 1) * TurnSpeed * dt);
                // Turning also works while blocking, but walking only while standing; a TurnAxis
                // of 0.5 turns 180° a second.
                if (State == HumanState.Standing) ObjTransform.position += ObjTransform.forward * Mathf.Clamp(move.ForwardAxis, -1, 1) * WalkSpeed * dt;
            }
            if (State == HumanState.Standing || State == HumanState.Down) return;
            // Over DodgeTime this moves the human DodgeDistance sideways.
            if (State == HumanState.Dodging) ObjTransform.position += ObjTransform.right * _dodgeSide * DodgeDistance / DodgeTime * dt;
            _timer -= dt;
            if (_timer > 0) return;
            switch (State)
            {
                case HumanState.Swinging:
                    Land();
                    break;
                case HumanState.Charging:
                    // The charge is held for ChargedHoldTime; if it is not released by then, the
                    // default case returns the human to Standing and the charge is lost.
                    State = HumanState.Charged;
                    _timer = ChargedHoldTime;
                    break;
                default:
                    State = HumanState.Standing;
                    break;
            }
        }
    }
}
