/*
 * Hosts the top-level toggle panel for the current game type. Opening it also opens HomePanel with
 * the same game type and tweens the background camera colour to a warm tone over half a second.
 * OnButtonClick sends the rate, data and settings buttons to their actions. Rating marks the
 * player as having rated and opens the store page. Data and settings each close the two sibling
 * panels they do not need before opening their own, so that path leaves only one of HomePanel,
 * MedalPanel and SettingPanel open.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FenvaNix
{
    public class MainPanel : PuzzledPanel
    {
        Button _button_rate;
        Button _button_data;
        Button _button_setting;


        public MainPanel() : base("toggle_panel", true, eSortingOrder.Normal)
        {

        }

        public override void DoStart()
        {
            base.DoStart();
        }

        public override void Open(bool direct = false, params object[] args)
        {
            base.Open(direct, args);
            // eGameType is passed on so HomePanel opens for the same game type as this panel.
            WEntry.instance.GetManager<WUIManager>().OpenPanel<HomePanel>(false, null, eGameType);
            WEntry.instance.GetManager<UIManager>().bgCamera.DOColor(new Color32(255, 246, 228, 255), 0.5f);
        }

        void OnToggleSelect(Toggle tog)
        {
        }

        void OnButtonClick(Button btn)
        {
            WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.MainButtonClick);
            // Buttons are told apart by comparing the sender with each stored button field.
            if (btn.Equals(_button_rate))
            {
                // 只要进入过评分界面，判断为已经评分过了
                Singleton<PlayerInfoData>.Instance.HasRated = true;
                MagicSDKUtil.OpenAppStoreURL();
            }
            else if (btn.Equals(_button_data))
            {
                WEntry.instance.GetManager<WUIManager>().ClosePanel<HomePanel>();
                WEntry.instance.GetManager<WUIManager>().ClosePanel<SettingPanel>();
                WEntry.instance.GetManager<WUIManager>().OpenPanel<MedalPanel>(false,null,eGameType);
            }
            else if (btn.Equals(_button_setting))
            {
                WEntry.instance.GetManager<WUIManager>().ClosePanel<HomePanel>();
                WEntry.instance.GetManager<WUIManager>().ClosePanel<MedalPanel>();
                WEntry.instance.GetManager<WUIManager>().OpenPanel<SettingPanel>(false,null, eGameType);
            }
        }

    }
}
