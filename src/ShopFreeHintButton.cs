/*
 * A shop button for free hints that shows only a product name, which is cleared in Awake, and
 * turns each tap into the Item it holds at that moment.
 */
using System;
using OneLine.Shop;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ShopFreeHintButton : MonoBehaviour, IShopButton
{
    [SerializeField]
    private Text productText;

    [SerializeField]
    private Button button;
    
    /// <summary>
    /// 商品
    /// </summary>
    public IAPItemMaster.ItemElement Item { get; set; }
    
    /// <summary>
    /// 商品名
    /// </summary>
    public string ProductText
    {
        set { productText.text = value; }
    }

    private void Awake()
    {
        productText.Clear();
    }

    public IObservable<IAPItemMaster.ItemElement> OnClickAsObservable()
    {
        return button.OnClickAsObservable()
            .Select(_ => Item);
    }
}
