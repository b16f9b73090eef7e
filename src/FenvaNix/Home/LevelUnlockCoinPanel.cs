/*
 * Offers to unlock one difficulty by spending coins. The caller passes the difficulty component,
 * the current coin count and a condition list whose second entry is the price. SetUnlockInfo
 * disables the buy button when coins fall short; otherwise it attaches a purchase handler that
 * deducts the coins from the shared player data, writes an "unlock_" flag for the component's
 * KeyName to PlayerPrefs and tells the component to refresh. Open slides the background in from
 * the right, and Close slides it out to the left before the base close runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FenvaNix
{
    public class LevelUnlockCoinPanel : WPanel
    {
        Button _button_buy_level;
        Button _button_close;
        Text _text_unlock_tip;
        Text _text_buy;
        Text _text_title;
        RectTransform _BG;

        public LevelUnlockCoinPanel() : base("level_unlock_coin_panel", eSortingOrder.High)
        {
        }

        public override void DoStart()
        {
            base.DoStart();
            _text_unlock_tip = GetComponentInNode<Text>("text_unlock_tip");
            _button_buy_level = GetComponentInNode<Button>("button_buy_level");
            _button_close = GetComponentInNode<Button>("button_close");
            _text_buy = GetComponentInNode<Text>("text_buy");
            _text_title = GetComponentInNode<Text>("text_title");
            _BG = GetComponentInNode<RectTransform>("BG");
            _button_close.onClick.AddListener(() => { Close(); });
        }

        /// <summary>
        /// The condition list needs at least two entries, and only index 1 is read. Example:
        /// curCold 150 with condition [x, 200] gives needCold 200 and canUnlock false, so the
        /// button is greyed out and labelled 200.
        /// </summary>
        public void SetUnlockInfo(DifficultyComponent difficultyComponent, int curCold, List<int> condition)
        {
            int needCold = condition[1];
            bool canUnlock = curCold >= needCold;
            _button_buy_level.interactable = canUnlock;
            _text_buy.text = needCold.ToString();
            if (canUnlock)
            {
                // The handler is added only when affordable; a disabled button gets no listener at
                // all.
                _button_buy_level.onClick.AddListener(() =>
                {
                    MyTools.DoClickScale(_button_buy_level.gameObject, () =>
                   {
                       // 使用金币解锁难度
                       Singleton<PlayerInfoData>.Instance.coin -= needCold;
                       PlayerPrefs.SetInt("unlock_" + difficultyComponent.KeyName, 1);
                       difficultyComponent.RefreshDifficultyCondition(condition);
                       Close();
                   });
                });
            }
        }

        public override void Open(bool direct = false, params object[] args)
        {
            base.Open(direct, args);
            MyTools.ItemFlyToTargetPos(_BG, new Vector2(700, 0), Vector2.zero, 0.5f);
        }

        public override void Close(bool direct = false)
        {
            // Clearing the listeners added by SetUnlockInfo means a later call to SetUnlockInfo
            // starts with only its own handler on the reused button.
            _button_buy_level.onClick.RemoveAllListeners();
            // base.Close runs only in the callback after the 0.25 second slide to x = -700.
            MyTools.ItemFlyToTargetPos(_BG, _BG.anchoredPosition, new Vector2(-700, 0), 0.25f, () => { base.Close(direct); });
        }

        public override void UpdateLanguage(SystemLanguage currentLanguage)
        {
            base.UpdateLanguage(currentLanguage);
            // The title is a fixed English string, while the tip comes from a language id.
            _text_title.text = "LEVELS LOCKED";
            _text_unlock_tip.text = WTools.GetLanguageText(106003);
        }
    }
}
