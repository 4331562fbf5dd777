/*
 * Records the current bundle version in persistent history. When a device that already has history
 * sees a new version, it also grants an update bonus and shows a thanks dialog.
 */
using static Main.Game.SceneData;

public static class UpdateInfoManager
{
    #region Method

    public static void Execute()
    {
        var api = ApplicationPersistanceInfo.Instance;

        // アップデート履歴が存在しない
        if(api.UpdateInfoHistory.Count == 0)
        {
            // First run with empty history only records the version, so fresh installs get no
            // update bonus.
            AddCurrentVersionToHistory();
            return;
        }

        // 現在のバージョンがアップデート履歴に含まれている
        if(api.HasUpdateHistory(OneLine.Version.BundleVersion))
        {
            return;
        }

        AddCurrentVersionToHistory();
        AddUpdateBonus();
        DialogManager.ShowUpdateThanksDialog();
    }

    private static void AddCurrentVersionToHistory()
    {
        ApplicationPersistanceInfo.Instance.AddUpdateHitory(OneLine.Version.BundleVersion);
        ApplicationPersistanceInfo.Instance.Save(prettyPrint:false);
    }

    private static void AddUpdateBonus()
    {
        ItemPersistanceInfo.Instance.AddUpdateBonus();
        ItemPersistanceInfo.Instance.Save(prettyPrint:false);
    }

    #endregion Method
}
