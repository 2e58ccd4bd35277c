/*
 * When the panel is enabled, it picks the smallest gold pack that still covers the shortfall in
 * InAppsManager.difficitGold. It writes a localized description with that shortfall, the pack's
 * gold and its store price, and binds the panel's IAPButton to that product. OnEnable runs before
 * Start, so the product is chosen before the click listener exists. Clicking the button only sends
 * an analytics event named after the chosen pack. Both the id lookup and the gold amount depend on
 * InAppsManager having built its product-to-gold table first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
public class BuyDificitGoldPanel : MonoBehaviour
{
    [SerializeField] private Text _description;
    [SerializeField] private Button _buyBtn;

    private string idProduct;

    void Start()
    {
        InvokeRepeating("CheckUpdateProduct", 0.1f, 0.1f);
        _buyBtn.onClick.AddListener(OnClick);
    }

    private void OnEnable()
    {
        // The product is chosen again on every enable, so a new shortfall can select a different
        // pack.
        idProduct = InAppsManager.Instance.GetProductIDByGold(InAppsManager.difficitGold);

        InitDescription();
    }

    void Update()
    {

    }

    private void CheckUpdateProduct()
    {

    }

    private void InitDescription()
    {
        // Placeholders are replaced one after another in the same text; for example, a shortfall
        // of 750 turns "<dificit>" into "750".
        _description.text = XLocalization.Get("dificitGoldDescription");
        _description.text = _description.text.Replace("<dificit>", "" + InAppsManager.difficitGold);

        Product product = IAPButton.IAPButtonStoreManager.Instance.GetProduct(idProduct);
        // The gold amount comes from the manager's table, while the price comes from the store
        // metadata for the same id.
        _description.text = _description.text.Replace("<gold>", "" + InAppsManager.Instance.GetGoldByProductID(idProduct));
        _description.text = _description.text.Replace("<price>", "" + product.metadata.localizedPriceString);

        IAPButton iapButton = _buyBtn.GetComponent<IAPButton>();
        iapButton.productId = idProduct;

        // Turning the component off and on makes its Unity disable and enable handlers run again,
        // now with the new productId.
        iapButton.enabled = false;
        iapButton.enabled = true;

        // Other IAPButtons found in the scene that are bound to the same product are disabled, so
        // only this panel's button stays active for it.
        foreach (IAPButton b in FindObjectsOfType<IAPButton>())
        {
            if (b.productId == iapButton.productId && b != iapButton)
            {
                b.enabled = false;
            }
        }
    }

    private void OnClick()
    {
        // Only the five gold packs send an event; any other id sends nothing.
        switch (idProduct)
        {
            case ("com.lornemex.gwf.gold1000"):
                {
                    MediatorUnityAnalytics.SendEvent("Dificit_Click_InApp_gold1000", AnalyticEventOnBtnUp.dictionryForAnalityc);
                    break;
                }
            case ("com.lornemex.gwf.gold5000"):
                {
                    MediatorUnityAnalytics.SendEvent("Dificit_Click_InApp_gold5000", AnalyticEventOnBtnUp.dictionryForAnalityc);
                    break;
                }
            case ("com.lornemex.gwf.gold10000"):
                {
                    MediatorUnityAnalytics.SendEvent("Dificit_Click_InApp_gold10000", AnalyticEventOnBtnUp.dictionryForAnalityc);
                    break;
                }
            case ("com.lornemex.gwf.gold20000"):
                {
                    MediatorUnityAnalytics.SendEvent("Dificit_Click_InApp_gold20000", AnalyticEventOnBtnUp.dictionryForAnalityc);
                    break;
                }
            case ("com.lornemex.gwf.gold30000"):
                {
                    MediatorUnityAnalytics.SendEvent("Dificit_Click_InApp_gold30000", AnalyticEventOnBtnUp.dictionryForAnalityc);
                    break;
                }
        }
    }
}
