/*
 * Runs the tangram puzzle board: it builds a level's pieces, lays them out in a tray, routes taps
 * to a piece, tracks which pieces are placed, offers undo and hints, and reports a win to the
 * gaming scene. CreateWorld reads the level's color-fill rows, creates one TangramComponent per
 * row and records a tray hit box for each. The pieces call back into OnTangramComponentInitCom,
 * OnPutTangramSuccess and OnPutTangramFail. DoUpdate sends presses low on the screen to the tray
 * boxes and higher ones to a raycast against stage colliders. DoStart must run before CreateWorld,
 * because it resolves the panels and lookup tables that CreateWorld uses, and CleanWorld must
 * reset the shared lists and maps before a new level is built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using FenvaNix;

namespace FenvaNix {
    public class TangramMainPanel : WPanel
    {
        public TangramMainPanel() : base("tangram_panel")
        {
        }

        #region start function

        public override void DoStart()
        {
            base.DoStart();
            // Multi-touch is turned off so the mouse-button input read in DoUpdate comes from a
            // single pointer.
            Input.multiTouchEnabled = false;
            Panel_middle = GetComponentInNode<RectTransform>("Panel_middle");
            Panel_bottom = GetComponentInNode<RectTransform>("Panel_bottom");

            // Caches the scene that OnPutTangramSuccess notifies on a win, and the texture and
            // color sheet rows that the two lookups below scan.
            _curScene = WEntry.instance.GetManager<SceneManager>().GetLogic<TangramGamingScene>();
            _tangramTextureDic = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<TangramTextureSheetData>().key2RowDataDict;
            _tangramColorDic = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<TangramColorSheetData>().key2RowDataDict;
        }

        public override void Open(bool direct = false, params object[] args)
        {
            base.Open(direct, args);
        }

        /// <summary>
        /// Scans every texture row for a matching texId instead of indexing by dictionary key, and
        /// the first match wins. A miss logs an error and returns null, and CreateWorld passes that
        /// result straight into the piece.
        /// </summary>
        public string GetTangramTexById(int texId)
        {
            foreach (var row in _tangramTextureDic.Values)
            {
                if (row.texId.Equals(texId))
                {
                    return row.resPath;
                }
            }
            Debug.LogError("没有 找到 texid  " + texId);
            return null;
        }
        
        /// <summary>
        /// Same linear scan, keyed on colorId. A miss logs an error and yields Vector3.one, so the
        /// piece still gets a value.
        /// </summary>
        public Vector3 GetColorByColorId(int colorId)
        {
            foreach (var row in _tangramColorDic.Values)
            {
                if (row.colorId.Equals(colorId))
                {
                    return row.colorValue;
                }
            }
            Debug.LogError("没有 找到 colorId  " + colorId);
            return Vector3.one;
        }
        
        #endregion end start function

        #region step function

        /// <summary>
        /// Undo pops the newest placement record and restores that piece's position, scale and
        /// state. A piece restored to Bottom leaves the placed list and one restored to Stage
        /// rejoins it, which keeps the placed count in step with the board. An empty stack does
        /// nothing, and the win flag is not touched here.
        /// </summary>
        public void OnBackStep()
        {
            if (_tangramStepInfoStack.Count > 0)
            {

                TangramStepInfo stepInfo = _tangramStepInfoStack.Pop();
                stepInfo.Tangram.rectTf.anchoredPosition = stepInfo.LastStepPos;
                stepInfo.Tangram.rectTf.localScale = stepInfo.LastStepScale;
                stepInfo.Tangram.CurTangramState = stepInfo.LasTangramState;
                
                if (stepInfo.LasTangramState.Equals(TangramComponent.TangramState.Bottom))
                {
                    if (_successPutTangramList.Contains(stepInfo.Tangram))
                    {
                        _successPutTangramList.Remove(stepInfo.Tangram);
                    }
                }
                else if (stepInfo.LasTangramState.Equals(TangramComponent.TangramState.Stage))
                {
                    if (!_successPutTangramList.Contains(stepInfo.Tangram))
                    {
                        _successPutTangramList.Add(stepInfo.Tangram);
                    }
                }
                
                
            }
        }

        /// <summary>
        /// Hint finds the first piece in list order whose anchored position is 1 unit or more from
        /// its TipPos and calls its OnTip, so each call hints at most one piece. The undo history
        /// is then cleared, so undo cannot step back past a hint. If every piece is already within
        /// 1 unit, nothing happens.
        /// </summary>
        public void OnTip()
        {
            
            foreach (TangramComponent tangram in TangramComponentList)
            {
                if (Vector2.Distance(tangram.rectTf.anchoredPosition, tangram.TipPos) < 1f)
                {
                    continue;
                }
                tangram.OnTip();
                _tangramStepInfoStack.Clear();
                break;
            }
        }
        
        #endregion end step function

        #region action function
        
        public void OnPutTangramSuccess(TangramComponent tangramComponent)
        {
            // Hinted placements push no undo record, and other placements push the piece's
            // previous position, scale and state.
            if (!tangramComponent.BIsTiped)
            {
                _tangramStepInfoStack.Push(new TangramStepInfo(tangramComponent, tangramComponent.LastStepPos, tangramComponent.LastStepScale, tangramComponent.LastTangramState));
            }
            // A piece joins the placed list only once, so repeated successes on the same piece do
            // not inflate the count.
            if (!_successPutTangramList.Contains(tangramComponent))
            {
                _successPutTangramList.Add(tangramComponent);
            }
            WEntry.instance.GetManager<WAudioManager>().Play(10017);
            // A win fires when the placed count reaches the piece count. For example, with 7
            // pieces the 7th distinct success calls OnGameSuccess, and _bIsGameSuccess then makes
            // DoUpdate ignore taps.
            if (_successPutTangramList.Count.Equals(TangramComponentList.Count))
            {
                _curScene.OnGameSuccess();
                _bIsGameSuccess = true;
            }
        }

        /// <summary>
        /// A missed drop removes the piece from the placed list, so a later success is needed to
        /// reach the win count again. No undo record is made.
        /// </summary>
        public void OnPutTangramFail(TangramComponent tangramComponent)
        {
            if (_successPutTangramList.Contains(tangramComponent))
            {
                _successPutTangramList.Remove(tangramComponent);
            }
        }
        
        #endregion end action function

        #region world control function

        public override void Close(bool direct = false)
        {
            Debug.LogError("close nowww");
            // Level state is cleared before the base close runs.
            CleanWorld();
            base.Close(direct);
        }

        /// <summary>
        /// Counts the color-fill rows whose level_index equals curModelLevel. The scan starts at
        /// the first match and stops at the first non-match after it, so a level's rows must be
        /// contiguous in dictionary order. The pieces are then read by the keys firstKey,
        /// firstKey+1 and so on, so those rows also need consecutive keys.
        /// </summary>
        public void CreateWorld(int curModelLevel)
        {
            int colorFillItemCnt = 0;
            Dictionary<int, ColorfillRowData> colorFillDict = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<ColorfillSheetData>().key2RowDataDict;
            bool isFirstFind = false;
            int firstKey = -1;
            foreach (var pair in colorFillDict)
            {
                if (pair.Value.level_index.Equals(curModelLevel))
                {
                    if (!isFirstFind)
                    {
                        firstKey = pair.Key;
                    }
                    isFirstFind = true;
                    colorFillItemCnt++;
                }
                else
                {
                    if (isFirstFind)
                    {
                        break;
                    }
                }
            }

            float panel_bottom_width = Panel_bottom.sizeDelta.x;
            float panel_bottom_height = Panel_bottom.sizeDelta.y;

            float tangramSizeMaxY = 0;
            float tangramSizeMaxX = 0;

            // Up to Max_Tangram_Num_OneLine pieces go in a single row. More than that are split
            // into two rows, with the first row taking the larger half: 7 pieces give
            // CeilToInt(3.5) = 4 in the first row and 3 in the second.
            bool bOnlyBottomLeftShow = colorFillItemCnt <= MyDefine.Max_Tangram_Num_OneLine;

            float resultTotalLength = 0f;
            float resultMaxX = -1;
            
            TangramComponent item;
            int leftItemCnt = colorFillItemCnt <= MyDefine.Max_Tangram_Num_OneLine ? colorFillItemCnt : Mathf.CeilToInt((float) colorFillItemCnt / 2f);
            
            //create tangram && find max_x
            for (int i = 0; i < colorFillItemCnt; i++)
            {
                int tangramId = firstKey + i;
                ColorfillRowData rowData = colorFillDict[tangramId];
                if (rowData != null)
                {
                    item = new TangramComponent(this, Panel_bottom, Panel_middle, tangramId, GetTangramTexById(rowData.stripe_index),
                        GetTangramTexById(99), GetColorByColorId(rowData.color_index),i);
                    TangramComponentList.Add(item);
                    
                    dict_component[i] = item;
                    
                    // Only the GetMaxX values of first-row pieces are summed into
                    // resultTotalLength, which sizes the spacing below.
                    float item_x = item.GetMaxX();
                    resultMaxX = item_x > resultMaxX ? item_x : resultMaxX;

                    if (i < leftItemCnt)
                    {
                        resultTotalLength += item_x;
                    }
                }
                else
                {
                    Debug.LogError("row_data " + i + " is null");
                    break;
                }
            }
            
            float tangramSmallScale = 0.2f;
            // Free width is shared over leftItemCnt+1 gaps at the 0.2 tray scale. For example, a
            // width of 1000 and first-row extents summing to 2000 give 2000*0.2 = 400, so 4 pieces
            // get itemSpace = (1000-400)/5 = 120. The second row reuses this spacing.
            itemSpace = (panel_bottom_width - resultTotalLength*tangramSmallScale) / (leftItemCnt+1);

            float curLeftX = itemSpace;
            
            int j = 0;
            for (j = 0; j < leftItemCnt; j++)
            {
                item = dict_component[j];
                // A single row sits at y=50, and with two rows the first sits at y=120.
                Vector3 posItem = new Vector3(curLeftX, bOnlyBottomLeftShow?50:120, -1f);
                item.SetSmallPos(posItem);
                
                // The tray hit box is a square centred on the slot, with a half-size of half the
                // scaled extent plus itemSpace. An extent of 500 with itemSpace 120 gives
                // 500/2*0.2+120 = 170. Dictionary.Add throws if a piece already has a box, so
                // these maps must be cleared before the next build.
                float k_length = (item.GetMaxX()/ 2f)*tangramSmallScale + itemSpace;
                _min_pos_Tangram_Dic.Add(item, posItem - k_length*Vector3.one);
                _max_pos_Tangram_Dic.Add(item, posItem + k_length*Vector3.one);
                curLeftX += item.GetMaxX()*tangramSmallScale + itemSpace;
            }

            if (!bOnlyBottomLeftShow)
            {
                // The second row restarts at the left edge at y=20 and continues from index j,
                // where the first loop stopped.
                curLeftX = itemSpace;

                for (int k = j; k < colorFillItemCnt; k++)
                {
                    item = dict_component[k];
                    Vector3 posItem = new Vector3(curLeftX, 20f, -1f);
                    item.SetSmallPos(posItem);
                    
                    float k_length =(item.GetMaxX()/ 2f)*tangramSmallScale + itemSpace;
                    _min_pos_Tangram_Dic.Add(item, posItem - k_length*Vector3.one);
                    _max_pos_Tangram_Dic.Add(item, posItem + k_length*Vector3.one);
                    curLeftX += item.GetMaxX()*tangramSmallScale + itemSpace;
                }
            }

            foreach (var tangramComponent in TangramComponentList)
            {
                // Every piece is shrunk to the tray scale and then sent to its slot.
                tangramComponent.SetSmallScale(tangramSmallScale);
                tangramComponent.ResetToOriginalPos(false);
            }
            // Pieces start hidden with the tray inactive, and DoUpdate ignores input while they
            // are hidden. After Start_Delay_Show_Tangram_Time, a DOTween delayed call shows them
            // and taps are accepted.
            ShowAllTangramWithDepth(false);
            DOVirtual.DelayedCall(MyDefine.Start_Delay_Show_Tangram_Time, () =>
            {
                ShowAllTangramWithDepth(true);
            });
        }

        public void OnTangramComponentInitCom(TangramComponent tangramComponent, Collider2D tangramCollider2D)
        {
            // Maps a piece's collider to the piece for stage raycasts. Add throws if the same
            // collider is registered again before CleanWorld clears the map.
            _polygonTangramComponentDic.Add(tangramCollider2D, tangramComponent);
        }


        public List<TangramComponent> TangramComponentList
        {
            get { return _tangramComponentList; }
            set { _tangramComponentList = value; }
        }

        public RectTransform Panel_bottom
        {
            get { return _panel_bottom; }
            set { _panel_bottom = value; }
        }

        #endregion

        #region basic function

        public TangramComponent GetTangramByCollider(Collider2D collider2d)
        {
            // An unregistered collider logs an error and yields null. The _toGeTangramComponent
            // field serves as the out target.
            if (_polygonTangramComponentDic.TryGetValue(collider2d, out _toGeTangramComponent))
            {
                return _toGeTangramComponent;
            }
            Debug.LogError("未能获取 " + collider2d.gameObject.name);
            return null;
        }

        #endregion end basic function

        #region collect

        public void CleanWorld()
        {
            // Input is disabled and the win flag cleared before every piece is destroyed and all
            // lists, maps and the undo stack are emptied. dict_component is kept, and CreateWorld
            // overwrites its entries by index.
            _enableShowTangram = false;
            _bIsGameSuccess = false;
            foreach (var tangram in TangramComponentList)
            {
                tangram.DoDestroy();
            }
            TangramComponentList.Clear();
            _successPutTangramList.Clear();
            _polygonTangramComponentDic.Clear();
            _min_pos_Tangram_Dic.Clear();
            _max_pos_Tangram_Dic.Clear();
            _tangramStepInfoStack.Clear();
        }


        public override void DoUpdate()
        {
            base.DoUpdate();
            // A press is converted to canvas-local coordinates and shifted by
            // Panel_bottom.anchoredPosition, matching the space of the tray hit boxes. Presses at
            // or below y=170 test the tray and higher ones raycast the stage.
            if (Input.GetMouseButtonDown(0))
            {
                if(_bIsGameSuccess || !_enableShowTangram)
                {
                    return;
                }
                Vector2 result = new Vector2();
                result = Input.mousePosition;

                Vector2 resultMousePos;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(WEntry.instance.GetManager<UIManager>().canvas.transform as RectTransform, result, WEntry.instance.GetManager<UIManager>().canvas.worldCamera, out resultMousePos);
                Vector2 resultAbdMainPosPanel = resultMousePos + Panel_bottom.anchoredPosition;
                if (resultAbdMainPosPanel.y <= _bottomLimitPosY)
                {
                    TryGetBottomTangram(resultAbdMainPosPanel);
                }
                else
                {
                    TryGetStageTangram();
                }
            }
            else if(Input.GetMouseButtonUp(0))
            {
                if(_bIsGameSuccess || !_enableShowTangram)
                {
                    return;
                }
                // On release, the held piece gets OnPointerUpCB and the selection is dropped.
                if (_curSelectTangram != null)
                {
                    _curSelectTangram.OnPointerUpCB();
                    _curSelectTangram = null;
                }
            }
        }

        private void TryGetStageTangram()
        {
            Camera camera = WEntry.instance.GetManager<UIManager>().camera;
            
            Vector2 result = new Vector2();
            result = Input.mousePosition;
                
            // A zero-direction 2D raycast returns a collider containing the mouse's world point.
            // Only colliders tagged Tag_Tangram select a piece, and a miss logs an error.
            var hit = Physics2D.Raycast(camera.ScreenToWorldPoint(result), Vector2.zero);
            if (hit.collider != null)
            {
                if (hit.collider.CompareTag(MyDefine.Tag_Tangram))
                {
                    _curSelectTangram = GetTangramByCollider(hit.collider);
                    if (_curSelectTangram != null)
                    {
                        Debug.LogError("通过点击获取到 tangram  " + _curSelectTangram.rectTf.name);
                        _curSelectTangram.OnPointerDownCB();
                    }
                    else
                    {
                        Debug.LogError("获取tangram错误");
                    }
                }
            }
            else
            {
                Debug.LogError("result collider 为null!!");
            }
        }

        private void TryGetBottomTangram(Vector2 resultMousePos)
        {
            // Pieces are tested in list order against their tray boxes, and the first box hit
            // wins. If that piece is already on the stage, the search ends with nothing selected,
            // so later pieces whose boxes overlap are not tried.
            for (int i = 0; i < _tangramComponentList.Count; i++)
            {
                TangramComponent tangram = _tangramComponentList[i];
                Vector2 min_pos = _min_pos_Tangram_Dic[tangram];
                Vector2 max_pos = _max_pos_Tangram_Dic[tangram];
                if (min_pos.x <= resultMousePos.x && resultMousePos.x <= max_pos.x)
                {
                    if (min_pos.y <= resultMousePos.y && resultMousePos.y <= max_pos.y)
                    {
                        Debug.Log("点击到了  " +tangram.rectTf.name + "  " + min_pos +"  "+max_pos+"  ");
                        _curSelectTangram = tangram;
                        if (_curSelectTangram.CurTangramState.Equals(TangramComponent.TangramState.Stage))
                        {
                            _curSelectTangram = null;
                            return;
                        }
                        _curSelectTangram.OnPointerDownCB();
                        break;
                    }
                    
                }
            }
        }

        public override void DoFixedUpdate()
        {
            base.DoFixedUpdate();
            // Forwards the fixed-step update to every piece.
            foreach (var tangram in TangramComponentList)
            {
                tangram.DoFixedUpdate();;
            }
        }

        public override void DoClean()
        {
            // Unlike CleanWorld, this skips pieces already destroyed and also clears
            // dict_component. It leaves the collider map, undo stack and flags as they are.
            foreach (var tangram in TangramComponentList)
            {
                if (!tangram.isDestroyed)
                {
                    tangram.DoDestroy();
                }
            }
            TangramComponentList.Clear();
            dict_component.Clear();
            _successPutTangramList.Clear();
            _min_pos_Tangram_Dic.Clear();
            _max_pos_Tangram_Dic.Clear();
            base.DoClean();
        }

        public override void DoDestroy()
        {
            base.DoDestroy();
        }

        
        /// <summary>
        /// Sets input acceptance and tray visibility together. Each piece's local z becomes -1 when
        /// shown and 1 when hidden.
        /// </summary>
        public void ShowAllTangramWithDepth(bool enable)
        {
            _enableShowTangram = enable;
            _panel_bottom.gameObject.SetActive(enable);
            foreach (var tangram in TangramComponentList)
            {
                tangram.rectTf.localPosition = new Vector3(tangram.rectTf.localPosition.x, tangram.rectTf.localPosition.y, enable?-1:1);
            }
            
        }

        #endregion
        
        private TangramGamingScene _curScene;

        private RectTransform Panel_top;
        private RectTransform Panel_middle;
        private RectTransform _panel_bottom;

        

        /// <summary>
        /// Out target reused by GetTangramByCollider.
        /// </summary>
        private TangramComponent _toGeTangramComponent;

        /// <summary>
        /// Set on a win and cleared by CleanWorld. While it is set, DoUpdate ignores presses and
        /// releases.
        /// </summary>
        private bool _bIsGameSuccess;

        /// <summary>
        /// Piece currently held by the pointer, set on press and released on mouse-up.
        /// </summary>
        private TangramComponent _curSelectTangram;
        
        /// <summary>
        /// Canvas-local y at or below which a press is tested against the tray boxes instead of
        /// raycast.
        /// </summary>
        private const float _bottomLimitPosY = 170f;

        private bool _enableShowTangram;
        
        private List<TangramComponent> _tangramComponentList  = new List<TangramComponent>();
        /// <summary>
        /// Pieces by creation index, read when laying out the rows.
        /// </summary>
        private Dictionary<int, TangramComponent> dict_component = new Dictionary<int, TangramComponent>();
        /// <summary>
        /// Undo history of placements, newest on top. OnTip and CleanWorld empty it.
        /// </summary>
        private Stack<TangramStepInfo> _tangramStepInfoStack = new Stack<TangramStepInfo>();
        
        private Dictionary<int, TangramTextureRowData> _tangramTextureDic = new Dictionary<int, TangramTextureRowData>();
        private Dictionary<int, TangramColorRowData> _tangramColorDic = new Dictionary<int, TangramColorRowData>();

        /// <summary>
        /// Pieces currently in place. Its count against the piece count decides the win.
        /// </summary>
        private List<TangramComponent> _successPutTangramList = new List<TangramComponent>();

        /// <summary>
        /// Gap between tray slots, recomputed by CreateWorld.
        /// </summary>
        private float itemSpace = 15f;
        /// <summary>
        /// Opposite corners of each piece's square tray hit box.
        /// </summary>
        private Dictionary<TangramComponent, Vector2> _min_pos_Tangram_Dic = new Dictionary<TangramComponent, Vector2>();
        private Dictionary<TangramComponent, Vector2> _max_pos_Tangram_Dic = new Dictionary<TangramComponent, Vector2>();
        
        private Dictionary<Collider2D, TangramComponent> _polygonTangramComponentDic = new Dictionary<Collider2D, TangramComponent>();
    }

    /// <summary>
    /// Undo record holding a piece with the position, scale and state it had before a placement,
    /// which OnBackStep restores.
    /// </summary>
    class TangramStepInfo
    {
        public TangramComponent Tangram;
        public Vector2 LastStepPos;
        public Vector3 LastStepScale;
        public TangramComponent.TangramState LasTangramState;
        
        public TangramStepInfo(TangramComponent tangram, Vector2 pos, Vector3 scale, TangramComponent.TangramState tangramState)
        {
            Tangram = tangram;
            LastStepPos = pos;
            LastStepScale = scale;
            LasTangramState = tangramState;
        }
    }
}
