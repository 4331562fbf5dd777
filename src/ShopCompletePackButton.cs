/*
 * A shop button for a pack product. Callers fill its name, price and two description lines through
 * write-only properties and set Item. Subscribers to OnClickAsObservable receive that Item on each
 * tap. All texts are cleared in Awake, so nothing stale shows before they are set.
 */
using System;
using OneLine.Shop;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable CheckNamespace
[RequireComponent(typeof(Button))]
public class ShopCompletePackButton : MonoBehaviour,IShopButton
{
    [SerializeField]
    private Text productText;
    [SerializeField]
    private Text priceText;
    [SerializeField]
    private Text descriptionText1;
    [SerializeField]
    private Text descriptionText2;

    /// <summary>
    /// Clicks are read from this serialized field, so it must be assigned in the inspector.
    /// </summary>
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
    
    public string Description1Text
    {
        set { descriptionText1.text = value; }
    }


    public string Description2Text
    {
        set { descriptionText2.text = value; }
    }

    private void Awake()
    {
        priceText.Clear();
        productText.Clear();
        descriptionText1.Clear();
        descriptionText2.Clear();
    }
    
    public IObservable<IAPItemMaster.ItemElement> OnClickAsObservable()
    {
        // Item is read at click time, so assigning Item later changes what subscribers receive.
        return button.OnClickAsObservable()
            .Select(_ => Item);
    }
}
