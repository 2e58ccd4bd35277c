using System.Collections.Generic;
using UnityEngine;

namespace GladiatorMainMenu
{
    /// <summary>
    /// Opens the menu's windows, reopens the last one on coming back, and pays the starter pack's
    /// daily rewards that fell due. Each window prefab is its own canvas over the menu, so that
    /// its close button (DestroyRootBtn) or the shop's (InAppsManager) removes just the window.
    /// </summary>
    public class MainMenuManager : MonoBehaviour
    {
        public static MainMenuManager Inst;

        /// <summary>
        /// Window prefabs to reopen, the last opened on top.
        /// </summary>
        public static readonly Stack<RectTransform> WindowPrefubsStack = new Stack<RectTransform>();

        [SerializeField] private Sprite _rewardSprite;

        private void Awake()
        {
            Inst = this;
        }

        private void Start()
        {
            if (WindowPrefubsStack.Count > 0)
            {
                Instantiate(WindowPrefubsStack.Peek());
            }

            var rewards = GameData.GetGameData().TryExecuteRewardsOnCurrentDate();
            if (rewards.Length > 0)
            {
                GameData.GetGameData().Save();
            }
            foreach (var reward in rewards)
            {
                MessagesManager.ShowReward(_rewardSprite, reward.Gold.ToString());
            }
        }

        public void ShowWindow(RectTransform windowPrefab)
        {
            WindowPrefubsStack.Push(windowPrefab);
            Instantiate(windowPrefab);
        }
    }
}
