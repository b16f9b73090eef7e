/*
 * Shows the end-of-level result panel. It mirrors the player's level and experience progress from
 * PlayerInfoData, animates the star level and the experience bar until they catch up with the
 * stored values, and only then enables the next-level button. Two pairs of fields keep what the UI
 * shows apart from what the data holds. DoStart seeds both pairs from PlayerInfoData and
 * subscribes to its change events, and Opened starts CheckLevelUp. CheckLevelUp then calls itself
 * from tween callbacks, one level-up or one progress move at a time, until both pairs match.
 * Clicking next asks the current game-specific scene to load the next level and closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace FenvaNix
{
    public class BalancePanel : PuzzledPanel
    {
        ///<summary> 下一关按钮 </summary>
        private Button _button_next;

        ///<summary> 下一关文本 </summary>
        private Text _button_next_text;

        ///<summary> 关卡难度 </summary>
        private Text _level_star_text;
        
        /// <summary> 难度名称 </summary>
        private Text _text_diffculty;

        /// <summary> 玩家等级 </summary>
        private Text _text_level;
        
        /// <summary> 升级提示文本 </summary>
        private Text _text_title;

        /// <summary> 经验条 </summary>
        private Slider _exp_slider;
        
        /// <summary> 游戏标题（直观）  </summary>
        private Image _game_name_image;

        /// <summary> 升级礼包（直观）  </summary>
        private Image _gift_image;

        /// <summary> 升级时礼包定格特效 </summary>
        private Transform _full_effect_tf;

        /// <summary> 金币栏弹出的金币特效 </summary>
        private Transform _award_effect_tf;

        private int _currentDifficulty;

        private int _currentBalanceIndex;
        private int _ui_level;                  // 界面上展示的等级（并不一定等于PlayerInfoData中的等级）
        private int _data_level;                // PlayerInfoData中存储的等级

        private float _ui_progress;             // 界面上展示的经验进度（并不一定等于PlayerInfoData中的经验进度）
        private float _data_progress;           // PlayerInfoData中的经验进度
        public BalancePanel()
            : base("balance_panel", true, EUILayerID.Top)
        {
        }
        public override void DoStart()
        {
            base.DoStart();
            _level_star_text = GetComponentInNode<Text>("level_star_text");
            _text_diffculty = GetComponentInNode<Text>("Text_diffculty"); 
            _text_level = GetComponentInNode<Text>("Text_level");
            _text_title = GetComponentInNode<Text>("Text_title");
            _button_next_text = GetComponentInNode<Text>("Button_next_text");
            _button_next = GetComponentInNode<Button>("Button_next");
            // The button stays disabled until CheckLevelUp finds nothing left to animate. The
            // change-event callbacks also read this flag as meaning no animation is running.
            _button_next.interactable = false;
            _exp_slider = GetComponentInNode<Slider>("Img_bar_slider");
            _exp_slider.value = 0;
            _gift_image = GetComponentInNode<Image>("Image_gift");
            _full_effect_tf = GetComponentInNode<Transform>("full_effect");
            _full_effect_tf.gameObject.SetActive(false);
            _award_effect_tf = GetComponentInNode<Transform>("award_effect");
            _award_effect_tf.gameObject.SetActive(false);
            _game_name_image = GetComponentInNode<Image>("Img_title");

            _button_next.onClick.AddListener(OnClickNextBtn);

            // UI and data values start equal, so nothing is animated until PlayerInfoData raises a
            // change.
            _ui_level = _data_level = Singleton<PlayerInfoData>.Instance.level;
            PlayerLevelRowData nextRowData = MyTools.GetLevelRowData(_data_level + 1);
            _ui_progress = _data_progress = Singleton<PlayerInfoData>.Instance.expProgress; // 进度不用加1
          
            _exp_slider.value = _ui_progress;
            _level_star_text.text = _ui_level.ToString();

            // 监听等级和经验值变化事件
            Singleton<PlayerInfoData>.Instance.onLevelChange += PlayerInfoData_Instance_onLevelChange;
            // Neither handler updates the view directly. Each stores the new value in its data
            // field and leaves the animation toward it to CheckLevelUp.
            Singleton<PlayerInfoData>.Instance.onExpProgressChange += PlayerInfoData_Instance_onExpProgressChange;
        }
        /// <summary>
        /// 经验值发生变化时的回调
        /// </summary>
        /// <param name="crtValue"></param>
        void PlayerInfoData_Instance_onExpProgressChange(float crtValue)
        {
            _data_progress = crtValue;
            // While an animation chain runs the button is non-interactable, so the new value is
            // not acted on here. The chain's own recursive CheckLevelUp call picks it up, and
            // calling CheckLevelUp now would start a second tween chain alongside the running one.
            if (isOpened && _button_next.interactable)
            {
                CheckLevelUp();
            }
        }
        /// <summary>
        /// 等级发生变化时的回调
        /// </summary>
        /// <param name="lv"></param>
        private void PlayerInfoData_Instance_onLevelChange(int lv)
        {
            _data_level = lv;
            // Same guard as the progress handler: react only when the panel is open and idle.
            if (isOpened && _button_next.interactable)
            {
                CheckLevelUp();
            }
        }
       
        /// <summary>
        /// 选择下一关按钮回调函数
        /// </summary>
        private void OnClickNextBtn()
        {
            // Each game type has its own scene class, so the current scene is cast to the one
            // matching eGameType. An unmatched type just closes the panel.
            switch (eGameType)
            {
                case EGameType.Line:
                    ((LineGamingScene)WEntry.instance.GetManager<SceneManager>().currentScene).OnSelectNextLevel();
                    break;
                case EGameType.Pipe:
                    ((PipeGamingScene)WEntry.instance.GetManager<SceneManager>().currentScene).OnSelectNextLevel();
                    break;
                case EGameType.Tangram:
                    ((TangramGamingScene)WEntry.instance.GetManager<SceneManager>().currentScene).OnSelectNextLevel();
                    break;
            }
           

            Close(false);
        }

        public override void Open(bool direct = false,params object[] args)
        {
            base.Open(direct,args);

            // Picks the logo for the current game. Any other game type keeps the sprite the image
            // already had.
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

            // Reset on every open so the player cannot advance before Opened runs CheckLevelUp and
            // its animations finish.
            _button_next.interactable = false;
        }

        protected override void Opened()
        {
            base.Opened();
            CheckLevelUp();
        }

        public override void UpdateLanguage(SystemLanguage currentLanguage)
        {
            base.UpdateLanguage(currentLanguage);
            _text_title.text = WTools.GetLanguageText(105001);
            _button_next_text.text = WTools.GetLanguageText(105003);
        }

        // 检查等级是否增加
        private void CheckLevelUp()
        {
            // Levels are handled before progress, one level per pass. Example with UI level 3,
            // data level 5 and data progress 0.4: two passes each fill the bar to 1, flash the
            // gift, reset the bar to 0 and raise the shown level to 4 and then 5. A third pass
            // moves the bar from 0 to 0.4, and the fourth finds everything equal and enables the
            // button.
            if (_ui_level < _data_level)
            {
                _button_next.interactable = false;
                // 如果界面上展示的等级比数据中的等级小，说明等级确实增加了一级，此时需要增加一次升级动画
                _exp_slider.DOValue(1, 0.5f).OnComplete(() =>
                {
                    // Dims the gift and shows the full-bar effect for 0.4 seconds before the bar
                    // is emptied for the next level.
                    _gift_image.color = new Color(1, 1, 1, 0.1f);
                    _full_effect_tf.gameObject.SetActive(true);
                    DOVirtual.DelayedCall(0.4f, () => {
                        _exp_slider.value = 0;
                        _gift_image.color = new Color(1, 1, 1, 1);
                        _full_effect_tf.gameObject.SetActive(false);
                        // The award effect stays up through a 5-second wait. Only after that is
                        // the shown level incremented and the chain continued, so each level-up
                        // takes about 0.5 + 0.4 + 5 seconds.
                        _award_effect_tf.gameObject.SetActive(true);
                        DOVirtual.DelayedCall(5, () => {
                            ++_ui_level;
                            _level_star_text.text = _ui_level.ToString();
                            _award_effect_tf.gameObject.SetActive(false);
                            CheckLevelUp();
                        }).OnComplete(() => {
                            // Plays sound 10006 and refreshes the gold display of the current
                            // game's gaming panel, but only if that panel is open.
                            WEntry.instance.GetManager<WAudioManager>().Play(10006);
                            switch (eGameType)
                            {
                                case EGameType.Line:
                                    if (WEntry.instance.GetManager<UIManager>().GetPanel<LineGamingPanel>().isOpened)
                                    {
                                        WEntry.instance.GetManager<UIManager>().GetPanel<LineGamingPanel>().RefreshGold(Singleton<PlayerInfoData>.Instance.coin, true);
                                    }
                                    break;
                                case EGameType.Pipe:
                                    if (WEntry.instance.GetManager<UIManager>().GetPanel<PipeGamingPanel>().isOpened)
                                    {
                                        WEntry.instance.GetManager<UIManager>().GetPanel<PipeGamingPanel>().RefreshGold(Singleton<PlayerInfoData>.Instance.coin, true);
                                    }
                                    break;
                                case EGameType.Tangram:
                                    if (WEntry.instance.GetManager<UIManager>().GetPanel<TangramGamingPanel>().isOpened)
                                    {
                                        WEntry.instance.GetManager<UIManager>().GetPanel<TangramGamingPanel>().RefreshGold(Singleton<PlayerInfoData>.Instance.coin, true);
                                    }
                                    break;
                            }
                            
                        });
                        
                    });
                    
                });
            }
            else if (_ui_progress != _data_progress)
            {
                Debug.Log("当前经验值  " + _data_progress);
                // The UI value is set to the target before the tween starts. The recursive call
                // after it then sees the two values equal and falls through to enabling the
                // button, unless the data changed in the meantime.
                _ui_progress = _data_progress;
                _button_next.interactable = false;
                _exp_slider.DOValue(_data_progress, 0.5f).OnComplete(() => {
                    CheckLevelUp();
                });
            }
            else
            {
                // 可以选择下一关了
                _button_next.interactable = true;
            }

        }      
    }
}
