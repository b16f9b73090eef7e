/*
 * Holds the game's shared constants and tables: canvas size, coin prices, layers, level limits per
 * game, tag names, tangram stage bounds and per-EGameType color tables. CurGameType and
 * CurGameMode are mutable statics that act as the current selection. MyTools' color getters index
 * the color tables by CurGameType, and MyTools.EnterLevel writes CurGameMode. GameTypeMode pairs a
 * game type with a mode.
 */
using UnityEngine;
using System.Collections.Generic;
using Protocol;

namespace FenvaNix
{
    /// <summary>
    /// The class is static, so every member is shared process-wide. The color dictionaries are
    /// plain static fields, so any code can replace them or change their entries.
    /// </summary>
    public static class MyDefine
    {
        /// <summary>
        /// This nested enum is reached as MyDefine.PlayerPrefsKey. It is distinct from the global
        /// PlayerPrefsKey MonoBehaviour that has the same name.
        /// </summary>
        public enum PlayerPrefsKey
        {
            ADjustDayPlayTime,
            ADjustLastLoginTime,
            ADjustContiniousDay,
            ADjustIsAdaptADjust,
            AdjustEventRecord
        }

        #region 通用
        /// <summary>
        /// These are the canvas dimensions; the height exceeds the width, giving a portrait layout.
        /// </summary>
        public const float CanvasWidth = 720f;
        public const float CanvasHeight = 1280f;

        /// <summary>
        /// MyTools.RefreshShopAdBtnState resets PlayerInfoData.WatchVideoCount to this value each
        /// time its refresh condition is met.
        /// </summary>
        public const int WATCH_VIDEO_COUNT = 4;
        public const int WATCH_VIDEO_COIN = 25;

        /// <summary>
        /// This has the same value as WATCH_VIDEO_COIN, but the two are separate constants, so
        /// changing one leaves the other as it is.
        /// </summary>
        public const int TIP_COST_COIN = 25;

        /// <summary>
        /// The color getters in MyTools read this on every call, so changing it changes the colors
        /// they return from then on. Each color table below has entries for Pipe, Line and Tangram
        /// only. A CurGameType without an entry makes those getters throw KeyNotFoundException. In
        /// HintDisableColorDict, Line and Tangram use alpha 128 of 255, while Pipe is opaque.
        /// </summary>
        public static EGameType CurGameType = EGameType.Line;

        /// <summary>
        /// MyTools.EnterLevel overwrites this before it starts loading a level. FLOW_GUIDE_COIN
        /// below is also a mutable static rather than a const.
        /// </summary>
        public static EGameMode CurGameMode = EGameMode.Normal;

        /// <summary>
        /// 游戏提示 没钱时 引导价格
        /// </summary>
        public static int FLOW_GUIDE_COIN = 100;

        /// <summary>
        /// 页面风格色
        /// </summary>
        public static Dictionary<EGameType, UnityEngine.Color32> ColorStyleDict = new Dictionary<EGameType, Color32> {
            {EGameType.Pipe, new UnityEngine.Color32(0x2c,0x1f,0x2f,0xff)},
            {EGameType.Line, new UnityEngine.Color32(0xff,0xf6,0xe4,0xff)},
            {EGameType.Tangram, new UnityEngine.Color32(0xff,0xf6,0xe4,0xff)},
        };

        /// <summary>
        /// 页面子对象颜色
        /// </summary>
        public static Dictionary<EGameType, UnityEngine.Color32> ColorSubStyleDict = new Dictionary<EGameType, Color32> {
            {EGameType.Line, new UnityEngine.Color32(0x93,0x5a,0x25,0xff)},
            {EGameType.Pipe, new UnityEngine.Color32(0x6b,0x50,0x72,0xff)},
            {EGameType.Tangram, new UnityEngine.Color32(0x6b,0x50,0x72,0xff)},
        };

