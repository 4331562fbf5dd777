/*
 * The contract of a shop button: an item it holds, and a stream of items on click.
 */
using System;

namespace OneLine.Shop
{
    public interface IShopButton
    {
        IAPItemMaster.ItemElement Item { get; set; }

        IObservable<IAPItemMaster.ItemElement> OnClickAsObservable();
    }
}
