/*
 * Shows a summary card for one difficulty: how many of its levels have a record out of the total,
 * a light or dark badge, and the average pass time. The constructor subscribes to
 * PlayerInfoData.onLevelInfoChange and keeps the handler in a field so that DoDestroy can
 * unsubscribe it. RefreshData looks up the total level count from the scene for the game type and
 * mode. It hides the card when the difficulty does not exist there, then compares that total with
 * the player's records and averages their passTimes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenvaNix
{
    public class MedalComponent : WPoolUIComponent
    {
        private Text _text_level;
        private Text _text_level_lab;
        private Text _text_level_rate;
        private Text _text_time_lab;
        private Text _text_time_rate;
        private Image _image_level_bg;
        private Image _image_time_bg;
        private Image _image_badge_light;
        private Image _image_badge_dark;
        private Image _image_bg;

        private int _eDifficulty;
        private EGameType _eGameType;
        private System.Action<GameTypeMode, int, int, float> _onLevelInfoChange;

        public MedalComponent(Transform parent, SkinColor color, int difficulty, string diffTitle) : base("medal_component", parent)
        {
            _eDifficulty = difficulty;
            _text_level = GetComponentInNode<Text>("Text_level");
            _text_level_lab = GetComponentInNode<Text>("Text_level_lab");
            _text_level_rate = GetComponentInNode<Text>("Text_level_rate");
            _text_time_lab = GetComponentInNode<Text>("Text_time_lab");
            _text_time_rate = GetComponentInNode<Text>("Text_time_rate");
            _image_bg = GetComponentInNode<Image>("medal_component");
            _image_level_bg = GetComponentInNode<Image>("Image_level_bg");
            _image_time_bg = GetComponentInNode<Image>("Image_time_bg");
            _image_badge_light = GetComponentInNode<Image>("Image_badge_light");
            _image_badge_dark = GetComponentInNode<Image>("Image_badge_dark");
            // The compound assignment stores the lambda and subscribes that same delegate
            // instance, which lets the -= in DoDestroy remove exactly this handler.
            Singleton<PlayerInfoData>.Instance.onLevelInfoChange += _onLevelInfoChange = (GameTypeMode gameTypeMode, int diff, int levelIndex, float passTimes) => {
                 // Only active cards whose event matches the current game type and mode refresh
                 // here. A card that RefreshData has hidden gets no updates from events and must
                 // be refreshed by an explicit call.
                 if (gameObject.activeInHierarchy && gameTypeMode.GameType == MyDefine.CurGameType && gameTypeMode.GameMode == MyDefine.CurGameMode)
                    RefreshData(gameTypeMode.GameType, gameTypeMode.GameMode);
            };
            // The difficulty title is set once from the argument. Only the two fixed labels are
            // refreshed on a language change.
            _text_level.text = diffTitle;

            UpdateLanguage();
            DrawColor(color);

        }

        public override void UpdateLanguage(SystemLanguage currentLanguage = SystemLanguage.Unknown)
        {
            base.UpdateLanguage(currentLanguage);
            _text_level_lab.text = WTools.GetLanguageText(101002);
            _text_time_lab.text = WTools.GetLanguageText(101003);
        }

        private void DrawColor(SkinColor curSkinColor)
        {
            _image_level_bg.color = curSkinColor.LevelLockedColor;
            _image_time_bg.color = curSkinColor.LevelLockedColor;
            _image_badge_dark.color = curSkinColor.LevelLockedColor;
            _image_bg.color = curSkinColor.LevelBGColor;
        }
        public override void DoDestroy()
        {
            Singleton<PlayerInfoData>.Instance.onLevelInfoChange -= _onLevelInfoChange;
            base.DoDestroy();
        }

        public void RefreshData(EGameType gameType, EGameMode gameMode)
        {
            _eGameType = gameType;
            int levelCount = 0;
            System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<BaseLevelData>> levelInfo;
            // All three known types follow the same steps: if the mode has no levels for this
            // difficulty, the card is hidden and the method returns early. The default case only
            // logs an error and continues with a total of 0.
            switch (_eGameType)
            {
                case EGameType.Line:
                    levelInfo = LineGamingScene.GetLevelDataInfoByMode(gameMode);
                    if (levelInfo.ContainsKey(_eDifficulty))
                    {
                        gameObject.SetActive(true);
                        levelCount = levelInfo[_eDifficulty].Count;
                    }
                    else
                    {
                        gameObject.SetActive(false);
                        return;
                    }
                    break;

                case EGameType.Pipe:
                    levelInfo = PipeGamingScene.GetLevelDataInfoByMode(gameMode);
                    if (levelInfo.ContainsKey(_eDifficulty))
                    {
                        gameObject.SetActive(true);
                        levelCount = levelInfo[_eDifficulty].Count;
                    }
                    else
                    {
                        gameObject.SetActive(false);
                        return;
                    }
                    break;
                case EGameType.Tangram:
                    levelInfo = TangramGamingScene.GetLevelDataInfoByMode(gameMode);
                    if (levelInfo.ContainsKey(_eDifficulty))
                    {
                        gameObject.SetActive(true);
                        levelCount = levelInfo[_eDifficulty].Count;
                    }
                    else
                    {
                        gameObject.SetActive(false);
                        return;
                    }
                    break;

                default:
                    Debug.LogError(_eGameType + "缺少当前难度总关数计算逻辑!");
                    break;
            }

            var LevelInfoDataList = Singleton<PlayerInfoData>.Instance.GetLevelInfoList(_eGameType, gameMode, _eDifficulty);
            float sum = 0;
            for (int i = 0, imax = LevelInfoDataList.Count; i < imax; i++)
                sum += LevelInfoDataList[i].passTimes;

            // With no records this divides by zero, but the result is not shown, because the time
            // text below falls back to "00:00". Example: passTimes of 30, 45 and 60 give 135 / 3 =
            // 45, which is passed to FormationTimes.
            sum /= LevelInfoDataList.Count;

            // With 12 records out of 20 levels the text shows "12/20" and the dark badge is
            // active. The light badge appears only when the count equals the total, and the two
            // badges are never active together.
            _text_level_rate.text = LevelInfoDataList.Count + "/" + levelCount;
            _image_badge_light.gameObject.SetActive(LevelInfoDataList.Count == levelCount);
            _image_badge_dark.gameObject.SetActive(LevelInfoDataList.Count != levelCount);
            if(LevelInfoDataList.Count != 0)
            _text_time_rate.text = MyTools.FormationTimes(sum);
            else _text_time_rate.text = "00:00";
        }
    }

}
