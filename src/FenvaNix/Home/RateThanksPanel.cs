/*
 * Thank-you panel opened after a rating or feedback choice. It shows the logo for the game type
 * held in eGameType, localises its title, message and OK label, colours them by the current game
 * type, and closes when OK is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenvaNix
{
    public class RateThanksPanel : PuzzledPanel
    {
        #region 参数
        Image _game_name_image;
        Button _button_ok;
        Text _text_fun;
        Text _text_title;
        Text _button_ok_text;
        Image _img_title_bg;
        #endregion
        public RateThanksPanel() : base("rate_thanks_panel", true, int.MinValue)
        {
        }

        public override void DoStart()
        {
            base.DoStart();
            _game_name_image = GetComponentInNode<Image>("Img_title");
            _button_ok = GetComponentInNode<Button>("Button_ok");
            _text_fun = GetComponentInNode<Text>("Text_fun");
            _text_title = GetComponentInNode<Text>("Text_title");
            _button_ok_text = GetComponentInNode<Text>("Button_ok_text");
            _img_title_bg = GetComponentInNode<Image>("Img_title_bg");
            _button_ok.onClick.AddListener(() =>
            {
                // OK uses the default, non-direct close.
                Close(false);
            });


        }
        public override void Open(bool direct = false, params object[] args)
        {
            base.Open(direct, args);
            // The logo follows eGameType, which the rate panel supplies when opening this one. Any
            // other value leaves the previous sprite in place.
            switch (eGameType)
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
        }
        public override void UpdateLanguage(SystemLanguage currentLanguage)
        {
            base.UpdateLanguage(currentLanguage);
            _text_title.text = WTools.GetLanguageText(108001);
            _text_fun.text = WTools.GetLanguageText(108002);
            _button_ok_text.text = WTools.GetLanguageText(104004);
        }
        public override void DrawPanelSkin()
        {
            base.DrawPanelSkin();
            // Title and message share the fun colour, and the title background takes the main
            // colour for the game type.
            Color _funColor = MyTools.GetFunColorByGameType();
            _text_fun.color = _funColor;
            _text_title.color = _funColor;
            _img_title_bg.color = MyTools.GetMainColorByGameType();
        }
    }
}
