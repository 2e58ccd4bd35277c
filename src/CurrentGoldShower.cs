using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Writes the current gold into its Text every frame, unless frozen (while a reward card shows).
/// </summary>
public class CurrentGoldShower : MonoBehaviour
{
    public static bool Frozen;

    private void Update()
    {
        if (!Frozen)
        {
            GetComponent<Text>().text = GameData.GetGameData().CurrentGold.ToString();
        }
    }
}
