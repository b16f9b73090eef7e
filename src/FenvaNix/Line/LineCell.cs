/*
 * Renders one grid cell of the line puzzle and links it into a line as a doubly linked chain
 * through preCell and nextCell. Setting cellType or either link redraws through UpdateSkin, which
 * does nothing until InitGameObject has found the sprite parts. The line's color comes from the
 * chain's root endpoint. The cell also carries A* bookkeeping, with hidden cells as obstacles,
 * plus a hint star flag, a scale pop and a question-mark color cycle that clears itself when done.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace FenvaNix
{
    /// <summary>
    /// 常规模式的格子
    /// </summary>
    public class LineCell : LineEntity
    {
        /// <summary>
        /// Four half-segments toward neighbors; each is shown when preCell or nextCell sits in that
        /// direction.
        /// </summary>
        protected SpriteRenderer _leftRender;
        protected SpriteRenderer _rightRender;
        protected SpriteRenderer _topRender;
        protected SpriteRenderer _downRender;
        protected SpriteRenderer _bigRender;//端点
        protected SpriteRenderer _smallRender;//线头
        protected SpriteRenderer _lightRender;
        protected SpriteRenderer _qustionRender;
        protected SpriteRenderer _starRender;

        /// <summary>
        /// Skin_None marks a cell that is not an endpoint; any other value makes it an endpoint and
        /// gives the line its color.
        /// </summary>
        private CellType _cellType = CellType.Skin_None;
        private LineCell _preCell;
        private LineCell _nextCell;
        private bool _enableShow = true;
        private bool _isHint = false;
        /// <summary>
        /// Non-null only while the question-mark cycle runs; its OnComplete resets it to null.
        /// </summary>
        private Sequence _twinkleSequence;

        public LineCell(int index, int row, int column, LineScene scene) : base(index, row, column, scene)
        {
            // Outside Normal mode this constructor loads no block prefab, and UpdateSkin draws
            // nothing while loadGameobject is null.
            if (MyDefine.CurGameMode == EGameMode.Normal)
            {
                LoadGameObject("bundle_resources/assets/wmodels/line_action/block.prefab.bundle", false);
            }
        }

        public CellType cellType
        {
            get { return _cellType; }
            set
            {
                _cellType = value;
                UpdateSkin();
            }
        }

        public LineCell preCell
        {
            get { return _preCell; }
            set
            {
                _preCell = value;
                UpdateSkin();
            }
        }

        public LineCell nextCell
        {
            get { return _nextCell; }
            set
            {
                _nextCell = value;
                UpdateSkin();
            }
        }

        /// <summary>
        /// 所在线的起点端点，空格子返回null
        /// </summary>
        public LineCell rootCell
        {
            get
            {
                LineCell cell = this;
                // Precondition: the preCell links form an open chain, so the walk reaches a cell
                // with no predecessor.
                while (cell.preCell != null)
                {
                    cell = cell.preCell;
                }
                // A chain whose first cell is not an endpoint counts as unrooted, and UpdateSkin
                // then uses the Skin_None color.
                return cell.cellType != CellType.Skin_None ? cell : null;
            }
        }

        public bool EnableShow
        {
            get { return _enableShow; }
            set { _enableShow = value; }
        }

        public bool IsHint
        {
            get { return _isHint; }
        }

        public Sequence TwinkleSequence
        {
            get { return _twinkleSequence; }
        }

        #region A*
        public int gCost { get; set; }
        public int hCost { get; set; }
        public int fCost { get { return gCost + hCost; } }
        public LineCell pathParent { get; set; }
        public bool obstacle { get { return !EnableShow; } }
        #endregion

        protected override void CalculatePosition()
        {
            BaseLevelData levelData = (scene as LineGamingScene).currentLevelRowData;
            Vector2 cellSize = levelData.width2height;
            // Centers the grid on Line_Map_Offset, with row2column.x as the row count and .y as
            // the column count. For 5 columns of width 1, column 0 gets x = 1 * (0 - 2) = -2 and
            // column 4 gets +2. Larger rows sit lower.
            transform.position = MyDefine.Line_Map_Offset + new Vector3(
                cellSize.x * (column - (levelData.row2column.y - 1) / 2f),
                cellSize.y * ((levelData.row2column.x - 1) / 2f - row), 0);
        }

        protected override void InitGameObject()
        {
            base.InitGameObject();
            _leftRender = loadGameobject.transform.Find("left").GetComponent<SpriteRenderer>();
            _rightRender = loadGameobject.transform.Find("right").GetComponent<SpriteRenderer>();
            _topRender = loadGameobject.transform.Find("top").GetComponent<SpriteRenderer>();
            _downRender = loadGameobject.transform.Find("down").GetComponent<SpriteRenderer>();
            _bigRender = loadGameobject.transform.Find("big").GetComponent<SpriteRenderer>();
            _smallRender = loadGameobject.transform.Find("small").GetComponent<SpriteRenderer>();
            _lightRender = loadGameobject.transform.Find("light").GetComponent<SpriteRenderer>();
            _qustionRender = loadGameobject.transform.Find("question").GetComponent<SpriteRenderer>();
            _starRender = loadGameobject.transform.Find("star").GetComponent<SpriteRenderer>();
            // Draws immediately so that a type or links set before the object loaded are shown;
            // the setters' earlier UpdateSkin calls did nothing.
            UpdateSkin();
        }

        protected override void CleanGameObject()
        {
            // Kills the twinkle before releasing the renderers so its step callbacks stop writing
            // to _qustionRender.
            if (_twinkleSequence != null)
            {
                _twinkleSequence.Kill();
            }
            _twinkleSequence = null;
            _leftRender = null;
            _rightRender = null;
            _topRender = null;
            _downRender = null;
            _bigRender = null;
            _smallRender = null;
            _lightRender = null;
            _qustionRender = null;
            _starRender = null;
            base.CleanGameObject();
        }

        /// <summary>
        /// 画出格子：端点、通往前后格子的半段线、线头、提示星和问号
        /// </summary>
        public virtual void UpdateSkin()
        {
            // _bigRender stands in for all the parts, since InitGameObject sets them together and
            // CleanGameObject clears them together.
            if (loadGameobject != null && _bigRender != null)
            {
                _bigRender.enabled = cellType != CellType.Skin_None;
                // The line head shows only on the loose end of a drawn line: the cell has a
                // predecessor, no successor and no endpoint type.
                _smallRender.enabled = (preCell != null && nextCell == null && cellType == CellType.Skin_None);
                // Offsets are (row, column). Top is row - 1 because rows grow downward.
                _leftRender.enabled = IsLinkTo(0, -1);
                _rightRender.enabled = IsLinkTo(0, 1);
                _topRender.enabled = IsLinkTo(-1, 0);
                _downRender.enabled = IsLinkTo(1, 0);
                if (_smallRender.enabled)
                {
                    // The rotation depends on where the predecessor lies: below (larger row) gives
                    // 0, above 180, left -90, and otherwise 90.
                    if (preCell.row > row)
                    {
                        _smallRender.transform.localEulerAngles = Vector3.zero;
                    }
                    else if (preCell.row < row)
                    {
                        _smallRender.transform.localEulerAngles = Vector3.forward * 180;
                    }
                    else if (preCell.column < column)
                    {
                        _smallRender.transform.localEulerAngles = Vector3.forward * -90;
                    }
                    else
                    {
                        _smallRender.transform.localEulerAngles = Vector3.forward * 90;
                    }
                }
                // The question mark is visible exactly while a twinkle sequence exists.
                _qustionRender.enabled = TwinkleSequence != null;
                _starRender.enabled = cellType != CellType.Skin_None && IsHint;

                // Color is taken from the root at draw time. Other cells of the chain are not
                // redrawn here when the root's type changes.
                CellType ct = rootCell == null ? CellType.Skin_None : rootCell.cellType;
                _leftRender.color = _rightRender.color =
                _topRender.color = _downRender.color =
                _smallRender.color = _bigRender.color = MyTools.GetColorByCellType(ct, 1f);
                _lightRender.color = MyTools.GetColorByCellType(ct, 1f);
                _lightRender.enabled = preCell != null || nextCell != null;
            }
        }

        private bool IsLinkTo(int rowOffset, int columnOffset)
        {
            // True when either neighbor sits exactly at the offset; diagonal or distant links
            // light no segment.
            return (preCell != null && preCell.row == row + rowOffset && preCell.column == column + columnOffset)
                || (nextCell != null && nextCell.row == row + rowOffset && nextCell.column == column + columnOffset);
        }

        /// <summary>
        /// 弹一下
        /// </summary>
        public void DoSkinScale()
        {
            // Each call starts a new 0.2 s sequence, scaling up to 1.2 and back to 1, without
            // killing earlier ones.
            Transform skin = loadGameobject.transform;
            Sequence seq = DOTween.Sequence();
            seq.Append(skin.DOScale(1.2f, 0.1f)).Append(skin.DOScale(1f, 0.1f));
        }

        /// <summary>
        /// 空格子的问号依次闪过各条线的颜色
        /// </summary>
        public void DoTwinkle(List<Color32> colors)
        {
            // A call while a cycle is running is ignored, not queued.
            if (_twinkleSequence != null)
            {
                return;
            }
            _twinkleSequence = DOTween.Sequence();
            foreach (Color32 color in colors)
            {
                // Each step is a 0.25 s dummy float whose callback holds one color, so three
                // colors give a 0.75 s cycle. The value v is unused.
                _twinkleSequence.Append(DOVirtual.Float(0f, 1f, 0.25f, v => _qustionRender.color = color));
            }
            _twinkleSequence.OnComplete(() =>
            {
                _twinkleSequence = null;
                UpdateSkin();
            });
            // Redraws right away so the question mark appears, since the sequence is now non-null.
            UpdateSkin();
        }

        public void MarkAsHintLine(bool isHint)
        {
            // The star only shows on endpoint cells, so the flag has no visible effect on plain
            // cells.
            _isHint = isHint;
            UpdateSkin();
        }
    }
}
