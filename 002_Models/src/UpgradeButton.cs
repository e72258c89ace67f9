/*
 * An upgrade button that shows a coin value as text and tints the coin icon and text to match the
 * button's status.
 */
using KGui;
using UnityEngine;

public class UpgradeButton : KUIButton
{
    [SerializeField] private TextMesh textCoin;
    [SerializeField] private Renderer rendererCoin;

    private int _stage = 0;

    /// <summary>
    /// The value lives only in the text, and text that does not parse reads as 0.
    /// </summary>
    public int coin
    {
        get
        {
            int r = 0;
            int.TryParse(this.textCoin.text, out r);
            return r;
        }
        set
        {
            this.textCoin.text = value.ToString();
        }
    }

    public override KUIButton.Status currentStatus
    {
        set
        {
            base.currentStatus = value;
            // Reads back the stored status rather than value, because the base setter ignores
            // changes while the button is invisible. Setting Normal on a hidden button therefore
            // leaves the coin hidden.
            switch (currentStatus)
            {
                case Status.Disabled:
                    this.rendererCoin.enabled = true;
                    this.rendererCoin.material.color = Color.gray;
                    this.textCoin.renderer.enabled = true;
                    this.textCoin.color = Color.gray;
                    break;

                case Status.Hidden:
                    this.rendererCoin.enabled = false;
                    this.textCoin.renderer.enabled = false;
                    break;

                default:
                    this.rendererCoin.enabled = true;
                    this.rendererCoin.material.color = Color.white;
                    this.textCoin.renderer.enabled = true;
                    this.textCoin.color = Color.white;
                    break;
            }
        }
    }
}
