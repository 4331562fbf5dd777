/*
 * A shop button for hint packs that shows a name, a price, a hint count and a badge image. Callers
 * fill these through write-only properties and set Item, and OnClickAsObservable turns each tap
 * into the Item held at click time.
 */
using System;
using OneLine.Shop;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable CheckNamespace
[RequireComponent(typeof(Button))]
public class ShopHintItemButton : MonoBehaviour, IShopButton
{
    [SerializeField]
    private Text productText;
    [SerializeField]
    private Text priceText;

    [SerializeField]
    private Text hintCount;

    [SerializeField]
    private Image batch;

    [SerializeField]
    private Button button;

    /// <summary>
    /// 商品
    /// </summary>
    public IAPItemMaster.ItemElement Item { get; set; }

    /// <summary>
    /// 価格
    /// </summary>
    public string PriceText
    {
        set { priceText.text = value; }
    }

    /// <summary>
    /// 商品名
    /// </summary>
    public string ProductText
    {
        set { productText.text = value; }
    }

    public int HintCount
    {
        // Shown as plain decimal text, so 5 is shown as "5".
        set { hintCount.text = value.ToString(); }
    }

    public bool IsBatchVisible
    {
        set
        {
            batch.SetActive(value);
        }
    }

    private void Awake()
    {
        productText.Clear();
        priceText.Clear();
        hintCount.Clear();

        // The badge starts hidden and appears only when a caller sets IsBatchVisible to true.
        IsBatchVisible = false;
    }

    public IObservable<IAPItemMaster.ItemElement> OnClickAsObservable()
    {
        return button.OnClickAsObservable()
            .Select(_ => Item);
    }
}