        /// <summary>
        /// 文本颜色
        /// </summary>
        public static Dictionary<EGameType, UnityEngine.Color32> TextColorDict = new Dictionary<EGameType, Color32> {
            {EGameType.Pipe, new UnityEngine.Color32(0xff,0xff,0xff,0xff)},
            {EGameType.Line, new UnityEngine.Color32(0x58,0x37,0x16,0xff)},
            {EGameType.Tangram, new UnityEngine.Color32(0x58,0x37,0x16,0xff)},
        };

        /// <summary>
        /// 暂停、胜利页面 顶部装饰颜色
        /// </summary>
        public static Dictionary<EGameType, UnityEngine.Color32> DifficultyPanelTopColorDict = new Dictionary<EGameType, Color32> {
            {EGameType.Pipe, new UnityEngine.Color32(0x4d,0x3e,0x51,0xff)},
            {EGameType.Line, new UnityEngine.Color32(0xf4,0xb8,0x00,0xff)},
            {EGameType.Tangram, new UnityEngine.Color32(0xf4,0xb8,0x00,0xff)},
        };


        /// <summary>
        /// 胜利页面 图片标题颜色
        /// </summary>
        public static Dictionary<EGameType, UnityEngine.Color32> ImgTitleColorDict = new Dictionary<EGameType, Color32> {
            {EGameType.Pipe, new UnityEngine.Color32(0x25,0x14,0x29,0xff)},
            {EGameType.Line, new UnityEngine.Color32(0xff,0xe7,0xbb,0xff)},
            {EGameType.Tangram, new UnityEngine.Color32(0xff,0xe7,0xbb,0xff)},
        };

        /// <summary>
        /// Timer/readyGo 颜色 Timer字体颜色 走格返回 多一步 少一步
        /// </summary>
        public static Dictionary<EGameType, UnityEngine.Color32> TextFunColorDict = new Dictionary<EGameType, Color32> {
            {EGameType.Pipe, new UnityEngine.Color32(0x2c,0x1f,0x2f,0xff)},
            {EGameType.Line, new UnityEngine.Color32(0x58,0x37,0x16,0xff)},
            {EGameType.Tangram, new UnityEngine.Color32(0x58,0x37,0x16,0xff)},
        };


        /// <summary>
        /// 提示界面颜色
        /// </summary>
        public static Dictionary<EGameType, UnityEngine.Color32> HintColorDict = new Dictionary<EGameType, Color32> {
            {EGameType.Pipe, new UnityEngine.Color32(0x53,0x36,0x5b,0xff)},
            {EGameType.Line, new UnityEngine.Color32(0x5b,0x2b,0x00,0xff)},
            {EGameType.Tangram, new UnityEngine.Color32(0x5b,0x2b,0x00,0xff)},
        };

        /// <summary>
        /// 提示界面颜色 disable
        /// </summary>
        public static Dictionary<EGameType, UnityEngine.Color32> HintDisableColorDict = new Dictionary<EGameType, Color32> {
            {EGameType.Pipe, new UnityEngine.Color32(0x19,0x11,0x1c,0xff)},
            {EGameType.Line, new UnityEngine.Color32(200,200,200,128)},
            {EGameType.Tangram, new UnityEngine.Color32(200,200,200,128)},
        };
        /// <summary>
        /// Layers 2 and 5 are Unity's built-in Ignore Raycast and UI layers. Layer 8 is the first
        /// index Unity leaves free for user-defined layers.
        /// </summary>
        public const int Layer_UI = 5;
        public const int Layer_Pipe = 8;
        public const int Layer_IgnoreRaycast = 2;

        /// <summary>
        /// 管道
        /// </summary>
        public const int PipeLevelId = 10001;
        /// <summary>
        /// The tangram stage bounds further down span 600 units on both axes (660 − 60 and 840 −
        /// 240).
        /// </summary>
        public const int InitRotMapLevel = 10010;
        /// <summary>
        /// GuideLevel holds the same value as PipeLevelId (10001). They are separate constants, so
        /// changing one does not change the other.
        /// </summary>
        public const int GuideLevel = 10001;
        /// <summary>
        /// 最小难度
        /// </summary>
        public const int MinMode = 1;
        /// <summary>
        /// 管道难度最大数
        /// </summary>
        public const int MaxPipeDifficulty = 5;


