/*
 * Turns the on-screen joystick and attack button into the player Human's actions. Each frame
 * Update steers toward the joystick direction and counts how long the button is held. Holding past
 * the threshold starts a charge. On release, a finished charge becomes the power attack; otherwise
 * any charge is cancelled and a normal swing follows if one is possible. TPCStaticActionListner
 * routes the HUD button to the controller on the human stored in TPCHuman.
 */
using TPC_Controller.DZInteractiveObject;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace TPC_Controller
{
    /// <summary>
    /// The player's controls: the joystick walks, the camera looking along +z; a short press of
    /// the attack button swings, a held one charges the power attack that its release lets go.
    /// </summary>
    public class TPCController : MonoBehaviour
    {
        /// <summary>
        /// A press held longer than this many seconds starts charging.
        /// </summary>
        private const float _holdTime = 0.2f;

        private Human _human;
        private bool _pressed;
        private float _pressTime;

        private void Awake()
        {
            _human = GetComponent<Human>();
        }

        public void AttackDown()
        {
            _pressed = true;
            _pressTime = 0;
        }

        public void AttackUp()
        {
            // A release with no press recorded is ignored.
            if (!_pressed) return;
            _pressed = false;
            var attacks = _human.Actions.Attacks;
            if (attacks.AttackToForward != null)
            {
                attacks.AttackToForward.StartAction(null);
                return;
            }
            // A charge that is still running, or one that expired, is dropped first; Standing lets
            // the normal swing go right away if there is endurance for it.
            _human.CancelCharge();
            if (attacks.AnyAttack != null) attacks.AnyAttack.StartAction(null);
        }

        private void Update()
        {
            var moving = _human.Actions.Moving;
            if (moving != null)
            {
                // Both axes are read in world space, so pushing up always means +z, whichever way
                // the human faces.
                var direction = new Vector3(CrossPlatformInputManager.GetAxis("Horizontal"), 0, CrossPlatformInputManager.GetAxis("Vertical"));
                bool walking = direction.magnitude > 0.1f;
                moving.Move.TurnAxis = walking ? _human.TurnAxisTo(_human.ObjTransform.position + direction) : 0;
                // The human walks forward while it turns, at speed capped at 1.
                moving.Move.ForwardAxis = walking ? Mathf.Min(1, direction.magnitude) : 0;
            }

            if (_pressed)
            {
                // Counted in real time, so the hold is measured even when the game is slowed.
                _pressTime += Time.unscaledDeltaTime;
                if (_pressTime > _holdTime && _human.Actions.Attacks.StartPrepering != null)
                {
                    // Called every frame after the threshold; once the human is Charged,
                    // StartPrepering is null and the calls stop.
                    _human.Actions.Attacks.StartPrepering.StartAction(null);
                }
            }
        }
    }

    /// <summary>
    /// The player's Human, and the entry points that the HUD's attack button calls.
    /// </summary>
    public class TPCStaticActionListner : MonoBehaviour
    {
        public static Human TPCHuman;

        private static TPCController Controller
        {
            // Looked up on every call; null while no player human is set.
            get { return TPCHuman != null ? TPCHuman.GetComponent<TPCController>() : null; }
        }

        public void OnAttackDown()
        {
            if (Controller != null) Controller.AttackDown();
        }

        public void OnAttackUp()
        {
            if (Controller != null) Controller.AttackUp();
        }
    }
}
