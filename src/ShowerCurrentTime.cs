/*
 * Shows the survival spawn system's CurrentTime as minutes and seconds; for example, 125.7 becomes
 * 02:05.
 */
using UnityEngine;
using UnityEngine.UI;
using BattleGenerator;

public class ShowerCurrentTime : MonoBehaviour
{
    private Text _text;
    private SurvivalSpawnSystem _spawnSystem;
    private void Awake()
    {
        // Found in Awake so the reference is set before any Update reads it.
        _spawnSystem = FindObjectOfType<SurvivalSpawnSystem>();
    }

    private void Start()
    {
        _text = GetComponent<Text>();
    }
    
    void Update()
    {
        _text.text = string.Format("{0:00}:{1:00}", (int)_spawnSystem.CurrentTime / 60, (int)_spawnSystem.CurrentTime % 60);
    }
}
