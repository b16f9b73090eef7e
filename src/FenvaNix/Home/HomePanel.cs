/*
 * Drives the home screen: a top banner with player level, experience and coins, the game logo and
 * icon, a play button, four bottom buttons, and a daily prize wheel overlay. DoStart finds the
 * widgets by node name, wires click handlers, subscribes to player-data change events and, for the
 * Line game, decides whether to show the wheel and the daily-challenge button. Open picks sprites
 * per game type, plays the entry animations, refreshes labels, and starts either the first-play
 * guide or the daily-button shake. A wheel spin runs RotateDial, then ShowBonous; the countdown to
 * the next free spin is polled each frame in DoUpdate through _timeCountBegin.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

namespace FenvaNix
{
    /// <summary>
    /// 根面板主界面
    /// </summary> 
    public class HomePanel : PuzzledPanel
    {
        /// <summary>
        /// Values line up with DialRowData.dialType, which ShowBonous compares against after
        /// casting to int.
        /// </summary>
        private enum BonousType
        {
            Gold = 1,
            Diamond = 2,
        }

        private Button _button_star;
        private Text _lv_text;
        private Slider _exp_slider;
        private Image _user_image;
        private Image _image_coin_bg;
        private Image _sliderBG;
        private Text _user_name_text;
        private Text _coin_text;
        private Button _plus_button;
        private VerticalLayoutGroup _gifts_group;
        private List<GiftComponentInHome> _giftComponentList = new List<GiftComponentInHome>();
        private Image _game_name_image;
        private Image _game_icon_image;
        private Text _pass_level_text;
        private Text _pass_diff_text;
        private Button _ad_buton;
        private Button _play_buton;
        private Text _play_text;
        private Button _more_game_buton;
        private Text _more_game_text;
        private Button _button_rate;
        private Button _button_data;
        private Button _button_setting;
        private Button _button_daily;
        private List<RectTransform> _bottomBtnList = new List<RectTransform>();
        private RectTransform _dial_parent;
        private RectTransform _bottom_group;
        private RectTransform _image_top_banner;
        private RectTransform _alpha_mask;
        private Button _button_spin;
        private Button _button_ad_spin;
        private Button _button_close;
        private Text _button_ad_spin_text;
        private Text _button_spin_text;
        private Text _text_title;
        private Text _text_bonous;
        private Image _dial;
        private Image _bonous_mask;
        private Image _bonous_result;
        private Image _image_watch_ad;
        private Image _coin;
        /// <summary>
        /// Wheel rows keyed by sheet key, filled in DoStart. RotateDial sums their odds in
        /// enumeration order, so the order decides which row a roll lands on.
        /// </summary>
        private Dictionary<int, DialRowData> dialDataDic;
        private Image _finger_hint, _hint_area, _finger;

        /// <summary>
        /// Set by Open from CheckFlowGuide; Close reads it to decide whether _flowGuide has to be
        /// destroyed.
        /// </summary>
        private bool _hasOpenFlowGuideBtn;
        private ItemIconComponent _flowGuide;
        
        private WelcomeGuide _welcomeGuide;

        /// <summary>
        /// Finger positions handed to WelcomeGuide.BeginGuide on a first play.
        /// </summary>
        private readonly List<Vector2> _fingerPosQueue = new List<Vector2> {new Vector2(186, -200)};

        /// <summary>
        /// Bottom buttons mapped to the anchored positions they had before the daily button was
        /// hidden. CheckDailyChallenge fills it and ShowChanllengeModeAnimation moves the buttons
        /// back to these positions.
        /// </summary>
        private Dictionary<Button, Vector2> _toAnimateBtnDict = new Dictionary<Button, Vector2>();
        /// <summary>
        /// The running shake sequence on the daily button. It is kept so a new call can kill it and
        /// reset the rotation before starting again.
        /// </summary>
        private Tween _dailyShakeTween;

        /// <summary>
        /// Maps a gold prize amount to the wheel angles where that amount sits under the fixed
        /// pointer. A prize of 20 rotates the wheel by 90 or 270 degrees on top of the full turns.
        /// Every gold bonousNum in the dial sheet must be one of these keys, or the lookup in
        /// RotateDial throws.
        /// </summary>
        private readonly Dictionary<int, List<int>> _gold_rotateAngle_Dic = new Dictionary<int, List<int>>
        {
            {5, new List<int>{0,180}},
            {10, new List<int>{45,225}},
            {20, new List<int>{90,270}},
            {30, new List<int>{135}},
            {50, new List<int>{315}},
        };

        /// <summary>
        /// True while the wheel is waiting for the next free spin. DoUpdate only updates the
        /// countdown text while this flag is set.
        /// </summary>
        private bool _timeCountBegin;
        /// <summary>
        /// The current half-swing of the prize image. It is replaced on each swing, so killing it
        /// stops the endless back-and-forth loop.
        /// </summary>
        private Tweener _bonousTweener;

        public HomePanel() : base("home_panel", true)
        {
        }

        public override List<string> ParsePreLoadComponents(params object[] args)
        {
            // The gift component asset is added to the base list so it is loaded along with the
            // panel.
            var loadList = base.ParsePreLoadComponents(args);
            loadList.Add(WEntry.instance.GetManager<WUIManager>().GetUIAssetShortPath("gift_component"));
            return loadList;
        }

        public override void DoStart()
        {
            base.DoStart();
            _button_star = GetComponentInNode<Button>("Button_star");
            _image_top_banner = GetComponentInNode<RectTransform>("Image_top_banner");
            // The star button and the level text both go through OnClickBtn, which opens
            // LevelPanel for either.
            _button_star.onClick.AddListener(() => { OnClickBtn(_button_star.gameObject); });

            _lv_text = GetComponentInNode<Text>("Text_lv");
            WEventTriggerListener.Get(_lv_text.gameObject).onClick += (go) => { MyTools.DoClickScale(go, ()=> { OnClickBtn(go); }); };
            
            _exp_slider = GetComponentInNode<Slider>("Slider_exp");
            _user_image = GetComponentInNode<Image>("Image_user_icon");
            _image_coin_bg = GetComponentInNode<Image>("Image_coin_bg");
            _sliderBG = GetComponentInNode<Image>("Background");
            _user_name_text = GetComponentInNode<Text>("Text_user_name");
            _coin_text = GetComponentInNode<Text>("Text_home_coin");
            _plus_button = GetComponentInNode<Button>("Button_plus");
            _gifts_group = GetComponentInNode<VerticalLayoutGroup>("Group_gifts");

            _game_name_image = GetComponentInNode<Image>("Image_game_name");
            _game_icon_image = GetComponentInNode<Image>("Image_game_icon");

            _pass_level_text = GetComponentInNode<Text>("Text_pass_level");
            _pass_diff_text = GetComponentInNode<Text>("Text_pass_diff");

            _ad_buton = GetComponentInNode<Button>("Button_ad");
            _play_buton = GetComponentInNode<Button>("Button_play");
            _play_text = GetComponentInNode<Text>("Text_play");
            _more_game_buton = GetComponentInNode<Button>("Button_more_game");
            _more_game_text = GetComponentInNode<Text>("Text_more_game");
            
            
            _finger_hint = GetComponentInNode<Image>("finger_hint");
            _hint_area = GetComponentInNode<Image>("hint_area");
            _finger = GetComponentInNode<Image>("finger");
            _alpha_mask = GetComponentInNode<RectTransform>("Alpha_mask");

            _bottom_group = GetComponentInNode<RectTransform>("Bottom_group");
            _button_rate = GetComponentInNode<Button>("Button_rate");
            _button_data = GetComponentInNode<Button>("Button_data");
            _button_setting = GetComponentInNode<Button>("Button_setting");
            _button_daily = GetComponentInNode<Button>("Button_daily");
            
            // This order (rate, daily, data, setting) decides the staggered pop-in delays in
            // PlayHomePanelOpenAnimation.
            _bottomBtnList.Add(_button_rate.GetComponent<RectTransform>());
            _bottomBtnList.Add(_button_daily.GetComponent<RectTransform>());
            _bottomBtnList.Add(_button_data.GetComponent<RectTransform>());
            _bottomBtnList.Add(_button_setting.GetComponent<RectTransform>());

            _button_rate.onClick.AddListener((() =>
            {
                MyTools.DoClickScale(_button_rate.gameObject, () => { OnBottomButtonClick(_button_rate);});
                
            }));
            _button_daily.onClick.AddListener((() =>
            {
                MyTools.DoClickScale(_button_daily.gameObject, () => { OnBottomButtonClick(_button_daily);});
            }));
            _button_data.onClick.AddListener((() =>
            {
                MyTools.DoClickScale(_button_data.gameObject, () => { OnBottomButtonClick(_button_data);});
            }));
            _button_setting.onClick.AddListener((() =>
            {
                MyTools.DoClickScale(_button_setting.gameObject, () => { OnBottomButtonClick(_button_setting);});
            }));

            WEventTriggerListener.Get(_play_buton.gameObject).onClick += go =>
            {
                MyTools.DoClickScale(go ,()=> { OnClickBtn(go); });
            };

            // These handlers keep the coin label, the level and experience bar, and the level info
            // current while the panel exists, without waiting for the next Open.
            Singleton<PlayerInfoData>.Instance.onCoinChange += value => _coin_text.text = value.ToString();
            Singleton<PlayerInfoData>.Instance.onLevelChange += value => UpdatePlayerLevelInfo();
            Singleton<PlayerInfoData>.Instance.onExpChange += value => UpdatePlayerLevelInfo();
            Singleton<PlayerInfoData>.Instance.onLevelInfoChange += (gameTypeMode, diff, levelIndex, passTimes) => UpdateGameLevelInfo();
            
            // DifficultyPanel is opened, and its open callback closes it again right away.
            WEntry.instance.GetManager<UIManager>().OpenPanel<DifficultyPanel>(false,
                        panel => { WEntry.instance.GetManager<UIManager>().ClosePanel<DifficultyPanel>(false); });
            
            #region dialDlg赋值
            _dial_parent = GetComponentInNode<RectTransform>("dial_parent");
            _button_ad_spin_text = GetComponentInNode<Text>("button_ad_spin_text");
            _button_spin_text = GetComponentInNode<Text>("button_spin_text");
            _text_bonous = GetComponentInNode<Text>("text_bonous");
            _text_title = GetComponentInNode<Text>("text_title");
            _button_spin = GetComponentInNode<Button>("button_spin");
            _button_ad_spin = GetComponentInNode<Button>("button_ad_spin");
            _button_close = GetComponentInNode<Button>("button_close");
            _dial = GetComponentInNode<Image>("dial");
            _bonous_mask = GetComponentInNode<Image>("bonous_mask");
            _bonous_result = GetComponentInNode<Image>("bonous_result");
            _coin = GetComponentInNode<Image>("coin");
            _image_watch_ad = GetComponentInNode<Image>("image_watch_ad");

            // The prize overlay starts hidden; ShowBonous shows it for about two seconds after
            // each spin.
            _bonous_mask.gameObject.SetActive(false);
            dialDataDic = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<DialSheetData>().key2RowDataDict;
            
            // A free spin passes true, so RotateDial uses the first-spin odds column and, once
            // done, sets the next free spin to tomorrow.
            _button_spin.onClick.AddListener(() =>
            {
                MyTools.DoClickScale(_button_spin.gameObject, () => { RotateDial(_button_spin, true);});
            });
            // The callback is registered before ShowVideo, so the ad-paid spin (second-spin odds)
            // starts from the video callback. When HasVideo is false, a tap only plays the click
            // scale.
            _button_ad_spin.onClick.AddListener(() =>
            {
                MyTools.DoClickScale(_button_ad_spin.gameObject, null, true);
                if (MagicSingleton<MagicSdk>.Instance.HasVideo())
                {
                    MagicSingleton<MagicAndroidSDK>.Instance.SetVideoCallBack(() => { RotateDial(_button_ad_spin, false); }, null);
                    MagicSingleton<MagicSdk>.Instance.ShowVideo();
                }
            });
            _button_close.onClick.AddListener(() =>
            {
                WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.SecondaryButtonClick);
                _dial_parent.gameObject.SetActive(false);
            });

            // The close and ad-spin buttons are hidden until a free spin finishes; RotateDial's
            // completion reveals them.
            _button_ad_spin.gameObject.SetActive(false);
            _button_close.gameObject.SetActive(false);
            
            // The wheel and the daily-challenge setup run only for the Line game; Open hides the
            // daily button for Pipe and Tangram.
            if (MyDefine.CurGameType == EGameType.Line)
            {
                CheckDial();
                CheckDailyChallenge();
            }
            #endregion
        }

        /// <summary>
        /// 检测是否达成免费抽奖条件
        /// </summary>
        private void CheckDial()
        {
            // The wheel is not offered on a first play. Otherwise it is shown after a 0.1 s delay
            // only when NextEnableSpinTime is today or earlier. Because RotateDial sets it to
            // tomorrow's midnight, the wheel returns at the start of the next calendar day.
            if (!Singleton<PlayerInfoData>.Instance.IsFirstPlay)
            {
                DOVirtual.DelayedCall(0.1f, () =>
                {
                    _dial_parent.gameObject.SetActive(Singleton<PlayerInfoData>.Instance.NextEnableSpinTime <= DateTime.Today);
                });
            }
        }

        private void CheckDailyChallenge()
        {
            ChallengeMgr challengeMgr = MagicSingleton<ChallengeMgr>.Instance; //创建时检测新的一天
            // When the daily challenge is already allowed to show, the layout is left as is and
            // the daily button stays visible.
            if (Singleton<PlayerInfoData>.Instance.EnableShowDailyChallenge)
            {
                return;
            }
            
            // The three other buttons' positions are captured while the daily button is still in
            // the row, so ShowChanllengeModeAnimation can later slide them back to make room for
            // it.
            _toAnimateBtnDict.Clear();
            _toAnimateBtnDict.Add(_button_rate, _button_rate.GetComponent<RectTransform>().anchoredPosition);
            _toAnimateBtnDict.Add(_button_data, _button_data.GetComponent<RectTransform>().anchoredPosition);
            _toAnimateBtnDict.Add(_button_setting, _button_setting.GetComponent<RectTransform>().anchoredPosition);
            
            _button_daily.DOKill();
            _button_daily.gameObject.SetActive(false);
            // With the daily button inactive, the enabled layout group closes the gap and spreads
            // the three remaining buttons across the row.
            var horizontalLayoutGroup = _bottom_group.GetComponent<HorizontalLayoutGroup>();
            horizontalLayoutGroup.enabled = true;
        }

        public void ShowChanllengeModeAnimation()
        {
            // Input is blocked for the whole animation (1 s of sliding plus 0.44 s of pop-in) and
            // is re-enabled in the final OnComplete.
            SetUiInteractable(false);
            var horizontalLayoutGroup = _bottom_group.GetComponent<HorizontalLayoutGroup>();
            // The layout group is switched off first; otherwise it would override the DOAnchorPos
            // tweens on its children every layout pass.
            horizontalLayoutGroup.enabled = false;
            var animateTime = 1f;
            // If CheckDailyChallenge returned early, the dictionary is empty, so nothing slides
            // and only the pop-in runs.
            foreach (var button in _toAnimateBtnDict.Keys)
            {
                button.GetComponent<RectTransform>().DOAnchorPos(_toAnimateBtnDict[button], animateTime);
            }
            
            // The daily button appears only after the slide ends. It grows from zero through 1.08,
            // 0.98 and 1.04 to 1 in four 0.11 s steps.
            DOVirtual.DelayedCall(animateTime, () =>
            {
                _button_daily.gameObject.SetActive(true);
                _button_daily.transform.localScale = Vector3.zero;
                DOTween.Sequence().Append(
                    _button_daily.transform.DOScale(1.08f, 0.11f)).SetEase(Ease.Linear)
                    .Append(_button_daily.transform.DOScale(0.98f, 0.11f))
                    .Append(_button_daily.transform.DOScale(1.04f, 0.11f))
                    .Append(_button_daily.transform.DOScale(1f, 0.11f))
                    .OnComplete(() =>
                    {
                        SetUiInteractable(true);
                        CheckPlayDailyShakeAnimation();
                    });
            });
        }

        public void SetUiInteractable(bool enable)
        {
            // The mask is active exactly when interaction is disabled.
            _alpha_mask.gameObject.SetActive(!enable);
        }

        private void CheckPlayDailyShakeAnimation()
        {
            // Any running shake is stopped, and the rotation is snapped back to zero so a
            // half-finished swing does not leave the button tilted.
            if (_dailyShakeTween != null)
            {
                _button_daily.transform.localRotation = Quaternion.identity;
                _dailyShakeTween.Kill();
                _dailyShakeTween = null;
            }
            
            // No shake when the challenge isn't enabled or was already entered today. Because each
            // round reschedules this check, the loop stops by itself once either condition becomes
            // true.
            if (!Singleton<PlayerInfoData>.Instance.EnableShowDailyChallenge || Singleton<PlayerInfoData>.Instance.HasEnterChallengeToday)
            {
                return;
            }

            // One round swings through -30, 25, -15, 10, -10 and 0 degrees in 0.76 s. OnComplete
            // then waits 1.5 s and calls this method again, which repeats the round about every
            // 2.26 s.
            _dailyShakeTween = DOTween.Sequence().Append(
                    _button_daily.transform.DORotate(new Vector3(0, 0, -30), 0.1f))
                .Append(_button_daily.transform
                    .DORotate(new Vector3(0, 0, 25), 0.2f))
                .Append(_button_daily.transform
                    .DORotate(new Vector3(0, 0, -15), 0.12f))
                .Append(_button_daily.transform
                    .DORotate(new Vector3(0, 0, 10), 0.12f))
                .Append(_button_daily.transform
                    .DORotate(new Vector3(0, 0, -10), 0.12f))
                .Append(_button_daily.transform
                    .DORotate(new Vector3(0, 0, 0), 0.1f))
                .OnComplete(() =>
                {
                    _button_daily.transform.localRotation = Quaternion.identity;
                    DOVirtual.DelayedCall(1.5f, CheckPlayDailyShakeAnimation);
                });
        }
        
        public override void Open(bool direct = false, params object[] args)
        {
            base.Open(direct, args);
            // The background camera colour fades to the current game type's main colour over 0.5
            // s.
            WEntry.instance.GetManager<UIManager>().bgCamera.DOColor(MyTools.GetMainColorByGameType(), 0.5f);
            // The Line case leaves the bottom row as CheckDailyChallenge and
            // ShowChanllengeModeAnimation arranged it. The other two game types always hide the
            // daily button and let the layout group space the rest.
            switch (eGameType)
            {
                case EGameType.Line:
                    _game_name_image.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.widgets,
                        "lines_logo");
                    _game_icon_image.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.widgets,
                        "lines_icon_128");
                    break;
                case EGameType.Pipe:
                    _game_name_image.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.widgets,
                        "pipes_logo");
                    _game_icon_image.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.widgets,
                        "pipes_icon_128");

                    _bottom_group.GetComponent<HorizontalLayoutGroup>().enabled = true;
                    _button_daily.gameObject.SetActive(false);
                    break;
                case EGameType.Tangram:
                    _game_name_image.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.widgets,
                        "tangram_logo");
                    _game_icon_image.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.widgets,
                        "tangram_icon_128");

                    _bottom_group.GetComponent<HorizontalLayoutGroup>().enabled = true;
                    _button_daily.gameObject.SetActive(false);
                    break;
                    
            }
            
            // The logo sprite differs per game, so the image is resized to the sprite's own size
            // after it is swapped.
            _game_name_image.SetNativeSize();
            // The gifts column is hidden when no gift children were added to it.
            _gifts_group.gameObject.SetActive(_gifts_group.transform.childCount != 0);
            
            PlayHomePanelOpenAnimation();
            
            UpdatePlayerLevelInfo();
            UpdateGameLevelInfo();
            
            // On a first play, a new WelcomeGuide walks the finger over the listed buttons. On
            // later opens, any guide left over is ended and its finger hint hidden before the
            // daily shake check starts.
            if (Singleton<PlayerInfoData>.Instance.IsFirstPlay)
            {
                _welcomeGuide = new WelcomeGuide();

                _welcomeGuide.BeginGuide(_finger_hint.rectTransform, _finger.rectTransform, _hint_area.rectTransform,
                    new List<Button>()
                        {_button_rate, _button_data, _button_setting, _button_daily, _button_star}, _fingerPosQueue);
            }
            else
            {
                CleanWelcomeGuide();
                
                CheckPlayDailyShakeAnimation();
            }

            // The flow-guide icon is decided each time the panel opens. Each time it is shown,
            // ShowFlowGuideNumber goes up by one, and that count is what CheckFlowGuide passes on
            // next time.
            _hasOpenFlowGuideBtn = CheckFlowGuide();
            if (_hasOpenFlowGuideBtn)
            {
                Singleton<PlayerInfoData>.Instance.ShowFlowGuideNumber++;

                var index = MagicSDKUtil.GetInfo2HomeIcon();

                // The icon is created at local x 500 and slides left to x 250 over 0.75 s. Close
                // destroys it.
                _flowGuide = new ItemIconComponent(this, gameobject.GetComponent<RectTransform>(), IconType.homeIcon);
                _flowGuide.gameObject.transform.localPosition = new Vector3(500, 450);
                _flowGuide.gameObject.transform.DOLocalMoveX(250, 0.75f);
                _flowGuide.ShowOtherGameIcon(index);
            }
        }

        private bool CheckFlowGuide()
        {
            // When the icon version reported by the SDK changes, the show and click counters are
            // reset, so the new icon is judged from zero.
            if (MagicSDKUtil.CheckIconVersionUpdate(Singleton<PlayerInfoData>.Instance.IconVerion))
            {
                Singleton<PlayerInfoData>.Instance.ShowFlowGuideNumber = 0;
                Singleton<PlayerInfoData>.Instance.ClickFlowGuideNumber = 0;
                Singleton<PlayerInfoData>.Instance.HasClickFlowGuideBtn = 0;
            }

            //满足一定条件出现
            return MagicSDKUtil.CheckOpenGuideIcon(Singleton<PlayerInfoData>.Instance.ShowFlowGuideNumber,
                Singleton<PlayerInfoData>.Instance.ClickFlowGuideNumber);
        }

        private void CleanWelcomeGuide()
        {
            // EndGuide is called only for a guide that still exists. The finger hint is hidden
            // either way, since it may be active even without a guide object.
            if (_welcomeGuide != null)
            {
                _welcomeGuide.EndGuide();
                _welcomeGuide = null;
            }
            _finger_hint.gameObject.SetActive(false);
        }
        
        private void PlayHomePanelOpenAnimation()
        {
            // The banner starts 144 units above its resting position and slides down over 0.5 s.
            _image_top_banner.anchoredPosition = new Vector2(0, 144);
            _image_top_banner.DOAnchorPosY(0, 0.5f);
            
            // The logo starts at x -900, off screen to the left, then overshoots to 20, -20 and 15
            // before settling at 0, taking 0.7 s in total.
            _game_name_image.rectTransform.anchoredPosition= new Vector2(-900, _game_name_image.rectTransform.anchoredPosition.y);
            DOTween.Sequence().Append(
                    _game_name_image.rectTransform.DOAnchorPosX(20f, 0.25f))
                .Append(_game_name_image.rectTransform.DOAnchorPosX(-20f, 0.15f))
                .Append(_game_name_image.rectTransform.DOAnchorPosX(15f, 0.15f))
                .Append(_game_name_image.rectTransform.DOAnchorPosX(0f, 0.15f));
            
            PlayScaleAnimation(_play_buton.transform, 0.2f, 0.3f);
            for (var i = 0; i < _bottomBtnList.Count; i++)
            {
                var btn = _bottomBtnList[i];
                // The stagger is spread over 0.3 s across the list. With four buttons the delays
                // are 0.6, 0.675, 0.75 and 0.825 s, all after the play button's 0.3 s start.
                PlayScaleAnimation(btn, 0.3f, 0.6f + i * 0.3f / _bottomBtnList.Count);
            }
        }
        
        private void PlayScaleAnimation(Transform toAnimateTransform, float firstPlayTime, float delayPlayTime)
        {
            // The scale is zeroed right away so the element stays invisible during the delay. It
            // then pops to 1.05 over firstPlayTime and wobbles through 0.95, 1.02 and 0.96 to 1
            // over a further 0.5 s.
            toAnimateTransform.localScale = Vector3.zero;
            DOVirtual.DelayedCall(delayPlayTime, () =>
            {
                DOTween.Sequence().Append(
                        toAnimateTransform.DOScale(Vector3.one * 1.05f, firstPlayTime))
                    .Append(toAnimateTransform.DOScale(Vector3.one * 0.95f, 0.15f))
                    .Append(toAnimateTransform.DOScale(Vector3.one * 1.02f, 0.15f))
                    .Append(toAnimateTransform.DOScale(Vector3.one * 0.96f, 0.1f))
                    .Append(toAnimateTransform.DOScale(Vector3.one * 1f, 0.1f));
            });
        }

        private void OnBottomButtonClick(Button btn)
        {
            // Rate opens its panel over the home screen. The other three close HomePanel first.
            // Data and setting also close each other's panel before opening their own for the
            // current game type.
            if (btn.Equals(_button_rate))
            {
                WEntry.instance.GetManager<UIManager>().OpenPanel<RatePanel>(false, null, true, false);
            }
            else if (btn.Equals(_button_daily))
            {
                WEntry.instance.GetManager<WUIManager>().ClosePanel<HomePanel>();
                WEntry.instance.GetManager<UIManager>().OpenPanel<DailyChallengePanel>();
            }
            else if (btn.Equals(_button_data))
            {
                WEntry.instance.GetManager<WUIManager>().ClosePanel<HomePanel>();
                WEntry.instance.GetManager<WUIManager>().ClosePanel<SettingPanel>();
                WEntry.instance.GetManager<WUIManager>().OpenPanel<MedalPanel>(false, null, eGameType);
            }
            else if (btn.Equals(_button_setting))
            {
                WEntry.instance.GetManager<WUIManager>().ClosePanel<HomePanel>();
                WEntry.instance.GetManager<WUIManager>().ClosePanel<MedalPanel>();
                WEntry.instance.GetManager<WUIManager>().OpenPanel<SettingPanel>(false, null, eGameType);
            }
        }

        public override void UpdateLanguage(SystemLanguage currentLanguage)
        {
            base.UpdateLanguage(currentLanguage);

            // The user name is blanked. The wheel labels are set as fixed English strings, not
            // looked up through GetLanguageText like the play and more-games texts.
            _user_name_text.text = "";
            _coin_text.text = Singleton<PlayerInfoData>.Instance.coin.ToString();
            _play_text.text = WTools.GetLanguageText(106001);
            _more_game_text.text = WTools.GetLanguageText(106002);

            _button_ad_spin_text.text = "SPIN AGAIN";
            _button_spin_text.text = "SPIN";
            _text_title.text = "DAILY WHEEL";

            UpdatePlayerLevelInfo();
            UpdateGameLevelInfo();
        }

        public void UpdatePlayerLevelInfo()
        {
            var curLevel = Singleton<PlayerInfoData>.Instance.level;
            _lv_text.text = curLevel.ToString();
            // Progress is measured against the reqExp of the next level's row. When there is no
            // such row (the last level), the bar is shown full at 1.
            var levelRowData = MyTools.GetLevelRowData(curLevel + 1);
            _exp_slider.value = levelRowData != null ? Singleton<PlayerInfoData>.Instance.exp / levelRowData.reqExp : 1;
        }
        
        public void UpdateGameLevelInfo()
        {
            var passedLevel = 0;
            var diffList = new List<int>();
            Dictionary<int, List<BaseLevelData>> diff2levelDataListDict = null;
            // Each game type keeps its own static difficulty-to-levels table. Any other type logs
            // an error and leaves the table null before the loop.
            switch (eGameType)
            {
                case EGameType.Line:
                    diff2levelDataListDict = LineGamingScene.diff2levelDataListDict;
                    break;
                case EGameType.Pipe:
                    diff2levelDataListDict = PipeGamingScene.diff2levelDataListDict;
                    break;
                case EGameType.Tangram:
                    diff2levelDataListDict = TangramGamingScene.diff2levelDataListDict;
                    break;
                default:
                    Debug.LogError("缺少 " + eGameType + " 游戏的关卡总数计算逻辑！");
                    break;
            }

            // Collects every difficulty key and adds up the number of levels across all
            // difficulties. With 3 difficulties of 50 levels each, passedLevel ends at 150.
            foreach (var kv in diff2levelDataListDict)
            {
                diffList.Add(kv.Key);
                passedLevel += kv.Value.Count;
            }
        }

        private void OnClickBtn(GameObject gb)
        {
            if (gb == _play_buton.gameObject)
            {
                // Tapping play during the first-play guide moves the guide to its next step. The
                // reference is then dropped so this panel no longer ends it.
                if (_welcomeGuide != null)
                {
                    _welcomeGuide.DoNextGuide();
                    _welcomeGuide = null;
                }

                WEntry.instance.GetManager<UIManager>().ClosePanel(null, true);
                // DifficultyPanel opens for the current game type, and this panel closes from that
                // panel's open callback.
                WEntry.instance.GetManager<UIManager>().OpenPanel<DifficultyPanel>(false, panel => { Close(false);}, eGameType);
            }
            else if (gb == _lv_text.gameObject || gb == _button_star.gameObject)
            {
                WEntry.instance.GetManager<UIManager>().OpenPanel<LevelPanel>(false);
            }
        }
        
        public void RotateDial(Button btn, bool isOneDayFirstTime)
        {
            WEntry.instance.GetManager<WAudioManager>().Play(10021);
            // The tapped button and the close button are disabled so the spin can't be restarted
            // or the wheel hidden mid-turn. Close is re-enabled on completion; the spin buttons
            // are reset by DoUpdate once the countdown ends.
            btn.interactable = false;
            _button_close.interactable = false;

            // The roll is 1 to 100 inclusive and is compared with a running total of odds. With
            // odds 40, 30 and 30, a roll of 55 passes the first row (55 > 40) and hits the second
            // (55 <= 70).
            var rate = UnityEngine.Random.Range(1, 101);
            DialRowData dialRowData = null;

            var tmpRate = 0;
            // Stays -1 when the odds add up to less than the roll. The wheel still spins, but
            // dialRowData is null, so ShowBonous shows nothing.
            var rotateAngle = -1;
            
            foreach (var dialRow in dialDataDic.Values)
            {
                tmpRate += isOneDayFirstTime ? dialRow.firstBonousOdds : dialRow.secondBonousOdds;
                if (rate <= tmpRate)
                {
                    dialRowData = dialRow;
                    Debug.LogError("当前命中为 " + dialRow.bonousNum);
                    List<int> angleList = _gold_rotateAngle_Dic[dialRow.bonousNum];
                    int index = UnityEngine.Random.Range(0, angleList.Count);
                    rotateAngle = angleList[index];
                    break;
                }
            }

            // Seven full turns plus the prize angle: a prize at 135 degrees gives 7 * 360 + 135 =
            // 2655 degrees over 5.25 s, slowing down at the end.
            var circle = 7;
            var rotateAmount = circle * 360 + rotateAngle; //原盘一直有一个画面上不会转动的三角形指针标记，所以通过相对自转实现有的结果

            // The wheel is reset to zero before the relative rotation, so each result angle is
            // measured from the same start and lands under the pointer.
            _dial.rectTransform.localRotation = Quaternion.Euler(Vector3.zero);
            _dial.rectTransform.DOLocalRotate(new Vector3(0, 0, rotateAmount), circle * 0.75f).SetRelative(true).SetEase(Ease.OutCubic)
                .OnComplete(() =>
                {
                    _button_close.interactable = true;
                    ShowBonous(dialRowData);
                    // After the day's free spin, the spin button is swapped for close and ad-spin,
                    // and the next free spin is set to tomorrow's midnight. The countdown starts
                    // right away only when no video is available. Otherwise it waits until the
                    // ad-paid spin finishes, which reaches the else branch.
                    if (isOneDayFirstTime)
                    {
                        _button_spin.gameObject.SetActive(false);
                        _button_close.gameObject.SetActive(true);
                        
                        Singleton<PlayerInfoData>.Instance.NextEnableSpinTime = DateTime.Today.AddDays(1);
                        _button_ad_spin.gameObject.SetActive(true);
                        if (!MagicSingleton<MagicSdk>.Instance.HasVideo())
                        {
                            _button_ad_spin.interactable = false;
                            OnRotateDialCom();
                        }
                    }
                    else
                    {
                        OnRotateDialCom();
                    }
                });
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
            
            if (_timeCountBegin)
            {
                // Until NextEnableSpinTime is reached, the ad-spin button shows the time left as
                // hours and two-digit minutes: 3 h 5 min shows "NEXT SPIN 3:05". The watch-ad icon
                // is hidden, and the text is centred at x 0.
                if (DateTime.Compare(Singleton<PlayerInfoData>.Instance.NextEnableSpinTime, DateTime.Now) > 0)
                {
                    TimeSpan ts = Singleton<PlayerInfoData>.Instance.NextEnableSpinTime - DateTime.Now;
                    var timeStr = string.Format("{0}:{1}", ts.Hours, ts.Minutes < 10? "0"+ts.Minutes : ts.Minutes.ToString());
                    _button_ad_spin_text.text = "NEXT SPIN " + timeStr;
                    _image_watch_ad.gameObject.SetActive(false);
                    _button_ad_spin_text.rectTransform.anchoredPosition = new Vector2(0, -5);
                }
                else
                {
                    // When the time is up, counting stops and the overlay goes back to its
                    // free-spin state: spin shown, ad-spin and close hidden, both buttons
                    // interactable, and the text moved back to x 50 beside the ad icon.
                    _timeCountBegin = false;
                    _button_ad_spin.interactable = true;
                    _button_spin.interactable = true;
                    _button_ad_spin_text.text = "SPIN AGAIN";
                    _button_ad_spin.gameObject.SetActive(false);
                    _button_spin.gameObject.SetActive(true);
                    _button_close.gameObject.SetActive(false);
                    _image_watch_ad.gameObject.SetActive(true);
                    _button_ad_spin_text.rectTransform.anchoredPosition = new Vector2(50, -5);
                }
            }
        }

        private void OnRotateDialCom()
        {
            _timeCountBegin = true;
        }

        private void ShowBonous(DialRowData dialRowData)
        {
            // A null row comes from a roll that matched no odds row in RotateDial.
            if (dialRowData == null)
            {
                return;
            }
            WEntry.instance.GetManager<WAudioManager>().Play(10022);
            
            _bonous_mask.gameObject.SetActive(true);
            PlayBonousShowAnimation();
            
            // Only gold prizes update the label and add the amount to the player's coins.
            if (dialRowData.dialType == (int) BonousType.Gold)
            {
                _text_bonous.text = dialRowData.bonousNum.ToString();
                Singleton<PlayerInfoData>.Instance.coin += dialRowData.bonousNum;
            }
            else if (dialRowData.dialType == (int) BonousType.Diamond)
            {
            }
            else
            {
                Debug.LogError("unknown bonous type");
            }

            // The overlay is hidden after two seconds. Killing the current swing first stops its
            // OnComplete from starting the next swing.
            DOVirtual.DelayedCall(2f, () =>
            {
                if (_bonousTweener != null)
                {
                    _bonousTweener.Kill();
                }
                _bonous_mask.gameObject.SetActive(false);
            });
        }

        private void PlayBonousShowAnimation()
        {
            // The coin and amount are parented under the result image so they grow with it.
            // Afterwards they go back under the mask, so the swing that follows rotates only the
            // result image.
            _coin.rectTransform.SetParent(_bonous_result.rectTransform);
            _text_bonous.rectTransform.SetParent(_bonous_result.rectTransform);
            _bonous_result.rectTransform.localScale = Vector3.zero;
            _bonous_result.rectTransform.DOScale(Vector3.one, 0.5f).OnComplete(() =>
            {
                _coin.rectTransform.SetParent(_bonous_mask.rectTransform);
                _text_bonous.rectTransform.SetParent(_bonous_mask.rectTransform);
                
                PlayBonousShakeAnimation(true);
            });
        }

        private void PlayBonousShakeAnimation(bool bIsClockWise)
        {
            // Each swing turns the image to +30 or -30 degrees over 0.5 s. Its OnComplete starts
            // the opposite swing, so the loop runs until _bonousTweener is killed.
            _bonousTweener = _bonous_result.rectTransform.DORotate(new Vector3(0, 0 , bIsClockWise ? 30 : -30), 0.5f).SetEase(Ease.Linear).OnComplete(() =>
            {
                PlayBonousShakeAnimation(!bIsClockWise);
            });
        }

        public override void DrawPanelSkin()
        {
            base.DrawPanelSkin();
            var gameTypeName = MyTools.GetGameTypeName(MyDefine.CurGameType);
            // The sprite name is built from the current game type's name, and the same sprite goes
            // on both the coin background and the experience-bar background.
            var tmpSprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.widgets, $"{gameTypeName}_img_nub");
            _image_coin_bg.sprite = tmpSprite;
            _sliderBG.sprite = tmpSprite;
        }
        
        public override void Close(bool direct = false)
        {
            base.Close(direct);
            // _flowGuide exists only when Open showed the icon, so the flag guards the destroy
            // call.
            if (_hasOpenFlowGuideBtn)
            {
                _flowGuide.DoDestroy();
            }
        }
    }
}
