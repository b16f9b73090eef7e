/*
 * Shows the language choices as a toggle group. Preloading adds the language component asset.
 * DoStart creates one LanguageComponent per offered language and marks the one matching the
 * configured language. UpdateLanguage refreshes the title.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace FenvaNix
{
    public class LanguagePanel : WPanel
    {

        private Text _title_text;

        private ToggleGroup _tog_group;

        private Dictionary<SystemLanguage, LanguageComponent> _langeuage2componentDict = new Dictionary<SystemLanguage, LanguageComponent>();

        public LanguagePanel() : base("language_panel", 600)
        {

        }

        public override List<string> ParsePreLoadComponents(params object[] args)
        {
            List<string> res = base.ParsePreLoadComponents(args);

            res.Add(WEntry.instance.GetManager<UIManager>().GetUIAssetShortPath("language_component", UIAssetType.Component));

            return res;
        }

        public override void DoStart()
        {
            base.DoStart();

            _title_text = GetComponentInNode<Text>("Text_title");

            _tog_group = GetComponentInNode<ToggleGroup>("Content");

            // Only Chinese and English are offered; the dictionary maps a language to its entry so
            // the current one can be looked up.
            _langeuage2componentDict.Add(SystemLanguage.Chinese, new LanguageComponent(SystemLanguage.Chinese, _tog_group));
            _langeuage2componentDict.Add(SystemLanguage.English, new LanguageComponent(SystemLanguage.English, _tog_group));

            if (_langeuage2componentDict.ContainsKey(WEntry.instance.config.currentLanguage))
            {
                // SetIsOnWithoutNotify keeps LanguageComponent.OnToggleChange from firing, which
                // would re-apply the language and close this panel while it opens; NotifyToggleOn
                // then lets the group turn the others off.
                _langeuage2componentDict[WEntry.instance.config.currentLanguage].toggle.SetIsOnWithoutNotify(true);
                _tog_group.NotifyToggleOn(_langeuage2componentDict[WEntry.instance.config.currentLanguage].toggle);
            }
            else
            {
                // Any other configured language leaves no entry selected.
                _tog_group.SetAllTogglesOff();
            }
        }

        public override void UpdateLanguage(SystemLanguage currentLanguage)
        {
            base.UpdateLanguage(currentLanguage);

            _title_text.text = WTools.GetLanguageText(109001);
        }
    }
}
