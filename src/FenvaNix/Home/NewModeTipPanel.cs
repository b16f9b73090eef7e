/*
 * Tip panel with a close button and a back-to-select button, shown at high sorting order. Clicks
 * arrive through WEventTriggerListener handlers that DoStart adds and DoDestroy removes, and one
 * handler tells the two buttons apart by the clicked GameObject. Closing restores the Tangram
 * depth display when the game type is Tangram. Choosing returns to the Line difficulty panel, or
 * to level selection in the current Pipe or Tangram scene. Open and Close slide the background in
 * from the right and out to the left, and the base close waits until the slide ends.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenvaNix
{
    public class NewModeTipPanel : PuzzledPanel
    {
        private Text _title_text;
        private Text _text_unlock;
        private Text _backToSelectText;
        private Button _close_btn;
        private Button _backToSelectButton;
        RectTransform _BG;

        public NewModeTipPanel() : base("new_mode_tip_panel", true, eSortingOrder.High)
        {
        }

        public override void DoStart()
        {
            base.DoStart();
            _title_text = GetComponentInNode<Text>("Text_title");
            _text_unlock = GetComponentInNode<Text>("text_unlock");
            _backToSelectText = GetComponentInNode<Text>("BackToSelectText");
            _BG = GetComponentInNode<RectTransform>("BG");
            _close_btn = GetComponentInNode<Button>("button_close");
            _backToSelectButton = GetComponentInNode<Button>("BackToSelectButton");
            // Both buttons share OnClickBtn, which receives the clicked object.
            WEventTriggerListener.Get(_close_btn.gameObject).onClick += OnClickBtn;
            WEventTriggerListener.Get(_backToSelectButton.gameObject).onClick += OnClickBtn;
        }

        public override void DoDestroy()
        {
            base.DoDestroy();
            // The handlers are detached only when gameobject is still non-null after the base
            // teardown.
            if (gameobject != null)
            {
                WEventTriggerListener.Get(_close_btn.gameObject).onClick -= OnClickBtn;
                WEventTriggerListener.Get(_backToSelectButton.gameObject).onClick -= OnClickBtn;
            }
        }

        public override void UpdateLanguage(SystemLanguage currentLanguage)
        {
            base.UpdateLanguage(currentLanguage);
            _title_text.text = WTools.GetLanguageText(110001);
            _text_unlock.text = WTools.GetLanguageText(110002);
            _backToSelectText.text = WTools.GetLanguageText(110003);
        }
        
        public override void Open(bool direct = false, params object[] args)
        {
            base.Open(direct, args);
            MyTools.ItemFlyToTargetPos(_BG, new Vector2(700, 0), Vector2.zero, 0.5f);
        }

        private void OnClickBtn(GameObject obj)
        {
            // Any click that is not on the close button is treated as the choose action.
            if (obj == _close_btn.gameObject)
            {
                WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.SecondaryButtonClick);
                OnClickCloseBtn();
            }
            else
            {
                WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.MainButtonClick);
                OnClickChooseBtn();
            }
        }

        public void OnClickCloseBtn()
        {
            // Close only starts the slide-out, so the game-type actions below run while the panel
            // is still animating.
            Close();
            switch (eGameType)
            {
                // Line and Pipe need nothing extra when the tip is simply closed.
                case EGameType.Line:
                    break;
                case EGameType.Pipe:
                    break;
                case EGameType.Tangram:
                    WEntry.instance.GetManager<UIManager>().GetPanel<TangramMainPanel>()
                        .ShowAllTangramWithDepth(true);
                    break;
            }
        }
        
        public void OnClickChooseBtn()
        {
            Close();
            switch (eGameType)
            {
                case EGameType.Line:
                    WEntry.instance.GetManager<UIManager>().GetPanel<LineGamingPanel>()
                        .BackToChooseDifficultyPanel();
                    break;
                case EGameType.Pipe:
                    // After UIManager.ClosePanel(null, true), the current scene is cast to
                    // PipeGamingScene. If it is another scene type, the cast throws
                    // InvalidCastException.
                    WEntry.instance.GetManager<UIManager>().ClosePanel(null, true);
                    ((PipeGamingScene)WEntry.instance.GetManager<SceneManager>().currentScene).OnBackSelectLevel();
                    break;
                case EGameType.Tangram:
                    WEntry.instance.GetManager<UIManager>().ClosePanel(null, true);
                    ((TangramGamingScene)WEntry.instance.GetManager<SceneManager>().currentScene)
                        .OnBackSelectLevel();
                    break;
            }
        }
        
        public override void Close(bool direct = false)
        {
            // base.Close is deferred to the callback after the 0.25 second slide to x = -700.
            MyTools.ItemFlyToTargetPos(_BG, _BG.anchoredPosition, new Vector2(-700, 0), 0.25f, () => { base.Close(direct); });
        }
    }
}
