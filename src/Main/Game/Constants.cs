/*
 * Collects fixed game settings used across the program: level, stage and hint limits, special
 * stage numbers, clear counts needed to unlock content, encryption and save keys, display values
 * and the app id.
 */
namespace Main.Game
{
    /// <summary>
    /// Values marked const are copied into calling code at compile time, while static readonly
    /// values are read at run time, so changing a const needs the dependent code rebuilt.
    /// </summary>
    public class Constants
    {
        // レベル数規定値
        public const int MaxLevelNumber = 10;

        // ステージ数規定値
        public const int MaxStageNumber = 50;

        public const int StageCountOfInitialNoAds = 3;

        // ヒント所有上限数
        public static readonly int MaxHintItemCount = 999;

        // デフォルトヒント所有数
        public static readonly int DefaultHintItemCount = 10;

        // ヒント最大利用数
        public const int MaxHintUseCount = 3;

        // ライトアップレベルステージ数規定値
        public static readonly int MaxLevelNumberLuminous = 5;

        // ヒント利用可能ステージ
        public static readonly int[] HintStage = new[]
        {
			11, 23, 35, 47
		};

        // チェックポイントステージ
        public static readonly int[] CheckPointStage = new[]
        {
            9, 19, 29, 39, 49
        };

        // エリア開放に必要なクリア数
        public const int OpenAreaClearCount = 25;

        // ギフト解除ステージ数
        public const int OpenStageNumber = 3;

        // 暗号化キー
        public static readonly string EncryptionKey = @"REPLACE_WITH_32_CHAR_SECRET_KEY_";

        // 暗号化IV
        public static readonly string EncryptionIV = @"REPLACE_16CH_IV_";

        // ゲームの画面幅
        public const float ScreenWidth = 1242;

        // ゲームデータパス
        public const string GameDataPath = @"GameData";

        // サウンドの音量
        public const float SoundVolume = 1.0f;

        // ゲームエリアの拡大率
        public const float GameAreaScale = 3.0f;

        // ヒント解放のためのクリア数
        public const int OpenHintCount = 3;

        // セーブデータキー
        public const string SaveDataKey = "SaveData";

        /// <summary>
        /// Also forms part of the ad config URL built by ConfigUrlBuilder, so changing it changes
        /// where the config is fetched from.
        /// </summary>
        public const string AppId = "com.taldanor.oneline";

    }
}
