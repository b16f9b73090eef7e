/*
 * Runs one level of a line-connecting puzzle in a Unity scene. CreatePass builds a grid of
 * LineCell objects from level data (HexLineCell in Hex mode) and gives each configured line a
 * random, distinct color CellType at its two end cells. Every frame, DoUpdate reads the single
 * touch. A press starts a line through TryStartLine, a drag extends it through FindingPath and
 * TryLineTo, and a release finishes it and calls CheckSuccess, which leads to OnLevelPass when
 * every line joins its two ends and every shown cell is linked. Each color's line is kept both as
 * an ordered list in _cellType2LineCellList and as preCell/nextCell links on the cells. TryBreak,
 * Hint, Revoke and ResetPass all edit that same state, while static properties cache level data
 * per difficulty for each mode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Linq;
using DG.Tweening;
using GameAnalyticsSDK;
namespace FenvaNix
{
    public class LineGamingScene : LineScene
    {


        #region ✰✰✰✰✰✰ 通用属性

        /// <summary>
        /// Level data for the loaded pass. CreatePass sets it only when a different level is built,
        /// and DoClean clears it. Its row2column supplies the grid size (x rows, y columns), and
        /// its difficulty and index feed analytics and player records.
        /// </summary>
        private BaseLevelData _currentLevelRowData = null;
        public BaseLevelData currentLevelRowData { get { return _currentLevelRowData; } }

        /// <summary>
        /// Wraps the scene camera found in Enter. It converts world points to row and column for
        /// Normal-mode picking, and CreatePass resizes it for each level.
        /// </summary>
        private LineGamingCamera _gamingCamera;
        public LineGamingCamera gamingCamera { get { return _gamingCamera; } }
        /// <summary>
        /// Sliced background sprite drawn behind the grid. It is created on the first CreatePass,
        /// parented to CellParent so it moves with the board, and destroyed in DoClean.
        /// </summary>
        private SpriteRenderer _cellBgRender;


        #endregion

        #region ✰✰✰✰✰✰ 方法
        /// <summary>
        /// Finishes scene setup only when the base Enter succeeds. Later methods depend on what is
        /// built here: the camera wrapper (used by CreatePass and GetCell), the touch cursor and
        /// the cached guide panel. So Enter must run before CreatePass or any input handling.
        /// </summary>
        public override bool Enter(WSceneLoader loader)
        {
            if (base.Enter(loader))
            {
                // Only one finger may drive input, because there is a single _currentCell for the
                // line being drawn.
                Input.multiTouchEnabled = false;
                var rootGameobjs = UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects();
                // Takes the first root object that carries a Camera component and stops searching.
                foreach (var item in rootGameobjs)
                {
                    var camera = item.GetComponent<Camera>();
                    if (camera != null)
                    {
                        _gamingCamera = new LineGamingCamera(camera, this);
                        break;
                    }
                }
                // Even when no root object has a Camera, a LineGamingCamera is still created, so
                // _gamingCamera is not left null after a successful Enter.
                if (_gamingCamera == null)
                {
                 
                    _gamingCamera = new LineGamingCamera(null, this);
                }

                // The camera wrapper and the cursor are registered through AddGameObject alongside
                // the cells that CreatePass adds later.
                AddGameObject(_gamingCamera);
                _touchCursor = new LineCursor(this);
                AddGameObject(_touchCursor);
               

                WEntry.instance.GetManager<WUIManager>().OpenPanel<LineGamingPanel>(false);
                // Cached once here. TryLineTo, TryStartLine, DoUpdate and CreatePass read its
                // isOpened/isOpening flags and cell lists directly.
                _guidePanel = WEntry.instance.GetManager<WUIManager>().GetPanel<LineGuidePanel>();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles three cases each frame: a touch held with no active line (try to start one), a
        /// touch held with an active line (extend it), and no touch while a line is still active
        /// (finish it, refresh skins and check for success).
        /// </summary>
        public override void DoUpdate()
        {
            base.DoUpdate();

            // The Escape key returns to the difficulty panel at any time, even during a drag.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                WEntry.instance.GetManager<WUIManager>().GetPanel<LineGamingPanel>().BackToChooseDifficultyPanel();
            }
            if (MyTools.TouchIsDown())
            {
                // Once the level is passed, touches are ignored until CreatePass or ResetPass sets
                // IsPass back to false.
                if (IsPass)
                {
                    return;
                }

                if (_currentCell == null)
                {
                    // Normal mode maps the screen point to a row and column by arithmetic (without
                    // correction on the first press). Hex mode uses a 2D raycast against the
                    // cells' colliders.
                    if (MyDefine.CurGameMode == EGameMode.Normal)
                    {
                        _tempLineCell = GetCell(Input.mousePosition, false);
                    }
                    else if (MyDefine.CurGameMode == EGameMode.Hex)
                    {
                        _tempLineCell = GetCellWithRay(Input.mousePosition, false);
                    }

                    if (_tempLineCell != null)
                    {

                        // distTime is the number of seconds since the previous press that landed
                        // on a cell. Presses more than 0.5 s apart count as error clicks. After
                        // MyDefine.ErrorClickCount of them in a row, the panel's tip shakes and
                        // the count restarts. For example, if that constant were 3, three slow
                        // taps in a row would shake the tip once. A quick re-press, or reaching a
                        // same-colored end in TryLineTo, sets the count back to 0.
                        DateTime curClickTime = System.DateTime.Now;
                        var distTime = (curClickTime - _lastClickTime).TotalSeconds;
                        Debug.LogWarning("cur time " + distTime);
                        _lastClickTime = System.DateTime.Now;
                        if (distTime > 0.5)
                        {
                            _errorClickCount++;
                            if (_errorClickCount >= MyDefine.ErrorClickCount)
                            {
                                _errorClickCount = 0;
                                WEntry.instance.GetManager<WUIManager>().GetPanel<LineGamingPanel>().PlayTipShakeAnimation();
                            }
                        }
                        else
                        {
                            _errorClickCount = 0;
                        }
                        // The start attempt happens whatever the click timing was. TryStartLine
                        // decides on its own whether the pressed cell may begin a line.
                        TryStartLine(_tempLineCell);
                    }
                }
                else
                {
                    // While dragging, Normal mode calls GetCell with correction enabled (the
                    // default), whereas the first press used no correction.
                    _tempLineCell = null;
                    if (MyDefine.CurGameMode == EGameMode.Normal)
                    {
                        _tempLineCell = GetCell(Input.mousePosition);
                    }
                    else if (MyDefine.CurGameMode == EGameMode.Hex)
                    {
                        _tempLineCell = GetCellWithRay(Input.mousePosition, false);
                    }
                    if (_tempLineCell == null)
                    {
                        return;
                    }
                    // FindingPath returns the cells after _currentCell up to the touched cell.
                    // They are fed to TryLineTo one at a time, and the loop stops at the first
                    // refusal, so a line never jumps past a rejected cell. For example, dragging
                    // from (2,2) straight to (2,5) feeds (2,3), (2,4) and (2,5) in that order.
                    _tempPath = FindingPath(_currentCell, _tempLineCell);
                    if (_tempPath.Count != 0)
                    {
                        while (_tempPath.Count > 0)
                        {
                            if (!TryLineTo(_tempPath[0]))
                            {
                                break;
                            }
                            _tempPath.RemoveAt(0);
                        }
                    }
                    else
                    {
                        TryLineTo(_tempLineCell);
                    }
                }
            }
            else if (_currentCell != null)
            {
                // On release, auto-completion is attempted only when the line stops on a blank
                // cell that belongs to a line. If a neighbor has the line's color and is not the
                // line's root (that is, the matching end cell), TryLineTo links it. This closes a
                // line that was released one cell short of its target.
                bool needCheck = _currentCell.rootCell != null && _currentCell.cellType == CellType.Skin_None;
                if (MyDefine.CurGameMode == EGameMode.Normal)
                {
                    if (needCheck && _currentCell.column > 0)
                    {
                        // The column and row guards keep every neighbor lookup inside the grid, so
                        // GetCell does not return null on these four checks.
                        _tempLineCell = GetCell(_currentCell.row, _currentCell.column - 1);
                        if (_tempLineCell.cellType == _currentCell.rootCell.cellType &&
                            _tempLineCell != _currentCell.rootCell)
                        {
                            TryLineTo(_tempLineCell);
                            needCheck = true;
                        }
                    }
                    if (needCheck && _currentCell.column + 1 < _currentLevelRowData.row2column.y)
                    {
                        _tempLineCell = GetCell(_currentCell.row, _currentCell.column + 1);
                        if (_tempLineCell.cellType == _currentCell.rootCell.cellType &&
                            _tempLineCell != _currentCell.rootCell)
                        {
                            TryLineTo(_tempLineCell);
                            needCheck = true;
                        }
                    }
                    if (needCheck && _currentCell.row + 1 < _currentLevelRowData.row2column.x)
                    {
                        _tempLineCell = GetCell(_currentCell.row + 1, _currentCell.column);
                        if (_tempLineCell.cellType == _currentCell.rootCell.cellType &&
                            _tempLineCell != _currentCell.rootCell)
                        {
                            TryLineTo(_tempLineCell);
                            needCheck = true;
                        }
                    }
                    if (needCheck && _currentCell.row > 0)
                    {
                        _tempLineCell = GetCell(_currentCell.row - 1, _currentCell.column);
                        if (_tempLineCell.cellType == _currentCell.rootCell.cellType &&
                            _tempLineCell != _currentCell.rootCell)
                        {
                            TryLineTo(_tempLineCell);
                            needCheck = true;
                        }
                    }
                }
                else if (MyDefine.CurGameMode == EGameMode.Hex)
                {
                    // Hex mode gathers all shown neighbors, including colored ones
                    // (needSkinNotNoneCell is true), and links any of them that is the matching
                    // end of this line.
                    if (needCheck && _currentCell.column >= 0)
                    {
                        var list = GetNeibourhood(_currentCell, true);
                        foreach (var item in list)
                        {
                            if (item.cellType == _currentCell.rootCell.cellType && item != _currentCell.rootCell)
                            {
                                TryLineTo(item);
                            }
                        }
                    }
                }

                // Clears the active line. The next press has to start again through TryStartLine.
                _currentCell = null;

                //---- 清理一些属性结束啦.
                if (_touchCursor.transform.gameObject.activeSelf)
                    _touchCursor.transform.gameObject.SetActive(false);


                // Every cell's skin is refreshed, because one drag can trim or cut several lines
                // of different colors.
                for (int i = 0; i < _currentLevelRowData.row2column.x; i++)
                {
                    for (int j = 0; j < _currentLevelRowData.row2column.y; j++)
                    {
                        _allMapCellArray[i, j].UpdateSkin();
                    }
                }
                // Clears the records that let a cut line come back during the same drag. After
                // release, any crossing cuts made in this drag become permanent.
                _cell2cellType2LineListDict.Clear();
                // Shows the guide again; TryStartLine hid it when the drag began.
                if (_guidePanel.isOpened || _guidePanel.isOpening)
                {
                    _guidePanel.ShowGuide();
                }
                // Success is checked only on release. The IsPass guard stops OnLevelPass from
                // running twice.
                if (CheckSuccess() && !IsPass)
                {
                    OnLevelPass();
                }
            }
        }

        /// <summary>
        /// Destroys the grid and background. If a level was loaded but not passed, it reports a
        /// GameAnalytics Fail progression for that level. It then drops scene references and closes
        /// the guide, and calls base.DoClean last.
        /// </summary>
        public override void DoClean()
        {
            CleanPass();
            if (_cellBgRender != null)
            {
                GameObject.Destroy(_cellBgRender.gameObject);

            }
            _cellBgRender = null;
            if (!IsPass)
            {
                if (_currentLevelRowData != null)
                {
                    GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, MyTools.GetSDKLevelInfo(_currentLevelRowData.difficulty, _currentLevelRowData.index, MyDefine.CurGameMode));
                }
            }
            _currentLevelRowData = null;
            _touchCursor = null;
            _gamingCamera = null;
            WEntry.instance.GetManager<WUIManager>().ClosePanel<LineGuidePanel>(false);
            base.DoClean();
        }

        #region ✰ 功能函数


        /// <summary>
        /// 尝试连接格子
        /// </summary>
        /// <param name="targetCell">目标格子</param>
        private bool TryLineTo(LineCell targetCell)
        {
            // Extends the active line by one cell. It returns true when _currentCell has moved to
            // targetCell, including when the cell was already in the line. It expects _currentCell
            // and its rootCell to be set, which holds whenever a line is being drawn. Checks run
            // in this order: guide restriction, color, adjacency, then line rules.
            if (targetCell == null)
            {
                return false;
            }
            if (targetCell == _currentCell)
            {
                return false;
            }
            List<LineCell> temp_lineCellList = null;
            // While the guide is open or opening, only cells in the guide's current list can be
            // entered.
            if (_guidePanel.isOpened || _guidePanel.isOpening)
            {
                if (!_guidePanel.currentCellList.Contains(targetCell))
                {
                    return false;
                }
            }
            // A line may enter blank cells and cells of its own color, but never a cell of another
            // color.
            if (targetCell.cellType != CellType.Skin_None && targetCell.cellType != _currentCell.rootCell.cellType)
            {
                return false;
            }
            if (MyDefine.CurGameMode == EGameMode.Normal)
            {
                // Normal mode allows only orthogonal single steps, with a Manhattan distance of
                // exactly 1 (0 was ruled out above). For example, (2,3) to (3,4) sums to 2 and is
                // refused, which blocks diagonals.
                if (System.Math.Abs(targetCell.row - _currentCell.row) + System.Math.Abs(targetCell.column - _currentCell.column) > 1)
                {
                    return false;
                }
            }
            else if (MyDefine.CurGameMode == EGameMode.Hex)
            {
                // Hex mode compares GetDistanceNodes, which truncates the world distance to an
                // int, with 1.35. Any cell whose center is less than 2 units away therefore
                // passes. For example, 1.9 becomes 1 and is accepted, while 2.1 becomes 2 and is
                // refused.
                if (GetDistanceNodes(targetCell, _currentCell) > LineGamingScene._neibourhoodDistance)
                {
                    Debug.LogWarning("try line error distance is  " + GetDistanceNodes(_currentCell, targetCell));
                    return false;
                }
            }
            LineCell parentCell = null;
            CellType startLineCellType = _currentCell.rootCell.cellType;
            // The move is refused outright only when the line's root is blank and the current cell
            // has no predecessor.
            if (startLineCellType != CellType.Skin_None || _currentCell.preCell != null)
            {
                // Once the line holds more than one cell and the current cell carries the line's
                // color, the line has reached a colored end. It may then only step back onto cells
                // already in the line, so it cannot continue past its end.
                if (_cellType2LineCellList[startLineCellType].Count > 1)
                {
                    if (_currentCell.cellType == startLineCellType && !_cellType2LineCellList[startLineCellType].Contains(targetCell))
                    {
                        return false;
                    }
                }
               
                // Stepping back onto the root makes TryBreak pop the whole line, because the root
                // is colored and the stop checks apply only to blank cells. The root is then
                // appended below as the only cell, so the line restarts from it.
                if (_currentCell != null && _currentCell.rootCell == targetCell)
                {
                    TryBreak(targetCell, containsSelf: true);
                }
                else
                {
                    // Reaching the same-colored end resets the error-click count and plays sound
                    // 10011.
                    if (_currentCell.rootCell.cellType == targetCell.cellType)
                    {
                        _errorClickCount = 0;
                        WEntry.instance.GetManager<WAudioManager>().Play(10011);
                    }
                }
                
                // For a blank target, TryBreak cuts the line that owns it, from its tail back
                // through the target. That is this line's own tail when backtracking, or another
                // color's line when crossing it. For example, with [A,b1,b2,b3] and a drag onto
                // b2, b3 and b2 are popped and b2 is then re-added as the tail. The move fails
                // only if the owning line is hint-locked.
                if (targetCell.cellType == CellType.Skin_None && !TryBreak(targetCell, containsSelf: true))
                {
                    return false;
                }
                // Appends the target as the new tail and links it both ways to the previous tail.
                // If the target is already in the list, it only logs. In both cases _currentCell
                // moves to the target.
                if (_cellType2LineCellList.TryGetValue(startLineCellType, out temp_lineCellList))
                {
                    if (!temp_lineCellList.Contains(targetCell))
                    {
                        if (temp_lineCellList.Count != 0)
                        {
                            parentCell = temp_lineCellList[temp_lineCellList.Count - 1];
                            parentCell.nextCell = targetCell;
                            targetCell.preCell = parentCell;
                        }
                        temp_lineCellList.Add(targetCell);
                    }


                    else
                    {
                        Debug.Log("line 中已包含 " + targetCell.name);


                    }
                    _currentCell = targetCell;
                    return true;
                }
                else
                {
                    // If the line's color has no list, an error is logged and the step is refused.
                    Debug.LogError("逻辑异常~");
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// 开始起了啦
        /// </summary>
        /// <param name="targetCell"></param>
        /// <returns></returns>
        private bool TryStartLine(LineCell targetCell)
        {
            // Only a cell that belongs to a line (has a rootCell) can start or resume drawing.
            if (targetCell.rootCell == null)
            {
                return false;
            }
            // While the guide panel is opening or open, a colored press must be on the first cell
            // of the guide's list and match the guide's color. A blank press must belong to a line
            // of the guide's color.
            if (WEntry.instance.GetManager<WUIManager>().IsPanelWillOpened<LineGuidePanel>())
            {
                if (targetCell.cellType != CellType.Skin_None)
                {
                    if (targetCell.cellType != _guidePanel.currentGuideCellType)
                    {
                        return false;
                    }
                    else
                    {
                        if (_guidePanel.currentCellList[0] != targetCell)
                        {
                            return false;
                        }
                    }

                }
                if (targetCell.cellType == CellType.Skin_None)
                {
                    if (targetCell.rootCell != null)
                    {
                        if (targetCell.rootCell.cellType != _guidePanel.currentGuideCellType)
                        {
                            return false;
                        }
                    }
                }
            }
            // Pressing a colored cell plays the scale effect on both end cells of that color, the
            // pair recorded in CreatePass.
            if (targetCell.cellType != CellType.Skin_None)
            {
                foreach (var item in _cellType2InitCellList[targetCell.cellType])
                {
                    item.DoSkinScale();
                }
            }
            // With containsSelf false, pressing a colored end pops that color's entire line, so
            // drawing restarts from the end. Pressing a blank cell trims the tail until that cell
            // is the tail. For example, pressing b1 in [A,b1,b2,b3] leaves [A,b1]. This fails only
            // for a hint-locked color.
            if (!TryBreak(targetCell, containsSelf: false))
            {
                return false;
            }
            _currentCell = targetCell;
            Debug.Log("cur cell is  " + _currentCell.name);
            // An empty list, just cleared or never drawn, takes the pressed cell as its first
            // element. A trimmed list already ends at it.
            if (_cellType2LineCellList[targetCell.rootCell.cellType].Count == 0)
            {
                _cellType2LineCellList[targetCell.rootCell.cellType].Add(targetCell);
            }
            // The cursor is shown and tinted with the line's color only when it was hidden, so the
            // color is set once per drag.
            if (!_touchCursor.transform.gameObject.activeSelf)
            {
                _touchCursor.transform.gameObject.SetActive(true);
                _touchCursor.SetCursorColor(MyTools.GetColorByCellType(targetCell.rootCell.cellType));
            }
            //===============
            foreach (var item in _cellType2LineCellList[_currentCell.rootCell.cellType])
            {
                item.UpdateSkin();
            }

            if (_guidePanel.isOpened || _guidePanel.isOpening)
            {
                _guidePanel.HideGuide();
            }

            // The color is moved to the end of the history, so each color appears at most once,
            // ordered by most recent start. Revoke reads this order from the end.
            if (_cellTypeHistoryList.Contains(_currentCell.rootCell.cellType))
            {

                _cellTypeHistoryList.Remove(_currentCell.rootCell.cellType);
            }
            _cellTypeHistoryList.Add(_currentCell.rootCell.cellType);
            return true;
        }

        /// <summary>
        /// 尝试格子断开
        /// </summary>
        /// <param name="breakCell"></param>
        /// <returns></returns>
        private bool TryBreak(LineCell breakCell, bool containsSelf = false)
        {
            // Cuts the line that owns breakCell. It returns false only when that line's color is
            // hint-locked, and true otherwise, including when the cell belongs to no line. A
            // colored breakCell empties the whole line. A blank breakCell pops tail cells and
            // stops either at the cell (containsSelf false) or just after removing it
            // (containsSelf true).
            if (breakCell.rootCell == null)
            {
                return true;
            }
            List<LineCell> temp_list = null;
            LineCell tempLineCell;
            Dictionary<CellType, List<LineCell>> cellType2ListDic = null;
            // The color of the line being drawn (Skin_None when none is active). It is what
            // separates a crossing with another line from a trim of the same line.
            var startCellType = _currentCell != null ? _currentCell.rootCell.cellType : CellType.Skin_None;
            var breakCellType = breakCell.rootCell.cellType;
            if (_allHintCellType.Contains(breakCellType))
            {
                return false;
            }
            if (_cellType2LineCellList.TryGetValue(breakCellType, out temp_list))
            {
                
                // Sound 10013 plays when a multi-cell line is cleared from one of its colored
                // ends.
                if(temp_list.Count > 1 && breakCell.cellType != CellType.Skin_None)
                {
                    WEntry.instance.GetManager<WAudioManager>().Play(10013);
                }
                while (temp_list.Count != 0)
                {
                    tempLineCell = temp_list[temp_list.Count - 1];
                    // The stop checks apply only to blank cells. Without containsSelf, popping
                    // stops once the tail is breakCell, so the cell is kept. With containsSelf, it
                    // stops once breakCell has left the list.
                    if (breakCell.cellType == CellType.Skin_None)
                    {

                        //--- 断开自己(线尾是自己)
                        if (tempLineCell == breakCell && !containsSelf)
                        {
                            Debug.Log("111111111111111111");
                            break;
                        }
                        //---- 断开自己 (线列表里不包含自己)
                        if (!temp_list.Contains(breakCell) && containsSelf)
                        {
                            Debug.Log("222222222222222222");
                            break;
                        }
                        Debug.Log("3333333333333333333");
                    }
                    //---- 说明相交啦
                    if (breakCell.cellType == CellType.Skin_None && startCellType != breakCellType && cellType2ListDic == null)
                    {
                        // When the line being drawn crosses another color's line at breakCell, the
                        // other line's full cell order is saved before any cell is popped. The
                        // snapshot is stored under breakCell at the end of the method.
                        cellType2ListDic = new Dictionary<CellType, List<LineCell>>();
                        cellType2ListDic.Add(breakCellType, new List<LineCell>());
                        for (int i = 0, max = temp_list.Count; i < max; i++)
                        {
                            cellType2ListDic[breakCell.rootCell.cellType].Add(temp_list[i]);
                        }
                    }
                    // Each popped cell is unlinked from its predecessor in both directions before
                    // it leaves the list.
                    if (tempLineCell.preCell != null)
                    {
                        tempLineCell.preCell.nextCell = null;
                    }
                    tempLineCell.preCell = null;
                    temp_list.Remove(tempLineCell);
                    // ---- 获取 相同
                    if (tempLineCell != breakCell && _cell2cellType2LineListDict.ContainsKey(tempLineCell))
                    {
                        // If a popped cell (other than breakCell) had earlier cut other lines,
                        // each of those lines is fully unlinked and emptied, then rebuilt from its
                        // snapshot with fresh links, and the record is dropped. For example, if
                        // red crossed blue at cell c and red is later trimmed back past c, blue
                        // reappears whole. If red only backs onto c itself, blue stays cut.
                        var dict = _cell2cellType2LineListDict[tempLineCell];
                        foreach (var item in dict)
                        {

                            var curCellList = _cellType2LineCellList[item.Key];
                            //---- 先砍断所有的联系
                            while (curCellList.Count != 0)
                            {
                                if (curCellList[0].nextCell != null)
                                {
                                    curCellList[0].nextCell.preCell = null;
                                }
                                curCellList[0].nextCell = null;

                                curCellList.RemoveAt(0);
                            }

                            for (int i = 0, max = item.Value.Count; i < max; i++)
                            {

                                if (curCellList.Count != 0)
                                {
                                    item.Value[i].preCell = curCellList[curCellList.Count - 1];
                                    curCellList[curCellList.Count - 1].nextCell = item.Value[i];
                                }
                                curCellList.Add(item.Value[i]);

                            }
                        }

                        _cell2cellType2LineListDict.Remove(tempLineCell);
                    }

                    if (temp_list.Count != 0)
                    {
                        tempLineCell = temp_list[temp_list.Count - 1];
                    }
                }
            }

            // Records the crossing under breakCell so that trimming the drawing line back past
            // this cell, within the same drag, restores the cut line. DoUpdate clears all records
            // on release.
            if (cellType2ListDic != null)
            {
                _cell2cellType2LineListDict.Add(breakCell, cellType2ListDic);
            }
            return true;
        }

        /// <summary>
        /// First, every color's line needs at least two cells and must start and end on cells of
        /// the same cellType. A line running from its colored end to a blank cell fails this.
        /// Second, every shown cell must have a predecessor or a successor. Each unlinked cell
        /// twinkles with the level's colors, and all of them are flagged, not just the first one
        /// found.
        /// </summary>
        public bool CheckSuccess()
        {
            if (_currentLevelRowData == null)
                return false;
            foreach (var item in _cellType2LineCellList.Values)
            {
                if (item.Count >= 2 && item[0].cellType == item[item.Count - 1].cellType)
                {

                }
                else
                {
                    return false;
                }
            }
            bool result = true;
            for (int i = 0; i < _currentLevelRowData.row2column.x; i++)
            {
                for (int j = 0; j < _currentLevelRowData.row2column.y; j++)
                {
                    if (this._allMapCellArray[i, j].EnableShow && this._allMapCellArray[i, j].preCell == null && this._allMapCellArray[i, j].nextCell == null)
                    {
                        this._allMapCellArray[i, j].DoTwinkle(this._twinkleColors);
                        result = false;
                    }
                }
            }
            return result;
        }






        /// <summary>
        /// 关卡通过啦~
        /// </summary>
        private void OnLevelPass()
        {
            // IsPass is set before anything else so that DoUpdate and Hint cannot trigger the pass
            // again.
            IsPass = true;
            PlayerInfoData.Instance.HasEverCompleteLevelOne = true;//完成一关后即认为是老用户
            if (PlayerInfoData.Instance.IsFirstPlay)
            {
                PlayerInfoData.Instance.IsFirstPlay = false;
                var proxy = WEntry.instance.GetManager<UIManager>().GetPanel<DifficultyPanel>().CurWelcomeGuide;
                proxy.EndGuide();
            }
            // The clear time in seconds is cut to two decimals by truncation, not rounding. For
            // example, 12.3456 gives FloorToInt(1234.56) = 1234, which becomes 12.34.
            float time = Convert.ToSingle((DateTime.Now - _startDT).TotalSeconds);
            time = Mathf.FloorToInt(time * 100f) / 100f;//保留两位小数
            Debug.Log("关卡通过,耗时 " + time);

            bool isFirstPass = false;
            // In a challenge, the pass is reported to ChallengeMgr instead of updating the level
            // record, so isFirstPass stays false.
            if (MagicSingleton<ChallengeMgr>.Instance.IsInChallenge)
            {
                MagicSingleton<ChallengeMgr>.Instance.onOneChallengeCom();
            }
            else
            {
                isFirstPass = PlayerInfoData.Instance.UpdateLevelInfo(EGameType.Line, MyDefine.CurGameMode, _currentLevelRowData.difficulty, _currentLevelRowData.index, time);
            }
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, MyTools.GetSDKLevelInfo(_currentLevelRowData.difficulty, _currentLevelRowData.index, MyDefine.CurGameMode));
            // The board slides to x = -15 over 0.6 s, and the result panel opens after 0.4 s,
            // while the slide is still running.
            CellParent.DOMoveX(-15f, 0.6f).SetEase(Ease.Linear);
            WEntry.instance.GetManager<UIManager>().GetPanel<LineGamingPanel>().BeginBottomAnimation(false);
            DOVirtual.DelayedCall(0.4f, () =>
             {
                 OpenPanelOnLevelPass(isFirstPass);
             });

        }

        private void OpenPanelOnLevelPass(bool isFirstPass)
        {
            // Shows the success panel with the level's exp and first-pass flag, then updates play
            // counts for the mode.
            WEntry.instance.GetManager<UIManager>().GetPanel<LineGamingPanel>().OnGameSuccess(_currentLevelRowData.exp, isFirstPass);
            if (MyDefine.CurGameMode.Equals(EGameMode.Hex))
            {
                // Hex mode: clearing difficulty 1, index 1 turns on the daily challenge and shows
                // its tip, but only while that flag is still off.
                PlayerInfoData.Instance.HexPlayTime++;
                var isFirstFirstLevel = _currentLevelRowData.difficulty == 1 && _currentLevelRowData.index == 1;
                if (!PlayerInfoData.Instance.EnableShowDailyChallenge && isFirstFirstLevel)
                {
                    PlayerInfoData.Instance.EnableShowDailyChallenge = true;
                    WEntry.instance.GetManager<UIManager>().OpenPanel<DailyUnlockTipPanel>(false);
                }
            }
            else if (MyDefine.CurGameMode.Equals(EGameMode.Normal))
            {
                PlayerInfoData.Instance.NormalPlayTime++;
                // The new-mode tip needs the Normal clear count to equal
                // MyDefine.HexEnableShowTime exactly, so it can appear only on the clear that
                // reaches that count. It also needs fewer than MyDefine.HexEnterHintTime Hex
                // plays.
                bool showNewModeTip = PlayerInfoData.Instance.NormalPlayTime == MyDefine.HexEnableShowTime && PlayerInfoData.Instance.HexPlayTime < MyDefine.HexEnterHintTime;
                if (showNewModeTip)
                {
                    WEntry.instance.GetManager<UIManager>().OpenPanel<NewModeTipPanel>(false);
                }
            }

            Debug.LogError("PlayerInfoData.Instance.PlayTimeTrack  " + PlayerInfoData.Instance.PlayTimeTrack);

            bool levelComplete = false;
            // MagicSDKUtil.ShowRateBoard decides from the play track and rated flag whether the
            // rate panel opens, and sets levelComplete for it.
            var canShowOut = MagicSDKUtil.ShowRateBoard(PlayerInfoData.Instance.PlayTimeTrack, PlayerInfoData.Instance.HasRated, out levelComplete);
            if (canShowOut)
            {
                WEntry.instance.GetManager<UIManager>().OpenPanel<RatePanel>(false, null, false, levelComplete);
            }
        }

        #endregion

        #region ✰ 对外接口
        /// <summary>
        /// 创建关卡啦
        /// </summary>
        public void CreatePass(int difficulty, int levelIndex)
        {
            // difficulty selects a list from the cached level data, and levelIndex is 1-based
            // within that index-sorted list. For example, levelIndex 3 reads element 2. A missing
            // difficulty key or an index beyond the list throws.
            BaseLevelData levelData = null;
            _maxLineDifficulty = _maxLineLevel = 0;

            levelData = diff2levelDataListDict[difficulty][levelIndex - 1];

            // _maxLineDifficulty becomes the largest difficulty key, and _maxLineLevel the number
            // of levels in the chosen difficulty.
            foreach (var item in diff2levelDataListDict.Keys)
            {
                _maxLineDifficulty = item > _maxLineDifficulty ? item : _maxLineDifficulty;
            }

            _maxLineLevel = diff2levelDataListDict[difficulty].Count;
            IsPass = false;
            // The grid is rebuilt only for a level different from the one loaded. Calling again
            // with the same level only resets IsPass and the max values.
            if (levelData != null && _currentLevelRowData != levelData)
            {
                _currentLevelRowData = levelData;
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, MyTools.GetSDKLevelInfo(_currentLevelRowData.difficulty, _currentLevelRowData.index, MyDefine.CurGameMode));
                CleanPass();
                CellParent.localPosition = Vector3.zero;
                // row2column gives rows (x) and columns (y), rounded up to whole counts for the
                // array size.
                _allMapCellArray = new LineCell[Mathf.CeilToInt(_currentLevelRowData.row2column.x), Mathf.CeilToInt(_currentLevelRowData.row2column.y)];
                LineCell tempCell = null;
                // Cell indices run row-major from 0, so cell (i,j) gets i*columns+j. For example,
                // with 6 columns, (2,3) gets 15. GetCell(int) inverts this in Normal mode, and Hex
                // mode also records each index in _index2LineCellDic.
                int index = -1;
                for (int i = 0; i < _currentLevelRowData.row2column.x; i++)
                {
                    for (int j = 0; j < _currentLevelRowData.row2column.y; j++)
                    {
                        index++;
                        if (MyDefine.CurGameMode == EGameMode.Normal)
                        {
                            tempCell = new LineCell(index, i, j, this);
                        }
                        else if (MyDefine.CurGameMode == EGameMode.Hex)
                        {
                            tempCell = new HexLineCell(index, i, j, this);
                            _index2LineCellDic.Add(tempCell.index, tempCell);
                        }
                        tempCell.transform.SetParent(CellParent);

                        _allMapCellArray[i, j] = tempCell;

                        AddGameObject(tempCell);
                    }
                }
                //======================
                List<CellType> colorCelltypeList = new List<CellType>();
                // The color pool holds every CellType except Skin_None. Each valid line draws a
                // random color and removes it from the pool, so no two lines share a color. The
                // level must therefore have no more lines than there are non-blank CellType
                // values.
                var tempType = CellType.Skin_None;
                foreach (int item in System.Enum.GetValues(typeof(CellType)))
                {
                    tempType = (CellType)item;
                    if (tempType != CellType.Skin_None)
                    {
                        colorCelltypeList.Add(tempType);
                    }
                }
                //======
                Debug.Log("关卡" + _currentLevelRowData.key + " 线条数 " + _currentLevelRowData.lines.Count);
                foreach (var item in _currentLevelRowData.lines)
                {

                    var rtId = UnityEngine.Random.Range(0, colorCelltypeList.Count);
                    tempType = colorCelltypeList[rtId];
                    // Only lines listing more than two cells are set up. Their first and last
                    // cells get the color and form the end pair, and a shorter line is only
                    // logged.
                    if (item.list.Count > 2)
                    {
                        // The twinkle colors are gathered in the same order as the lines, one per
                        // color. CheckSuccess uses them for unlinked cells.
                        _twinkleColors.Add(MyTools.GetColorByCellType(tempType, 1f));
                        _cellType2InitCellList.Add(tempType, new LineCell[2]);
                        _cellType2LineCellList.Add(tempType, new List<LineCell>());
                        tempCell = GetCell(item.list[0]);
                        tempCell.cellType = tempType;
                        _cellType2InitCellList[tempType][0] = tempCell;
                        tempCell = GetCell(item.list[item.list.Count - 1]);
                        tempCell.cellType = tempType;
                        _cellType2InitCellList[tempType][1] = tempCell;
                        colorCelltypeList.Remove(tempType);
                    }
                    else
                    {
                        Debug.LogError("关卡配置错误!");
                    }
                }
                // The camera is sized to the new level before any picking relies on its row and
                // column mapping.
                _gamingCamera.ReSize(this._currentLevelRowData);
                //===== 背景
                if (_cellBgRender == null)
                {
                    _cellBgRender = new GameObject("CellBg").AddComponent<SpriteRenderer>();
                    _cellBgRender.drawMode = SpriteDrawMode.Sliced;
                    _cellBgRender.sortingOrder = -10;
                    _cellBgRender.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.line_entity, "line_img_box_a");
                    _cellBgRender.transform.SetParent(CellParent);
                }
                if (MyDefine.CurGameMode == EGameMode.Normal)
                {
                    _cellBgRender.enabled = true;
                    float paddingHeight = 0.2f;
                    // The background covers columns × cell width by rows × cell height, plus 0.06
                    // and 0.2 padding. For example, with cells 1×1 and 5 rows by 6 columns, the
                    // size is (6.26, 5.26).
                    _cellBgRender.size = new Vector2(_currentLevelRowData.width2height.x * _currentLevelRowData.row2column.y + 0.06f + paddingHeight, _currentLevelRowData.width2height.y * _currentLevelRowData.row2column.x + 0.06f + paddingHeight);

                    _cellBgRender.transform.position = MyDefine.Line_Map_Offset;
                }
                else if (MyDefine.CurGameMode == EGameMode.Hex)
                {
                    _cellBgRender.enabled = false;
                }
                // The guide panel opens, and shows its guide once open, only on the first level of
                // difficulty 1, judged by the lowest index in the sorted list. On every other
                // level it is closed.
                if (_currentLevelRowData.difficulty == 1 && IsFirstLevel(1, _currentLevelRowData.index))
                {
                    WEntry.instance.GetManager<WUIManager>().OpenPanel<LineGuidePanel>(false, (obj) =>
                    {
                        this._guidePanel.ShowGuide();
                    });
                }
                else
                {
                    WEntry.instance.GetManager<WUIManager>().ClosePanel<LineGuidePanel>(false);
                }
                WEntry.instance.GetManager<WUIManager>().GetPanel<LineGamingPanel>().UpdateEDifficulty(MyDefine.CurGameMode, _currentLevelRowData.difficulty, _currentLevelRowData.index);
                // The level timer starts here. OnLevelPass measures from it, and ResetPass
                // restarts it.
                _startDT = DateTime.Now;
                Debug.LogError(MagicSDKUtil.MagicGetOnlineParam("in_app_ad_opts") + "  " + PlayerInfoData.Instance.PlayTimeTrack + "  " + PlayerInfoData.Instance.HasRated);
                MagicSDKUtil.ShowBannerAD(PlayerInfoData.Instance.PlayTimeTrack, PlayerInfoData.Instance.HasRated);
                MagicSDKUtil.ShowInterstialAD(PlayerInfoData.Instance.PlayTimeTrack, PlayerInfoData.Instance.HasRated);
            }
        }
        public void OnLineCellCreateCom(GameObject loadGameObject, LineCell lineCell)
        {
            // Maps a cell's loaded GameObject to its LineCell so that Hex raycasts can resolve
            // hits. Dictionary.Add throws if the same GameObject is registered twice.
            _loadGo2LineCellDic.Add(loadGameObject, lineCell);
        }

        public LineCell GetLineCellByLoadGo(GameObject loadGameObject)
        {
            // Returns null, with an error log, for an object that was never registered.
            LineCell linecell = null;
            if (_loadGo2LineCellDic.TryGetValue(loadGameObject, out linecell))
            {
                return linecell;
            }
            else
            {
                Debug.LogError("cant get linecell by go " + loadGameObject.transform.name);
                return null;
            }
        }


        private void CleanPass()
        {

            // Runs only when a grid exists. It destroys cells not yet destroyed and empties all
            // per-level tables, so the next CreatePass starts with no colors, lines or hint locks.
            if (_allMapCellArray != null)
            {

                for (int i = 0; i < _allMapCellArray.GetLength(0); i++)
                {
                    for (int j = 0; j < _allMapCellArray.GetLength(1); j++)
                    {
                        if (!_allMapCellArray[i, j].isDestroyed)
                            _allMapCellArray[i, j].DoDestroy();
                    }
                }
                _twinkleColors.Clear();
                _allMapCellArray = null;
                _currentCell = null;
                //=========
                _loadGo2LineCellDic.Clear();
                _index2LineCellDic.Clear();
                _cellType2InitCellList.Clear();
                _cellType2LineCellList.Clear();
                _allHintCellType.Clear();
            }

        }

        public bool ResetPass()
        {
            // Every cell plays its scale effect first, whether or not anything is reset.
            if (_allMapCellArray != null && _allMapCellArray.Length > 0)
            {
                for (int i = 0; i < _allMapCellArray.GetLength(0); i++)
                {
                    for (int j = 0; j < _allMapCellArray.GetLength(1); j++)
                    {
                        _allMapCellArray[i, j].DoSkinScale();
                    }
                }
            }
            // If no line holds more than one cell, only IsPass is cleared and false is returned,
            // so the caller can tell that nothing was undone.
            bool hasData = false;
            foreach (var item in _cellType2LineCellList.Values)
            {
                if (item.Count > 1)
                {
                    hasData = true;
                    break;
                }
            }
            IsPass = false;
            if (!hasData)
            {
                return false;
            }
            // Each color's list is emptied but its key is kept, so the level's colors stay valid
            // for TryStartLine and CheckSuccess.
            foreach (var item in _cellType2LineCellList.Keys)
            {
                _cellType2LineCellList[item].Clear();

            }
            _allHintCellType.Clear();
            if (_allMapCellArray != null)
            {
                for (int i = 0; i < _allMapCellArray.GetLength(0); i++)
                {
                    for (int j = 0; j < _allMapCellArray.GetLength(1); j++)
                    {
                        // All cell links and hint marks are cleared directly on the grid, rather
                        // than walking the lines.
                        _allMapCellArray[i, j].preCell = null;
                        _allMapCellArray[i, j].nextCell = null;
                        _allMapCellArray[i, j].MarkAsHintLine(false);
                    }
                }
            }
            if (_guidePanel != null)
            {
                if (_guidePanel.isOpened || _guidePanel.isOpening)
                {
                    _guidePanel.HideGuide();
                }
            }
            _startDT = DateTime.Now;
            _cellTypeHistoryList.Clear();
            _currentCell = null;
            _touchCursor.transform.gameObject.SetActive(false);
            return true;
        }

        /// <summary>
        /// 获取屏幕点击到的格子
        /// </summary>
        /// <param name="screenPos"></param>
        /// <returns></returns>
        public LineCell GetCell(Vector3 screenPos, bool correct = true)
        {
            // The camera wrapper turns the world point into a row and column. GetCell(row, column)
            // then returns null for any point outside the grid.
            var worldPos = _gamingCamera.camera.ScreenToWorldPoint(screenPos);
            int row = _gamingCamera.GetRow(worldPos, correct);
            int column = _gamingCamera.GetColumn(worldPos, correct);
            return GetCell(row, column);
        }

        public LineCell GetCellWithRay(Vector3 screenPos, bool correct = true)
        {
            // A zero-length 2D raycast returns the collider under the point. Only colliders tagged
            // MyDefine.Tag_Line resolve to a cell, through the load-object table.
            Vector2 mousePos2D = gamingCamera.camera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y));
            RaycastHit2D res = Physics2D.Raycast(mousePos2D, Vector2.zero);

            if (res.collider != null)
            {
                if (res.collider.CompareTag(MyDefine.Tag_Line))
                {
                    return this.GetLineCellByLoadGo(res.collider.gameObject);
                }
                else
                {
                    Debug.LogError("未点击到result");
                }
            }
            return null;
        }

        /// <summary>
        /// 获取对应index 的格子
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public LineCell GetCell(int index)
        {
            // Normal mode splits the row-major index: row = index / columns, column = index %
            // columns. For example, index 15 with 6 columns gives (2,3). Hex mode looks the index
            // up in the table filled by CreatePass.
            if (MyDefine.CurGameMode == EGameMode.Normal)
            {
                if (_allMapCellArray != null)
                {
                    var count = _allMapCellArray.GetLength(1);
                    return GetCell(Mathf.FloorToInt(index / count), index % count);
                }
            }
            else if (MyDefine.CurGameMode == EGameMode.Hex)
            {
                LineCell cell = null;
                if (_index2LineCellDic.TryGetValue(index, out cell))
                {
                    return cell;
                }
                else
                {
                    Debug.LogError("not found index " + index);
                }
            }
            return null;
        }

        /// <summary>
        /// 获取对应行 column 的格子
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        public LineCell GetCell(int row, int column)
        {
            // Checks the column range first, then the row range. It logs which one is out of range
            // and returns null.
            if (column >= 0 && _allMapCellArray.GetLength(1) > column)
            {
                if (row >= 0 && _allMapCellArray.GetLength(0) > row)
                {
                    return _allMapCellArray[row, column];
                }
                else
                {
                    Debug.Log(row + " 超出了行范围~");
                }
            }
            else
            {
                Debug.Log(column + " 超出了列范围~");
            }
            return null;
        }

        public bool Hint()
        {
            // Completes one line of the solution per call, taking the level's lines in order and
            // skipping colors already hint-locked. A line the player has already drawn exactly
            // (forward, or by the reverse check, which compares the first count-1 drawn cells with
            // the solution read backwards) is skipped. Otherwise the line is redrawn from its
            // first cell, and its color is locked against TryBreak, Revoke and later hints.
            if (_currentLevelRowData != null)
            {
                LineCell tempCell = null;
                LineCell startCell = null;
                CellType cellType = CellType.Skin_None;
                List<LineCell> cellTypeList;
                bool finished = false;
                foreach (BaseIntList item in _currentLevelRowData.lines)
                {
                    for (int i = 0, max = item.list.Count; i < max; i++)
                    {
                        tempCell = GetCell(item.list[i]);
                        if (i == 0)
                        {
                            // The color comes from the line's first cell, which CreatePass made a
                            // colored end.
                            cellType = tempCell.cellType;
                        }
                        if (_allHintCellType.Contains(cellType))
                        {
                            break;
                        }
                        cellTypeList = _cellType2LineCellList[cellType];
                        if (i == 0 && cellTypeList.Count == item.list.Count)
                        {
                            bool match = true;
                            var count = item.list.Count;
                            for (int j = 0; j < count; j++)
                            {
                                var cell = GetCell(item.list[j]);
                                if (cell != cellTypeList[j])
                                {
                                    match = false;
                                    break;
                                }
                            }
                            if (match)
                            {
                                break;
                            }

                            //反向检测
                            bool antiMatch = true;
                            for (int j = count - 1, k = 0; j >= 0 && k < count - 1; j--, k++)
                            {
                                var cell = GetCell(item.list[j]);
                                if (cell != cellTypeList[k])
                                {
                                    antiMatch = false;
                                    break;
                                }
                            }
                            if (antiMatch)
                            {
                                break;
                            }
                        }
                        // ==== 格子存在其他线的时候 需要断开 确保全线
                        if (startCell == null)
                        {
                            // The first solution cell is a colored end, so TryBreak clears that
                            // color's existing line before TryStartLine begins it again. A refusal
                            // from either step makes Hint return false.
                            if (cellTypeList.Count != 0 && !TryBreak(tempCell))
                            {
                                return false;
                            }
                            if (TryStartLine(tempCell))
                            {
                                startCell = tempCell;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            // Later cells are added with TryLineTo, which also cuts other lines
                            // that lie on the solution path.
                            TryLineTo(tempCell);
                        }
                        if (tempCell.cellType != CellType.Skin_None)
                        {
                            tempCell.MarkAsHintLine(true);
                        }
                        // The line is done once its list reaches the solution's length. Hint then
                        // leaves _currentCell on the last cell, so the next DoUpdate without a
                        // touch runs the release branch, which refreshes skins and clears the
                        // crossing records.
                        if (cellTypeList.Count == item.list.Count)
                        {
                            finished = true;
                            break;
                        }
                    }
                    if (finished)
                    {
                        _allHintCellType.Add(cellType);
                        break;
                    }
                }
                if (finished)
                {
                    if (CheckSuccess() && !IsPass)
                    {
                        OnLevelPass();
                    }
                    return true;
                }

            }
            return false;
        }



        /// <summary>
        /// 撤销函数
        /// </summary>
        public void Revoke()
        {
            //===============
            List<LineCell> temp_list = null;
            // Undoes one line per call, the most recently started color that is not hint-locked
            // and holds more than one cell. Colors passed over on the way are removed from the
            // history. For example, with history [red, blue], a one-cell blue line and a four-cell
            // red line, blue is dropped, red is emptied and unlinked, and the history ends up
            // empty.
            CellType key = CellType.Skin_None;
            LineCell tempLineCell = null;
            while (_cellTypeHistoryList.Count > 0)
            {
                key = _cellTypeHistoryList[_cellTypeHistoryList.Count - 1];
                if (!_allHintCellType.Contains(key) && _cellType2LineCellList.TryGetValue(key, out temp_list))
                {
                    if (temp_list.Count > 1)
                    {
                        while (temp_list.Count != 0)
                        {
                            tempLineCell = temp_list[temp_list.Count - 1];
                            temp_list.Remove(tempLineCell);
                            tempLineCell.preCell = null;
                            if (temp_list.Count != 0)
                            {
                                temp_list[temp_list.Count - 1].nextCell = null;
                            }
                        }
                        _cellTypeHistoryList.Remove(key);
                        break;
                    }
                }
                _cellTypeHistoryList.Remove(key);
            }
        }





        /// <summary>
        /// 刷新关卡难度数据
        /// </summary>
        private void RefreshLevelDifficultyInfo()
        {
            // Copies the loaded level's difficulty and index. The maximum difficulty comes from
            // MyDefine.MaxLineDifficulty, replacing the value CreatePass computed.
            _curDifficulty = _currentLevelRowData.difficulty;
            _curLevel = _currentLevelRowData.index;
            _maxLineDifficulty = MyDefine.MaxLineDifficulty;
        }

        /// <summary>
        /// 判断需不需要跳转关卡难打那一
        /// </summary>
        /// <returns></returns>
        public bool NeedJumpDifficulty()
        {
            // Returns true when the loaded level's index equals _maxLineLevel, the number of
            // levels CreatePass counted in this difficulty. For example, level 20 of a 20-level
            // difficulty returns true.
            RefreshLevelDifficultyInfo();
            if (_curDifficulty == _maxLineDifficulty && _curLevel.Equals(_maxLineLevel)) { return true; }
            if (_curLevel.Equals(_maxLineLevel)) { return true; }
            return false;
        }
        /// <summary>
        /// 点击下一关
        /// </summary>
        public void OnSelectNextLevel()
        {
            RefreshLevelDifficultyInfo();
            int curDeff = _curDifficulty;
            int curLv = _curLevel;
            _maxLineDifficulty = MyDefine.MaxLineDifficulty;//配表的时候从这里配的
            // At the last level of a difficulty, the player goes back to the difficulty panel.
            // Otherwise the next index in the same difficulty is built, so level 4 leads to
            // CreatePass(difficulty, 5).
            if (_curLevel.Equals(_maxLineLevel))
            {
                WEntry.instance.GetManager<WUIManager>().GetPanel<LineGamingPanel>().BackToChooseDifficultyPanel();
                return;
            }
            else if (_curLevel.Equals(_maxLineLevel))
            {
                curDeff += 1;
                curLv = 1;
            }
            else
            {
                curLv++;
            }
            CreatePass(curDeff, curLv);
        }
        public static Dictionary<int, List<BaseLevelData>> normal_diff2levelDataListDict
        {
            get
            {
                // Built the first time it is read while empty. Sheet rows are grouped by
                // difficulty, and each group is re-sorted by index after every add, so each list
                // ends up in ascending index order. CreatePass's levelIndex - 1 lookup relies on
                // that order. The cache is static, so it outlives the scene.
                if (_normal_diff2levelDataListDict.Count == 0)
                {
                    int temp_difficulty = 1;
                    List<BaseLevelData> temp_list;
                    foreach (var item in WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<Line_levelSheetData>().key2RowDataDict)
                    {
                        temp_difficulty = item.Value.difficulty;
                        if (!_normal_diff2levelDataListDict.TryGetValue(temp_difficulty, out temp_list))
                        {
                            temp_list = new List<BaseLevelData>();
                            _normal_diff2levelDataListDict.Add(temp_difficulty, temp_list);
                        }
                        temp_list.Add(item.Value);

                        if (_normal_diff2levelDataListDict.ContainsKey(temp_difficulty))
                        {
                            _normal_diff2levelDataListDict[temp_difficulty].Sort((x, y) => x.index.CompareTo(y.index));
                        }

                    }
                }

                return _normal_diff2levelDataListDict;
            }
        }
        public static Dictionary<int, List<BaseLevelData>> hex_diff2levelDataListDict
        {
            get
            {
                // Same grouping and sorting as the Normal cache, but read from the hex level
                // sheet.
                if (_hex_diff2levelDataListDict.Count == 0)
                {
                    int temp_difficulty = 1;
                    List<BaseLevelData> temp_list;
                    foreach (var item in WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<Line_level_hexesSheetData>().key2RowDataDict)
                    {
                        temp_difficulty = item.Value.difficulty;
                        if (!_hex_diff2levelDataListDict.TryGetValue(temp_difficulty, out temp_list))
                        {
                            temp_list = new List<BaseLevelData>();
                            _hex_diff2levelDataListDict.Add(temp_difficulty, temp_list);
                        }
                        temp_list.Add(item.Value);

                        if (_hex_diff2levelDataListDict.ContainsKey(temp_difficulty))
                        {
                            _hex_diff2levelDataListDict[temp_difficulty].Sort((x, y) => x.index.CompareTo(y.index));
                        }

                    }
                }
                return _hex_diff2levelDataListDict;
            }
        }


        public static Dictionary<int, List<BaseLevelData>> GetLevelDataInfoByMode(EGameMode gameMode)
        {
            // Selects a cache by an explicit mode rather than the current one, and returns null
            // for any other mode.
            if (gameMode.Equals(EGameMode.Normal))
            {
                return normal_diff2levelDataListDict;
            }
            else if (gameMode.Equals(EGameMode.Hex))
            {
                return hex_diff2levelDataListDict;
            }
            return null;
        }

        /// <summary>
        /// The per-mode level caches, shared statically and filled lazily by the properties above.
        /// </summary>
        private static Dictionary<int, List<BaseLevelData>> _normal_diff2levelDataListDict = new Dictionary<int, List<BaseLevelData>>();
        private static Dictionary<int, List<BaseLevelData>> _hex_diff2levelDataListDict = new Dictionary<int, List<BaseLevelData>>();
        private static Dictionary<int, List<BaseLevelData>> _diff2levelDataListDict = new Dictionary<int, List<BaseLevelData>>();
        public static Dictionary<int, List<BaseLevelData>> diff2levelDataListDict
        {
            get
            {
                // Resolves to the cache for MyDefine.CurGameMode at the moment of reading, so
                // switching mode between calls changes which levels CreatePass sees.
                if (MyDefine.CurGameMode.Equals(EGameMode.Normal))
                {
                    return normal_diff2levelDataListDict;
                }
                else if (MyDefine.CurGameMode.Equals(EGameMode.Hex))
                {
                    return hex_diff2levelDataListDict;
                }
                return null;
            }
            set
            {
                _diff2levelDataListDict = value;
            }
        }
        public static bool IsFirstLevel(int ediff, int levelIndex)
        {
            // Reads the backing cache directly, so it returns false for a difficulty that has not
            // been built yet. It compares levelIndex with the lowest index in the sorted list.
            List<BaseLevelData> list;
            if (MyDefine.CurGameMode.Equals(EGameMode.Normal))
            {
                if (_normal_diff2levelDataListDict.TryGetValue(ediff, out list))
                {
                    if (list.Count != 0)
                    {
                        return list[0].index == levelIndex;
                    }

                }
            }
            else if (MyDefine.CurGameMode.Equals(EGameMode.Hex))
            {
                if (_hex_diff2levelDataListDict.TryGetValue(ediff, out list))
                {
                    if (list.Count != 0)
                    {
                        return list[0].index == levelIndex;
                    }

                }
            }
            return false;
        }

        public static bool IsLastLevel(int ediff, int levelIndex)
        {
            // Like IsFirstLevel, but compares with the highest index, the last element of the
            // sorted list.
            List<BaseLevelData> list;
            if (MyDefine.CurGameMode.Equals(EGameMode.Normal))
            {
                if (_normal_diff2levelDataListDict.TryGetValue(ediff, out list))
                {
                    if (list.Count != 0)
                    {
                        return list[list.Count - 1].index == levelIndex;
                    }

                }
            }
            else if (MyDefine.CurGameMode.Equals(EGameMode.Hex))
            {
                if (_hex_diff2levelDataListDict.TryGetValue(ediff, out list))
                {
                    if (list.Count != 0)
                    {
                        return list[list.Count - 1].index == levelIndex;
                    }
                }
            }
            return false;
        }



        private List<LineCell> FindingPath(LineCell startCell, LineCell endCell)
        {
            // An A*-style search over GetNeibourhood, with path costs stored on the cells
            // themselves (gCost, hCost, pathParent). Each round takes the open cell with the
            // lowest fCost, breaking ties by lower hCost, through a linear scan. Obstacle and
            // closed cells are skipped. The result runs from the cell after startCell to endCell,
            // or is empty if endCell is never reached.
            List<LineCell> openList = new List<LineCell>();
            HashSet<LineCell> closeList = new HashSet<LineCell>();
            openList.Add(startCell);

            while (openList.Count > 0)
            {
                LineCell targetCell = openList[0];
                for (int i = 0, max = openList.Count; i < max; i++)
                {
                    if (openList[i].fCost < targetCell.fCost || (openList[i].fCost == targetCell.fCost && openList[i].hCost < targetCell.hCost))
                    {

                        targetCell = openList[i];
                    }
                }
                openList.Remove(targetCell);
                closeList.Add(targetCell);
                if (targetCell == endCell)
                {
                    return GeneratePath(startCell, endCell);
                }
                var neibourhoodList = GetNeibourhood(targetCell);
                foreach (var item in neibourhoodList)
                {
                    if (item.obstacle || closeList.Contains(item))
                    {
                        continue;
                    }
                    int newCostToNeighbour = targetCell.gCost + GetDistanceNodes(targetCell, item);
                    // A neighbor is updated when it is new to the open list or when it is reached
                    // more cheaply. Its parent then points back to the cell being expanded, which
                    // GeneratePath follows.
                    if (newCostToNeighbour < item.gCost || !openList.Contains(item))
                    {
                        item.gCost = newCostToNeighbour;
                        item.hCost = GetDistanceNodes(item, endCell);
                        item.pathParent = targetCell;

                        if (!openList.Contains(item))
                        {
                            openList.Add(item);
                        }
                    }
                }

            }

            return GeneratePath(startCell, null);

        }

        private List<LineCell> GeneratePath(LineCell startNode, LineCell endNode)
        {
            // Follows pathParent from endNode back to startNode, collecting every cell except
            // startNode, then reverses the list. For example, parents E→B→A→S give [A, B, E]. It
            // returns an empty list when endNode is null or equals startNode.
            List<LineCell> path = new List<LineCell>();

            if (endNode != null)
            {
                LineCell currentNode = endNode;
                while (currentNode != startNode)
                {
                    path.Add(currentNode);
                    currentNode = currentNode.pathParent;
                }
                path.Reverse();
            }

            return path;
        }

        private int GetDistanceNodes(LineCell a, LineCell b)
        {
            // Normal mode uses octile costs: 10 per straight step and 14 per diagonal step. For
            // example, (0,0) to (2,3) gives distX 3 and distY 2, so 14*2 + 10*1 = 38, while an
            // orthogonal neighbor costs 10. Hex mode truncates the world distance between the
            // cells' loaded objects to an int. Any other mode gives -1.
            if (MyDefine.CurGameMode == EGameMode.Normal)
            {
                int distX = Mathf.Abs(a.column - b.column);
                int distY = Mathf.Abs(a.row - b.row);

                if (distX > distY)
                {
                    return 14 * distY + 10 * (distX - distY);
                }
                else
                {
                    return 14 * distX + 10 * (distY - distX);
                }
            }
            else if (MyDefine.CurGameMode == EGameMode.Hex)
            {
                var aPos = (Vector2)a.loadGameobject.transform.position;
                var bPos = (Vector2)b.loadGameobject.transform.position;
                return (int)Vector2.Distance(aPos, bPos);
            }


            return -1;
        }


        private void PlayCreateCellAnimation()
        {
            // Every colored cell starts at scale 0 and, in shuffled order, grows to 1.2 and then
            // settles to 1 over 0.2 s. The growth time rises from 0.4 s toward 0.6 s across the
            // list. For example, with 10 cells the last one grows over 0.4 + 9*0.02 = 0.58 s.
            var list = new List<Transform>();
            for (int i = 0; i < _allMapCellArray.GetLength(0); i++)
            {
                for (int j = 0; j < _allMapCellArray.GetLength(1); j++)
                {
                    if (_allMapCellArray[i, j].cellType != CellType.Skin_None)
                    {
                        list.Add(this._allMapCellArray[i, j].transform);
                    }
                }
            }
            List<Transform> ranlist = new List<Transform>();
            MyTools.GetRandomList(list, ranlist);
            for (int i = 0; i < ranlist.Count; i++)
            {
                var item = ranlist[i];
                item.localScale = Vector3.zero;
                Sequence seq = DOTween.Sequence();
                seq.Append(item.DOScale(Vector3.one * 1.2f, 0.4f + i * 0.2f / ranlist.Count).SetEase(Ease.Linear)).Append(item.DOScale(Vector3.one * 1f, 0.2f));
            }
        }

        private List<LineCell> GetNeibourhood(LineCell node, bool needSkinNotNoneCell = false)
        {
            // Normal mode returns up to four orthogonal neighbors inside the grid. The center and
            // diagonals are skipped, and needSkinNotNoneCell has no effect there.
            List<LineCell> neibourhoodList = new List<LineCell>();
            if (MyDefine.CurGameMode == EGameMode.Normal)
            {
                int columnCount = _allMapCellArray.GetLength(1);
                int rowCount = _allMapCellArray.GetLength(0);
                for (int x = -1; x <= 1; x++)
                {
                    for (int y = -1; y <= 1; y++)
                    {
                        if (x == 0 && y == 0)
                        {
                            continue;
                        }
                        if (x != 0 && y != 0)
                        {
                            continue;
                        }
                        int checkColumn = node.column + x;
                        int checkRow = node.row + y;
                        if (checkColumn < columnCount && checkColumn >= 0 && checkRow < rowCount && checkRow >= 0)
                        {
                            neibourhoodList.Add(_allMapCellArray[checkRow, checkColumn]);
                        }
                    }
                }
            }
            else if (MyDefine.CurGameMode == EGameMode.Hex)
            {
                int row = node.row;
                int column = node.column;
                Vector2[] neibourPositions;
                // Hex neighbors depend on column parity: even columns take their diagonal
                // neighbors from row+1, and odd columns from row-1. For example, (2,4) yields
                // (2,3), (2,5), (3,3), (3,4), (3,5) and (1,4).
                if (node.column % 2 == 0)
                {
                    neibourPositions = new Vector2[]
                    {
                        new Vector2(row, column - 1),
                        new Vector2(row, column + 1),
                        new Vector2(row + 1, column - 1),
                        new Vector2(row + 1, column),
                        new Vector2(row + 1, column + 1),
                        new Vector2(row - 1, column)
                    };
                }
                else
                {
                    neibourPositions = new Vector2[]
                    {
                        new Vector2(row, column - 1),
                        new Vector2(row, column + 1),
                        new Vector2(row - 1, column - 1),
                        new Vector2(row - 1, column),
                        new Vector2(row - 1, column + 1),
                        new Vector2(row + 1, column)
                    };
                }
                int rowCount = _allMapCellArray.GetLength(0);
                int columnCount = _allMapCellArray.GetLength(1);
                for (int i = 0; i < neibourPositions.Length; i++)
                {
                    int checkRow = (int)neibourPositions[i].x;
                    int checkColumn = (int)neibourPositions[i].y;
                    // Only shown cells count. Unless needSkinNotNoneCell is set, only blank cells
                    // are returned, so Hex path search routes through blank cells alone.
                    if (checkRow < rowCount && checkRow >= 0 && checkColumn < columnCount && checkColumn >= 0 && _allMapCellArray[checkRow, checkColumn].EnableShow)
                    {
                        if (needSkinNotNoneCell)
                        {
                            neibourhoodList.Add(_allMapCellArray[checkRow, checkColumn]);
                        }
                        else if (_allMapCellArray[checkRow, checkColumn].cellType == CellType.Skin_None)
                        {
                            neibourhoodList.Add(_allMapCellArray[checkRow, checkColumn]);
                        }
                    }
                }
            }
            return neibourhoodList;
        }
        #endregion
        #endregion



        #region ✰✰✰✰✰✰ 新的重构表现属性

        /// <summary>
        /// 所有的格子
        /// </summary>
        private LineCell[,] _allMapCellArray = null;

        /// <summary>
        /// Maps each cell's loaded GameObject to its cell. It is filled by OnLineCellCreateCom and
        /// read by GetCellWithRay.
        /// </summary>
        private Dictionary<GameObject, LineCell> _loadGo2LineCellDic = new Dictionary<GameObject, LineCell>();
        /// <summary>
        /// Index-to-cell table, filled only in Hex mode, where GetCell(int) cannot use row-major
        /// arithmetic.
        /// </summary>
        private Dictionary<int, LineCell> _index2LineCellDic = new Dictionary<int, LineCell>();

        /// <summary>
        /// For each color, the two end cells taken from the first and last entries of the level's
        /// line.
        /// </summary>
        private Dictionary<CellType, LineCell[]> _cellType2InitCellList = new Dictionary<CellType, LineCell[]>();
        /// <summary>
        /// For each color, the player's line in drawing order, starting at the cell where drawing
        /// began. The keys are fixed per level, and the lists are emptied but never removed until
        /// CleanPass.
        /// </summary>
        private Dictionary<CellType, List<LineCell>> _cellType2LineCellList = new Dictionary<CellType, List<LineCell>>();
        /// <summary>
        /// Colors completed by Hint. TryBreak refuses to cut them, and Revoke and Hint skip them.
        /// </summary>
        private HashSet<CellType> _allHintCellType = new HashSet<CellType>();
        /// <summary>
        /// Colors in order of most recent line start, each present at most once. Revoke consumes it
        /// from the end.
        /// </summary>
        private List<CellType> _cellTypeHistoryList = new List<CellType>();
        /// <summary>
        /// Tail of the line being drawn, or null when no drag is in progress.
        /// </summary>
        private LineCell _currentCell;

        /// <summary>
        /// One opaque color per level line, passed to DoTwinkle for cells left unlinked.
        /// </summary>
        private List<Color32> _twinkleColors = new List<Color32>();

        /// <summary>
        /// 玩家点击的cursor
        /// </summary>
        private LineCursor _touchCursor;

        /// <summary>
        /// 引导
        /// </summary>
        private LineGuidePanel _guidePanel;

        //---- 统计状态
        private System.DateTime _startDT;
        private bool _isPass = false;
        public bool IsPass
        {
            get
            {
                return this._isPass;
            }
            set
            {
                this._isPass = value;
            }
        }

        //----
        private Transform _cellParent;
        /// <summary>
        /// Created on first access. Cells and the background are parented to it, so OnLevelPass can
        /// slide the whole board, and CreatePass resets it to the origin.
        /// </summary>
        public Transform CellParent
        {
            get
            {
                if (null == _cellParent)
                {
                    _cellParent = new GameObject("cellParent").transform;
                }
                return _cellParent;
            }
            set
            {
                _cellParent = value;
            }
        }
        //===========================
        private LineCell _tempLineCell;
        /// <summary>
        /// Cells still to be fed to TryLineTo during the current drag step.
        /// </summary>
        private List<LineCell> _tempPath;
        /// <summary>
        /// Consecutive slow presses, compared with MyDefine.ErrorClickCount in DoUpdate.
        /// </summary>
        private int _errorClickCount = 0;
        /// <summary>
        /// Time of the last press on a cell. Its first value is set when the scene object is
        /// constructed.
        /// </summary>
        private System.DateTime _lastClickTime = System.DateTime.Now;
        //==== 确保逻辑上的对
        private Dictionary<LineCell, Dictionary<CellType, List<LineCell>>> _cell2cellType2LineListDict = new Dictionary<LineCell, Dictionary<CellType, List<LineCell>>>();
        /// <summary>
        /// Hex adjacency limit in TryLineTo, compared with the int-truncated world distance from
        /// GetDistanceNodes.
        /// </summary>
        public const float _neibourhoodDistance = 1.35f;
        /// <summary>
        /// 关卡相机
        /// </summary>
        private Camera _worldCamera;

        #endregion

        #region ✰✰✰✰✰✰ 创建一些接口卵
        /// <summary>
        /// 当前关卡难度
        /// </summary>
        private int _curDifficulty;
        /// <summary>
        /// 当前关卡id
        /// </summary>
        private int _curLevel;
        /// 当前难度最大的level
        private int _maxLineLevel;
        /// <summary>
        /// 当前支持最大难度
        /// </summary>
        private int _maxLineDifficulty;


        private static System.Comparison<BaseLevelData> _difficulty2levelData;
        private static System.Comparison<BaseLevelData> _levelIndex2levelData;
        #endregion
    }


}
