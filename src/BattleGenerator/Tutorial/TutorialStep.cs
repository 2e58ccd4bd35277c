using UnityEngine;

namespace BattleGenerator.Tutorial
{
    /// <summary>
    /// Base for chained steps: each is a GameObject, activating one starts it, and completing one
    /// turns on _nextStep.
    /// </summary>
    public class TutorialStep : MonoBehaviour
    {
        [SerializeField] private TutorialStep _nextStep;
        [SerializeField] private TutorialStep _skipToStep;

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

            // Deactivation stops Update, so OnStepUpdate halts with the step.
            gameObject.SetActive(false);

            if (_nextStep != null)
            {
                _nextStep.gameObject.SetActive(true);
            }
        }

        public void SkipStep()
        {
            OnStepFinished();

            // With no _skipToStep the step stays active, though OnStepFinished has already run.
            if (_skipToStep != null)
            {
                gameObject.SetActive(false);
                _skipToStep.gameObject.SetActive(true);
            }
        }
    }
}
