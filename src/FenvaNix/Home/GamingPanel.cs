/*
 * Base panel for the in-level play screen. DoStart finds every widget by node path and wires its
 * buttons to overridable OnClickButton* hooks, and each Open replays the top banner and bottom
 * button entry tweens. On a win, OnGameSuccess adds experience, slides the result view
 * (_balance_parent) in and rebinds the next button. CheckLevelUp then animates the experience
 * slider: _data_level and _data_progress hold the stored values, kept current by PlayerInfoData
 * events, while _ui_level and _ui_progress trail behind as what is shown. The next button stays
 * disabled until that chain reaches its idle branch.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using DG.Tweening;

namespace FenvaNix
{
	/// <summary>
	/// Subclasses fill in the empty click hooks and the game-type specific behaviour, and may
	/// extend the success, gold and skin methods.
	/// </summary>
	public abstract class GamingPanel : PuzzledPanel
	{
		#region UGUI
		Text _title_text;
		Text _level_text;
		Text _coin_text;

		Text _text_congratulation_title;
		Text _text_complete;

		protected Button _button_home;
		protected Button _button_menu;
		protected Button _button_ad;
		Text _ad_award_text;

		protected Button _button_backStep;
		protected Button _button_prompt;
		Text _prompt_cost_text;

		Image _image_title;
		Image _image_level_bg;
		Image _image_top_banner;
		Image _image_coin_bg;

		Text _no_coin_text;
		protected Button _button_back;

		Image _ad_award_tf;
		#endregion

		protected Button _button_plus;
		protected Button _button_close_no_coin;

		Image _balance_bg;
		Image _img_title_bg;
		Image _image_hint_cost;

		Image _sliderBG;

		/// <summary>
		/// ShowMedalPanel shows exactly one of these two pass views, depending on whether a first
		/// pass needs a difficulty jump.
		/// </summary>
		RectTransform _normal_level_pass;
		RectTransform _all_level_pass;

		RectTransform _image_board;
		RectTransform _tip_bg;

		protected Button _button_noCoinTip;

		/// <summary>
		/// This is a child of the top banner, found in DoStart, and is only toggled through
		/// ShowFireWorksEffect.
		/// </summary>
		GameObject _effect_yanhua;
		int _currentEDifficulty;
		int _currentIndex;
		/// <summary>
		/// Set on each win from CheckFlowGuide. Together with _flowGuide, it decides whether
		/// OnClickNextBtn and Close destroy the icon.
		/// </summary>
		bool _hasOpenFlowGuideBtn = false;
		ItemIconComponent _flowGuide;
		/// <summary>
		/// The order is home, menu, ad, backStep, prompt. BeginBottomAnimation uses each button's
		/// position in this list to stagger its tween.
		/// </summary>
		List<RectTransform> _bottomBtnList = new List<RectTransform>();

		public GamingPanel(string panelPrefabName) : base(panelPrefabName, true, int.MinValue)
		{

		}

		/// <summary>
		/// Every widget field is null until this runs, so the panel's other methods depend on
		/// DoStart having been called first.
		/// </summary>
		public override void DoStart()
		{
			base.DoStart();
			_title_text = GetComponentInNode<Text>("Text_title");
			_level_text = GetComponentInNode<Text>("Text_level");
			_coin_text = GetComponentInNode<Text>("Text_coin");

			_text_congratulation_title = GetComponentInNode<Text>("text_congratulation_title");
			_text_complete = GetComponentInNode<Text>("text_complete");

			_button_home = GetComponentInNode<Button>("Bottom_group/Button_home");
			_button_menu = GetComponentInNode<Button>("Button_menu");
			_button_ad = GetComponentInNode<Button>("Button_ad");
			_ad_award_text = GetComponentInNode<Text>("Text_ad_award");

			_no_coin_text = GetComponentInNode<Text>("no_coin_text");

			_ad_award_tf = GetComponentInNode<Image>("Image_ad_award");

			_image_title = GetComponentInNode<Image>("Image_title");
			_image_level_bg = GetComponentInNode<Image>("Image_level_bg");
			_image_top_banner = GetComponentInNode<Image>("Image_top_banner");
			_image_coin_bg = GetComponentInNode<Image>("Image_coin_bg");
			_balance_bg = GetComponentInNode<Image>("BG");
			_sliderBG = GetComponentInNode<Image>("Background");
			_img_title_bg = GetComponentInNode<Image>("Img_title_bg");
			_image_hint_cost = GetComponentInNode<Image>("Image_hint_cost");

			_button_backStep = GetComponentInNode<Button>("Button_backStep");
			_button_prompt = GetComponentInNode<Button>("Button_prompt");
			_prompt_cost_text = GetComponentInNode<Text>("Text_prompt_cost_text");

			_button_back = GetComponentInNode<Button>("Button_back");

			_button_plus = GetComponentInNode<Button>("Button_plus");
			_button_close_no_coin = GetComponentInNode<Button>("Button_close_no_coin");

			_normal_level_pass = GetComponentInNode<RectTransform>("normal_level_pass");
			_all_level_pass = GetComponentInNode<RectTransform>("all_level_pass");

			_image_board = GetComponentInNode<RectTransform>("Image_board");
			_tip_bg= GetComponentInNode<RectTransform>("Tip_BG");
			// Transform.Find with a plain name searches only direct children, so the effect object
			// must sit directly under Image_top_banner.
			_effect_yanhua = GetComponentInNode<RectTransform>("Image_top_banner").transform.Find("effect_yanhua").gameObject;
			_button_noCoinTip = GetComponentInNode<Button>("NoCoinTip");
			// The tip button hides itself when tapped, and _button_close_no_coin below hides the
			// same tip.
			_button_noCoinTip.onClick.AddListener(() =>
			{
				_button_noCoinTip.gameObject.SetActive(false);
			});

			// Most clicks pass the handler through MyTools.DoClickScale with the button's object.
			// Home passes false where the others pass true, and back calls its handler directly.
			_button_home.onClick.AddListener(delegate()
			{
				MyTools.DoClickScale(_button_home.gameObject, OnClickButtonHome, false);
			});
			_button_menu.onClick.AddListener(delegate()
			{
				MyTools.DoClickScale(_button_menu.gameObject, OnClickButtonMenu, true);
			});
			_button_ad.onClick.AddListener(delegate()
			{
				MyTools.DoClickScale(_button_ad.gameObject, OnClickButtonAd, true);
			});
			_button_backStep.onClick.AddListener(delegate()
			{
				MyTools.DoClickScale(_button_backStep.gameObject, OnClickButtonBackStep, true);
			});
			_button_prompt.onClick.AddListener(delegate()
			{
				MyTools.DoClickScale(_button_prompt.gameObject, OnClickButtonPrompt, true);
			});
			_button_back.onClick.AddListener(delegate()
			{
				OnClickButtonBack();
			});
			_button_plus.onClick.AddListener(delegate()
			{
				MyTools.DoClickScale(_button_plus.gameObject, OnClickButtonPlus, true);
			});
			// The adds must stay in this order because the entry and exit tweens stagger by list
			// index.
			_bottomBtnList.Add(_button_home.GetComponent<RectTransform>());
			_bottomBtnList.Add(_button_menu.GetComponent<RectTransform>());
			_bottomBtnList.Add(_button_ad.GetComponent<RectTransform>());
			_bottomBtnList.Add(_button_backStep.GetComponent<RectTransform>());
			_bottomBtnList.Add(_button_prompt.GetComponent<RectTransform>());

			_coin_text.text = PlayerInfoData.Instance.coin.ToString();
			ShowFireWorksEffect(false);
			_level_star_text = GetComponentInNode<Text>("level_star_text");
			_balance_text_diffculty = GetComponentInNode<Text>("Balance_Text_diffculty");
			_balance_text_level = GetComponentInNode<Text>("Balance_Text_level");
			_balance_text_title = GetComponentInNode<Text>("Balance_Text_title");
			_button_next_text = GetComponentInNode<Text>("Button_next_text");
			_button_next = GetComponentInNode<Button>("Button_next");
			// The next button starts disabled, and only the idle branch of CheckLevelUp turns it
			// back on.
			_button_next.interactable = false;
			_exp_slider = GetComponentInNode<Slider>("Img_bar_slider");
			_exp_slider.value = 0;
			_gift_image = GetComponentInNode<Image>("Image_gift");
			_full_effect_tf = GetComponentInNode<Transform>("full_effect");
			_full_effect_tf.gameObject.SetActive(false);
			_award_effect_tf = GetComponentInNode<Transform>("award_effect");
			_award_effect_tf.gameObject.SetActive(false);
			_game_name_image = GetComponentInNode<Image>("Img_title");
			_balance_parent = GetComponentInNode<Transform>("balance_parent");
			_bottom_group = GetComponentInNode<Transform>("Bottom_group");
			// This binding lasts only until the first win, because OnGameSuccess removes all
			// listeners and binds a handler per mode.
			_button_next.onClick.AddListener(OnClickNextBtn);
			_button_close_no_coin.onClick.AddListener(() =>
			{
				_button_noCoinTip.gameObject.SetActive(false);
			});
			_button_noCoinTip.gameObject.SetActive(false);
         
			// Both level fields and both progress fields start equal, so CheckLevelUp has nothing
			// to animate until a PlayerInfoData change event moves the data side ahead.
			_ui_level = _data_level = PlayerInfoData.Instance.level;
			var levelData =  MyTools.GetLevelRowData(_data_level+1);
			_ui_progress = _data_progress = PlayerInfoData.Instance.expProgress;
			_exp_slider.value = _ui_progress;
			_level_star_text.text = _ui_level.ToString();
			PlayerInfoData.Instance.onLevelChange += PlayerInfoData_Instance_onLevelChange;
			PlayerInfoData.Instance.onExpProgressChange += PlayerInfoData_Instance_onExpProgressChange;
			// The result view is parked at local x 1024 and hidden. ResetBalanceParent restores
			// exactly this state.
			_balance_parent.localPosition = new Vector3(1024, 0, 0);
			_balance_parent.gameObject.SetActive(false);
            // Screens taller than 2000 pixels place the tip background at x 576, all others at
            // 648, tweened over 0.1 s.
            float posX = Screen.height>2000? 576:648;
            _tip_bg.GetComponent<RectTransform>().DOAnchorPosX(posX, 0.1f, false);
		}

		/// <summary>
		/// This polls the retry timer created by RefreshVideoBtnState. When it expires, the field
		/// is cleared and the check runs again, which arms a new 10 s timer if no video is
		/// available yet. This gives a retry every 10 s.
		/// </summary>
		public override void DoUpdate()
		{
			base.DoUpdate();
			if (_refreshVideoBtnTimer != null &&
				_refreshVideoBtnTimer.IsExpired())
			{
				_refreshVideoBtnTimer = null;
				RefreshVideoBtnState();
			}
		}

		/// <summary>
		/// Called from Open and OnClickNextBtn. It hides the result view, updates the ad button,
		/// sets the coin text without a tween (which also sets the prompt button's interactable
		/// state), replays the entry animation and hides the effect.
		/// </summary>
		public void RefreshUiState()
		{
			ResetBalanceParent();
			RefreshVideoBtnState();
			RefreshGold(PlayerInfoData.Instance.coin);
			PlayUiAnimation();
			ShowFireWorksEffect(false);

		}
		/// <summary>
		/// Non-null only while a shake is running, which blocks a second shake from overlapping it.
		/// </summary>
		private Sequence _tipShakeSequence;
		/// <summary>
		/// The prompt button is reparented under _tip_bg so that rotating _tip_bg carries the
		/// button with it. The swings are -30, 25, -15, 10, -10 and then 0 degrees, 0.76 s in
		/// total, after which the button returns to _bottom_group. Closed also reparents it in case
		/// the panel shuts mid-shake.
		/// </summary>
		public void PlayTipShakeAnimation()
		{
			if (!_button_prompt.interactable)
				return;
			if (_tipShakeSequence != null)
				return;
			_button_prompt.transform.SetParent(_tip_bg.transform);
			_tip_bg.transform.localRotation = Quaternion.identity;
			_tipShakeSequence = DOTween.Sequence().Append(_tip_bg.transform.DORotate(new Vector3(0, 0, -30), 0.1f)).
				Append(_tip_bg.transform.DORotate(new Vector3(0, 0, 25), 0.2f)).
				Append(_tip_bg.transform.DORotate(new Vector3(0, 0, -15), 0.12f)).
				Append(_tip_bg.transform.DORotate(new Vector3(0, 0, 10), 0.12f)).
				Append(_tip_bg.transform.DORotate(new Vector3(0, 0, -10), 0.12f)).
				Append(_tip_bg.transform.DORotate(new Vector3(0, 0, 0), 0.1f)).OnComplete(() =>
			{
				_tipShakeSequence.Kill(false);
				_tipShakeSequence = null;
				_tip_bg.transform.localRotation = Quaternion.identity;
				_button_prompt.transform.SetParent(_bottom_group);
			});
		}
					
		/// <summary>
		/// 顶部和底部动画
		/// </summary>
		void PlayUiAnimation()
		{
			// After 0.2 s the layout group is disabled so it cannot override the manual
			// anchoredPosition changes. The banner is then moved up to y 200 and the buttons down
			// to y -400. After a further 0.5 s the banner slides back to 0 over 0.4 s and the
			// buttons rise.
			DOVirtual.DelayedCall(0.2f, delegate()
							  {
								  _bottom_group.GetComponent<HorizontalLayoutGroup>().enabled = false;
								  _image_top_banner.rectTransform.anchoredPosition = new Vector2(0, 200);
								  foreach (var item in _bottomBtnList)
								  {
									  item.anchoredPosition = new Vector2(item.anchoredPosition.x, -400);
								  }
                                  DOVirtual.DelayedCall(0.5f, delegate()
                                  {
                                       _image_top_banner.rectTransform.DOAnchorPosY(0, 0.4f, false);

                                       BeginBottomAnimation(true);                                     
								  });
							  });
		}

		/// <summary>
		/// On entry, button i moves to y -75 over 0.25 + i*0.25/Count seconds, then bounces +15 and
		/// -15 relative over 0.15 s each. With 5 buttons the main moves take 0.25, 0.30, 0.35, 0.40
		/// and 0.45 s. On exit the list is walked backwards to y -350, so prompt gets 0.3 s and
		/// home gets 0.54 s.
		/// </summary>
		public void BeginBottomAnimation(bool isGameBegin)
		{
			for (int index = 0; index < _bottomBtnList.Count; index++)
			{
				if (isGameBegin)
				{
					var item = _bottomBtnList[index];
					Sequence s = DOTween.Sequence().Append(item.DOAnchorPosY(-75, 0.25f + index * 0.25f / _bottomBtnList.Count).SetEase(Ease.Linear)).
						Append(item.DOAnchorPosY(15, 0.15f).SetRelative()).
						Append(item.DOAnchorPosY(-15, 0.15f).SetRelative());
				}
				else
				{
					int newIndex = _bottomBtnList.Count - 1 - index;
					var item = _bottomBtnList[newIndex];
					item.DOAnchorPosY(-350, 0.3f + index * 0.3f / _bottomBtnList.Count).SetEase(Ease.Linear);
				}
			}
		}
         

		/// <summary>
		/// Null when no retry is pending.
		/// </summary>
		WTimer _refreshVideoBtnTimer;

		/// <summary>
		/// Each call without an available video replaces any pending timer, restarting the 10 s
		/// wait. The button is enabled only when a video is available and WatchVideoCount is above
		/// 0.
		/// </summary>
		void RefreshVideoBtnState()
		{
			if (!MagicSingleton<MagicSdk>.Instance.HasVideo())
			{
				_refreshVideoBtnTimer = new WTimer(10.0f);
			}
			SetVideoState(MagicSingleton<MagicSdk>.Instance.HasVideo() && PlayerInfoData.Instance.WatchVideoCount > 0);
		}
		void SetVideoState(bool enable)
		{
			_button_ad.interactable = enable;
			_ad_award_tf.gameObject.SetActive(enable);
		}

		/// <summary>
		/// The refresh runs after base.Open, so every opening resets the result view and replays
		/// the entry tweens.
		/// </summary>
		public override void Open(bool direct = false, params object[] args)
		{
			base.Open(direct, args);
			RefreshUiState();
		}

		/// <summary>
		/// This has a side effect: when CheckIconVersionUpdate returns true for the stored icon
		/// version, both flow guide counters are reset to 0 before CheckOpenGuideIcon evaluates
		/// them.
		/// </summary>
		bool CheckFlowGuide()
		{
			if (MagicSDKUtil.CheckIconVersionUpdate(PlayerInfoData.Instance.IconVerion))
			{
				PlayerInfoData.Instance.ShowFlowGuideNumber = 0;
				PlayerInfoData.Instance.ClickFlowGuideNumber = 0;
			}
			return MagicSDKUtil.CheckOpenGuideIcon(PlayerInfoData.Instance.ShowFlowGuideNumber, PlayerInfoData.Instance.ClickFlowGuideNumber);
		}

		/// <summary>
		/// The panel is closed through UIManager before the scene changes back to the main scene.
		/// </summary>
		protected virtual void OnClickButtonHome()
		{
			WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.SecondaryButtonClick);
			var ui = WEntry.instance.GetManager<UIManager>();
			ui.ClosePanel();
			MyTools.BackToMainScene();
		}

		protected virtual void OnClickButtonMenu()
		{

		}
		/// <summary>
		/// Blocks repeat ad clicks for 1 s.
		/// </summary>
		bool _clickBtnAdRecently = false;
		/// <summary>
		/// The reward callback decrements WatchVideoCount, adds WATCH_VIDEO_COIN, tweens the coin
		/// text and rechecks the ad button. The 1 s click lock is released whether or not a video
		/// was shown.
		/// </summary>
		protected virtual void OnClickButtonAd()
		{

			if (_clickBtnAdRecently)
			{
				return;
			}
			_clickBtnAdRecently = true;
			if (MagicSingleton<MagicSdk>.Instance.HasVideo())
			{
				MagicSingleton<MagicAndroidSDK>.Instance.SetVideoCallBack(delegate()
				{
					PlayerInfoData.Instance.WatchVideoCount--;
					PlayerInfoData.Instance.coin += MyDefine.WATCH_VIDEO_COIN;
					WEntry.instance.GetManager<WAudioManager>().Play(10006);
					RefreshGold(PlayerInfoData.Instance.coin, true);
					RefreshVideoBtnState();
				}, null);
				MagicSingleton<MagicSdk>.Instance.ShowVideo();
			}

			DOVirtual.DelayedCall(1, delegate()
			{
				_clickBtnAdRecently = false;
			});
		}

		protected virtual void OnClickButtonBackStep()
		{

		}

		protected virtual void OnClickButtonPrompt()
		{

		}

		/// <summary>
		/// The base version only plays the click sound. OnGameSuccess also binds this hook to the
		/// next button once all challenges are complete.
		/// </summary>
		protected virtual void OnClickButtonBack()
		{
			WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.SecondaryButtonClick);
		}

		protected virtual void OnClickButtonPlus()
		{

		}

		/// <summary>
		/// At most one coin text tween exists at a time, and RefreshGold completes it before
		/// starting another.
		/// </summary>
		DG.Tweening.Tweener _coin_tweener;

		/// <summary>
		/// For Line, both title and banner take LevelBGColor. Pipe uses a fixed banner color. Other
		/// game types leave both unchanged. The level background always takes LevelLockedColor.
		/// </summary>
		public virtual void SetSkinColor(SkinColor skinColor)
		{
			switch (MyDefine.CurGameType)
			{
				case EGameType.Line:
					{
						_image_title.color = skinColor.LevelBGColor;
						_image_top_banner.color = skinColor.LevelBGColor;
					}
					break;

				case EGameType.Pipe:
					{
						_image_title.color = skinColor.LevelBGColor;
						_image_top_banner.color = new Color32(117, 96, 123, 255);
					}
					break;
                  
			}

			_image_level_bg.color = skinColor.LevelLockedColor;
		}

		/// <summary>
		/// The title comes from the first Key2BigLevelDict entry whose index and mode match, and
		/// stays as it was if none match. In a challenge, the title and level number are
		/// overwritten with the challenge label and CurComChallengeNum + 1.
		/// </summary>
		public virtual void UpdateEDifficulty( EGameMode gameMode, int diff,int level)
		{
            
			int Key2BigLeveKey = 210000;
			switch (gameMode)
			{
				case EGameMode.Normal:
					Key2BigLeveKey = 210000;
					break;
				case EGameMode.Hex:
					Key2BigLeveKey = 220000;
					break;
			}
			_currentEDifficulty = diff;
			_currentIndex = level;
			foreach (var item in DifficultyPanel.Key2BigLevelDict.Values)
			{
				if (item.index == diff && item.mode == (int)gameMode)
				{
					_title_text.text = item.titleTextId.GetLanguageText();
					break;
				}
			}

			_level_text.text = level.ToString();
			if (MagicSingleton<ChallengeMgr>.Instance.IsInChallenge)
			{
				_title_text.text = "DAILY";
				_level_text.text = (PlayerInfoData.Instance.CurComChallengeNum + 1).ToString();
			}
			// The color key is (diff - 1) % Count. With 4 colors, diff 6 gives 5 % 4 = 1. A diff
			// below 1 gives a negative key, because the C# remainder keeps the sign.
			var skinColor = MyDefine.Type_Color_Dic[((diff - 1) % MyDefine.Type_Color_Dic.Count)];

			SetSkinColor(skinColor);
            
		}

		/// <summary>
		/// Completing the previous tweener first lands its target text and fires its OnComplete
		/// before the new value starts. With tween, the prompt button's interactable state waits
		/// until the 1 s numeral scramble finishes. Otherwise the text and the button update at
		/// once.
		/// </summary>
		public virtual void RefreshGold(int targetGold, bool tween = false)
		{
			if (_coin_tweener != null)
			{
				_coin_tweener.Complete();
			}

			_coin_tweener = null;
            
			if (tween)
			{
				_coin_tweener = _coin_text.DOText(targetGold.ToString(), 1, true, ScrambleMode.Numerals);
				_coin_tweener.OnComplete(() =>
				{
					// The prompt button is interactable only when the coin total covers
					// TIP_COST_COIN.
					_button_prompt.interactable = targetGold >= MyDefine.TIP_COST_COIN;
				});
			}
			else
			{
				_coin_text.text = targetGold.ToString();
				_button_prompt.interactable = targetGold >= MyDefine.TIP_COST_COIN;
			}

		}

		/// <summary>
		/// Amounts come from constants, and the other labels come from numeric language ids.
		/// </summary>
		public override void UpdateLanguage(SystemLanguage currentLanguage)
		{
			base.UpdateLanguage(currentLanguage);
			_ad_award_text.text = "+" + MyDefine.WATCH_VIDEO_COIN.ToString();
			_prompt_cost_text.text = MyDefine.TIP_COST_COIN.ToString();
			_balance_text_title.text = 105001.GetLanguageText();
			_button_next_text.text = 105003.GetLanguageText();
			_text_congratulation_title.text = 105004.GetLanguageText();
			_text_complete.text = 105005.GetLanguageText();
			_no_coin_text.text = 105006.GetLanguageText();
		}

		/// <summary>
		/// The value is always stored. The animation only starts when the panel is open and the
		/// next button is interactable, that is idle; a chain already running picks the value up
		/// when it reaches its next CheckLevelUp.
		/// </summary>
		private void PlayerInfoData_Instance_onExpProgressChange(float crtValue)
		{
			_data_progress = crtValue;
			if (isOpened && _button_next.interactable)
			{
				CheckLevelUp();
			}
		}

		/// <summary>
		/// This follows the same rule as the progress handler: store the level now, and animate
		/// only when idle.
		/// </summary>
		private void PlayerInfoData_Instance_onLevelChange(int lv)
		{
			_data_level = lv;
			if (isOpened && _button_next.interactable)
			{
				CheckLevelUp();
			}
		}

		/// <summary>
		/// The current scene is cast according to MyDefine.CurGameType, so the scene must match
		/// that type. Afterwards the banner is pushed up to y 200 and RefreshUiState replays the
		/// entry tweens.
		/// </summary>
		void OnClickNextBtn()
		{
			if (_hasOpenFlowGuideBtn && _flowGuide != null)
				_flowGuide.DoDestroy();
			switch (MyDefine.CurGameType)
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
			_image_top_banner.rectTransform.anchoredPosition = new Vector2(0, 200);
			RefreshUiState();
		}

		/// <summary>
		/// Returns to the pre-win layout: result view parked and hidden, bottom buttons visible.
		/// </summary>
		void ResetBalanceParent()
		{
			_balance_parent.localPosition = new Vector3(1024, 0, 0);
			_balance_parent.gameObject.SetActive(false);
			_bottom_group.gameObject.SetActive(true);
		}

		Text _level_star_text;
		Text _balance_text_diffculty;
		Text _balance_text_level;
		Text _balance_text_title;

		Slider _exp_slider;
		Image _game_name_image;
		Image _gift_image;
		Transform _full_effect_tf;
		Transform _award_effect_tf;

		Button _button_next;
		Text _button_next_text;

		/// <summary>
		/// The prompt button is put back under the bottom group in case a tip shake was
		/// interrupted.
		/// </summary>
		protected override void Closed()
		{
			ResetBalanceParent();
			_button_prompt.transform.SetParent(_bottom_group);
			base.Closed();
		}

		Transform _balance_parent;
		Transform _bottom_group;
		int _currentDifficulty = 0;
		int _currentBalanceIndex = 0;
		/// <summary>
		/// The _ui_ fields are what the slider and star text currently show; the _data_ fields are
		/// what PlayerInfoData reports.
		/// </summary>
		int _ui_level;
		int _data_level;
		float _ui_progress;
		float _data_progress;
		/// <summary>
		/// Full exp is granted only on a first pass or in a challenge. Replays add 0.01 instead.
		/// PlayerPrefs.Save then persists the change.
		/// </summary>
		public virtual void OnGameSuccess(float exp, bool isFirstPass)
		{
			PlayerInfoData.Instance.PlayTimeTrack++;
			if (isFirstPass || MagicSingleton<ChallengeMgr>.Instance.IsInChallenge)
			{
				PlayerInfoData.Instance.exp += exp;
			}
			else
			{
				PlayerInfoData.Instance.exp += 0.01f;
			}
			PlayerPrefs.Save();
			_balance_parent.gameObject.SetActive(true);
			_button_next.interactable = false;
			// The next button is hidden at scale zero and disabled until CheckLevelUp's idle
			// branch scales it back in.
			_button_next.transform.localScale = Vector3.zero;

			// DOMoveX moves the world position, unlike the local x 1024 used when the view is
			// parked.
			_balance_parent.transform.DOMoveX(0, 0.4f);
			_bottom_group.gameObject.SetActive(false);
			_hasOpenFlowGuideBtn = CheckFlowGuide();
			if (_hasOpenFlowGuideBtn)
			{
				// A new icon is counted as shown, placed at local (500, -50) and slid to x 250
				// over 0.75 s.
				PlayerInfoData.Instance.ShowFlowGuideNumber++;
				int iconStyle = MagicSDKUtil.GetInfo2OverIcon();
				_flowGuide = new ItemIconComponent(this, gameobject.GetComponent<RectTransform>(), IconType.overIcon);
				_flowGuide.gameObject.transform.localPosition = new Vector3(500, -50);
				_flowGuide.gameObject.transform.DOLocalMoveX(250, 0.75f);
				_flowGuide.ShowOtherGameIcon( iconStyle);
			}

			switch (MyDefine.CurGameType)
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
			ShowMedalPanel(isFirstPass, MyDefine.CurGameMode);
			_button_next_text.text = "NEXT";
			// Clearing the listeners drops the DoStart binding so that exactly one mode-specific
			// handler remains. Each handler disables the button and re-enables it after 0.5 s to
			// stop double taps.
			_button_next.onClick.RemoveAllListeners();
			if (MagicSingleton<ChallengeMgr>.Instance.IsInChallenge)
			{
				if (MagicSingleton<ChallengeMgr>.Instance.IsCompleteAll)
				{
					_button_next_text.text = "COMPLETE";
					_button_next.onClick.AddListener(OnClickButtonBack);
				}
				else
				{
					_button_next.onClick.AddListener(() =>
				   {
					   _button_next.interactable = false;
					   MagicSingleton<ChallengeMgr>.Instance.ExcuteChallenge();
					   DOVirtual.DelayedCall(0.5f, delegate()
					   {
						   _button_next.interactable = true;
					   });
				   });
				}
			}
			else
			{
				_button_next.onClick.AddListener(() =>
				{
					_button_next.interactable = false;
					OnClickNextBtn();
					DOVirtual.DelayedCall(0.5f, delegate()
					 {
						 _button_next.interactable = true;
					 });
				});
			}
		}

		/// <summary>
		/// The jump view requires both a first pass and the scene's NeedJumpDifficulty. It also
		/// turns on the effect and lifts the board to y 90 instead of 45.
		/// </summary>
		void ShowMedalPanel(bool bIsFirstPass, EGameMode gameMode)
		{
			bool bNeedShowJumpDifficulty = false;
			switch (MyDefine.CurGameType)
			{
				case EGameType.Line:
					bNeedShowJumpDifficulty = ((LineGamingScene)WEntry.instance.GetManager<SceneManager>().currentScene).NeedJumpDifficulty() && bIsFirstPass;
					break;
				case EGameType.Pipe:
					bNeedShowJumpDifficulty = ((PipeGamingScene)WEntry.instance.GetManager<SceneManager>().currentScene).NeedJumpDifficulty() && bIsFirstPass;
					break;
				case EGameType.Tangram:
					bNeedShowJumpDifficulty = ((TangramGamingScene)WEntry.instance.GetManager<SceneManager>().currentScene).NeedJumpDifficulty() && bIsFirstPass;
					break;
			}


			_all_level_pass.gameObject.SetActive(bNeedShowJumpDifficulty);
			_normal_level_pass.gameObject.SetActive(!bNeedShowJumpDifficulty);

			ShowFireWorksEffect(bNeedShowJumpDifficulty);

			_image_board.anchoredPosition = new Vector2(_image_board.anchoredPosition.x, bNeedShowJumpDifficulty ? 90 : 45);

		}

		/// <summary>
		/// CheckLevelUp runs once the base open has finished, so the slider animates into view.
		/// </summary>
		protected override void Opened()
		{
			base.Opened();
			CheckLevelUp();
		}

		/// <summary>
		/// There are three cases, tried in order: level catch-up, progress change, idle. Example:
		/// ui level 3, data level 4, ui progress 0.7, data progress 0.2. The slider fills to 1 over
		/// 0.8 s, resets to 0 after 0.4 s, and 3 s later shows level 4 and recurses. Progress then
		/// tweens to 0.2 over 1 s, and the idle branch finally enables the next button.
		/// </summary>
		private void CheckLevelUp()
		{
			//有等级更新
			if (_ui_level < _data_level)
			{
                Debug.LogError("_ui_level  "+_ui_level + "   _data_level "+ _data_level);
				_button_next.interactable = false;
				_exp_slider.DOValue(1, 0.8f).OnComplete(() =>
				{
					WEntry.instance.GetManager<WAudioManager>().Play(10020);
					_gift_image.color = new Color(1, 1, 1, 0.1f);
					_full_effect_tf.gameObject.SetActive(true);
					DOVirtual.DelayedCall(0.4f, delegate()
					{
						_exp_slider.value = 0;
						_gift_image.color = Color.white;
						_full_effect_tf.gameObject.SetActive(false);
						_award_effect_tf.gameObject.SetActive(true);

						DOVirtual.DelayedCall(3.0f, delegate()
							{
								_ui_level++;
								_level_star_text.text = _ui_level.ToString();
								_award_effect_tf.gameObject.SetActive(false);
								CheckLevelUp();
							}).OnComplete(delegate()
							{
								switch (MyDefine.CurGameType)
								{
									case EGameType.Line:
										if (WEntry.instance.GetManager<UIManager>().GetPanel<LineGamingPanel>().isOpened)
										{
											WEntry.instance.GetManager<UIManager>().GetPanel<LineGamingPanel>().RefreshGold(PlayerInfoData.Instance.coin, true);
										}
										break;
									case EGameType.Pipe:
										if (WEntry.instance.GetManager<UIManager>().GetPanel<PipeGamingPanel>().isOpened)
										{
											WEntry.instance.GetManager<UIManager>().GetPanel<PipeGamingPanel>().RefreshGold(PlayerInfoData.Instance.coin, true);
										}
										break;
									case EGameType.Tangram:
										if (WEntry.instance.GetManager<UIManager>().GetPanel<TangramGamingPanel>().isOpened)
										{
											WEntry.instance.GetManager<UIManager>().GetPanel<TangramGamingPanel>().RefreshGold(PlayerInfoData.Instance.coin, true);
										}
										break;
								}
							});
					});
				});
			} 
			else if (_ui_progress != _data_progress)
			{
                Debug.LogError("当前经验值  " + _data_progress + " _ui_progress " + _ui_progress);
				// _ui_progress is updated before the tween starts, so the recursive call after it
				// sees no difference and falls through to idle.
				_ui_progress = _data_progress;
				_button_next.interactable = false;
				_button_next.transform.localScale = Vector3.zero;
				_exp_slider.DOValue(_data_progress, 1).OnComplete(() =>
				{
					CheckLevelUp();
				});
			}
			else//无变化
			{
				// The idle branch waits 0.2 s, enables next, scales it in only if it is still at
				// zero, then looks for unlock hints.
				DOVirtual.DelayedCall(0.2f, delegate()
				{
					_button_next.interactable = true;
				    if (_button_next.transform.localScale == Vector3.zero)
    				{
    					DoNextButtonShowScale();
    				}
					CheckToHintNewLevelUnlock();
				});
			}
		}

		/// <summary>
		/// Overshoots 1.08, 0.98, 1.04, then settles at 1, at 0.11 s per step (0.44 s).
		/// </summary>
		void DoNextButtonShowScale()
		{
			Sequence s = DOTween.Sequence().Append(_button_next.transform.DOScale(1.08f, 0.11f)).
				Append(_button_next.transform.DOScale(0.98f, 0.11f)).Append(_button_next.transform.DOScale(1.04f, 0.11f)).
				Append(_button_next.transform.DOScale(1, 0.11f));
		}

		/// <summary>
		/// Only Line does anything here. Entries with unlockCondition[0] == 1 compare the player
		/// level with unlockCondition[1], skipping those already unlocked or hinted. The hint flag
		/// is saved before the tip opens, and break limits each call to one tip.
		/// </summary>
		void CheckToHintNewLevelUnlock()
		{
			switch (MyDefine.CurGameType)
			{
				case EGameType.Line:
					{
						foreach (Line_big_levelRowData item in DifficultyPanel.Key2BigLevelDict.Values)
						{
							if (item.unlockCondition[0] == 1)
							{
								int mode = item.mode;
								int indexVal = item.index;
								bool isUnlock = PlayerPrefs.GetInt("unlock_" + mode + "_" + indexVal, 0) == 1;
								if (isUnlock)
									continue;

								if (PlayerInfoData.Instance.level >= item.unlockCondition[1] && !HasHintUnlockEver(mode, indexVal))
								{
									PlayerPrefs.SetInt("hasHint_" + mode + "_" + indexVal, 1);
									WEntry.instance.GetManager<UIManager>().OpenPanel<EnableUnlockTipPanel>(false, (panel) =>
									{
										((EnableUnlockTipPanel)panel).SetTargetLevel((EGameMode)mode, indexVal);
									});
									break;
								}
							}
						}
					}
					break;
				case EGameType.Pipe:
					{

					}
					break;
				case EGameType.Tangram:
					{

					}
					break;
			}
		}

		/// <summary>
		/// Keys look like "hasHint_1_3" for mode 1, index 3. A missing key reads as 0, meaning not
		/// hinted.
		/// </summary>
		bool HasHintUnlockEver(int mode, int index)
		{
			return PlayerPrefs.GetInt("hasHint_" + mode + "_" + index, 0) == 1;
		}

		/// <summary>
		/// Protected so subclasses can toggle the banner effect.
		/// </summary>
		protected void ShowFireWorksEffect(bool enable)
		{
			_effect_yanhua.SetActive(enable);
		}

		/// <summary>
		/// Sprite names are the game type name plus a suffix such as "_btn_back". The five bottom
		/// buttons share one color through chained assignment.
		/// </summary>
		public override void DrawPanelSkin()
		{
			base.DrawPanelSkin();
			string typeName = MyTools.GetGameTypeName(MyDefine.CurGameType);
			_button_back.image.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.widgets, typeName + "_btn_back");
			_sliderBG.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.widgets, typeName + "_img_bar_a");
			_image_coin_bg.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.widgets, typeName + "_img_nub");
			_button_prompt.image.color = _button_backStep.image.color = _button_ad.image.color = _button_menu.image.color = _button_home.image.color = MyTools.GetSubColorByGameType();
			_balance_bg.color = MyTools.GetMainColorByGameType();
			_img_title_bg.color = MyTools.GetTitleImgColor();
			_text_complete.color = _balance_text_title.color = MyTools.GetTextColorByGameType();
			_button_close_no_coin.image.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.widgets, MyTools.GetGameTypeName(MyDefine.CurGameType) + "_btn_close");
			_no_coin_text.color = MyTools.GetFunColorByGameType();
			_image_hint_cost.color = MyTools.GetHintColor();
		}

		/// <summary>
		/// The base close runs first; then any flow guide icon created on a win is destroyed.
		/// </summary>
		public override void Close(bool direct = false)
		{
			base.Close(direct);
			if (_hasOpenFlowGuideBtn && _flowGuide != null)
				_flowGuide.DoDestroy();
		}
	}
}
