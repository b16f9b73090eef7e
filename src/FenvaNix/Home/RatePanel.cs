/*
 * Rating prompt with five star buttons plus thanks, rate and feedback buttons, built in DoStart;
 * each of them sets PlayerInfoData.HasRated before acting. High stars and the rate button go
 * through OnRate, which may open the app store and then, after 0.25 s, closes this panel and opens
 * RateThanksPanel. Open expects two bool arguments that choose one of two layouts, and it sets the
 * logo for the current game type. Close slides the background out before the base close.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FenvaNix
{
    public class RatePanel : PuzzledPanel
    {
        #region 参数
        Image _rate_Type_1;
        Image _rate_Type_2;
        Image _img_title_bg;
        RectTransform _BG;
        Button _button_thanks;
        Button _button_rate;
        Button _button_idea;
        Image _game_name_image;
        Text _button_thanks_text;
        Text _button_rate_text;
        Text _button_idea_text;
        Text _text_title;
        Text _text_fun;
        List<Button> _button_Star_btn_List = new List<Button>();
        List<Image> _button_Star_content_List = new List<Image>();
        /// <summary>
        /// A star counts as a real rating when its zero-based index is at least STAR_RATE - 1.
        /// </summary>
        const int STAR_NUM = 5;
        const int STAR_RATE = 4;
        #endregion
        #region 基类方法


        public RatePanel() : base("rate_panel", true, int.MinValue)
        {
        }

        public override void DoStart()
        {
            base.DoStart();

            _rate_Type_1 = this.GetComponentInNode<Image>("Rate_Type_1");
            _rate_Type_2 = this.GetComponentInNode<Image>("Rate_Type_2");
            _img_title_bg = this.GetComponentInNode<Image>("Img_title_bg");
            _BG = this.GetComponentInNode<RectTransform>("BG");
            _button_thanks = this.GetComponentInNode<Button>("Button_thanks");
            _button_rate = this.GetComponentInNode<Button>("Button_rate");
            _button_idea = this.GetComponentInNode<Button>("Button_idea");
            _button_thanks_text = this.GetComponentInNode<Text>("Button_thanks_text");
            _button_rate_text = this.GetComponentInNode<Text>("Button_rate_text");
            _button_idea_text = this.GetComponentInNode<Text>("Button_idea_text");
            _text_title = this.GetComponentInNode<Text>("Text_title");
            _text_fun = this.GetComponentInNode<Text>("Text_fun");
            _game_name_image = GetComponentInNode<Image>("Img_title");
            // Star nodes are found by name: Star_btn_0 to Star_btn_4 and Star_content_0 to
            // Star_content_4, for STAR_NUM = 5.
            for (int i = 0; i < STAR_NUM; i++)
            {
                _button_Star_btn_List.Add(GetComponentInNode<Button>("Star_btn_" + i));
                _button_Star_content_List.Add(GetComponentInNode<Image>("Star_content_" + i));
                // The loop variable is copied so that each listener captures its own index.
                // Capturing i directly would give every star the value i holds after the loop
                // ends.
                int index = i;
                _button_Star_btn_List[i].onClick.AddListener(() =>
                {
                    Singleton<PlayerInfoData>.Instance.HasRated = true;

                    // With STAR_RATE = 4 the test is index >= 3. The fourth and fifth stars
                    // (indexes 3 and 4) open the store, while the first three only close this
                    // panel and show the thanks panel.
                    OnRate(index >= STAR_RATE - 1);
                });
            }
            _button_thanks.onClick.AddListener(() =>
            {
                // HasRated is set here too, so simply dismissing also records the prompt as
                // answered.
                Singleton<PlayerInfoData>.Instance.HasRated = true;

                WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.SecondaryButtonClick);
                Close(false);
            });
            _button_rate.onClick.AddListener(() =>
            {
                MyTools.DoClickScale(_button_rate.gameObject, () =>
                {
                    Singleton<PlayerInfoData>.Instance.HasRated = true;

                    OnRate(true);

                }, true);
            });
            _button_idea.onClick.AddListener(() =>
            {
                MyTools.DoClickScale(_button_idea.gameObject, () =>
                {
                    Singleton<PlayerInfoData>.Instance.HasRated = true;

                    // After the mail is sent, the panel closes and RateThanksPanel opens after
                    // 0.25 s with the inherited eGameType, whereas OnRate passes
                    // MyDefine.CurGameType.
                    MagicSDKUtil.SendEmailToUS();
                    DOVirtual.DelayedCall(0.25f, () =>
                    {
                        this.Close(false);
                        WEntry.instance.GetManager<UIManager>().OpenPanel<RateThanksPanel>(true, null, eGameType);
                    });
                }, true);
            });
        }
        private void OnRate(bool isRealRate)
        {
            if (isRealRate)
                MagicSDKUtil.OpenAppStoreURL();

            // The close and the thanks panel are always delayed by 0.25 s; only the store opening
            // depends on isRealRate.
            DOVirtual.DelayedCall(0.25f, () =>
            {
                Close(false);

                
                WEntry.instance.GetManager<UIManager>().OpenPanel<RateThanksPanel>(true, null, MyDefine.CurGameType);
            });
        }
        public override void Open(bool direct = false, params object[] args)
        {
            base.Open(direct, args);
            switch (MyDefine.CurGameType)
            {
                case EGameType.Line:
                    _game_name_image.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.widgets, "lines_logo");
                    break;
                case EGameType.Pipe:
                    _game_name_image.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.widgets, "pipes_logo");
                    break;
                case EGameType.Tangram:
                    _game_name_image.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.widgets, "tangram_logo");
                    break;
            }
            MyTools.ItemFlyToTargetPos(_BG,new Vector2(700,0),Vector2.zero,0.5f);

            // args must hold at least two bools, the reward flag first and the easy-mode flag
            // second. Fewer arguments or other types throw here.
            bool hasRewardOpen = (bool)args[0];
            bool isEasyMode = (bool)args[1];

            // Layout 2 shows when a reward was opened or the mode is not easy, and layout 1 only
            // for easy mode without a reward. Exactly one of them is active after Open.
            if (hasRewardOpen || !isEasyMode)
            {
                _rate_Type_1.gameObject.SetActive(false);
                _rate_Type_2.gameObject.SetActive(true);
            }
            else
            {
                _rate_Type_1.gameObject.SetActive(true);
                _rate_Type_2.gameObject.SetActive(false);
            }
        }
        public override void UpdateLanguage(SystemLanguage currentLanguage)
        {
            base.UpdateLanguage(currentLanguage);
            _button_thanks_text.text = WTools.GetLanguageText(107005);
            _button_rate_text.text = WTools.GetLanguageText(107003);
            _button_idea_text.text = WTools.GetLanguageText(107004);
            _text_title.text = WTools.GetLanguageText(107001);
            _text_fun.text = WTools.GetLanguageText(107002);
        }
        public override void Close(bool direct=false)
        {
            // base.Close is passed as the callback of the slide to x -700 over 0.25 s instead of
            // running at once.
            MyTools.ItemFlyToTargetPos(_BG, _BG.anchoredPosition, new Vector2(-700, 0), 0.25f,()=> { base.Close(direct); });
            
        }
        public override void DrawPanelSkin()
        {
            base.DrawPanelSkin();

            _img_title_bg.color = MyTools.GetMainColorByGameType();
            Color _funColor = MyTools.GetFunColorByGameType();
            _text_fun.color = _funColor;
            _text_title.color = _funColor;
        }
        #endregion
    }
}