        /// <summary>
        /// 最小关卡数
        /// </summary>
        public const int MinLevel = 1;
        /// <summary>
        /// 管道关卡最大数
        /// </summary>
        public const int MaxPipeLevel = 50;

        #endregion

        #region 管道
        /// <summary>
        /// 管道Tag
        /// </summary>
        public const string Tag_Pipe = "Pipe";
        /// <summary>
        /// 管道白色
        /// </summary>
        public static Color Color_White = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        /// <summary>
        /// This has the same value as Start_Delay_Show_Tangram_Time, but the constants are
        /// independent.
        /// </summary>
        public const float Pipe_Rot_Time = 0.5f;

        /// <summary>
        /// Each of these string constants equals its own identifier.
        /// </summary>
        public const string img_box_original = "img_box_original";
        public const string img_box_tipped = "img_box_tipped";

        /// <summary>
        /// 拼图Tag
        /// </summary>
        public const string Tag_Tangram = "Tangram";

        /// <summary>
        /// 拼图显示延时
        /// </summary>
        public const float Start_Delay_Show_Tangram_Time = 0.5f;

        /// <summary>
        /// 拼图难度最大数
        /// </summary>
        public const int MaxTangramDifficulty = 5;

        /// <summary>
        /// 拼图关卡最大数
        /// </summary>
        public const int MaxTangramLevel = 100;

        /// <summary>
        /// 拼图行最大块数 含初始最大块数
        /// </summary>
        public const int Max_Tangram_Num_OneLine = 8;
        /// <summary>
        /// 拼图块位置X最小值
        /// </summary>
        public const int Tangram_Min_Stage_PosX = 60;
        /// <summary>
        /// 拼图块位置X最大值
        /// </summary>
        public const int Tangram_Max_Stage_PosX = 660;
        /// <summary>
        /// 拼图块位置Y最小值
        /// </summary>
        public const int Tangram_Min_Stage_PosY = 240;
        /// <summary>
        /// 拼图块位置Y最大值
        /// </summary>
        public const int Tangram_Max_Stage_PosY = 840;

        /// <summary>
        /// 多边形缩放调整 值越小,效果越精确
        /// </summary>
        public const float Tangram_Polygon_Scale_Factor = 1f;

        /// <summary>
        /// 延迟碰撞检测时间
        /// </summary>
        public const float Tangram_Delay_CollisionDetect_Time = 0.05f;
        /// <summary>
        /// 标记 使用提示功能 基础提示
        /// </summary>
        public const byte Flag_Show_Hint = 21;

        #endregion

        #region 线谜题
        /// <summary>
        /// 线谜题偏移
        /// </summary>
        public static readonly Vector3 Line_Map_Offset = new Vector3(0, 0.71f);

        /// <summary>
        /// 线谜题Tag
        /// </summary>
        public const string Tag_Line = "Line";

        /// <summary>
        /// 常规模式最大关卡数
        /// </summary>
        public const int MaxLineLevel_Normal = 60;
        /// <summary>
        /// 六边形模式最大关卡数
        /// </summary>
        public const int MaxLineLevel_Hex = 30;

        /// <summary>
        /// Line puzzles share the maximum difficulty of 5 with pipes and tangrams. Their level caps
        /// differ by mode: 60 for normal and 30 for hex.
        /// </summary>
        public const int MaxLineDifficulty = 5;

        /// <summary>
        /// 引导过渡下，六边形开始显示的时机
        /// </summary>
        public const int HexEnableShowTime = 5;
        /// <summary>
        /// 六边形指导开启时间
        /// </summary>
        public const int HexEnterHintTime = 1;
        /// <summary>
        /// 非六边形结算 错误次数 更好策略
        /// </summary>
        public const int ErrorClickCount = 4;

        #endregion


