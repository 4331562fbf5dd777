/*
 * Holds the scene's current world, area and stage, the references set in the inspector, and the
 * stage flow. Start sets the volume, runs UpdateInfoManager and loads the first stage, and Next
 * moves on and reloads. StartStage loads the stage JSON from Resources, switches to the Game state
 * with logging, starts the world's BGM and asks GameRootController for the next game. Other code
 * reads all of this through static properties that go through Instance.
 */
using System.Linq;
using Belravio;
using Main.Common;
using Main.Data;
using UnityEngine;

namespace Main.Game
{
    /// <summary>
    /// The scene's shared data: the stage being played, the shared references, and the start of a stage.
    /// </summary>
    public class SceneData : Singleton<SceneData>
    {
        public enum GameState
        {
            None,
            Home,
            Recommend,
            LevelSelect,
            StageSelect,
            Game,
            Shop,
            Result,
        }

        /// <summary>
        /// These are zero-based indices of the stage in play, and Next changes only stageNumber.
        /// </summary>
        [SerializeField] private int worldNumber;
        [SerializeField] private int areaNumber;
        [SerializeField] private int stageNumber;
        [SerializeField] private ColorData colorData = new ColorData();
        [SerializeField] private DialogManager dialogManager;
        [SerializeField] private GameRootController gameRootController;
        [SerializeField] private GameObject shield;
        [SerializeField] private GameObject pointEffectPrefab;

        private StageInfo stageInfo;
        private GameState gameState;

        public int WorldNumber { get { return worldNumber; } }

        // As GAWrapper's labels: area + 1, and + 10 in world 1
        public int LogLevelNumber { get { return areaNumber + 1 + (worldNumber == 1 ? Constants.MaxLevelNumber : 0); } }

        /// <summary>
        /// Logs count stages from one, so stage 0 is logged as 1.
        /// </summary>
        public int LogStageNumber { get { return stageNumber + 1; } }

        public static int AreaNumber { get { return Instance.areaNumber; } }

        public static int StageNumber { get { return Instance.stageNumber; } }

        public static StageInfo StageInfo { get { return Instance.stageInfo; } }

        public static ColorData ColorData { get { return Instance.colorData; } }

        public static DialogManager DialogManager { get { return Instance.dialogManager; } }

        public static GameRootController GameRootController { get { return Instance.gameRootController; } }

        public static bool IsFirstStageOfAll
        {
            get { return Instance.worldNumber == 0 && AreaNumber == 0 && StageNumber == 0; }
        }

        /// <summary>
        /// This is true whenever the loaded stage has at least one Twice line, whichever stage that
        /// is.
        /// </summary>
        public static bool IsFirstStageOfMultiLine { get { return HasLine(LineInfo.Type.Twice); } }

        public static bool IsFirstStageOfOneWay { get { return HasLine(LineInfo.Type.OneWay); } }

        static bool HasLine(LineInfo.Type type)
        {
            // It reads the static StageInfo, so a stage must already be loaded; before StartStage
            // runs, stageInfo is null.
            return StageInfo.lines.Any(line => line.type == type);
        }

        public static void ShowShield()
        {
            Instance.shield.SetActive(true);
        }

        public static void HideShield()
        {
            Instance.shield.SetActive(false);
        }

        public static void ChangeGameState(GameState state)
        {
            Instance.gameState = state;
            // Every call is logged through GAWrapper, even when the state does not change.
            GAWrapper.LogState(state);
        }

        public static GameObject PointEffect()
        {
            // Each call creates a new copy of the prefab with no parent, so the caller has to
            // place it.
            return Instantiate(Instance.pointEffectPrefab);
        }

        private void Start()
        {
            // Turning sound off sets the volume to 0 rather than stopping playback.
            SoundManager.Instance.SetVolume(ApplicationPersistanceInfo.Instance.SoundEnable ? Constants.SoundVolume : 0);
            UpdateInfoManager.Execute();
            StartStage();
        }

        /// <summary>
        /// To the next stage: the area starts over at stage 0 where no data ships for the next one.
        /// </summary>
        public void Next()
        {
            // It checks for the next stage's asset first. If stage 4 is the last one shipped in
            // the area, the load of stage 5 gives null and play wraps to stage 0; world and area
            // never change here.
            stageNumber = LoadStage(worldNumber, areaNumber, stageNumber + 1) != null ? stageNumber + 1 : 0;
            StartStage();
        }

        void StartStage()
        {
            stageInfo = LoadStage(worldNumber, areaNumber, stageNumber);
            ChangeGameState(GameState.Game);
            SoundManager.Instance.PlayBGM(SoundManager.BGMType.Game, worldNumber);
            gameRootController.NextGame();
        }

        static StageInfo LoadStage(int world, int area, int stage)
        {
            // The path is GameDataPath/world-area-stage, so world 0, area 1, stage 2 loads
            // ".../0-1-2". A missing asset gives null and is not parsed.
            var asset = Resources.Load<TextAsset>(string.Format("{0}/{1}-{2}-{3}", Constants.GameDataPath, world, area, stage));
            return asset == null ? null : JsonUtility.FromJson<StageInfo>(asset.text);
        }
    }
}
