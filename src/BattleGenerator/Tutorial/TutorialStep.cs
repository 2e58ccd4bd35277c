/*
 * Base for tutorial steps that are chained through inactive GameObjects. Activating a step's
 * object runs OnStepStart once, then OnStepUpdate every frame with scaled delta time.
 * StepCompleted runs OnStepFinished, deactivates the step and activates _nextStep. SkipStep does
 * the same but jumps to _skipToStep. Subclasses override the three hooks.
 */
using UnityEngine;

namespace BattleGenerator.Tutorial
{
    public class TutorialStep : MonoBehaviour
    {
        [SerializeField] private TutorialStep _nextStep;
        [SerializeField] private TutorialStep _skipToStep;

        /// <summary>
        /// Unity calls Start only once per component, so reactivating a finished step would not
        /// rerun OnStepStart.
        /// </summary>
        private void Start()
        {
            OnStepStart();
        }

        private void Update()
        {
            OnStepUpdate(Time.deltaTime);
        }

        protected virtual void OnStepStart() { }
        protected virtual void OnStepUpdate(float deltaTime) { }
        protected virtual void OnStepFinished() { }

        protected void StepCompleted()
        {
            OnStepFinished();

            // Deactivating stops Update, so OnStepUpdate no longer runs for this step.
            gameObject.SetActive(false);

            if (_nextStep != null)
            {
                _nextStep.gameObject.SetActive(true);
            }
        }

        public void SkipStep()
        {
            OnStepFinished();

            // The step stops either way; with no _skipToStep no other step starts.
            gameObject.SetActive(false);
            if (_skipToStep != null)
            {
                _skipToStep.gameObject.SetActive(true);
            }
        }
    }
}
