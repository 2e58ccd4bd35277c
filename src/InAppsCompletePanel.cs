/*
 * A card that shows an item's sprite and text, with an extra ad-reward label when ad is true.
 * While the card is enabled, CurrentGoldShower.Frozen is set, and it is cleared on disable.
 * Closing only deactivates the card, so the same instance can be shown again.
 */
using UnityEngine;
using UnityEngine.UI;
public class InAppsCompletePanel : MonoBehaviour
{
    [SerializeField] private Button _checkButton;
    [SerializeField] private Image _inAppImage;
    [SerializeField] private Text _inAppText;
    [SerializeField] private GameObject _adRewardText;

    public Button CheckButton
    {
        get
        {
            return _checkButton;
        }
    }
    void Awake()
    {
        if (_checkButton == null)
        {
            // If no button was assigned, it falls back to the first Button found on this object or
            // its children.
            _checkButton = GetComponentInChildren<Button>();
        }
    }

    void OnEnable()
    {
        CurrentGoldShower.Frozen = true;
    }

    void OnDisable()
    {
        CurrentGoldShower.Frozen = false;
    }

    public void ShowInAppCard(Sprite sprite, string text, bool ad = false)
    {
        _inAppImage.sprite = sprite;
        _inAppText.text = text;
        _adRewardText.SetActive(ad);
    }

    public void CloseCard()
    {
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        
    }
}
