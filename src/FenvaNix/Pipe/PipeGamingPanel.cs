/*
 * Gameplay panel for the Pipe game. It owns the grid background that holds the pipe cells, sizes
 * those cells to fit a fixed area, and slides the background in and out between levels. Button
 * clicks from the GamingPanel base are forwarded to the PipeGamingScene found in DoStart. A tip is
 * paid for in coins here before the scene is told to show it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FenvaNix
{
    public class PipeGamingPanel : GamingPanel
    {
        private PipeGamingScene _curScene;
        private RectTransform _pipe_cell_bg;
        private GridLayoutGroup _gridLayoutGroup = null;
        private float _contentWidth;
        private float _contentHeight;
        private const int _bgMovDis = 800;

        public RectTransform PipeCellBg
        {
            get
            {
                return _pipe_cell_bg;
            }

            set
            {
                _pipe_cell_bg = value;
            }
        }




        public PipeGamingPanel() : base("pipe_gaming_panel")
        {

        }

        public override void DoStart()
        {
            base.DoStart();
            PipeCellBg = GetComponentInNode<RectTransform>("pipe_cell_bg");
            _gridLayoutGroup = PipeCellBg.GetComponent<GridLayoutGroup>();
            // The size the background has at start is kept as the fixed area that InitItemContent
            // divides among cells.
            _contentWidth = PipeCellBg.sizeDelta.x;
            _contentHeight = PipeCellBg.sizeDelta.y;
            _curScene = WEntry.instance.GetManager<SceneManager>().GetLogic<PipeGamingScene>();
            PipeCellBg.gameObject.SetActive(false);
        }

        public Tween ShowBGLeaveAnimation()
        {
            return PipeCellBg.DOLocalMoveX(-_bgMovDis, 0.6f);
        }
        /// <summary>
        /// 设置背景入场位置
        /// </summary>
        public void SetBGEnterPos()
        {
            // Places the background off to the right at local x 800, y 50, where
            // ShowBGEnterAnimation then moves x back to 0 over 1 s.
            PipeCellBg.localPosition = new Vector2(_bgMovDis, 50f);
        }
        public void ShowBGEnterAnimation()
        {
            PipeCellBg.DOLocalMoveX(0f, 1f);
        }

        public Vector2 InitItemContent(int countX, int countY)
        {
            // Cells split the fixed area evenly. For example, a 600 by 800 area with countX 3 and
            // countY 4 gives 200 by 200 cells, and that size is also returned.
            _gridLayoutGroup.cellSize = new Vector2(_contentWidth / countX, _contentHeight / countY);
            return _gridLayoutGroup.cellSize;
        }
        public override void UpdateLanguage(SystemLanguage currentLanguage)
        {
            base.UpdateLanguage(currentLanguage);
        }

        public void OnSelectMap(int diff,int level,bool bIsPipeGuide)
        {
            // During the guide, back, tip and menu are locked. Otherwise tip is enabled only while
            // the player has at least TIP_COST_COIN coins.
            if (bIsPipeGuide)
            {
                _button_backStep.interactable = false;
                _button_prompt.interactable = false;
                _button_menu.interactable = false;
            }
            else {

                _button_menu.interactable = true;
                _button_backStep.interactable = true;
                _button_prompt.interactable = Singleton<PlayerInfoData>.Instance.coin >= MyDefine.TIP_COST_COIN;
            }
            PipeCellBg.anchoredPosition = new Vector2(0f, 50);
            UpdateEDifficulty(MyDefine.CurGameMode, diff, level); 

        }

        public override void DoClean()
        {

            // Buttons that OnSelectMap may have locked are re-enabled before the base cleanup.
            _button_backStep.interactable = true;
            _button_prompt.interactable = true;
            _button_menu.interactable = true;
            base.DoClean();
        }
        public override void Open(bool direct = false, params object[] args)
        {
            base.Open(direct, args);
            PipeCellBg.gameObject.SetActive(false);

        }
        protected override void OnClickButtonMenu()
        {
            base.OnClickButtonMenu();
            WEntry.instance.GetManager<UIManager>().OpenPanel<OptionPanel>(false, null, _curScene.CurGameType);
        }
        protected override void OnClickButtonBackStep()
        {
            base.OnClickButtonBackStep();
            _curScene.OnBackStep();
        }

        protected override void OnClickButtonPrompt()
        {
            // A tip is refused when coins are short or the level is already solved. Otherwise the
            // cost is deducted and the gold display refreshed before the scene shows the tip.
            if (Singleton<PlayerInfoData>.Instance.coin < MyDefine.TIP_COST_COIN || _curScene.BIsGameSuccess)
                return;
            base.OnClickButtonPrompt();
            Singleton<PlayerInfoData>.Instance.coin -= MyDefine.TIP_COST_COIN;
            RefreshGold(Singleton<PlayerInfoData>.Instance.coin, true);
            _curScene.OnTip();
        }
        protected override void OnClickButtonBack()
        {
            base.OnClickButtonBack();
            WEntry.instance.GetManager<UIManager>().ClosePanel(null, true);
            _curScene.OnBackSelectLevel();
        }

        public override void OnGameSuccess(float exp, bool isFirstPass)
        {
            BeginBottomAnimation(false);
            // The background slides to x -800 over 0.6 s and is hidden when that tween completes.
            // The base success handling starts after 0.5 s, so it begins before the slide ends.
            ShowBGLeaveAnimation().OnComplete(() =>
            {
                PipeCellBg.gameObject.SetActive(false);
            });

            DOVirtual.DelayedCall(0.5f, () =>
            {
                base.OnGameSuccess(exp, isFirstPass);
            });
        }
    }
}
