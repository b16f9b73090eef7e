/*
 * One difficulty row of the medal screen. It shows how many levels of that difficulty the player
 * has passed out of the total, and the average of the recorded passTimes. The constructor binds
 * the child texts and badge images, fills the fixed labels and subscribes to the player data's
 * level-change event, so the row can refresh itself. RefreshData looks up the level table for the
 * mode and hides the row when the difficulty has no entry. Otherwise it compares the player's
 * records for that difficulty with the table's level count to choose the light or dark badge.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FenvaNix
{
    public class MedalComponentInMedal : WUIComponent
    {
        /// <summary>
        /// Difficulty index for this row. It keys the level table, the player records and the title
        /// text id.
        /// </summary>
        private int _eDifficulty;
        private EGameType _eGameType;
        private EGameMode _eGameMode;

        private Text _title_text;
        private Text _text_level_lab;
        private Text _text_level_rate;
        private Text _text_time_lab;
        private Text _text_time_rate;
        private Image _image_badge_light;
        private Image _image_badge_dark;

        public MedalComponentInMedal(int eDiff, GameObject gb) : base(gb)
        {
            _eDifficulty = eDiff;
            _title_text = GetComponentInNode<Text>("Text_level");
            _image_badge_light = GetComponentInNode<Image>("Image_badge_light");
            _image_badge_dark = GetComponentInNode<Image>("Image_badge_dark");
            _text_level_lab = GetComponentInNode<Text>("Image_level_bg/Text_lab");
            _text_level_rate = GetComponentInNode<Text>("Image_level_bg/Text_rate");
            _text_time_lab = GetComponentInNode<Text>("Image_time_bg/Text_lab");
            _text_time_rate = GetComponentInNode<Text>("Image_time_bg/Text_rate");

            // A change refreshes the row only when it is active in the hierarchy and the change
            // belongs to the globally current game type and mode. Other changes are ignored.
            Singleton<PlayerInfoData>.Instance.onLevelInfoChange += (gameTypeMode, diff, levelIndex, passTimes) =>
            {
                if (gameObject.activeInHierarchy && gameTypeMode.GameType == MyDefine.CurGameType &&
                    gameTypeMode.GameMode == MyDefine.CurGameMode)
                {
                    RefreshData(gameTypeMode.GameType, gameTypeMode.GameMode);
                }
            };

            // Called directly because the labels must be filled as soon as the row exists.
            UpdateLanguage();
        }

        public override void UpdateLanguage(SystemLanguage currentLanguage = SystemLanguage.Unknown)
        {
            base.UpdateLanguage(currentLanguage);
            // The title id is 210000 plus the difficulty, so difficulty 3 reads id 210003.
            _title_text.text = WTools.GetLanguageText(210000 + _eDifficulty);
            _text_level_lab.text = WTools.GetLanguageText(101002);
            _text_time_lab.text = WTools.GetLanguageText(101003);
        }
        
        public void RefreshData(EGameType gameType, EGameMode gameMode)
        {
            _eGameType = gameType;
            _eGameMode = gameMode;
            int levelCount = 0;
            // The table is fetched by mode only. The switch below uses it for each listed game
            // type.
            var dict = LineGamingScene.GetLevelDataInfoByMode(gameMode);

            // 隐藏不存在的大图难度 == 小图数量为0
            switch (_eGameType)
            {
                case EGameType.Line:
                    if (dict.ContainsKey(_eDifficulty))
                    {
                        gameObject.SetActive(true);
                        levelCount = dict[_eDifficulty].Count;
                    }
                    else
                    {
                        gameObject.SetActive(false);
                        // Returning early leaves the texts and badges untouched on a row that is
                        // now hidden.
                        return;
                    }

                    break;
                case EGameType.Pipe:
                    if (dict.ContainsKey(_eDifficulty))
                    {
                        gameObject.SetActive(true);
                        levelCount = dict[_eDifficulty].Count;
                    }
                    else
                    {
                        gameObject.SetActive(false);
                        return;
                    }

                    break;
                case EGameType.Tangram:
                    if (dict.ContainsKey(_eDifficulty))
                    {
                        gameObject.SetActive(true);
                        levelCount = dict[_eDifficulty].Count;
                    }
                    else
                    {
                        gameObject.SetActive(false);
                        return;
                    }

                    break;
                // Any other game type logs an error and continues with levelCount 0, leaving the
                // row's active state unchanged.
                default:
                    Debug.LogError(_eGameType.ToString() + "缺少当前难度总关数计算逻辑!");
                    break;
            }

            List<LevelInfoData> levelInfoDatas = Singleton<PlayerInfoData>.Instance.GetLevelInfoList(_eGameType, gameMode, _eDifficulty);
            float averageTime = 0f;
            foreach (LevelInfoData levelInfoData in levelInfoDatas)
            {
                averageTime += levelInfoData.passTimes;
            }

            // Example: passTimes of 30, 50 and 70 sum to 150, and 150 / 3 gives 50, which
            // FormationTimes formats. With no records the time text falls back to "00:00" below.
            averageTime /= levelInfoDatas.Count;
            _text_level_rate.text = levelInfoDatas.Count + "/" + levelCount;
            // The light badge shows only when passed equals total, so "12/12" lights it and
            // "11/12" keeps the dark one.
            _image_badge_light.gameObject.SetActive(levelInfoDatas.Count == levelCount);
            _image_badge_dark.gameObject.SetActive(levelInfoDatas.Count != levelCount);
            if (levelInfoDatas.Count != 0)
            {
                _text_time_rate.text = MyTools.FormationTimes(averageTime);
            }
            else
            {
                _text_time_rate.text = "00:00";
            }
        }
    }
}
