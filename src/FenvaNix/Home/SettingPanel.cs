/*
 * Settings screen with sound and music on/off switches, rate, send-mail and fan-page buttons, and
 * a back button. DoStart looks up each node by name and wires the handlers. Open runs after
 * PuzzledPanel has drawn the skin and syncs the switches with the audio manager's volumes. Each
 * switch row pairs a left and a right toggle, and only the right one has a listener, which writes
 * the volume, mirrors the left toggle and animates a slider. The three link buttons share one
 * click handler that tells them apart by GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace FenvaNix
{
    public class SettingPanel : PuzzledPanel
    {

        private Text _title_text;

        private Button _sound_btn;
        private Text _sound_text;
        private Toggle _sound_left_tog, _sound_right_tog;
        private Slider _sound_right_slider;

        private Button _music_btn;
        private Text _music_text;
        private Toggle _music_left_tog, _music_right_tog;
        private Slider _music_right_slider;

        private Button _rate_btn;
        private Text _rate_text;

        private Button _send_btn;
        private Text _send_text;

        private Button _fb_btn;
        private Text _fb_text;

        private Button _button_back;

        public SettingPanel() : base("setting_panel")
        {

        }

        public override void DoStart()
        {
            base.DoStart();

            _title_text = GetComponentInNode<Text>("Text_title");

            _sound_btn = GetComponentInNode<Button>("Button_sound");

            // Child lookups go by exact node name; if a node is renamed, Find returns null and the
            // GetComponent call on it throws.
            _sound_text = _sound_btn.transform.Find("Text_lable").GetComponent<Text>();

            _sound_left_tog = _sound_btn.transform.Find("Toggle_left").GetComponent<Toggle>();

            _sound_right_tog = _sound_btn.transform.Find("Toggle_right").GetComponent<Toggle>();

            // The listener ignores the new value and passes the toggle itself, so one handler
            // serves both rows; the left toggle gets no listener and is only driven from here.
            _sound_right_tog.onValueChanged.AddListener((arg0) => { OnToggleChange(_sound_right_tog); });

            _sound_right_slider = _sound_right_tog.transform.Find("Slider_right").GetComponent<Slider>();

            _music_btn = GetComponentInNode<Button>("Button_music");

            _music_text = _music_btn.transform.Find("Text_lable").GetComponent<Text>();

            _music_left_tog = _music_btn.transform.Find("Toggle_left").GetComponent<Toggle>();

            _music_right_tog = _music_btn.transform.Find("Toggle_right").GetComponent<Toggle>();

            _music_right_tog.onValueChanged.AddListener((arg0) => { OnToggleChange(_music_right_tog); });

            _music_right_slider = _music_right_tog.transform.Find("Slider_right").GetComponent<Slider>();

            _rate_btn = GetComponentInNode<Button>("Button_rate");

            // The click first goes through MyTools.DoClickScale, which is handed OnButtonClick as
            // its callback.
            WEventTriggerListener.Get(_rate_btn.gameObject).onClick += go=> {
                MyTools.DoClickScale(go, () => {
                    OnButtonClick(go);
                });
            };

            _rate_text = _rate_btn.transform.Find("Text_lable").GetComponent<Text>();

            _send_btn = GetComponentInNode<Button>("Button_send");

            WEventTriggerListener.Get(_send_btn.gameObject).onClick += go => {
                MyTools.DoClickScale(go, () => {
                    OnButtonClick(go);
                });
            };

            _send_text = _send_btn.transform.Find("Text_lable").GetComponent<Text>();

            _fb_btn = GetComponentInNode<Button>("Button_facebook");

            WEventTriggerListener.Get(_fb_btn.gameObject).onClick += go => {
                MyTools.DoClickScale(go, () => {
                    OnButtonClick(go);
                });
            };

            _fb_text = _fb_btn.transform.Find("Text_lable").GetComponent<Text>();

            _button_back = GetComponentInNode<Button>("Button_back");

            _button_back.onClick.AddListener(() => {
                WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.SecondaryButtonClick);
                WEntry.instance.GetManager<UIManager>().OpenPanel<HomePanel>();
                Close();
            });
        }

        public override void Open(bool direct = false, params object[] args)
        {
            base.Open(direct, args);

            // A volume above 0.01 counts as on, so 0.005 shows as off. Assigning isOn notifies
            // listeners when the value changes, which runs OnToggleChange and snaps the stored
            // volume to 1 or 0; for example, a saved 0.5 with the toggle off becomes 1.
            _sound_right_tog.isOn = WEntry.instance.GetManager<WAudioManager>().effect_volume > 0.01f;
            _sound_left_tog.isOn = !_sound_right_tog.isOn;

            _music_right_tog.isOn = WEntry.instance.GetManager<WAudioManager>().music_volume > 0.01f;
            _music_left_tog.isOn = !_music_right_tog.isOn;
        }

        public override void UpdateLanguage(SystemLanguage currentLanguage)
        {
            base.UpdateLanguage(currentLanguage);

            _title_text.text = WTools.GetLanguageText(101004);

            _sound_text.text = WTools.GetLanguageText(102002);

            _music_text.text = WTools.GetLanguageText(102003);

            _rate_text.text = WTools.GetLanguageText(102005);

            _send_text.text = WTools.GetLanguageText(102008);

            _fb_text.text = WTools.GetLanguageText(102009);
        }

        /// <summary>
        /// Dispatches by toggle identity; any toggle other than the two right-hand ones does
        /// nothing.
        /// </summary>
        private void OnToggleChange(Toggle tog)
        {            
            if(tog == _sound_right_tog)
            {
                // This method only ever writes volumes as a full 1 or 0; the slider follows over
                // 0.2 seconds through the DOTween extension.
                WEntry.instance.GetManager<WAudioManager>().effect_volume = tog.isOn?1:0;

                // The left toggle has no listener, so setting it does not re-enter this method.
                _sound_left_tog.isOn = !tog.isOn;

                _sound_right_slider.DOValue(tog.isOn ? 1 : 0, 0.2f);
            }
            else if(tog == _music_right_tog)
            {
                WEntry.instance.GetManager<WAudioManager>().music_volume = tog.isOn ? 1 : 0;

                _music_left_tog.isOn = !tog.isOn;

                _music_right_slider.DOValue(tog.isOn ? 1 : 0, 0.2f);
            }          
        }

        private void OnButtonClick(GameObject gb)
        {
            if(gb == _rate_btn.gameObject)
            {
                // HasRated is set before the store opens, without waiting for any result.
                Singleton<PlayerInfoData>.Instance.HasRated = true;
                MagicSDKUtil.OpenAppStoreURL();
            }
            else if(gb == _send_btn.gameObject)
            {
                MagicSDKUtil.SendEmailToUS();
            }
            else if(gb == _fb_btn.gameObject)
            {
                // Reads the global MyDefine.CurGameType, not this panel's eGameType; game types
                // other than Line and Pipe open nothing.
                switch (MyDefine.CurGameType)
                {
                    case EGameType.Line:
                        MagicSDKUtil.OpenFaceboolURL("https://fanpage.example/line/");
                        break;
                    case EGameType.Pipe:
                        MagicSDKUtil.OpenFaceboolURL("https://fanpage.example/pipe/");
                        break;
                }
            }
        }

        public override void DrawPanelSkin()
        {
            // Also reads MyDefine.CurGameType; only Line and Pipe choose a back-button sprite name
            // below.
            _title_text.color = MyTools.GetTextColorByGameType();

            string back_btn_spname = string.Empty;
            switch (MyDefine.CurGameType)
            {
                case EGameType.Line:
                    back_btn_spname = "line_btn_back";
                    break;
                case EGameType.Pipe:
                    back_btn_spname = "pipe_btn_back";
                    break;
            }

            _button_back.image.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.widgets, back_btn_spname);
        }
    }
}
