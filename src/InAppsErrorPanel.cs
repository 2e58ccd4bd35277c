/*
 * A purchase error dialog with two layouts. The two-argument SetPanel shows only an OK button. The
 * three-argument one shows a close button and a retry IAPButton bound to the failed product.
 * Titles and descriptions are passed as localization keys. OnCompletePurchased forwards a product
 * to InAppsManager and then destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
public class InAppsErrorPanel : MonoBehaviour
{
    [SerializeField] private GameObject _closeButton;
    [SerializeField] private GameObject _okeyButton;
    [SerializeField] private IAPButton _repeatButton;
    [SerializeField] private Text _errorTitleText;
    [SerializeField] private Text _errorDescriptionText;

    public void SetPanel(string errorTitle, string errorDescription)
    {

        _okeyButton.SetActive(true);
        _repeatButton.gameObject.SetActive(false);
        _closeButton.SetActive(false);
        _errorTitleText.text = XLocalization.Get(errorTitle);
        _errorDescriptionText.text = XLocalization.Get(errorDescription);
    }

    public void SetPanel(string errorTitle, string errorDescription, string productID)
    {
        _okeyButton.SetActive(false);
        _repeatButton.gameObject.SetActive(true);
        _closeButton.SetActive(true);
        _errorTitleText.text = XLocalization.Get(errorTitle);
        _errorDescriptionText.text = XLocalization.Get(errorDescription);
        // The retry button buys the same product id that failed.
        _repeatButton.productId = productID;
    }

    public void OnCompletePurchased(UnityEngine.Purchasing.Product product)
    {
        // A null product still closes the dialog but does not notify the manager.
        if (product != null)
        {
            // The manager only queues the product; it is handled in a later manager Update, after
            // this dialog is already destroyed.
            InAppsManager.Instance.OnCompletePurchased(product);

        }
        OnClose();
    }

    public void OnClose()
    {
        Destroy(this.gameObject);
    }

    void Start()
    {

    }
}