        /// <summary>
        /// Camera settings are keyed by an integer from 1 to 9, and the trailing comments give the
        /// grid size each entry is paired with. Entries 5, 7, 8 and 9 hold the same vector, so
        /// those grid sizes share one setting. The field is readonly, but the dictionary's contents
        /// can still be changed.
        /// </summary>
        public static readonly Dictionary<int, Vector3> CameraInfoDictionary = new Dictionary<int, Vector3> {
            {1 ,new Vector3(-1, -0.16f, 6.5f)},   //1*1
            {2 ,new Vector3(-1.3f, 0.04f, 8)},    //2*2,2*3
            {3 ,new Vector3(-1.55f, 0.53f, 9)},   //3*2
            {4 ,new Vector3(-1.75f, 0.0f, 10.5f)},   //3*3
            {5 ,new Vector3(-2.04f, -0.21f, 11.5f)},   //4*4
            {6 ,new Vector3(-1.5f, 0.36f, 9.56f)},   //4*3
            {7 ,new Vector3(-2.04f, -0.21f, 11.5f)},   //5*4
            {8 ,new Vector3(-2.04f, -0.21f, 11.5f)},   //8*5
            {9 ,new Vector3(-2.04f, -0.21f, 11.5f)},   //8*9
        };

        /// <summary>
        /// Per-skin colors are keyed by (int)CellType for Skin_None through Skin_Six. Each entry is
        /// built from four Color32 values passed to SkinColor in order. MyTools.GetColorByCellType
        /// keeps its own table, which runs up to Skin_Fifteen, so the two tables cover different
        /// ranges.
        /// </summary>
        public static readonly Dictionary<int, SkinColor> Type_Color_Dic = new Dictionary<int, SkinColor>
            {
                {(int)CellType.Skin_None, new SkinColor(new Color32(0x58,0x37,0x16, 0xff), new Color32(0xff,0xe4,0x51, 0xff), new Color32(0xf4,0xa8,0x22, 0xff),new Color32(0xd3,0x74,0x13,0xff))},
                {(int)CellType.Skin_One, new SkinColor(new Color32(0x2c,0x58,0x16, 0xff), new Color32(0xc4,0xf3,0x20, 0xff), new Color32(0x8c,0xc6,0x00, 0xff),new Color32(0x5b,0x9b,0x02,0xff))},
                {(int)CellType.Skin_Two, new SkinColor(new Color32(0x16,0x51,0x58, 0xff), new Color32(0x09,0xf2,0xdf, 0xff), new Color32(0x12,0xbc,0xae, 0xff),new Color32(0x00,0x8c,0x8a,0xff))},
                {(int)CellType.Skin_Three, new SkinColor(new Color32(0x00,0x41,0x66, 0xff), new Color32(0x50,0xc3,0xff, 0xff), new Color32(0x42,0x94,0xe0, 0xff),new Color32(0x01,0x69,0xaa,0xff))},
                {(int)CellType.Skin_Four, new SkinColor(new Color32(0x43,0x09,0x79, 0xff), new Color32(0xce,0x81,0xff, 0xff), new Color32(0xa3,0x43,0xe0, 0xff),new Color32(0x6d,0x1c,0xba,0xff))},
                {(int)CellType.Skin_Five, new SkinColor(new Color32(0x73,0x1a,0x3f, 0xff), new Color32(0xff,0xa0,0xc6, 0xff), new Color32(0xe9,0x68,0x96, 0xff),new Color32(0xb4,0x35,0x63,0xff))},
                {(int)CellType.Skin_Six, new SkinColor(new Color32(0x76,0x15,0x15, 0xff), new Color32(0xff,0x8c,0x80, 0xff), new Color32(0xe8,0x54,0x54, 0xff),new Color32(0xbe,0x2d,0x2d,0xff))},
            };

    }


    /// <summary>
    /// A value type that pairs a game type with a mode. Copies are independent, and
    /// default(GameTypeMode) holds the zero value of each enum.
    /// </summary>
    public struct GameTypeMode
    {
        public EGameType GameType;
        public EGameMode GameMode;

        public GameTypeMode(EGameType eGameType,EGameMode eGameMode)
        {
            GameType = eGameType;
            GameMode = eGameMode;
        }
    }

}
