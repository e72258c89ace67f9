/*
 * Shows one coin pack for sale: setting id fetches the purchase item from UnityIAP and passes
 * UpdateDesc as the callback, and UpdateDesc fills the coin image, name text and buy button price
 * once the item's data has been retrieved.
 */
using UnityEngine;
using System;
using KGui;
using Plugins.Purchase;

public class BuyCoinItem : KUITexture
{
    //Renderer
    public Renderer rendererCoin;
    //TextMesh
    public TextMesh textCoin;
    public BuyButton buyButton;

    PurchaseItem item;

    public string id
    {
        get { return item.id; }
        set
        {
            item = UnityIAP.RetrieveItem(value, UpdateDesc);
            if (item.dataRetrieved)
            {
                UpdateDesc();
            }
        }
    }

    public int coinValue
    {
        get { if (item.dataRetrieved) return item.coinValue;  else return 0; }
    }

    void UpdateDesc()
    {
        int index = Array.IndexOf(ProductKeys.PackageSet, item.id);
        // Ids outside ProductKeys.PackageSet are skipped, and this == null catches a destroyed
        // Unity object when the callback arrives late.
        if (index == -1 || this == null) return;

        if (Mathf.Approximately(transform.localScale.x, 0) || Mathf.Approximately(transform.localScale.y, 0) || Mathf.Approximately(transform.localScale.z, 0)) return;

        // The material uses the one-based position in PackageSet, so index 0 loads coin_1.
        Material materialCoin = ResourcesManager.Load<Material>(string.Format("Materials/MoreCoin/{0}", "coin_" + (index + 1)));
        Material materialNumBg = ResourcesManager.Load<Material>(string.Format("Materials/MoreCoin/{0}", "coin_number_bg"));
        rendererCoin.material = materialCoin;

        textCoin.text = item.displayName;

        textCoin.transform.parent.renderer.material = materialNumBg;

        buyButton.dollar = item.dollar;
        buyButton.dollarSign = item.dollarSign;
        buyButton.canBuy = true;
    }
}
