/*
 * Sets up the tutorial battle when the scene starts, but only if the current battle parameters are
 * a tutorial. It resets the frag and enemy counters and hides most of the HUD. It turns the pause
 * button into a skip button, then spawns a player and an enemy at the serialized points. Finally
 * it activates the first tutorial step, which starts the TutorialStep chain.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BattleGenerator.Tutorial
{
    /// <summary>
    /// Spawn logics for battle tutorial.
    /// </summary>
    public class TutorialSpawner : MonoBehaviour
    {
        [SerializeField] private Transform _playerSpawnPoint;
        [SerializeField] private Transform _enemieSpawnPoint;
        [SerializeField] private TutorialStep _initTutStep;
        [SerializeField] private Sprite _skipButton;

        private void Start()
        {
            // CurrentBattleParams falls back to a BattleTutorial when no battle was started, so
            // loading this scene directly also runs the tutorial.
            if (StaticBattleGenerator.CurrentBattleParams is BattleTutorial || StaticBattleGenerator.CurrentBattleParams == null)
            {
                StaticBattleGenerator.CurrentFragsCount = 0;
                StaticBattleGenerator.CurrentEnemiesCount = 0;

                // The HUD is hidden before the first step starts; later steps turn the attack
                // button, joystick and enemy bar back on as they need them.
                DisableUnnecessaryHud();

                SpawnPlayer();
                SpawnEnemy();

                _initTutStep.gameObject.SetActive(true);
            }
        }

        private void DisableUnnecessaryHud()
        {
            var initializer = FindObjectOfType<TutorialInitializer>();

            initializer.AttackButton.gameObject.SetActive(false);
            initializer.MoveJoystick.gameObject.SetActive(false);
            initializer.EnemyHpBar.SetActive(false);
            initializer.HeroHpBar.SetActive(false);
            initializer.ScoreBar.SetActive(false);

            initializer.PauseButton.GetComponent<Image>().sprite = _skipButton;

            // Destroying the EventTrigger removes the pointer handlers it carried, so the button's
            // click reaches the skip listener added next.
            Destroy(initializer.PauseButton.GetComponent<EventTrigger>());

            initializer.PauseButton.onClick.AddListener(() =>
            {
                // FindObjectOfType ignores inactive objects, and finished steps are deactivated,
                // so this skips the step currently running.
                FindObjectOfType<TutorialStep>().SkipStep();
            });
        }

        private void SpawnPlayer()
        {
            var spawnPosition = _playerSpawnPoint.position;
            var spawnRotation = _playerSpawnPoint.rotation;

            // Player and enemy wear the same cloth and weapons; they differ in constructor
            // arguments, faction mask, player control and stat caps.
            var generator = new DZ_RPG_Engine.HumanCharacter(spawnPosition, spawnRotation, 3, 1000000000, 80);
            generator.ClosedOnHuman.TryCarryObject(DZ_RPG_Engine.CarringType.Clothes, DZ_RPG_Engine.RPGObjectsAsset.Instance.GetCloth(2));
            generator.ClosedOnHuman.TryCarryObject(DZ_RPG_Engine.CarringType.RightWeapon, DZ_RPG_Engine.RPGObjectsAsset.Instance.GetWeapon(4, DZ_RPG_Engine.WeaponType.CloseCombat));
            generator.ClosedOnHuman.TryCarryObject(DZ_RPG_Engine.CarringType.LeftWeapon, DZ_RPG_Engine.RPGObjectsAsset.Instance.GetWeapon(0, DZ_RPG_Engine.WeaponType.Shield));
            // Tutorial steps and the final cutscene tell player from enemy by this flag.
            generator.ControlledByPlayer = true;
            // Different masks (1 here, 2 for the enemy) put the two characters in separate
            // factions.
            generator.FractionMask = 1;
            generator.MaxEndurence = 100;

            AdapterRPGtoTPC.SpawnerRPGObjects.Spawn(generator);
        }

        private void SpawnEnemy()
        {
            var spawnPosition = _enemieSpawnPoint.position;
            var spawnRotation = _enemieSpawnPoint.rotation;

            var generator = new DZ_RPG_Engine.HumanCharacter(spawnPosition, spawnRotation, 5, 10, 80);
            generator.ClosedOnHuman.TryCarryObject(DZ_RPG_Engine.CarringType.Clothes, DZ_RPG_Engine.RPGObjectsAsset.Instance.GetCloth(2));
            generator.ClosedOnHuman.TryCarryObject(DZ_RPG_Engine.CarringType.RightWeapon, DZ_RPG_Engine.RPGObjectsAsset.Instance.GetWeapon(4, DZ_RPG_Engine.WeaponType.CloseCombat));
            generator.ClosedOnHuman.TryCarryObject(DZ_RPG_Engine.CarringType.LeftWeapon, DZ_RPG_Engine.RPGObjectsAsset.Instance.GetWeapon(0, DZ_RPG_Engine.WeaponType.Shield));
            generator.FractionMask = 2;
            generator.MaxSterngth = 9;
            generator.MaxEndurence = 6;

            var enemy = AdapterRPGtoTPC.SpawnerRPGObjects.Spawn(generator);
            // The AI adapter stays off so the enemy only does what the steps trigger directly,
            // until TSKill turns it back on.
            enemy.ObjTransform.GetComponent<AdapterRPGtoTPC.AICharacterAdapter>().enabled = false;
        }
    }
}
