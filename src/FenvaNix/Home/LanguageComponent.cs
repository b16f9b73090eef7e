/*
 * Builds one language entry inside a toggle group. The constructor passes its name and the group's
 * transform to the base, joins its Toggle to the group, listens for changes and shows the language
 * name. Turning the toggle on switches the configured language and swaps the language panel for
 * the settings panel. DoDestroy removes the listener and the group registration that the
 * constructor made.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenvaNix
{
    public class LanguageComponent : WPoolUIComponent
    {
        private Text _lable_text;
        private Toggle _toggle;
        private ToggleGroup _toggleGroup;
        private SystemLanguage _language;

        public LanguageComponent(SystemLanguage language, ToggleGroup group) : base("language_component", group.transform) 
        {
            _language = language;
            _toggleGroup = group;
            _lable_text = GetComponentInNode<Text>("Label");
            _toggle = gameObject.GetComponent<Toggle>();
            _toggle.group = _toggleGroup;
            _toggleGroup.RegisterToggle(_toggle);

            _toggle.onValueChanged.AddListener(OnToggleChange);

            UpdateLanguage();
        }

        public Toggle toggle
        {
            get
            {
                return _toggle;
            }
        }
        /// <summary>
        /// 重写更新语言方法,刷新文本
        /// </summary>
        public override void UpdateLanguage(SystemLanguage currentLanguage= SystemLanguage.Unknown)
        {
            base.UpdateLanguage(currentLanguage);

            // The text key is 410000 plus this entry's enum value, so English (value 10) reads key
            // 410010; the label names this entry's language, whatever currentLanguage is.
            _lable_text.text = WTools.GetLanguageText(410000 + (int)_language);
        }


        private void OnToggleChange(bool value)
        {           
            // A group also fires this with false on the toggle it turns off when another turns on,
            // so only the newly selected entry acts.
            if (_toggle.isOn)
            {
                WEntry.instance.config.ChangeLanguage(_language);

                WEntry.instance.GetManager<UIManager>().ClosePanel<LanguagePanel>(false);

                WEntry.instance.GetManager<UIManager>().OpenPanel<SettingPanel>();
            }
        }

        public override void DoDestroy()
        {
            _toggle.onValueChanged.RemoveListener(OnToggleChange);

            _toggleGroup.UnregisterToggle(_toggle);

            base.DoDestroy();
        }
    }
}
