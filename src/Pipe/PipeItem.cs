/*
 * A grid tile holding one or more pipe segments. AddSonPipe stores each segment together with its
 * correct angle at the same index, and those parallel lists drive the correctness check and the
 * hint rotation. A click asks PipeCellMgr to rotate a normal tile by -90 until a hint has marked
 * the tile tipped. DoClean empties the lists and resets the state.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FenvaNix;

public class PipeItem : WPoolUIComponent
{
    /// <summary>
    /// Once true, clicks no longer rotate the tile; set through SetPipeTipType.
    /// </summary>
    private bool _bIsTiped = false;

    /// <summary>
    /// PipeCellBase also reads this and scales its collider to this size divided by 100.
    /// </summary>
    private Vector2 _curSize;

    private RectTransform _rectTransform;
    private Vector2 _curGridPos;
    private Image _pipeImage;
    private Button _pipeBtn;
    private Color _originalColor;

    private Color _tipedColor = Color.grey;

    private Sprite _pipe_img_box;
    private Sprite _pipe_img_box_tiped;



    private List<PipeCellBase> _sonPipeCellBaseList = new List<PipeCellBase>();

    private List<int> _correctTipRotZList = new List<int>();

    
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="pipeCellMgr"></param>
    /// <param name="size"></param>
    public PipeItem(Transform parent, int x, int y, PipeCellMgr pipeCellMgr,Vector2 size) : base("pipe_item", parent)
    {
        var rtPipeItem = gameObject.GetComponent<RectTransform>();
        rtPipeItem.transform.localPosition = Vector3.zero;
        rtPipeItem.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);
        rtPipeItem.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
        // Both sprites are fetched from the pipe atlas up front, so SetPipeTipType only swaps
        // references.
        _pipe_img_box = WEntry.instance.GetLogic<FenvaNix.GameAtlasPool>().GetSprite(FenvaNix.EAtlasType.pipe, MyDefine.img_box_original);
        _pipe_img_box_tiped = WEntry.instance.GetLogic<FenvaNix.GameAtlasPool>().GetSprite(FenvaNix.EAtlasType.pipe, MyDefine.img_box_tipped);

        CurGridPos = new Vector2(x, y);

        CurSize = size;

        PipeBtn = GetComponentInNode<Button>("pipe_item");

        _rectTransform = GetComponentInNode<RectTransform>("pipe_item");
        _pipeImage = GetComponentInNode<Image>("pipe_item");

        _originalColor = _pipeImage.color;

        //点击按钮
        PipeBtn.onClick.AddListener(() =>
        {
            // Empty tiles, tipped tiles and tiles whose first segment is not a normal pipe ignore
            // clicks.
            if (IsNormalPipe() && !_bIsTiped)
                pipeCellMgr.OnClickForRotate(this, -90f);
            else
                return;
        });
    }

    /// <summary>
    /// 加入对应的pipeCell
    /// </summary>
    /// <param name="pipeCell"></param>
    public void AddSonPipe(PipeCellBase pipeCell)
    {
        // Duplicates are skipped so the angle list stays aligned: segment i's correct angle sits
        // at index i.
        if (_sonPipeCellBaseList.Contains(pipeCell))
            return;
        _sonPipeCellBaseList.Add(pipeCell);
        _correctTipRotZList.Add(pipeCell.TipRotate);
    }

    public bool IsNormalPipe()
    {
        // Only the first segment's type decides; an empty tile counts as not normal.
        return _sonPipeCellBaseList.Count > 0 && _sonPipeCellBaseList[0].CurPipeType == PipeType.NormalPipe;
    }

    /// <summary>
    /// 获得子父类
    /// </summary>
    /// <returns></returns>
    public List<PipeCellBase> GetSonList()
    {
        // This getter and GetPipeTipRotZ return the live lists and not copies, so a caller's
        // changes alter this tile.
        return _sonPipeCellBaseList;
    }

    /// <summary>
    /// 获得子类正确的旋转角度
    /// </summary>
    /// <returns></returns>
    public List<int> GetPipeTipRotZ()
    {
        return _correctTipRotZList;
    }

    /// <summary>
    /// 当前格子位置
    /// </summary>
    public Vector2 CurGridPos
    {
        get => _curGridPos;
        set => _curGridPos = value;
    }

    /// <summary>
    /// RT
    /// </summary>
    public RectTransform RectTransform
    {
        get => _rectTransform;
        set => _rectTransform = value;
    }

    /// <summary>
    /// 设置当前大小
    /// </summary>
    public Vector2 CurSize
    {
        get => _curSize;
        set => _curSize = value;
    }

    /// <summary>
    /// 按钮点击事件
    /// </summary>
    public Button PipeBtn
    {
        get => _pipeBtn;
        set => _pipeBtn = value;
    }

    /// <summary>
    /// 设置是否为正确管道类型
    /// </summary>
    /// <param name="isTiped"></param>
    public void SetPipeTipType(bool isTiped)
    {
        _bIsTiped = isTiped;
        _pipeImage.sprite = isTiped ? _pipe_img_box_tiped : _pipe_img_box;
    }

    /// <summary>
    /// 判定是否为正确
    /// </summary>
    /// <returns></returns>
    public bool IsTiped()
    {
        return _bIsTiped;
    }

    /// <summary>
    /// 判定当前管道是否处在正确的位置上 可容纳精度为1.0
    /// </summary>
    public bool IsCorrectRot()
    {
        for (int i = 0; i < _sonPipeCellBaseList.Count; i++)
        {
            // Reads the world eulerAngles z, which lies from 0 to 360, and subtracts directly. A
            // stored 270 matches z 269.5, while a stored -90 does not match that same angle. An
            // empty tile returns true.
            if (Mathf.Abs(_sonPipeCellBaseList[i].gameObject.transform.rotation.eulerAngles.z -
                          _correctTipRotZList[i]) > 1.0f)
                return false;
        }

        return true;
    }

    /// <summary>
    /// 旋转正确的角度
    /// </summary>
    public void TipRotate()
    {
        for (int i = 0; i < _sonPipeCellBaseList.Count; i++)
        {
            // Each segment tweens to its absolute local z over MyDefine.Pipe_Rot_Time. Every
            // tween's completion marks the tile tipped, so with two segments SetPipeTipType(true)
            // runs twice.
            _sonPipeCellBaseList[i].gameObject.transform.DOLocalRotate(new Vector3(0, 0, _correctTipRotZList[i]), MyDefine.Pipe_Rot_Time)
                .SetRelative(false)
                .OnComplete(() =>
                {
                    //Item变色
                    this.SetPipeTipType(true);
                });
        }
    }
    
    /// <summary>
    /// 回收
    /// </summary>
    public override void DoClean()
    {
        // Both lists are cleared together so they stay aligned for the next AddSonPipe calls; the
        // button is re-enabled and the normal sprite restored before base cleanup.
        _sonPipeCellBaseList.Clear();
        _correctTipRotZList.Clear();
        CurGridPos = Vector2.zero;
        SetPipeTipType(false);
        PipeBtn.interactable = true;
        _bIsTiped = false;
        base.DoClean();
    }
}
