/*
 * Holds the serializable entry for an in-app item, which carries its store product id.
 */
using System;

namespace OneLine.Shop
{
    /// <summary>
    /// 課金アイテム
    /// </summary>
    public class IAPItemMaster
    {
        [Serializable]
        public class ItemElement
        {
            public string ProductId;
        }
    }
}
