/*
 * Groups the game's fixed values in nested classes: layer names with ids resolved at startup, ids
 * for sounds and entity data, load priorities, product identifiers, setting keys and layout sizes.
 * The class is partial, so further constants can live in other declarations of it.
 */
using UnityEngine;

namespace SynoMex
{
    /// <summary>
    /// 常量。
    /// </summary>
    public static partial class Constant
    {
        /// <summary>
        /// 层定义。
        /// </summary>
        public static class Layer
        {
            /// <summary>
            /// 默认层名称。
            /// </summary>
            public const string DefaultLayerName = "Default";

            /// <summary>
            /// UI 层名称。
            /// </summary>
            public const string UILayerName = "UI";

            /// <summary>
            /// 可选中层名称。
            /// </summary>
            public const string TargetableObjectLayerName = "Targetable Object";

            /// <summary>
            /// 默认层编号。
            /// </summary>
            public static readonly int DefaultLayerId = LayerMask.NameToLayer(DefaultLayerName);

            /// <summary>
            /// UI 层编号。
            /// </summary>
            public static readonly int UILayerId = LayerMask.NameToLayer(UILayerName);

            /// <summary>
            /// 可选中层编号。
            /// </summary>
            public static readonly int TargetableObjectLayerId = LayerMask.NameToLayer(TargetableObjectLayerName);
        }

        /// <summary>
        /// 声音定义。
        /// </summary>
        public class Sound
        {
            /// <summary>
            /// Sound ids run from 1 to 11 with no gaps, and no two sounds share one.
            /// </summary>
            public const int GotDiamond = 1;
            public const int GotCoin = 2;
            public const int MakingTimeChanged = 3;
            public const int MaterialUnlock = 4;
            public const int ButtonTap = 5;
            public const int FormOpen = 6;
            public const int SceneUnlock = 7;
            public const int LevelUp = 8;
            public const int PSCUpgrade = 9;
            public const int WorkStationUnlock = 10;
            public const int TaskCoin = 11;
        }

        /// <summary>
        /// 资源优先级。
        /// </summary>
        public static class AssetPriority
        {
            /// <summary>
            /// Config, data table and dictionary assets share priority 100, higher than every other
            /// kind here. Scenes get the lowest, 0.
            /// </summary>
            public const int ConfigAsset = 100;

            public const int DataTableAsset = 100;

            public const int DictionaryAsset = 100;

            public const int FontAsset = 50;

            public const int MusicAsset = 20;

            public const int SceneAsset = 0;

            public const int SoundAsset = 30;

            public const int UIFormAsset = 50;
            
            public const int UISoundAsset = 30;

            /// <summary>
            /// CommonAsset at 90 sits just below the config group and above fonts and UI forms at
            /// 50.
            /// </summary>
            public const int CommonAsset = 90;
        }
        
        public static class EntityData
        {
            /// <summary>
            /// Ids 4 to 9, one per entity kind, with no two kinds sharing an id.
            /// </summary>
            public const int DrinkPointId = 4;

            public const int CustomerCommon = 5;

            public const int CustomerVip = 6;

            public const int Tray = 7;

            public const int Bottle = 8;

            public const int SuperDrink = 9;
        }
        
        /// <summary>
        /// 流程参数定义。
        /// </summary>
        public static class ProcedureData
        {
            /// <summary>
            /// Keys for values passed between procedures. The writer and the reader must use the
            /// same string.
            /// </summary>
            public const string NextSceneId = "NextSceneId";
            public const string GameMode = "GameMode";
        }
        
        /// <summary>
        /// 商品id定义。
        /// </summary>
        public static class ProductId
        {
            /// <summary>
            /// Nine distinct product ids, grouped by prefix: three gift entries, four diamond packs
            /// and two manager entries.
            /// </summary>
            public const string NPGiftPId = "burger.tapper.freshgift.1";
            public const string NPGiftDiamondPId = "burger.tapper.freshgift.2";
            public const string NoAdPid = "burger.tapper.freshgift.3";

