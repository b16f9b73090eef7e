/*
 * Draws a looping finger hint over the Line puzzle that traces the cells of one line that still
 * lack a next cell. GetCellLines groups the current level's cells by the type of each line's first
 * cell and remembers the order in which types first appear. ShowGuide picks the first type with at
 * least two cells that have no next cell, converts their positions from the game camera into the
 * UI plane and tweens the finger along them. HideGuide and Close kill the tween, and Close also
 * drops the cached grouping.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
namespace FenvaNix {
    public class LineGuidePanel : WPanel {
        public LineGuidePanel()
            : base("lineguide_panel", EUILayerID.Top) {
        }

        private LineGamingScene _gamingScene;
        private Image _fingerImage;
        private Dictionary<CellType, List<LineCell>> _type2cellList = new Dictionary<CellType, List<LineCell>>();
        private List<CellType> _cellTypeOrder = new List<CellType>();
        private CellType _currentGuideCellType;
        public CellType currentGuideCellType {
            get {
                return _currentGuideCellType;
            }
        }

        /// <summary>
        /// Returns a new empty list, not null, when the current type has no grouping, for example
        /// after Close has cleared the map.
        /// </summary>
        public List<LineCell> currentCellList {
            get {
                if (_type2cellList.ContainsKey(_currentGuideCellType)) {
                    return _type2cellList[_currentGuideCellType];
                }
                return new List<LineCell>();
            }
        }

        private DG.Tweening.Tweener _guideTweener;

        public override void DoStart() {
            base.DoStart();
            _fingerImage = GetComponentInNode<Image>("Image_finger");
            _fingerImage.enabled = false;
        }

        public override void DoUpdate() {
            base.DoUpdate();
            if(Input.GetKeyDown(KeyCode.G)) {
                ShowGuide();
            }
        }

        public override void Close(bool direct = false) {
            if(_guideTweener != null) {
                _guideTweener.Kill();
            }
            _guideTweener = null;
            _type2cellList.Clear();
            _cellTypeOrder.Clear();
            base.Close(direct);
        }

        private void GetCellLines() {
            CellType cellType = CellType.Skin_None;
            List<LineCell> cellList = new List<LineCell>();
            LineCell cell;
            // The cache is kept while its first type's first cell is not destroyed; otherwise
            // everything is rebuilt from the current scene.
            if(_cellTypeOrder.Count > 0) {
                cellType = _cellTypeOrder[0];
                cellList = _type2cellList[cellType];
                if(cellList.Count > 0 && !cellList[0].isDestroyed) {
                    //如果存在cell，就使用之前存储的线条信息
                    return;
                }
            }

            _type2cellList.Clear();
            _cellTypeOrder.Clear();

            _gamingScene = WEntry.instance.GetManager<WSceneManager>().currentScene as LineGamingScene;
            if(_gamingScene != null) {
                foreach(BaseIntList line in _gamingScene.currentLevelRowData.lines) {
                    for(int j = 0;j < line.list.Count;j++) {
                        cell = _gamingScene.GetCell(line.list[j]);
                        // Every cell of a line is filed under the type of the line's first cell.
                        // Example: for a line of cells a, b, c whose first cell is of type T, a, b
                        // and c all go into T's list.
                        if(j == 0) {
                            cellType = cell.cellType;
                        }

                        if(!_type2cellList.ContainsKey(cellType)) {
                            _type2cellList.Add(cellType, new List<LineCell>());
                        }
                        _type2cellList[cellType].Add(cell);

                        if(!_cellTypeOrder.Contains(cellType)) {
                            _cellTypeOrder.Add(cellType);
                        }
                    }
                }
            }
        }

        public void ShowGuide() {
            // Does nothing while a guide tween exists, so HideGuide must run before a new guide
            // can be shown.
            if(_guideTweener == null) {
                GetCellLines();

                List<Vector3> positions = new List<Vector3>();
                List<LineCell> cellList = new List<LineCell>();

                Camera uiCamera = WEntry.instance.GetManager<WUIManager>().camera;
                Camera gameCamera = _gamingScene.gamingCamera.camera;

                for(int i = 0;i < _type2cellList.Count;++i) {
                    CellType cellType = _cellTypeOrder[i];
                    cellList = _type2cellList[cellType];
                    positions.Clear();

                    for(int j=0;j<cellList.Count;++j) {
                        // Only cells whose nextCell is null go into the path, so the finger moves
                        // only through those cells.
                        if(cellList[j].nextCell == null) {
                            Vector3 pos = gameCamera.WorldToScreenPoint(cellList[j].transform.position);
                            // The panel's z serves as the depth for the screen-to-world conversion
                            // and is set again on the result, keeping the finger in the panel's
                            // plane.
                            pos.z = gameobject.transform.position.z;
                            pos = uiCamera.ScreenToWorldPoint(pos);
                            pos.z = gameobject.transform.position.z;
                            positions.Add(pos);
                        }

                    }
                    if(positions.Count > 1) {
                        _currentGuideCellType = cellType;
                        break;
                    }
                }
                // If no type has two such cells, the finger stays hidden and _guideTweener stays
                // null, so the next call tries again.
                if(positions.Count > 1) {
                    _fingerImage.enabled = true;
                    _fingerImage.transform.position = positions[0];
                    _guideTweener = _fingerImage.transform.DOPath(positions.ToArray(), 2f, PathType.Linear, PathMode.Sidescroller2D);
                    _guideTweener.SetDelay(0.5f);
                    // A loop count of -1 repeats the 2-second linear path forever after the
                    // half-second delay, until HideGuide or Close kills it.
                    _guideTweener.SetLoops(-1);
                }
            }
        }

        public void HideGuide() {
            if(_guideTweener != null) {
                _fingerImage.enabled = false;
                _guideTweener.Kill();
                _guideTweener = null;
            }
        }
    }
}
