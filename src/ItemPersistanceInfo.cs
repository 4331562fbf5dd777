/*
 * Serializable saved item state: the hint count, which starts at Constants.DefaultHintItemCount,
 * and purchase flags. Adding hints clips the total at Constants.MaxHintItemCount, so hints beyond
 * the cap are lost.
 */
using System;
using Main.Game;
using OneLine.DataStore;

[Serializable]
public class ItemPersistanceInfo : PersistanceInfo<ItemPersistanceInfo>
{
    // アップデートボーナスのヒント数
    public const int UpdateBonusHintCount = 3;

    public int HintItemCount = Constants.DefaultHintItemCount;

    // Nothing in this program buys these
    public bool HasRemoveAdsItem;
    public bool HasCompletePackItem;

    public void AddHintItem(int count)
    {
        HintItemCount = Math.Min(HintItemCount + count, Constants.MaxHintItemCount);
    }

    public void AddUpdateBonus()
    {
        AddHintItem(UpdateBonusHintCount);
    }
}
