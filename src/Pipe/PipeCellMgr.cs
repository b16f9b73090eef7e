/*
 * Builds and runs a pipe-rotation puzzle from table rows. CreateMap takes one level's rows and can
 * rotate the layout a quarter turn. It builds a grid of PipeItem slots and attaches a PipeCellBase
 * to the slot at each row's position. Cells are indexed by collider and sorted into begin, normal
 * and end lists. Player turns are animated with DOTween and stacked for undo and reset. Each turn
 * ends in RefreshLinkState, which spreads color from the begin pipes and counts the end pipes
 * reached. CreateMap only adds to these collections, so ClearMap or DoClean is needed before
 * building another level.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using FenvaNix;

public class PipeCellMgr : ManagerBase
{
    #region Field

    /// <summary>
    /// Only used as the out target of the lookup in GetPipeByCollider.
    /// </summary>
    private PipeCellBase _toGetPipe;                                                                            //获取的对象

    /// <summary>
    /// Holds the tween of the last cell started by PipeRot. While it plays, clicks and unique back
    /// steps are ignored.
    /// </summary>
    private Tween _rotateTween;                                                                            //旋转的tween

    private List<Pipe_mapRowData> _pipeMapRowList = new List<Pipe_mapRowData>();                           //存储所有的关键key数据

    private Dictionary<Collider2D, PipeCellBase> _collider_Pipe_Dic = new Dictionary<Collider2D, PipeCellBase>(); //碰撞与管道的对应关系

    private List<PipeCellBase> _sumPipeList = new List<PipeCellBase>();                                         //所有数据

    private List<PipeCellBase> _normalPipeList = new List<PipeCellBase>();                                      //刷新需要的数据 Normal

    private List<PipeCellBase> _beginPipeList = new List<PipeCellBase>();                                        //begin

    private List<PipeCellBase> _endPipeList = new List<PipeCellBase>();                                          //end

    /// <summary>
    /// Holds one slot per grid position. The list is shuffled after building unless guide mode is
    /// on, and that order is the one OnTip walks.
    /// </summary>
    private List<PipeItem> _pipeItemList = new List<PipeItem>();                                                 //所有格子对象的集合

    /// <summary>
    /// Holds the slots the player turned, with the latest on top. OnBackStep pops them to undo.
    /// </summary>
    private Stack<PipeItem> _pipeItemRotateStack = new Stack<PipeItem>();                                        //格子对象旋转的栈

    /// <summary>
    /// Holds the end pipes reached during the current refresh. RefreshLinkState clears it first, so
    /// every refresh counts from zero.
    /// </summary>
    private List<PipeCellBase> _tempEndPipeList = new List<PipeCellBase>();                                      //数据刷新的临时存储集合

    #endregion
    public PipeCellMgr(WScene scene, Pipe_mapSheetData pipeMapSheetData) : base(scene)
    {
        // All rows of every level are copied so each CreateMap can filter them by level.
        foreach (Pipe_mapRowData pipeMapRowData in pipeMapSheetData.key2RowDataDict.Values)
        {
            _pipeMapRowList.Add(pipeMapRowData);
        }
        // The explicit cast throws for any non-null scene that is not a PipeGamingScene.
        _curScene = (PipeGamingScene)scene;
    }

    public void ClearMap()
    {
        ClearData();
    }

    /// <summary>
    /// 创建管道谜图
    /// </summary>
    /// <param name="curModeLevel">关卡ID</param>
    /// <param name="width">列</param>
    /// <param name="height">行</param>
    /// <param name="pipeGamingPanel">panel</param>
    /// <param name="needRot">地图是否翻转</param>
    /// <param name="needGuide">是否需要引导</param>
    public void CreateMap(int curModeLevel,int width, int height, PipeGamingPanel pipeGamingPanel,bool needRot, bool needGuide)
    {
        // A level with no matching rows builds an empty grid with no cells.
        List<Pipe_mapRowData> mapList = new List<Pipe_mapRowData>();
        foreach (Pipe_mapRowData pipeMapRowData in _pipeMapRowList)
        {
            if (pipeMapRowData.level.Equals(curModeLevel))
            {
                mapList.Add(pipeMapRowData);
            }
        }

        List<Pipe_mapRowData> toCreateList = new List<Pipe_mapRowData>();
        toCreateList.AddRange(mapList);

        //配置表数据的翻转
        if (needRot)
        {
            // Width is passed as RotateMatrix's row and height as its col. The table positions are
            // therefore laid out height wide and width tall, transposed from the grid built below.
            toCreateList = RotateMatrix(toCreateList, width, height);
        }

        //地图元素单位大小
        Vector2 itemContentSize = pipeGamingPanel.InitItemContent(width, height);

        //背景对象
        RectTransform bgTransform = pipeGamingPanel.PipeCellBg;
        // Slots are created row by row, with y outer and x inner.
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                CreatePipeItem(bgTransform, j, i, itemContentSize);
            }
        }

        //生成数据对象
        foreach (Pipe_mapRowData pipeMapRowData in needRot ? toCreateList : mapList)
        {
            // Each row goes to the slot with the same grid position. A row outside the grid is
            // dropped, and several rows on one position give that slot several cells.
            foreach (PipeItem pipeItem in _pipeItemList)
            {
                if (pipeItem.CurGridPos.Equals(pipeMapRowData.pos))
                {
                    PipeCellBase pipeCellBase = new PipeCellBase(pipeItem
                        ,pipeMapRowData.rotZ,pipeMapRowData.rotTip,
                        pipeMapRowData.color, pipeMapRowData.type,this);
                    pipeItem.AddSonPipe(pipeCellBase);
                    AddToPipeList(pipeCellBase);
                    break;
                }
            }
        }

        //生成的地图中所有待转动的对象集合
        List<PipeItem> guidePipeList = new List<PipeItem>();

        // Shuffling changes which slots OnTip meets first, so hints land on random slots.
        if (!needGuide)
        {
            _pipeItemList = GetRandomList(_pipeItemList);
        }
        else
        {
            //在引导关需要先对PipeItem容器里的对象进行排序，顺序表就行了
            //因为上层的对象会遮挡下层的对象
            for (int i = _pipeItemList.Count - 1; i >= 0; i--)
            {
                if(_pipeItemList[i].IsNormalPipe())
                {
                    Debug.Log("pipe item 加入" + _pipeItemList[i].RectTransform.name);
                    guidePipeList.Add(_pipeItemList[i]);
                }
            }
        }

        //当需要引导的要创建的所有地图对象都确定下来后，地图才显示出来
        bgTransform.gameObject.SetActive(true);

        //如果地图对象创建完成以后还需要引导则开启引导，由引导类控制界面显示消失
        if (needGuide)
        {
            WEntry.instance.GetManager<UIManager>().OpenPanel<PipeGuidePanel>(false,
                panel =>
                {
                    ((PipeGuidePanel) panel).BeginGuide(guidePipeList);
                });
        }

        // The first color and win check runs 0.1 s after building.
        DOVirtual.DelayedCall(0.1f, RefreshLinkState);
    }


    #region CreatePipeMap

    /// <summary>
    /// 把管道转盘根据列表的顺序排列随机排列
    /// </summary>
    /// <param name="pipeItems"></param>
    /// <returns></returns>
    private List<PipeItem> GetRandomList(List<PipeItem> pipeItems)
    {
        List<PipeItem> randomPipeItemList = new List<PipeItem>();
        for (int i = 0; i < pipeItems.Count; i++)
        {
            // This is an insertion shuffle. Item i goes to a random index from 0 to i, since
            // Range's int maximum is exclusive, which makes every order equally likely. For
            // example, the third item lands at 0, 1 or 2.
            randomPipeItemList.Insert(Random.Range(0,i + 1) , pipeItems[i]);
        }

        return randomPipeItemList;
    }

    /// <summary>
    /// 对地图数据进行转置 一部分关卡有横竖屏两种需要翻转的情况，一部分关卡是横纵行相等的情况
    /// </summary>
    /// <param name="data"></param>
    /// <param name="row">数据中的行数</param>
    /// <param name="col">数据中的列数</param>
    /// <returns></returns>
    private List<Pipe_mapRowData> RotateMatrix(List<Pipe_mapRowData> data, int row, int col)
    {
        // Indexed [x, y] over the unturned layout, with x below col and y below row. Each entry
        // collects every row at that position, so stacked pieces move together.
        PipeDataInfo[,] matrix = new PipeDataInfo[col, row];

        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < col; j++)
            {
                bool hasData = false;
                foreach (Pipe_mapRowData pipeMapRowData in data)
                {
                    if (Mathf.Approximately(pipeMapRowData.pos.x,j) && 
                        Mathf.Approximately(pipeMapRowData.pos.y,i))
                    {
                        if (matrix[j, i] == null)
                        {
                            matrix[j, i] = new PipeDataInfo();
                            matrix[j, i].PipDataList.Add(pipeMapRowData);
                        }
                        else
                        {
                            matrix[j, i].PipDataList.Add(pipeMapRowData);
                        }
                        hasData = true;
                    }
                }

                if(!hasData)
                {
                    matrix[j, i] = null;
                }
            }
        }

        PipeDataInfo[,] rotateMatrix = new PipeDataInfo[row, col];

        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < col; j++)
            {
                // Output cell (x, y) takes input cell (col-1-y, x). With col 2, input (0,0) ends
                // at (0,1) and input (1,0) at (0,0).
                rotateMatrix[i, j] = matrix[col - j - 1, i];
            }
        }

        List<Pipe_mapRowData> toRotDataRows = new List<Pipe_mapRowData>();

        for (int i = 0; i < col; i++)
        {
            for (int j = 0; j < row; j++)
            {
                if (rotateMatrix[j, i] != null)
                {
                    foreach (Pipe_mapRowData pipeMapRowData in rotateMatrix[j, i].PipDataList)
                    {
                        // New row objects are built so the sheet's own rows stay unturned. The
                        // position is replaced with the new cell.
                        Pipe_mapRowData pipeMapRowData1 = new Pipe_mapRowData { key = pipeMapRowData.key, level = pipeMapRowData.level, type = pipeMapRowData.type,
                            rotZ = pipeMapRowData.rotZ, rotTip = pipeMapRowData.rotTip, color = pipeMapRowData.color };
                        pipeMapRowData1.pos = new Vector2(j, i);
                        // rotZ and rotTip both drop by 90 to follow the layout's quarter turn.
                        pipeMapRowData1.rotZ -= 90;
                        pipeMapRowData1.rotTip -= 90;
                        toRotDataRows.Add(pipeMapRowData1);
                    }
                }
            }
        }
        
        // Empties the list passed in. CreateMap passes a copy, so mapList is unaffected.
        data.Clear();
        return toRotDataRows;
    }

    /// <summary>
    /// 根据碰撞取格子对象
    /// </summary>
    /// <param name="collider"></param>
    /// <returns></returns>
    public PipeCellBase GetPipeByCollider(Collider2D collider)
    {
        if (_collider_Pipe_Dic.TryGetValue(collider, out _toGetPipe))
        {
            return _toGetPipe;
        }
        // An unknown collider logs an error and returns null, so callers must check the result.
        Debug.LogError("_collider_Pipe_Dic 不包含  " + collider.name);
        return null;
    }

    private void AddToPipeList(PipeCellBase toCreateCellBase)
    {
        _sumPipeList.Add(toCreateCellBase);                                 //所有格子对象集合
        // Dictionary.Add throws if two cells share a collider.
        _collider_Pipe_Dic.Add(toCreateCellBase.SelfCollider2D, toCreateCellBase);    //碰撞和对象的映射
        // Types other than these three live only in _sumPipeList and the collider map.
        switch (toCreateCellBase.CurPipeType)                               //额外区分不同类型的格子集合
        {
            case PipeType.BeginPipe:
                _beginPipeList.Add(toCreateCellBase);
                break;
            case PipeType.EndPipe:
                _endPipeList.Add(toCreateCellBase);
                break;
            case PipeType.NormalPipe:
                _normalPipeList.Add(toCreateCellBase);
                break;
        }
    }

    private void CreatePipeItem(Transform parent, int x , int y , Vector2 pipeSize)
    {
        _pipeItemList.Add(new PipeItem(parent, x,y,this, pipeSize));
    }
    #endregion
    /// <summary>
    /// 一定是在旋转完成以后再刷新状态
    /// </summary>
    public override void DoUpdate()
    {
        foreach (PipeCellBase pipeCellBase in _sumPipeList)
        {
            pipeCellBase.DoUpdate();
        }
    }

    public void OnClickForRotate(PipeItem pipeItem , float rotAngle = -90)
    {
        //动画
        if(_rotateTween != null && _rotateTween.IsPlaying())
        {
            return;
        }

        WEntry.instance.GetManager<WAudioManager>().Play((int) SoundEffect.Line_GameScene_RotateUnit);
        //旋转本身
        _pipeItemRotateStack.Push(pipeItem);

        PipeRot(pipeItem, rotAngle);

        // In guide mode, each accepted click moves the guide one step on.
        if (((PipeGamingScene) _curScene).BIsInGuideMode)
        {
            WEntry.instance.GetManager<UIManager>().GetPanel<PipeGuidePanel>().DoNextGuide();
        }
    }
    
    public void PipeRot(PipeItem toRotPipe , float angle)
    {
        foreach (PipeCellBase pipeCellBase in toRotPipe.GetSonList())
        {
            // This is a relative turn. Each cell's tween calls RefreshLinkState when it completes,
            // so a slot with n cells refreshes n times. A slot with no cells leaves _rotateTween
            // unchanged.
            _rotateTween = pipeCellBase.gameObject.transform.DOLocalRotate(new Vector3(0, 0, angle), MyDefine.Pipe_Rot_Time).
                            SetRelative(true).OnComplete(RefreshLinkState);

        }
    }

    /// <summary>
    /// 一步一步地回退
    /// </summary>
    public void OnBackStep(bool autoRefreshState, bool isUnique)
    {
        // A unique step is dropped while a turn animates. The non-unique path that OnReset uses
        // carries on.
        if (isUnique && _rotateTween != null && _rotateTween.IsPlaying())
        {
            return;
        }

        if (_pipeItemRotateStack.Count > 0)
        {
            // Slots fixed by a hint are popped without turning, and the next entry is tried. If
            // only hinted slots remain, the stack empties and nothing turns.
            if (_pipeItemRotateStack.Peek().IsTiped())
            {
                _pipeItemRotateStack.Pop();
                OnBackStep(autoRefreshState, isUnique);
                return;
            }
            if (!isUnique)
            {
                //同一格子上还在转的先转完 否则相对旋转都从同一角度开始
                foreach (PipeCellBase pipeCellBase in _pipeItemRotateStack.Peek().GetSonList())
                {
                    pipeCellBase.gameObject.transform.DOComplete();
                }
            }
            PipeRot(_pipeItemRotateStack.Pop(), 90);
            if (autoRefreshState)
            {
                DOVirtual.DelayedCall(MyDefine.Pipe_Rot_Time, RefreshLinkState);
            }
        }
    }

    public void OnTip()
    {
        //当前剩余的需要旋转的枚举数量的1/4个转盘会被旋转
        int count = (_normalPipeList.Count / 4);
        int tipCount = 0;
        foreach (PipeItem pipeItem in _pipeItemList)
        {
            // Only normal slots that are not yet hinted and not already at their correct angle
            // qualify.
            if (pipeItem.IsNormalPipe() && !pipeItem.IsTiped() && !pipeItem.IsCorrectRot())
            {
                if (tipCount < count)
                {
                    TipRotate(pipeItem);
                    tipCount++;
                }
                else
                {
                    break;
                }
            }
        }
        DOVirtual.DelayedCall(0.6f, RefreshLinkState);
    }

    public void OnReset()
    {
        // Every OnBackStep call pops at least one entry, so the loop ends. Non-unique steps finish
        // a slot's running tweens first, so repeated undos of the same slot add up.
        while (_pipeItemRotateStack.Count > 0)
        {
            OnBackStep(false, false);
        }

        DOVirtual.DelayedCall(0.6f, RefreshLinkState);
    }


    /// <summary>
    /// 旋转一格
    /// 需要过滤旋转对象 一些是不能旋转的
    /// </summary>
    /// <param name="pipeItem"></param>
    private void TipRotate(PipeItem pipeItem)
    {
        pipeItem.TipRotate();
    }

    /// <summary>
    /// 清空数据 
    /// 
    /// </summary>
    private void ClearData()
    {
        //销毁所有格子对象
        foreach (PipeCellBase pipeCellBase in _sumPipeList)
        {
            // Cells are destroyed before their slots, skipping any cell already destroyed.
            if (!pipeCellBase.isDestroyed)
            {
                pipeCellBase.DoDestroy();    
            }
        }

        foreach (PipeItem pipeItem in _pipeItemList)
        {
            pipeItem.DoDestroy();
        }

        // The collections are emptied, but the sheet rows in _pipeMapRowList are kept for the next
        // CreateMap.
        _beginPipeList.Clear();
        _endPipeList.Clear();
        _normalPipeList.Clear();

        _tempEndPipeList.Clear();
        _pipeItemRotateStack.Clear();
        _pipeItemList.Clear();
        _sumPipeList.Clear();
        _collider_Pipe_Dic.Clear();
    }

    public override void DoClean()
    {
        // Cells and slots get DoClean before ClearData destroys them.
        foreach (PipeCellBase pipeCellBase in _sumPipeList)
        {
            pipeCellBase.DoClean();
        }
        foreach (PipeItem pipeItem in _pipeItemList)
        {
            pipeItem.DoClean();
        }
        ClearData();
    }

    #region 刷新链路颜色信息

    //由开始管道向四周传输信息
    public void RefreshLinkState()
    {
        _tempEndPipeList.Clear();
        //开始管道
        foreach (PipeCellBase beginPipe in _beginPipeList)
        {
            // Each begin pipe first resets its flowing color to its configured color, which drops
            // any mix from an earlier conflict.
            beginPipe.FlowConfigColor = beginPipe.ConfigColor;
            beginPipe.RefreshPipeChain(beginPipe, beginPipe);
        }

        //中间管道 ========= 没有和其他刷新颜色入口相连的管道则变为灰色
        foreach (PipeCellBase normalPipeCell in _normalPipeList)
        {
            // A normal cell with no ParentInitPipe after all begin pipes have spread gets
            // MyDefine.Color_White. The link is then cleared, so the next refresh must reach the
            // cell again.
            if (normalPipeCell.ParentInitPipe == null)
            {
                normalPipeCell.ChangePipeColor(MyDefine.Color_White);
            }
            normalPipeCell.ParentInitPipe = null;
        }
    }

    /// <summary>
    /// 颜色冲突 两种颜色生成第三种颜色
    /// </summary>
    /// <param name="beginPipe1"></param>
    /// <param name="beginPipe2"></param>
    public void OnBeginPipeColorConflict(PipeCellBase beginPipe1 , PipeCellBase beginPipe2)
    {
        // Colors add per channel, so red (1,0,0) plus blue (0,0,1) gives (1,0,1). Alpha would
        // reach 2, so it is set back to 1.
        Color tempColor = beginPipe1.ConfigColor + beginPipe2.ConfigColor;
        tempColor.a = 1;
        beginPipe1.FlowConfigColor = beginPipe2.FlowConfigColor = tempColor;

        beginPipe1.RefreshPipeChain(beginPipe1, beginPipe1);
        beginPipe2.RefreshPipeChain(beginPipe2, beginPipe2);
    }

    public void OnConnectToEndPipeSuccess(PipeCellBase endPipe)
    {
        // Cells not in the end list and ends already counted are ignored. Success fires once every
        // end pipe has been reached in this refresh.
        if (_endPipeList.Contains(endPipe) && !_tempEndPipeList.Contains(endPipe))
        {
            _tempEndPipeList.Add(endPipe);    
        }
        if (_tempEndPipeList.Count.Equals(_endPipeList.Count))
        {
            ((PipeGamingScene) _curScene).OnGameSuccess();
        }
    }

    #endregion

    /// <summary>
    /// Holds every table row at one grid cell, so stacked pieces stay together through
    /// RotateMatrix.
    /// </summary>
    class PipeDataInfo
    {
        public List<Pipe_mapRowData> PipDataList = new List<Pipe_mapRowData>();
    }
}
