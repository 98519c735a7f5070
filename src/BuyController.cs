/*
 * Starts in-app purchases through the Android billing wrapper and sends the results to a single
 * stored callback. Start loads billing and registers this controller with the receiver. Buy
 * records the product, count and callback, publishes the id and starts the purchase. BuyProduct
 * forwards a result, and OnDestroy stops billing and clears the receiver's fields.
 */
using UnityEngine;

[RequireComponent(typeof(StoreKitEventListener))]
public class BuyController : MonoBehaviour
{
    #region DELEGATES

    public delegate void OnBuyEvent(string id, int count, bool success);

    #endregion DELEGATES

    #region PRIVATE VARS

    /// <summary>
    /// Only the latest callback is kept, so a second Buy before a result arrives replaces the
    /// first.
    /// </summary>
    private OnBuyEvent OnBuy;
    private string product_id = string.Empty;
    private int state;
    private float timer;
    private int count;

    #endregion PRIVATE VARS

    #region MONOBEHAVIOR

    private void Start()
    {
        AndroidPurchases2.Load();
        UnityGameObjectReceiverIAB2.purchaseController = this;
    }

    #endregion MONOBEHAVIOR

    public void BuyProduct(string product_id_, int count_, bool success)
    {
        if (OnBuy != null)
            OnBuy(product_id_, count_, success);
    }

    public void Buy(string product_id_, int count_, OnBuyEvent buyEvent)
    {
        Debug.Log("OnBuy ID: " + product_id_ + " Count: " + count_);
        OnBuy = buyEvent;
        product_id = product_id_;
        count = count_;
        string id = product_id;
        UnityGameObjectReceiverIAB2.productId = id;
        AndroidPurchases2.PurchaseItem(id);
    }

    private void Update()
    {
        // Two seconds after state becomes 1, a random outcome is reported: Range(0, 100) yields 0
        // to 99, so 79 of 100 values count as success.
        if (state == 1 && Time.time - timer > 2)
        {
            state = 0;
            OnBuy(product_id, count, Random.Range(0, 100) > 20);
        }
    }

    private void OnDestroy()
    {
        AndroidPurchases2.StopInAppBilling();
        UnityGameObjectReceiverIAB2.purchaseController = null;
        UnityGameObjectReceiverIAB2.productId = string.Empty;
    }
}
