/*
 * Offers to unlock one difficulty once the player's level reaches a required value, at no cost.
 * SetUnlockInfo reads the required level from index 1 of the condition list and puts it into the
 * tip text. It then either enables the button with an unlock handler or leaves it disabled,
 * showing the current and required levels. The unlock handler writes the "unlock_" PlayerPrefs
 * flag for the component's KeyName and asks the component to refresh its condition. Open and Close
 * slide the background in and out, and Close also drops the button's listeners.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FenvaNix
{
    public class LevelUnlockLevelPanel : WPanel
    {
        Button _button_level;
        Button _button_close;
        Text _text_unlock_tip;
        Text _button_level_text;
        Text _text_title;
        RectTransform _BG;

        public LevelUnlockLevelPanel() : base("level_unlock_level_panel", eSortingOrder.High)
        {

        }

        public override void DoStart()
        {
            base.DoStart();
            _text_unlock_tip = GetComponentInNode<Text>("text_unlock_tip");
            _button_level = GetComponentInNode<Button>("button_level");
            _button_close = GetComponentInNode<Button>("button_close");
            _button_level_text = GetComponentInNode<Text>("button_level_text");
            _text_title = GetComponentInNode<Text>("text_title");
            _button_close.onClick.AddListener(() => { Close(); });
            _BG = GetComponentInNode<RectTransform>("BG");
        }

        /// <summary>
        /// Example: curLevel 5 with condition [x, 8] gives needLevel 8 and canUnlock false, so the
        /// button stays disabled and its text is formatted with 5 and 8.
        /// </summary>
        public void SetUnlockInfo(DifficultyComponent difficultyComponent, int curLevel, List<int> condition)
        {
            int needLevel = condition[1];
            bool canUnlock = curLevel >= needLevel;
            _button_level.interactable = canUnlock;
            _text_unlock_tip.text = string.Format(WTools.GetLanguageText(106004), needLevel);
            if (canUnlock)
            {
                _button_level_text.text = "UNLOCK";
                _button_level.onClick.AddListener(() =>
                {
                    MyTools.DoClickScale(_button_level.gameObject, () =>
                    {
                        // Only the flag is written here, so reaching the level is the whole cost.
                        PlayerPrefs.SetInt("unlock_" + difficultyComponent.KeyName, 1);
                        difficultyComponent.RefreshDifficultyCondition(condition);
                        Close();
                    });
                });
            }
            else
            {
                _button_level_text.text = string.Format(WTools.GetLanguageText(106005), curLevel, needLevel);
            }
        }

        public override void Open(bool direct = false, params object[] args)
        {
            base.Open(direct, args);
            MyTools.ItemFlyToTargetPos(_BG, new Vector2(700, 0), Vector2.zero, 0.5f);
        }

        public override void Close(bool direct = false)
        {
            // Removing listeners here stops handlers from earlier SetUnlockInfo calls from piling
            // up on the same button.
            _button_level.onClick.RemoveAllListeners();
            MyTools.ItemFlyToTargetPos(_BG, _BG.anchoredPosition, new Vector2(-700, 0), 0.25f,
                () => { base.Close(direct); });
        }

        public override void UpdateLanguage(SystemLanguage currentLanguage)
        {
            base.UpdateLanguage(currentLanguage);
            _text_title.text = "LEVELS LOCKED";
        }
    }
}
