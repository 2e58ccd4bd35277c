/*
 * Each frame, Update zeroes the Human's movement axes and then picks one course: steer toward the
 * nearest opponent in VisibleRange, or toward the world origin when none is found, or react and
 * attack once within reach. The reaction to a target's swing is rolled once per swing, tracked by
 * _answeredSwing. Attacks are gated by _cooldown, which counts down only on frames that get past
 * the early exits. A pending AttackToForward takes the whole frame.
 */
using TPC_Controller.DZInteractiveObject;
using UnityEngine;

namespace AdapterRPGtoTPC
{
    /// <summary>
    /// While enabled, drives its Human: turns to the nearest living opponent in sight, walks into
    /// reach and attacks with a cooldown, using the abilities of AILevelMask (block 1, dodge 2,
    /// power attack 4, kick 8) against its target's swings.
    /// </summary>
    public class AICharacterAdapter : MonoBehaviour
    {
        /// <summary>
        /// With nobody in sight, walk to the arena's centre.
        /// </summary>
        public bool IsCharacterTargetsCenter;

        private Human _human;
        private float _cooldown;
        private bool _answeredSwing;

        private void Awake()
        {
            _human = GetComponent<Human>();
            // Each fighter draws its own first delay between 0.5 and 1.5 seconds, so fighters
            // spawned together do not all swing on the same frame.
            _cooldown = Random.Range(0.5f, 1.5f);
        }

        private void OnDisable()
        {
            // Update sets the axes only while enabled, so they are cleared here; otherwise the
            // Human would keep its last turn and walk values.
            if (_human.Actions.Moving != null)
            {
                _human.Actions.Moving.Move.TurnAxis = 0;
                _human.Actions.Moving.Move.ForwardAxis = 0;
            }
        }

        private bool Can(int ability)
        {
            // Bit test against the character's mask; with mask 5 (block and power attack), Can(4)
            // is true and Can(2) gives 5 & 2 = 0, false.
            return (_human.Character.AILevelMask & ability) != 0;
        }

        private void Update()
        {
            var attacks = _human.Actions.Attacks;
            if (attacks.AttackToForward != null)
            {
                attacks.AttackToForward.StartAction(null);
                return;
            }
            if (_human.Actions.Moving == null || !_human.Alive) return;
            var move = _human.Actions.Moving.Move;
            // The axes start each frame at zero, so any branch that returns without setting them
            // leaves the Human standing.
            move.TurnAxis = 0;
            move.ForwardAxis = 0;
            _cooldown -= Time.deltaTime;

            var target = _human.NearestOpponent(_human.VisibleRange);
            if (target == null)
            {
                // The 1.5 unit radius stops the fighter once it is near the origin instead of
                // turning around it.
                if (IsCharacterTargetsCenter && _human.ObjTransform.position.magnitude > 1.5f)
                {
                    move.TurnAxis = _human.TurnAxisTo(Vector3.zero);
                    move.ForwardAxis = 1;
                }
                return;
            }

            move.TurnAxis = _human.TurnAxisTo(target.ObjTransform.position);
            // It closes in to 90% of reach, so with Reach 2 it walks until within 1.8.
            if (Vector3.Distance(target.ObjTransform.position, _human.ObjTransform.position) > _human.Reach * 0.9f)
            {
                move.ForwardAxis = 1;
                return;
            }

            bool targetSwings = target.State == HumanState.Swinging;
            // With both abilities, the block has a 30% chance, a dodge 30% of the remaining 70%
            // (21% overall), and about 49% of swings get no reaction.
            if (targetSwings && !_answeredSwing)
            {
                _answeredSwing = true;
                if (Can(1) && attacks.BlockStart != null && Random.value < 0.3f)
                {
                    attacks.BlockStart.StartAction(null);
                    return;
                }
                if (Can(2) && Random.value < 0.3f)
                {
                    if (Random.value < 0.5f) move.DodgeToLeft(); else move.DodgeToRight();
                    return;
                }
            }
            // The flag stays set while the same swing lasts and clears once the target stops
            // swinging, letting the next swing be answered.
            _answeredSwing &= targetSwings;

            if (_cooldown > 0) return;
            // The new delay of 1.2 to 2.2 seconds is drawn even if no attack action turns out to
            // be available.
            _cooldown = Random.Range(1.2f, 2.2f);
            // Power attack is tried first at 25%, then kick at 30%, and otherwise a plain attack.
            if (Can(4) && attacks.StartPrepering != null && Random.value < 0.25f)
            {
                attacks.StartPrepering.StartAction(null);
            }
            else if (Can(8) && attacks.Kick != null && Random.value < 0.3f)
            {
                attacks.Kick.StartAction(null);
            }
            else if (attacks.AnyAttack != null)
            {
                attacks.AnyAttack.StartAction(null);
            }
        }
    }
}
