/*
 * Scene references to HUD controls that the tutorial spawner and steps look up and toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialInitializer : MonoBehaviour
{
    public Button AttackButton;
    public GameObject MoveJoystick;

    public GameObject HeroHpBar;
    public GameObject EnemyHpBar;
    public GameObject ScoreBar;

    public Button PauseButton;
}
