using KGui;
using UnityEngine;

/// <summary>
/// Buy button of a coin package: shows the store's price and can be bought once the package's
/// data has arrived.
/// </summary>
public class BuyButton : KUIButton
{
    [SerializeField] private TextMesh textPrice;

    private string _dollar = "";
    private string _dollarSign = "";

    public bool canBuy = false;

    public string dollar
    {
        get
        {
            return _dollar;
        }
        set
        {
            _dollar = value;
            ShowPrice();
        }
    }

    public string dollarSign
    {
        get
        {
            return _dollarSign;
        }
        set
        {
            _dollarSign = value;
            ShowPrice();
        }
    }

    private void ShowPrice()
    {
        if (this.textPrice != null)
        {
            this.textPrice.text = this.dollarSign + this.dollar;
        }
    }
}
