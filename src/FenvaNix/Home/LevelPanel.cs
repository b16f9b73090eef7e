/*
 * Shows the player's current level in a high-priority panel with localized title, body and OK
 * texts. DoStart finds the child widgets by node name and wires the close and OK buttons to one
 * shared handler, which plays a click sound and closes the panel. UpdateLanguage refills the fixed
 * texts from language ids. Open rewrites the level number from the shared player data each time
 * the panel is shown, so a level gained while the panel was hidden is shown on the next open.
 */
using UnityEngine.UI;
using UnityEngine;

namespace FenvaNix
{
    /// <summary>
    /// 关卡难度界面
    /// </summary>
    public class LevelPanel : WPanel
    {
        private Text _title_text;
        private Button _close_btn;
        private Text _content_top_text;
        private Text _level_text;
        private Text _content_bottom_text;
        private Button _ok_btn;
        private Text _ok_text;

        public LevelPanel() : base("level_panel", eSortingOrder.High)
        {

        }

        /// <summary>
        /// Widget lookups must finish here before UpdateLanguage or Open write to the texts.
        /// </summary>
        public override void DoStart()
        {
            base.DoStart();
            _title_text = GetComponentInNode<Text>("Text_title");
            _close_btn = GetComponentInNode<Button>("Button_close");
            // Close and OK share OnClickBtn, so dismissing and confirming do the same thing.
            _close_btn.onClick.AddListener(OnClickBtn);
            _content_top_text = GetComponentInNode<Text>("Text_content_top");
            _level_text = GetComponentInNode<Text>("Text_level_info");
            _content_bottom_text = GetComponentInNode<Text>("Text_content_bottom");
            _ok_btn = GetComponentInNode<Button>("Button_ok");
            _ok_btn.onClick.AddListener(OnClickBtn);
            _ok_text = GetComponentInNode<Text>("Text_lable");
        }

        public override void UpdateLanguage(SystemLanguage currentLanguage)
        {
            base.UpdateLanguage(currentLanguage);
            _title_text.text = WTools.GetLanguageText(104001);
            _content_top_text.text = WTools.GetLanguageText(104002);
            _content_bottom_text.text = WTools.GetLanguageText(104003);
            _ok_text.text = WTools.GetLanguageText(104004);
        }

        public override void Open(bool direct = false, params object[] args)
        {
            base.Open(direct, args);
            // Read on every Open rather than once in DoStart, so the number is never older than
            // the last time the panel was shown.
            _level_text.text = Singleton<PlayerInfoData>.Instance.level.ToString();
        }

        private void OnClickBtn()
        {
            WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.SecondaryButtonClick);
            Close(false);
        }
    }
}
