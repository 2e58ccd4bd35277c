/*
 * Runs the in-app purchase window. On enable it rebuilds the product-id-to-gold table, closes with
 * a dialog if offline, and decides whether to show the starter-pack offer or the gold-shortfall
 * panel. The store callbacks OnCompletePurchased and OnFailPurchase only push onto static stacks
 * and move a 0.1 s deadline. After that deadline, Update pops one result per frame: it grants
 * gold, records starter packs, sends analytics or opens an error panel, then raises OnEndPurchase.
 * The static difficitGold and showDificitGoldMessage steer both the shortfall panel and whether
 * the window closes after a purchase.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;


public class InAppsManager : MonoBehaviour
{
    /// <summary>
    /// Static events raised from OnEnable and OnDisable of whichever instance is active.
    /// </summary>
    public static System.Action OnStartManager;
    /// <summary>
    /// Raised after every processed success or failure; InAppsLoadingSpinner uses it to stop
    /// spinning.
    /// </summary>
    public System.Action OnEndPurchase;
    public static System.Action OnEndManager;

    [SerializeField] private GameObject _purchaseCompletePanelPrefab;
    [SerializeField] private GameObject _errorPurchasePanelPrefab;
    [SerializeField] private GameObject _starterPacksPanel;
    [SerializeField] private GameObject _dificitGoldBuyPanel;
    [SerializeField] private Button _starterPackButton;
    /// <summary>
    /// Indexes 0–4 belong to the gold packs from 1000 up to 30000 and 5–6 to the low and medium
    /// starter packs, so at least seven sprites are needed.
    /// </summary>
    [SerializeField] private Sprite[] _sprites;
    [SerializeField] private GoldForPurchaseReward[] _goldForPurchaseRewards = new GoldForPurchaseReward[0];
    /// <summary>
    /// Rebuilt in OnEnable from _goldForPurchaseRewards; a duplicate productID there makes
    /// Dictionary.Add throw.
    /// </summary>
    private Dictionary<string, int> _goldsForProductID = new Dictionary<string, int>();
    /// <summary>
    /// Gold the player is short of; 0 means the window was opened without a shortfall.
    /// </summary>
    public static int difficitGold = 0;
    public static bool showDificitGoldMessage = false;
    /// <summary>
    /// Static, so it counts openings across windows for the whole session.
    /// </summary>
    private static int _timesInAppsOpenedPerSession = 0;

    public static InAppsManager Instance;
    [SerializeField] private string _internetErrorTitleLocKey = "internet not found";
    [SerializeField] private string _internetErrorDescriptionLocKey = "please, check you internet";
    [SerializeField] private string _purchaseErrorTitleLocKey = "purchase error title";
    [SerializeField] private string _purchaseErrorDescriptionLocKey = "purchase error description";
    /// <summary>
    /// Static stacks outlive the window, and results are handled last-in, first-out.
    /// </summary>
    private static Stack<UnityEngine.Purchasing.Product> _completedPurchases = new Stack<UnityEngine.Purchasing.Product>();
    private static Stack<FailedPurchase> _failedPurchases = new Stack<FailedPurchase>();
    /// <summary>
    /// Update does nothing until Time.unscaledTime passes this value.
    /// </summary>
    private static float _timeToChecResults = 0;

    private struct FailedPurchase
    {
        private UnityEngine.Purchasing.Product _product;
        private UnityEngine.Purchasing.PurchaseFailureReason _purchaseFailureReason;

        public FailedPurchase(Product product, PurchaseFailureReason purchaseFailureReason)
        {
            _product = product;
            _purchaseFailureReason = purchaseFailureReason;
        }

        public Product product
        {
            get
            {
                return _product;
            }
        }

        public PurchaseFailureReason purchaseFailureReason
        {
            get
            {
                return _purchaseFailureReason;
            }
        }
    }

    [System.Serializable]
    public struct GoldForPurchaseReward
    {
        [SerializeField]
        public string productID;
        [SerializeField]
        public int goldReward;
    }

    public int GetGoldByProductID(string id)
    {
        // An id missing from the table throws KeyNotFoundException.
        return _goldsForProductID[id];
    }

    public string GetProductIDByGold(int goldCount)
    {
        // Picks the entry with the smallest gold value that is at least goldCount; with 1000, 5000
        // and 10000 available and goldCount 1200, the 5000 pack wins. If none qualifies, the
        // initial placeholder key is returned.
        KeyValuePair<string, int> val = new KeyValuePair<string, int>("", 0);
        foreach (var check in _goldsForProductID)
        {
            if (check.Value >= goldCount)
            {
                // The placeholder key marks that nothing is chosen yet; because the comparison is
                // strict, ties keep the first match in dictionary order.
                if (val.Key == "")
                {
                    val = check;
                }
                else
                {
                    if (val.Value > check.Value)
                    {
                        val = check;
                    }
                }
            }
        }
        return val.Key;
    }

    void Awake()
    {
        Instance = this;
    }
    void OnEnable()
    {
        // A fresh dictionary is created on every enable, replacing the previous entries.
        _goldsForProductID = new Dictionary<string, int>();
        foreach (GoldForPurchaseReward gold in _goldForPurchaseRewards)
        {
            _goldsForProductID.Add(gold.productID, gold.goldReward);
        }

        if(OnStartManager != null)
        {
            OnStartManager();
        }
        // When offline, a dialog is shown and the whole window is destroyed before the opening is
        // counted or any offer appears.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            MessagesManager.ShowDialog(XLocalization.Get("internetErrorTitle"), XLocalization.Get("in-apps-internet-description-v2"));
            OnCloseInAppPanel();
            return;
        }

        // Only openings without a shortfall count toward the first-opening starter-pack offer.
        if(difficitGold == 0)
        {
            _timesInAppsOpenedPerSession++;
        }

        // Any recorded non-consumable purchase hides the starter-pack button; otherwise the first
        // counted opening of the session clicks it automatically.
        if (GameData.GetGameData().ComplitedNonConcumeblePurchases.Any())
        {
            _starterPackButton.gameObject.SetActive(false);
        }
        else
        {
            if (_timesInAppsOpenedPerSession == 1)
            {
                _starterPackButton.onClick.Invoke();
            }
        }

        // The shortfall panel needs both a positive shortfall and the flag, and OnDisable clears
        // the flag.
        if (difficitGold > 0 && showDificitGoldMessage)
        {
            _dificitGoldBuyPanel.SetActive(true);
        }
    }

    void Update()
    {
        // At most one result is handled per frame, and completed purchases go before failed ones.
        if (Time.unscaledTime <= _timeToChecResults)
            return;
        if (_completedPurchases.Count > 0)
        {
            OnCompletePurchasedDelayed(_completedPurchases.Pop());
            return;
        }
      
        if (_failedPurchases.Count > 0)
        {
            OnFailPurchaseDelayed(_failedPurchases.Pop());
            return;
        }
    }

    public void OnCompletePurchased(Product product)
    {
        // Each new result pushes the deadline forward, so a burst of callbacks is handled only
        // once 0.1 s passes without a new one.
        _timeToChecResults = Time.unscaledTime + 0.1f;
        _completedPurchases.Push(product);
    }
                                              
    private void OnCompletePurchasedDelayed(Product product)
    {
        if (product != null)
        {
            // A placeholder sprite is replaced by the matching _sprites entry; unknown ids keep
            // the placeholder.
            Sprite _currentSprite = new Sprite();
            int goldAmount = 0;

            switch (product.definition.id)
            {
                case ("com.lornemex.gwf.start.pack.low"):
                    {
                        // Starter packs are recorded as non-consumable and hide the offer; they
                        // add no gold here, so the reward message shows the store title instead.
                        GameData.GetGameData().AddComplitedNonConsameblePurchase(product.definition.id);
                        _starterPackButton.gameObject.SetActive(false);
                        _starterPacksPanel.SetActive(false);
                        _currentSprite = _sprites[5];
                        MediatorUnityAnalytics.SendEvent("Purchase_InApp_StarterPackLow", AnalyticEventOnBtnUp.dictionryForAnalityc);
                        break;
                    }

                case ("com.lornemex.gwf.start.pack.medium"):
                    {
                        GameData.GetGameData().AddComplitedNonConsameblePurchase(product.definition.id);
                        _starterPackButton.gameObject.SetActive(false);
                        _starterPacksPanel.SetActive(false);
                        _currentSprite = _sprites[6];
                        MediatorUnityAnalytics.SendEvent("Purchase_InApp_StarterPackMedium", AnalyticEventOnBtnUp.dictionryForAnalityc);
                        break;
                    }
                case ("com.lornemex.gwf.gold1000"):
                    {
                        // The amount comes from the gold table, not from the id text.
                        goldAmount += GetGoldByProductID(product.definition.id);
                        _currentSprite = _sprites[0];
                        // While a shortfall is set, the event name gets a "Dificit_" prefix, for
                        // example "Dificit_Purchase_InApp_gold5000".
                        MediatorUnityAnalytics.SendEvent((difficitGold > 0 ? "Dificit_" : "") + "Purchase_InApp_gold1000", AnalyticEventOnBtnUp.dictionryForAnalityc);
                        break;
                    }
                case ("com.lornemex.gwf.gold5000"):
                    {
                        goldAmount += GetGoldByProductID(product.definition.id);
                        _currentSprite = _sprites[1];
                        MediatorUnityAnalytics.SendEvent((difficitGold > 0 ? "Dificit_" : "") + "Purchase_InApp_gold5000", AnalyticEventOnBtnUp.dictionryForAnalityc);
                        break;
                    }
                case ("com.lornemex.gwf.gold10000"):
                    {
                        goldAmount += GetGoldByProductID(product.definition.id);
                        _currentSprite = _sprites[2];
                        MediatorUnityAnalytics.SendEvent((difficitGold > 0 ? "Dificit_" : "") + "Purchase_InApp_gold10000", AnalyticEventOnBtnUp.dictionryForAnalityc);
                        break;
                    }
                case ("com.lornemex.gwf.gold20000"):
                    {
                        goldAmount += GetGoldByProductID(product.definition.id);
                        _currentSprite = _sprites[3];
                        MediatorUnityAnalytics.SendEvent((difficitGold > 0 ? "Dificit_" : "") + "Purchase_InApp_gold20000", AnalyticEventOnBtnUp.dictionryForAnalityc);
                        break;
                    }
                case ("com.lornemex.gwf.gold30000"):
                    {
                        goldAmount += GetGoldByProductID(product.definition.id);
                        _currentSprite = _sprites[4];
                        MediatorUnityAnalytics.SendEvent((difficitGold > 0 ? "Dificit_" : "") + "Purchase_InApp_gold30000", AnalyticEventOnBtnUp.dictionryForAnalityc);
                        break;
                    }
                default:
                    {
                        Debug.Log("Uncorrect product.definition.id");
                        break;
                    }
         
            }
            // Game data is saved even when goldAmount is 0.
            GameData.GetGameData().CurrentGold += goldAmount;
            GameData.GetGameData().Save();
            // Gold packs show the amount; starter packs and unknown ids show the product's
            // localized title.
            if (goldAmount > 0)
            {
                MessagesManager.ShowReward(_currentSprite, goldAmount.ToString());
            }
            else
            {
                MessagesManager.ShowReward(_currentSprite, product.metadata.localizedTitle);
            }                    
            if(OnEndPurchase!=null)
            {
                OnEndPurchase();
            }

            // After a purchase made during a shortfall the whole window closes; otherwise it stays
            // open.
            if(difficitGold>0)
            {
                OnCloseInAppPanel();
            }
        }
    }

    public void OnFailPurchase(Product product, UnityEngine.Purchasing.PurchaseFailureReason purchaseFailureReason)
    {
        // Failures use the same deadline rule as successes.
        _timeToChecResults = Time.unscaledTime + 0.1f;
        _failedPurchases.Push(new FailedPurchase(product, purchaseFailureReason)); 
    }
    
    private void OnFailPurchaseDelayed(FailedPurchase failedProduct)
    {
        UnityEngine.Purchasing.Product product = failedProduct.product;
        UnityEngine.Purchasing.PurchaseFailureReason purchaseFailureReason = failedProduct.purchaseFailureReason;
        // A panel is created for every failure; for pending and user-cancelled purchases it is
        // destroyed immediately afterwards.
        GameObject errorPanelObject = Instantiate(_errorPurchasePanelPrefab, GetComponentInParent<Canvas>().transform);

        // Only PaymentDeclined offers a retry of the same product; the other handled reasons show
        // the internet-error keys with an OK button.
        switch (purchaseFailureReason)
        {
            case (UnityEngine.Purchasing.PurchaseFailureReason.PurchasingUnavailable):
                {
                    errorPanelObject.GetComponent<InAppsErrorPanel>().SetPanel(_internetErrorTitleLocKey, _internetErrorDescriptionLocKey);
                    break;
                }
            case (UnityEngine.Purchasing.PurchaseFailureReason.ExistingPurchasePending):
                {
                    errorPanelObject.GetComponent<InAppsErrorPanel>().OnClose();
                    break;
                }
            case (UnityEngine.Purchasing.PurchaseFailureReason.ProductUnavailable):
                {
                    errorPanelObject.GetComponent<InAppsErrorPanel>().SetPanel(_internetErrorTitleLocKey, _internetErrorDescriptionLocKey);
                    break;
                }
            case (UnityEngine.Purchasing.PurchaseFailureReason.SignatureInvalid):
                {
                    errorPanelObject.GetComponent<InAppsErrorPanel>().SetPanel(_internetErrorTitleLocKey, _internetErrorDescriptionLocKey);
                    break;
                }

            case (UnityEngine.Purchasing.PurchaseFailureReason.UserCancelled):
                {
                    errorPanelObject.GetComponent<InAppsErrorPanel>().OnClose();
                    break;
                }
            case (UnityEngine.Purchasing.PurchaseFailureReason.PaymentDeclined):
                {
                    errorPanelObject.GetComponent<InAppsErrorPanel>().SetPanel(_purchaseErrorTitleLocKey, _purchaseErrorDescriptionLocKey, product.definition.id);
                    break;
                }
            case (UnityEngine.Purchasing.PurchaseFailureReason.DuplicateTransaction):
                {
                    errorPanelObject.GetComponent<InAppsErrorPanel>().SetPanel(_internetErrorTitleLocKey, _internetErrorDescriptionLocKey);
                    break;
                }
            case (UnityEngine.Purchasing.PurchaseFailureReason.Unknown):
                {
                    errorPanelObject.GetComponent<InAppsErrorPanel>().SetPanel(_internetErrorTitleLocKey, _internetErrorDescriptionLocKey);
                    break;
                }
        }
        // Raised for every failure, including cancelled ones, so waiting UI such as the spinner is
        // released.
        if (OnEndPurchase != null)
        {
            OnEndPurchase();
        }
    }

    public void OnCloseInAppPanel()
    {
        MediatorUnityAnalytics.SendEvent("InApp_Window_Close", AnalyticEventOnBtnUp.dictionryForAnalityc);
        // Destroys the parent Canvas object, which takes this manager with it and triggers
        // OnDisable.
        Destroy(GetComponentInParent<Canvas>().gameObject);
    }
    void OnDisable()
    {
        // Cleared here, so the next opening shows the shortfall panel only if the flag is set
        // again.
        showDificitGoldMessage = false;
        if(OnEndManager!=null)
        {
            OnEndManager();
        }
    }
}