            public const string Diamond1PId = "burger.tapper.diamond.1";
            public const string Diamond2PId = "burger.tapper.diamond.2";
            public const string Diamond3PId = "burger.tapper.diamond.3";
            public const string Diamond4PId = "burger.tapper.diamond.4";

            public const string LobbyPId = "burger.tapper.manager.1";
            public const string DutyPId = "burger.tapper.manager.2";
        }
        
        /// <summary>
        /// 游戏设置定义
        /// </summary>
        public static class Setting
        {
            /// <summary>
            /// Keys for stored settings, all starting with "Setting.".
            /// </summary>
            public const string Language = "Setting.Language";
            public const string QualityLevel = "Setting.QualityLevel";
            /// <summary>
            /// Format template: string.Format(SoundGroupMuted, "Music") yields
            /// "Setting.MusicMuted", the same string as MusicMuted.
            /// </summary>
            public const string SoundGroupMuted = "Setting.{0}Muted"; // {0} used for sound group name
            /// <summary>
            /// With "UISound" this gives "Setting.UISoundVolume", equal to UISoundVolume.
            /// </summary>
            public const string SoundGroupVolume = "Setting.{0}Volume"; // {0} used for sound group name

            public const string MusicMuted = "Setting.MusicMuted";
            public const string MusicVolume = "Setting.MusicVolume";
            public const string SoundMuted = "Setting.SoundMuted";
            public const string SoundVolume = "Setting.SoundVolume";
            public const string UISoundMuted = "Setting.UISoundMuted";
            public const string UISoundVolume = "Setting.UISoundVolume";
        }

        public static class Size
        {
            /// <summary>
            /// At 100 pixels per unit, the 1080 by 1920 design screen spans 10.8 by 19.2 world
            /// units.
            /// </summary>
            public const float DesignWidth = 1080;
            public const float DesignHeight = 1920;
            public const float PxPerUnit = 100;    // 每个单位多少像素

            /// <summary>
            /// A 2-unit cell is 200 pixels at PxPerUnit.
            /// </summary>
            public const float CellWidth = 2f;    // 每个网格宽

            public const float HorizontalConveyorHeight = 2f;   // 水平传送带高度
            public const float HorizontalBeltHeight = 1.24f;      // 水平传送带中间传送带贴图高度
            /// <summary>
            /// The left and right end pieces are 0.15 units wide each, so together they take 0.3
            /// units of a horizontal conveyor's length.
            /// </summary>
            public const float HorizontalLeftWidth = 0.15f;       // 水平传送带左边贴图宽度
            public const float HorizontalLeftHeight = 1.42f;      // 水平传送带左边贴图高度
            public const float HorizontalRightWidth = 0.15f;      // 水平传送带右边贴图宽度
            public const float HorizontalRightHeight = 1.42f;     // 水平传送带右边贴图高度

            public const float GearWidth = 0.3f;       // 水平传送带上面的齿轮图片宽度
            public const float GearHeight = 0.3f;      // 水平传送带上面的齿轮图片高度

            /// <summary>
            /// Vertical pieces share the 1.64-unit width. The top and bottom caps add 0.08 + 0.26 =
            /// 0.34 units of height to the belt's variable length.
            /// </summary>
            public const float VerticalConveyorWidth = 1.64f;    // 垂直传送带贴图宽度（长度不定）
            public const float VerticalBeltWidth = 1.64f;   // 垂直传送带中间传送带贴图宽度
            public const float VerticalTopWidth = 1.64f;  // 垂直传送带顶部贴图宽度
            public const float VerticalTopHeight = 0.08f; // 垂直传送带顶部贴图高度
            public const float VerticalBottomWidth = 1.64f;   // 垂直传送带底部贴图宽度
            public const float VerticalBottomHeight = 0.26f;   // 水垂直传送带底部贴图高度
        }
    }
}
