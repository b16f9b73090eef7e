/*
 * Drives one collapsible difficulty row. The constructor binds title, lock icon, level scroll view
 * and background, colors them from the skin and records the collapsed height. Lock state is
 * evaluated only in RefreshDifficultyCondition, which SetGameType calls after storing type and
 * mode, so until then the row counts as unlocked. ChangeState toggles open and closed and opens
 * the matching unlock panel for a locked row. FlipToLevel fills the scroll view with one
 * LevelComponent per level of this difficulty and animates it in.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FenvaNix
{
    /// <summary>
    /// 难度选择界面的一个难度，展开后显示关卡
    /// </summary>
    public class DifficultyComponent : WUIComponent
    {
        private Text _title_text;
        private Image _image_bg;
        private Image _image_lock;
        private ScrollRect _scroll_rect;

        /// <summary>
        /// A plain int used both in KeyName and as the key into the level dictionary.
        /// </summary>
        private int _eDifficulty;
        private EGameType _eGameType;
        private EGameMode _eGameMode;
        private SkinColor _curSkinColor;
        /// <summary>
        /// The first element selects the unlock kind. Values 1 and 2 can lock the row and choose
        /// which unlock panel opens; other values leave it unlocked. The whole list is handed to
        /// that panel.
        /// </summary>
        private List<int> _unlockCondition;
        private bool _isOpen;
        private bool _isLock;
        /// <summary>
        /// Row height with the scroll view hidden, captured in the constructor before anything
        /// expands. RefreshSize adds the scroll view's height to it when open.
        /// </summary>
        private float _closeHeight;
        private List<LevelComponent> _levelComponentList = new List<LevelComponent>();

        public DifficultyComponent(int eDifficulty, GameObject gb, VerticalLayoutGroup verticalLayoutGroup, SkinColor color, List<int> unlockCondition, string titleText) : base(gb)
        {
            _eDifficulty = eDifficulty;
            _curSkinColor = color;
            _unlockCondition = unlockCondition;
            _title_text = GetComponentInNode<Text>("Text_diff_title");
            _image_lock = GetComponentInNode<Image>("Image_lock");
            _scroll_rect = GetComponentInNode<ScrollRect>("Scroll_level");
            _image_bg = gameObject.GetComponent<Image>();
            _title_text.text = titleText;
            _title_text.color = _curSkinColor.LevelTextColor;
            _image_bg.color = _curSkinColor.LevelBGColor;
            _closeHeight = rectTf.sizeDelta.y;
            _scroll_rect.gameObject.SetActive(false);
        }

        public int eDifficulty
        {
            get { return _eDifficulty; }
        }

        public string KeyName
        {
            // Mode as an int joined to the difficulty: mode 1 with difficulty 3 gives "1_3", and
            // the unlock flag is read from "unlock_1_3". Game type is not part of the key, so rows
            // with the same mode and difficulty share one flag.
            get { return (int)_eGameMode + "_" + _eDifficulty; }
        }

        public ScrollRect Scroll_rect
        {
            get { return _scroll_rect; }
        }

        public bool isOpen
        {
            get { return _isOpen; }
        }

        public void SetGameType(EGameType eGameType, EGameMode eGameMode)
        {
            _eGameType = eGameType;
            _eGameMode = eGameMode;
            RefreshDifficultyCondition(_unlockCondition);
        }

        public void RefreshDifficultyCondition(List<int> condition)
        {
            // The row is locked only when the kind is 1 or 2 and PlayerPrefs does not hold 1 for
            // the key. Storing 1 there and calling this again unlocks the row. An empty list
            // throws on condition[0].
            _isLock = (condition[0] == 1 || condition[0] == 2) && PlayerPrefs.GetInt("unlock_" + KeyName, 0) != 1;
            _image_lock.gameObject.SetActive(_isLock);
            RefreshSize();
            // FlipToLevel returns at once unless the row is open and unlocked, so this only
            // repopulates an already expanded row.
            FlipToLevel();
        }

        /// <summary>
        /// 展开或收起，未解锁时弹出解锁界面
        /// </summary>
        public void ChangeState()
        {
            // A locked row still flips _isOpen to true, but RefreshSize keeps it collapsed, and
            // the next call flips it back to false.
            _isOpen = !_isOpen;
            if (_isOpen && _isLock)
            {
                OpenUnlockPanel();
            }
            if (!_isOpen)
            {
                // Closing destroys the level items. ChangeState itself creates none; only
                // FlipToLevel does.
                ClearLevels();
            }
            RefreshSize();
        }

        public void FlipToLevel()
        {
            if (!_isOpen || _isLock)
            {
                return;
            }
            // Clearing first keeps repeated calls from stacking duplicate items.
            ClearLevels();
            // The indexer throws if the mode's dictionary has no entry for this difficulty.
            foreach (BaseLevelData levelData in GetLevelDataInfoByMode()[_eDifficulty])
            {
                LevelComponent levelComponent = new LevelComponent(_scroll_rect.content, _curSkinColor);
                levelComponent.SetData(_eGameType, _eGameMode, _eDifficulty, levelData);
                _levelComponentList.Add(levelComponent);
            }
            // Starting at 90 degrees about Y, the content is edge-on. Tweening back to zero over
            // 0.25 s makes the list flip into view.
            _scroll_rect.content.localRotation = Quaternion.Euler(0, 90, 0);
            _scroll_rect.content.DOLocalRotate(Vector3.zero, 0.25f);
        }

        private Dictionary<int, List<BaseLevelData>> GetLevelDataInfoByMode()
        {
            // Pipe and Tangram have their own sources; every other game type falls through to the
            // line scene's data.
            switch (_eGameType)
            {
                case EGameType.Pipe:
                    return PipeGamingScene.GetLevelDataInfoByMode(_eGameMode);
                case EGameType.Tangram:
                    return TangramGamingScene.GetLevelDataInfoByMode(_eGameMode);
                default:
                    return LineGamingScene.GetLevelDataInfoByMode(_eGameMode);
            }
        }

        private void RefreshSize()
        {
            bool expand = _isOpen && !_isLock;
            _scroll_rect.gameObject.SetActive(expand);
            // With collapsed height 120 and scroll view height 600, the row is 720 when expanded
            // and 120 otherwise.
            rectTf.sizeDelta = new Vector2(rectTf.sizeDelta.x, expand ? _closeHeight + (_scroll_rect.transform as RectTransform).sizeDelta.y : _closeHeight);
        }

        private void ClearLevels()
        {
            foreach (LevelComponent levelComponent in _levelComponentList)
            {
                levelComponent.DoDestroy();
            }
            _levelComponentList.Clear();
        }

        private void OpenUnlockPanel()
        {
            // Kind 1 passes the player's level to the level unlock panel and kind 2 passes the
            // coin count to the coin unlock panel. Any other kind opens nothing.
            switch (_unlockCondition[0])
            {
                case 1:
                    WEntry.instance.GetManager<UIManager>().OpenPanel<LevelUnlockLevelPanel>(false, panel =>
                    {
                        ((LevelUnlockLevelPanel)panel).SetUnlockInfo(this, Singleton<PlayerInfoData>.Instance.level, _unlockCondition);
                    });
                    break;
                case 2:
                    WEntry.instance.GetManager<UIManager>().OpenPanel<LevelUnlockCoinPanel>(false, panel =>
                    {
                        ((LevelUnlockCoinPanel)panel).SetUnlockInfo(this, Singleton<PlayerInfoData>.Instance.coin, _unlockCondition);
                    });
                    break;
            }
        }
    }
}
