/*
 * Builds and runs the difficulty selection screen, which has two scroll lists, one for Normal mode
 * and one for Hex mode, each holding expandable difficulty entries. DoStart clones a template row
 * once for every row of a lazily built static level table. It indexes each clone by difficulty
 * number and by its button object. The two mode buttons swap which list is visible and replay a
 * staggered slide-in. Clicking an entry collapses any open one and scrolls the content to the
 * clicked entry; clicking it again scrolls back to the top. Open refreshes unlock state, applies
 * optional preselect or skin-change arguments, and starts a welcome or hex-mode guide. DoStart
 * must run before Open, because the lookup tables and guide lists are filled there.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace FenvaNix
{
    /// <summary>
    /// 难度选择界面
    /// </summary>
    public class DifficultyPanel : PuzzledPanel
    {
        #region 节点
        /// <summary>
        /// Node references are resolved by name in DoStart and stay null until it runs.
        /// </summary>
        Text _title_text;
        Text _text_normal;
        Text _text_hex;
        Button _back_button;
        Button _button_normal;
        Button _button_hex;
        Image _finger_hint;
        Image _hint_area;
        Image _finger;
        Image _image_top_banner;
        Image _image_bg;
        RectTransform _parent_select_mode;
        #endregion

        #region 对象
        private ScrollRect _scrollRect_normal;
        private ScrollRect _scrollRect_hex;
        /// <summary>
        /// This static cache is shared by all instances and filled on the first read of
        /// Key2BigLevelDict.
        /// </summary>
        private static Dictionary<int, BaseBigLevelData> _key2bigLevelDict;
        #endregion

        #region 变量
        /// <summary>
        /// This tween moves the scroll content. OnClickComponent kills it before starting a new
        /// one, so two moves never run on the same content at once.
        /// </summary>
        private Tweener _contentTweener;
        /// <summary>
        /// Stays non-null while the welcome guide runs. While it is set, collapsing an entry or
        /// switching to Normal does not re-enable the scroll rects.
        /// </summary>
        private WelcomeGuide _curWelcomeGuide;
        private IGuide _newModeGuide;
        /// <summary>
        /// Tracks the visible list. The hex guide checks and Open's preselection read it.
        /// </summary>
        private EGameMode _curGameMode = EGameMode.Normal;
        #endregion

        #region 依赖对象
        /// <summary>
        /// Holds rect transforms in creation order, which is also the order of the stagger in
        /// BeginUIAnimation.
        /// </summary>
        private List<RectTransform> _difficultyComponentList_normal = new List<RectTransform>();
        private List<RectTransform> _difficultyComponentList_hex = new List<RectTransform>();
        /// <summary>
        /// Keyed by difficulty index. Dictionary.Add throws if two rows of the same mode share an
        /// index.
        /// </summary>
        private Dictionary<int, DifficultyComponent> _ediff2diffComponentDict_normal = new Dictionary<int, DifficultyComponent>();
        private Dictionary<int, DifficultyComponent> _ediff2diffComponentDict_hex = new Dictionary<int, DifficultyComponent>();
        /// <summary>
        /// Keyed by each cloned button's GameObject, so OnClickComponent can map a clicked button
        /// back to its component.
        /// </summary>
        private Dictionary<GameObject, DifficultyComponent> _button2diffComponentDict_normal = new Dictionary<GameObject, DifficultyComponent>();
        private Dictionary<GameObject, DifficultyComponent> _button2diffComponentDict_hex = new Dictionary<GameObject, DifficultyComponent>();
        /// <summary>
        /// Finger positions handed to the welcome guide in Open.
        /// </summary>
        private readonly List<Vector2> _fingerPosQueue = new List<Vector2>
        {
            new Vector2(-460, -465),
            new Vector2(-500, -630)
        };

        #endregion

        #region 颜色
        /// <summary>
        /// The enabled colour goes on the button of the mode that is not shown, and the disabled
        /// colour on the selected one.
        /// </summary>
        Color _enableColor = new Color(216f / 255f, 164f / 255f, 98f / 255f, 1.0f);
        Color _disableColor = new Color(255f / 255f, 246f / 255f, 228f / 255f, 1.0f);
        #endregion

        /// <summary>
        /// The expanded entry, or null. Every path that opens a new entry collapses this one first,
        /// so only one entry is open at a time.
        /// </summary>
        private DifficultyComponent _currentComponent;

        #region welcome
        /// <summary>
        /// Filled partly in InitDifficultyComponent and partly after its loop. The button list ends
        /// up as every Normal entry except difficulty 1, then the back, hex and normal buttons. The
        /// scroll list ends up as difficulty 1's inner scroll, then the Normal list.
        /// </summary>
        private List<Button> _welcomeButtonList=new List<Button>();
        private List<ScrollRect> _welcomeScollRectList=new List<ScrollRect>();
        #endregion

        public DifficultyPanel() : base("difficulty_panel", true, int.MinValue)
        {

        }

        /// <summary>
        /// Appends the same level_component asset path 50 times to the base list, so preloading
        /// requests that component 50 times.
        /// </summary>
        public override List<string> ParsePreLoadComponents(params object[] args)
        {
            List<string> _result = base.ParsePreLoadComponents(args);

            for (int i = 0; i < 50; ++i)
            {
                _result.Add(WEntry.instance.GetManager<WUIManager>().GetUIAssetShortPath("level_component", UIAssetType.Component));
            }

            return _result;
        }

        /// <summary>
        /// The order matters. The scroll rects must be found before the loop, because
        /// InitDifficultyComponent clones rows into them. The welcome lists only get their fixed
        /// members after the loop has added entries.
        /// </summary>
        public override void DoStart()
        {
            base.DoStart();
            _title_text = GetComponentInNode<Text>("Text_title");
            _text_normal = GetComponentInNode<Text>("text_normal");
            _text_hex = GetComponentInNode<Text>("text_hex");
            _back_button = GetComponentInNode<Button>("Button_back");
            _button_normal = GetComponentInNode<Button>("button_normal");
            _button_hex = GetComponentInNode<Button>("button_hex");
            _finger_hint = GetComponentInNode<Image>("finger_hint");
            _hint_area = GetComponentInNode<Image>("hint_area");
            _finger = GetComponentInNode<Image>("finger");
            _image_top_banner = GetComponentInNode<Image>("Image_top_banner");
            _parent_select_mode = GetComponentInNode<RectTransform>("Parent_select_mode");
            _image_bg = GetComponentInNode<Image>("Image_bg");

            // Clicks that land on pixels of these button images with alpha below 0.1 are ignored,
            // so only the visible shape of each tab reacts.
            _button_normal.image.alphaHitTestMinimumThreshold = 0.1f;
            _button_hex.image.alphaHitTestMinimumThreshold = 0.1f;

            _button_normal.onClick.AddListener(() => { OnClickNormalBtn(); });
            _button_hex.onClick.AddListener(() => { OnClickHexBtn(); });
            _back_button.onClick.AddListener(() =>
            {
                WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.SecondaryButtonClick);
                OnClickBack();
            });

            _scrollRect_normal = GetComponentInNode<ScrollRect>("scroll_view_normal");
            _scrollRect_hex = GetComponentInNode<ScrollRect>("scroll_view_hex");

            // Each table row picks its list from the mode id. Its colour comes from entry (index −
            // 1) modulo the colour table size, so with four colours index 5 shares index 1's
            // colour.
            foreach (var v in Key2BigLevelDict.Values)
            {
                EGameMode eGameMode = GetGameModeById(v.mode);
                ScrollRect curScrollRect = GetScrollRectByGameMode(eGameMode);
                int eDifficulty = v.index;
                string titleText = WTools.GetLanguageText(v.titleTextId);
                SkinColor curColor = MyDefine.Type_Color_Dic[(v.index - 1) % MyDefine.Type_Color_Dic.Count];
                InitDifficultyComponent(curScrollRect, eGameMode, eDifficulty, titleText, v.unlockCondition, curColor);
            }

            // Passes true so the initial Normal selection plays no click sound.
            OnClickNormalBtn(true);

            _welcomeButtonList.Add(_back_button);
            _welcomeButtonList.Add(_button_hex);
            _welcomeButtonList.Add(_button_normal);

            _welcomeScollRectList.Add(_scrollRect_normal);

            // Hides the panel once building is done. No entry is open yet, so Close only calls the
            // base.
            Close(false);
        }

        #region 辅助函数

        //根据Mode获取滑动框
        private ScrollRect GetScrollRectByGameMode(EGameMode gameMode)
        {
            switch (gameMode)
            {
                case EGameMode.Normal:
                    return _scrollRect_normal;
                case EGameMode.Hex:
                    return _scrollRect_hex;
                default:
                    return _scrollRect_normal;
            }
        }

        /// <summary>
        /// Only ids 1 and 2 are mapped. Any other id falls back to Normal, so such rows land in the
        /// Normal list.
        /// </summary>
        private EGameMode GetGameModeById(int modeId)
        {
            switch (modeId)
            {
                case 1:
                    return EGameMode.Normal;
                case 2:
                    return EGameMode.Hex;
                default:
                    return EGameMode.Normal;
            }
        }

        /// <summary>
        /// 点击普通按钮
        /// </summary>
        /// <param name="isFirstOpen">是否是第一次打开</param>
        private void OnClickNormalBtn(bool isFirstOpen = false)
        {
            if (!isFirstOpen)
            {
                WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.MainButtonClick);
            }

            // An open entry can only belong to the Hex list being left. It is collapsed, and the
            // Hex content is snapped to y 0 over 0.01 s so that list starts at the top next time.
            if (_currentComponent != null && _currentComponent.isOpen)
            {
                _currentComponent.ChangeState();
                _currentComponent = null;
                //如果不是第一次，关闭六边形
                _scrollRect_hex.content.DOLocalMoveY(0, 0.01f);
            }

            //如果正在六边形教程就推倒下一步
            CheckJumpHexGuideStep(0);

            // The selected tab becomes non-clickable and gets the pale colour. Moving it to the
            // last sibling makes it draw above the other tab.
            _curGameMode = EGameMode.Normal;
            _button_normal.interactable = false;
            _button_hex.interactable = true;
            _button_normal.image.color = _disableColor;
            _button_hex.image.color = _enableColor;
            _button_normal.transform.SetAsLastSibling();
            _scrollRect_hex.gameObject.SetActive(false);
            _scrollRect_normal.gameObject.SetActive(true);

            // The slide-in runs through a short DOTween delayed call after the Normal list has
            // been activated.
            DOVirtual.DelayedCall(0.06f, () =>
            {
                PlayUiAnimation(EGameMode.Normal);
            });

            // Scroll rects are re-enabled here only when no welcome guide is running, unlike
            // OnClickHexBtn, which re-enables them unconditionally.
            if (_curWelcomeGuide == null)
            {
                _scrollRect_hex.enabled = _scrollRect_normal.enabled = true;
            }

        }

        /// <summary>
        /// 点击六边形按钮
        /// </summary>
        /// <param name="isFirstOpen"></param>
        public void OnClickHexBtn(bool isFirstOpen = false)
        {
            // This mirrors OnClickNormalBtn. The hex guide step is checked after _curGameMode
            // becomes Hex, so CheckJumpHexGuideStep(1) can pass here. In OnClickNormalBtn, step 0
            // is checked before the mode changes, so it passes only when leaving Hex.
            if (!isFirstOpen)
            {
                WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.MainButtonClick);
            }

            if (_currentComponent != null && _currentComponent.isOpen)
            {
                _currentComponent.ChangeState();
                _currentComponent = null;
                _scrollRect_normal.content.DOLocalMoveY(0, 0.01f);
            }

            _curGameMode = EGameMode.Hex;
            _button_hex.interactable = false;
            _button_normal.interactable = true;
            _button_normal.image.color = _enableColor;
            _button_hex.image.color = _disableColor;
            _button_hex.transform.SetAsLastSibling();
            _scrollRect_normal.gameObject.SetActive(false);
            _scrollRect_hex.gameObject.SetActive(true);
            _scrollRect_hex.enabled = _scrollRect_normal.enabled = true;
           CheckJumpHexGuideStep(1);
            // Uses a longer delay than the Normal tab, 0.12 s instead of 0.06 s, before the
            // slide-in.
            DOVirtual.DelayedCall(0.12f, () =>
            {
                PlayUiAnimation(EGameMode.Hex);
            });
        }

        /// <summary>
        /// 创建难度组件
        /// </summary>
        private void InitDifficultyComponent(ScrollRect scrollRect, EGameMode eGameMode, int eDifficulty, string titleText, List<int> unlockCondition, SkinColor curColor)
        {
            // Child 0 of the content is the template. Each clone is appended as the last child and
            // named mode_difficulty, for example "Hex_3".
            GameObject tempObj = scrollRect.content.GetChild(0).gameObject;
            Button tempBtn = Object.Instantiate(tempObj).GetComponent<Button>();
            tempBtn.transform.SetParent(scrollRect.content);
            tempBtn.transform.localScale = Vector3.one;
            tempBtn.gameObject.SetActive(true);
            tempBtn.gameObject.name = eGameMode + "_" + eDifficulty;
            VerticalLayoutGroup verticalLayoutGroup = scrollRect.content.GetComponent<VerticalLayoutGroup>();

            DifficultyComponent temD = null;
            if (tempBtn != null)
            {
                // The component is built from the difficulty number, the clone, the list's layout
                // group, its colour, its unlock condition ids and its localized title.
                temD = new DifficultyComponent(eDifficulty, tempBtn.gameObject, verticalLayoutGroup, curColor, unlockCondition, titleText);
                if (temD != null)
                {
                    switch (eGameMode)
                    {
                        case EGameMode.Normal:
                            // Normal entries are registered in all three Normal collections.
                            _ediff2diffComponentDict_normal.Add(temD.eDifficulty, temD);
                            _button2diffComponentDict_normal.Add(tempBtn.gameObject, temD);
                            _difficultyComponentList_normal.Add(temD.rectTf);

                            //添加归属
                            if (eDifficulty == 1)
                            {
                                // Difficulty 1 gives the welcome guide its inner scroll rect.
                                // Every other Normal difficulty gives its button instead. The
                                // Contains checks keep repeated calls from adding duplicates.
                                if (!_welcomeScollRectList.Contains(temD.Scroll_rect))
                                {
                                    _welcomeScollRectList.Add(temD.Scroll_rect);
                                }
                            }
                            else
                            {
                                if (!_welcomeButtonList.Contains(tempBtn))
                                {
                                    _welcomeButtonList.Add(tempBtn);
                                }

                            }
                            break;
                        case EGameMode.Hex:
                            // Hex entries are registered in the Hex collections only and never
                            // join the welcome guide lists.
                            _ediff2diffComponentDict_hex.Add(temD.eDifficulty, temD);
                            _button2diffComponentDict_hex.Add(tempBtn.gameObject, temD);
                            _difficultyComponentList_hex.Add(temD.rectTf);

                            break;
                        default:
                            break;
                    }

                    // The listener captures this entry's mode and clone, so each button reports
                    // itself to OnClickComponent.
                    tempBtn.onClick.AddListener(delegate ()
                    {
                        OnClickComponent(eGameMode, tempBtn.gameObject);
                    });
                }
            }
        }

        /// <summary>
        /// 执行Ui动画
        /// </summary>
        /// <param name="gameMode"></param>
        private void PlayUiAnimation(EGameMode gameMode)
        {
            // Resolves the content and entry list for the given mode. The layout group is disabled
            // next so the manual x offsets are not overwritten while the tweens run.
            RectTransform _curScrollContent = null;
            List<RectTransform> _curDifficultyComponentList = null;

            switch (gameMode)
            {
                case EGameMode.Normal:
                    _curScrollContent = _scrollRect_normal.content;
                    _curDifficultyComponentList = _difficultyComponentList_normal;
                    break;
                case EGameMode.Hex:
                    _curScrollContent = _scrollRect_hex.content;
                    _curDifficultyComponentList = _difficultyComponentList_hex;
                    break;
                default:
                    break;
            }

            _curScrollContent.GetComponent<VerticalLayoutGroup>().enabled = false;

            if (_curDifficultyComponentList != null)
            {
                foreach (RectTransform v in _curDifficultyComponentList)
                {
                    // Every entry is pushed to x 700, off to the side, before sliding back in.
                    // Only x changes; each entry keeps its y.
                    v.anchoredPosition = new Vector2(700, v.anchoredPosition.y);
                }

                BeginUIAnimation(_curDifficultyComponentList, _curScrollContent.GetComponent<VerticalLayoutGroup>());
            }
        }

        /// <summary>
        /// Entry i slides to x 0 over 0.2 + i × 0.2 / count seconds, then dips to −30 and returns,
        /// taking 0.1 s each way. With 5 entries the slides take 0.20, 0.24, 0.28, 0.32 and 0.36 s.
        /// The last sequence is the longest, so its completion re-enables the layout group. With an
        /// empty list no sequence is made and the group stays disabled.
        /// </summary>
        private void BeginUIAnimation(List<RectTransform> list, VerticalLayoutGroup verticalLayoutGroup)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                RectTransform r = list[i];
                Sequence tempSeq = DOTween.Sequence().Append(r.DOAnchorPosX(0, 0.2f + i * 0.2f / list.Count).SetEase(Ease.Linear))
                    .Append(r.DOAnchorPosX(-30, 0.1f)).Append(r.DOAnchorPosX(0, 0.1f));

                if (i == list.Count - 1)
                {
                    tempSeq.OnComplete(() =>
                    {
                        verticalLayoutGroup.enabled = true;
                    });
                }
            }
        }

        /// <summary>
        /// jump hex guide
        /// </summary>
        private void CheckJumpHexGuideStep(int stepId)
        {
            // Advances the hex guide only when one exists, the game type is Line and the Hex list
            // is shown. Open only creates _newModeGuide as a HexModeGuide, in the Line case.
            if (_newModeGuide != null && eGameType == EGameType.Line && _curGameMode == EGameMode.Hex)
            {
                (_newModeGuide as HexModeGuide).JumpGuide(stepId);
            }
        }

        /// <summary>
        /// jump welcome guide
        /// </summary>
        /// <param name="stepId"></param>
        public void CheckJumpWelcomeGuideStep(int stepId)
        {
            // With no welcome guide this does nothing.
            if (CurWelcomeGuide == null)
            {
                return;
            }

            // Once the guide reports it has ended, the reference is dropped. Later calls then
            // return early, and the scroll rects can be re-enabled again.
            if (CurWelcomeGuide.IsGuideEnd)
            {
                CurWelcomeGuide = null;
                return;
            }

            CurWelcomeGuide.JumpGuide(stepId);
        }

        #endregion

        public override void Open(bool direct = false, params object[] args)
        {
            // The base Open runs first, then the labels are set to fixed English text.
            base.Open(direct, args);

            _title_text.text = "LEVELS";
            _text_normal.text = "CLASSIC";
            _text_hex.text = "HEXES";

            //打开时检查解锁
            foreach (var v in _ediff2diffComponentDict_normal.Values)
            {
                // Unlock state is refreshed for every entry in both lists on each open, using the
                // current game type.
                v.SetGameType(eGameType,EGameMode.Normal);
            }
            foreach (var v in _ediff2diffComponentDict_hex.Values)
            {
                v.SetGameType(eGameType, EGameMode.Hex);
            }

            // 喜欢的难度
            if (args.Length > 1 && args[1] is int)
            {
                // An int in args[1] is a difficulty to expand in whichever list is currently
                // shown. A difficulty not found in that list is ignored.
                if (_curGameMode == EGameMode.Normal)
                {
                    if (_ediff2diffComponentDict_normal.TryGetValue(((int)args[1]), out var com))
                        OnClickComponent(_curGameMode, com.gameObject);
                }
                else if (_curGameMode == EGameMode.Hex)
                {
                    if (_ediff2diffComponentDict_hex.TryGetValue(((int)args[1]), out var com))
                        OnClickComponent(_curGameMode, com.gameObject);
                }
            }

            // 刷新 UI
            if (args.Length > 1 && args[1] is byte)
            {
                // A byte in args[1] equal to ChangeSkin means args[2] is the mode and args[3] is
                // the difficulty to flip to. Any other args[1], including the int preselect case,
                // falls to the else branch and replays the slide-in instead.
                if ((byte)args[1] == (byte)UIPanelRefreshType.ChangeSkin)
                    FlipToDifficulty((EGameMode)args[2],(int)args[3]);
            }
            else
                PlayUiAnimation(_curGameMode);

            // On first play the welcome guide is created once, with the finger, hint area and
            // lists gathered in DoStart. On later opens while it still exists, it is jumped with
            // step −1.
            if (Singleton<PlayerInfoData>.Instance.IsFirstPlay)
            {
                //添加welcome pop window
                if (CurWelcomeGuide == null)
                {
                    CurWelcomeGuide = new WelcomeGuide();
                    CurWelcomeGuide.BeginGuide(_finger_hint.rectTransform, _finger.rectTransform, _hint_area.rectTransform,
                        _welcomeButtonList, _fingerPosQueue, _welcomeScollRectList);
                }
                else
                {
                    CheckJumpWelcomeGuideStep(-1);
                }

            }
            else
            {
                bool isOpenGuide;
                switch (eGameType)
                {
                    case EGameType.Line:
                        // For Line games the hex guide starts only when Normal play time has
                        // reached HexEnableShowTime and Hex play time is still below
                        // HexEnterHintTime. Otherwise the finger hint is hidden. An unlisted game
                        // type leaves both untouched.
                        isOpenGuide = Singleton<PlayerInfoData>.Instance.NormalPlayTime >= MyDefine.HexEnableShowTime && Singleton<PlayerInfoData>.Instance.HexPlayTime < MyDefine.HexEnterHintTime;
                        if (isOpenGuide)
                        {
                            _newModeGuide = new HexModeGuide();
                            _finger_hint.gameObject.SetActive(true);
                            _newModeGuide.BeginGuide(_finger_hint.rectTransform, _finger.rectTransform, _hint_area.rectTransform);
                        }
                        else
                        {
                            _newModeGuide = null;
                            _finger_hint.gameObject.SetActive(false);
                        }
                        break;
                    // Pipe and Tangram never show the hex guide.
                    case EGameType.Pipe:
                        _newModeGuide = null;
                        _finger_hint.gameObject.SetActive(false);
                        break;
                    case EGameType.Tangram:
                        _newModeGuide = null;
                        _finger_hint.gameObject.SetActive(false);
                        break;
                    default:
                        break;
                }

            }
        }

        public override void Close(bool direct = false)
        {
            // Reclicking the open entry takes OnClickComponent's collapse path, which also scrolls
            // the content back to 0 before the panel closes.
            if (_currentComponent != null)
            {
                OnClickComponent(_curGameMode, _currentComponent.gameObject);
            }
            base.Close(direct);
        }

        #region 关卡信息
        /// <summary>
        /// 当前等级种子数据库
        /// </summary>
        public static Dictionary<int, BaseBigLevelData> Key2BigLevelDict
        {
            get
            {
                // Rows from the sheet matching MyDefine.CurGameType at first read are copied in.
                // An unlisted type caches an empty table. A later change of game type is not
                // picked up unless the setter replaces the cache.
                if (_key2bigLevelDict == null)
                {
                    _key2bigLevelDict = new Dictionary<int, BaseBigLevelData>();

                    switch (MyDefine.CurGameType)
                    {
                        case EGameType.Line:
                            var lineBigLevelDict = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<Line_big_levelSheetData>(string.Empty).key2RowDataDict;
                            foreach (var v in lineBigLevelDict)
                            {
                                _key2bigLevelDict.Add(v.Key, v.Value);
                            }
                            break;
                        case EGameType.Pipe:
                            var pipeBigLevelDict = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<Pipe_big_levelSheetData>(string.Empty).key2RowDataDict;
                            foreach (var v in pipeBigLevelDict)
                            {
                                _key2bigLevelDict.Add(v.Key, v.Value);
                            }
                            break;
                        case EGameType.Tangram:
                            var tangramBigLevelDict = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<Tangram_big_levelSheetData>(string.Empty).key2RowDataDict;
                            foreach (var v in tangramBigLevelDict)
                            {
                                _key2bigLevelDict.Add(v.Key, v.Value);
                            }
                            break;
                        default:
                            break;
                    }
                }
                return _key2bigLevelDict;
            }
            set
            {
                _key2bigLevelDict = value;
            }
        }

        /// <summary>
        /// Both DoStart-independent guide paths read and clear the welcome guide through this
        /// property.
        /// </summary>
        public WelcomeGuide CurWelcomeGuide { get => _curWelcomeGuide; set => _curWelcomeGuide = value; }
        #endregion

        private void OnClickComponent(EGameMode curEGameMode, GameObject btnGb)
        {
            DifficultyComponent temD = null;
          
            // An unknown mode leaves both the component and the scroll rect null.
            ScrollRect curScrollRect = null;
            switch (curEGameMode)
            {
                case EGameMode.Normal:
                    _button2diffComponentDict_normal.TryGetValue(btnGb, out temD);
                    curScrollRect = _scrollRect_normal;
                    break;
                case EGameMode.Hex:
                    _button2diffComponentDict_hex.TryGetValue(btnGb, out temD);
                    curScrollRect = _scrollRect_hex;
                    break;
                default:
                    break;
            }


            // The open entry is collapsed first. If it is the clicked one, the check below takes
            // the else branch, so a second click closes it.
            if (_currentComponent != null && _currentComponent.isOpen)
            {
                _currentComponent.ChangeState();
            }

            if (_contentTweener != null)
            {
                _contentTweener.Kill();
            }
            _contentTweener = null;

            // Expanding a new entry: the target y starts at 40 and adds the height of every active
            // earlier sibling. Inactive ones, such as a hidden template, are skipped. For example,
            // two active rows of height 200 before it give a target of 440.
            if (_currentComponent != temD && temD != null)
            {
                _currentComponent = temD;
                _currentComponent.ChangeState();

                float posY = 40;

                for (int i = 0; i < btnGb.transform.GetSiblingIndex(); i++)
                {
                    RectTransform tempRT = btnGb.transform.parent.GetChild(i) as RectTransform;
                    if (tempRT.gameObject.activeSelf)
                    {
                        posY += tempRT.sizeDelta.y;
                    }
                }

                // Dragging is disabled while an entry is expanded, so the user cannot scroll away
                // from the tweened position. It is re-enabled only on the collapse path.
                curScrollRect.enabled = false;

                _contentTweener = curScrollRect.content.DOLocalMoveY(posY, 0.5f);
                _contentTweener.SetEase(Ease.OutCirc);
                

                CheckJumpHexGuideStep(2);
                CheckJumpWelcomeGuideStep(0);

                // The entry flips to its level view 0.3 s into the 0.5 s scroll.
                DOVirtual.DelayedCall(0.3f, () =>
                {
                    temD.FlipToLevel();
                });
            }
            else
            {
                // On collapse, or when the clicked button is not registered, the content returns
                // to y 0. Scrolling is re-enabled on completion unless the welcome guide is still
                // running.
                _currentComponent = null;
                _contentTweener = curScrollRect.content.DOLocalMoveY(0, 0.5f).OnComplete(
                    ()=> {

                        if (CurWelcomeGuide == null)
                        {
                            curScrollRect.enabled = true;
                        }
                    });
                _contentTweener.SetEase(Ease.OutCirc);

                // Collapsing steps the hex guide back to 1 and jumps the welcome guide with −1.
                CheckJumpHexGuideStep(1);

                CheckJumpWelcomeGuideStep(-1);
            }
        }

        /// <summary>
        /// Switches to the target mode, with a click sound. After 1 s it scrolls that list so the
        /// entry's negated anchored y becomes the content y: an entry at y −620 puts the content at
        /// 620. Unknown difficulties leave the scroll unchanged.
        /// </summary>
        public void FlipToDifficulty(EGameMode mode, int diff)
        {
            DifficultyComponent tmpDifficultyComponent;
            if (mode == EGameMode.Normal)
            {
                OnClickNormalBtn();
                DOVirtual.DelayedCall(1, () =>
                {
                    if (_ediff2diffComponentDict_normal.TryGetValue(diff, out tmpDifficultyComponent))
                    {
                        _scrollRect_normal.content.DOAnchorPosY(-tmpDifficultyComponent.rectTf.anchoredPosition.y, 0.5f);
                    }
                });
            }
            else if (mode == EGameMode.Hex)
            {
                OnClickHexBtn();
                DOVirtual.DelayedCall(1, () =>
                {
                    if (_ediff2diffComponentDict_hex.TryGetValue(diff, out tmpDifficultyComponent))
                    {
                        _scrollRect_hex.content.DOAnchorPosY(-tmpDifficultyComponent.rectTf.anchoredPosition.y, 0.5f);
                        Debug.LogError(tmpDifficultyComponent.rectTf.anchoredPosition.y);
                    }
                });
            }
        }

        private void OnClickBack()
        {
            // Opens the home panel with the current game type, then closes this panel, which also
            // collapses any open entry.
            WEntry.instance.GetManager<UIManager>().OpenPanel<HomePanel>(false, null, eGameType);
            this.Close(false);
        }

        public override void SetPanelLayout()
        {
            // Only Line games show the mode selector, so the Normal list is moved down to −181 to
            // make room for it. Other game types hide the selector and place the list at −72. The
            // Hex list position is not touched.
            switch (MyDefine.CurGameType)
            {
                case EGameType.Line:
                    _parent_select_mode.gameObject.SetActive(true);
                    _scrollRect_normal.transform.localPosition = new Vector3(0, -181f, 0);
                    break;
                case EGameType.Pipe:
                    _parent_select_mode.gameObject.SetActive(false);
                    _scrollRect_normal.transform.localPosition = new Vector3(0, -72f, 0);
                    break;
                case EGameType.Tangram:
                    _parent_select_mode.gameObject.SetActive(false);
                    _scrollRect_normal.transform.localPosition = new Vector3(0, -72f, 0);
                    break;
                default:
                    break;
            }
        }

        public override void DrawPanelSkin()
        {
            base.DrawPanelSkin();
            // The back button sprite name is built from the game type name plus "_btn_back".
            _back_button.image.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.widgets, MyTools.GetGameTypeName(MyDefine.CurGameType) + "_btn_back");

            _image_top_banner.color = MyTools.GetDifficultyTopColor();

            _image_bg.color = MyTools.GetMainColorByGameType();

            // The title and both tab labels share one text colour for the game type.
            _title_text.color = _text_hex.color = _text_normal.color = MyTools.GetTextColorByGameType();

        }
    }
}
