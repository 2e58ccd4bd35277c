/*
 * Closes or opens the pause panel through the scene's GameEndController.
 */
#region

using UnityEngine;

#endregion

public class GamePauseBackBtn : MonoBehaviour
{
    public void Back()
    {
        FindObjectOfType<GameEndController>().TogglePause();
    }
}
