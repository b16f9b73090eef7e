/*
 * Small settings screen whose only wiring is a back button that plays the secondary click sound,
 * opens HomePanel and closes this panel; through PuzzledPanel it expects an EGameType as the first
 * Open argument.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenvaNix
{
    public class MySettingPanel : PuzzledPanel
    {

        private Button _button_back;

        public MySettingPanel() : base("mysetting_panel")
        {

        }

        public override void DoStart()
        {
            base.DoStart();

            _button_back = GetComponentInNode<Button>("button_back");

            _button_back.onClick.AddListener(BackToHomePanel);
        }

        private void BackToHomePanel()
        {
            WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.SecondaryButtonClick);
            WEntry.instance.GetManager<UIManager>().OpenPanel<HomePanel>();
            Close();
        }
    }
}
