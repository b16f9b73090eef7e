/*
 * Represents one pipe segment inside a grid tile and passes colour along connected segments.
 * Trigger callbacks keep _curPipeChain as the set of other tiles' segments that currently overlap
 * this one. RefreshPipeChain walks that set from a start pipe, copying the flow colour into normal
 * segments and recursing through them. It reports begin-pipe colour conflicts and matching end
 * pipes to PipeCellMgr. A colour is stored as a config colour, mapped to a PipeColorType, and
 * drawn with that type's true colour.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FenvaNix;

public class PipeCellBase : WPoolUIComponent
{
    /// <summary>
    /// 管道图片引用
    /// </summary>
    private Image _pipeImg;

    /// <summary>
    /// 当前旋转角度
    /// </summary>
    private int _curRotate;

    /// <summary>
    /// 配置颜色
    /// </summary>
    private Color _configColor;

    /// <summary>
    /// 真实渲染颜色
    /// </summary>
    private Color _trueRenderColor;

    /// <summary>
    /// 流动颜色
    /// </summary>
    private Color _flowConfigColor;

    /// <summary>
    /// 当前管道类型
    /// </summary>
    private PipeType _curPipeType;

    /// <summary>
    /// 当前管道颜色类型
    /// </summary>
    private PipeColorType _curPipeColorType;


    /// <summary>
    /// 父管道对象
    /// </summary>
    private PipeItem _pipeItemParent;

    /// <summary>
    /// 管道管理类
    /// </summary>
    private PipeCellMgr _pipeCellMgr;

    /// <summary>
    /// 碰撞器
    /// </summary>
    private Collider2D _selfCollider2D;

    /// <summary>
    /// 碰撞器2DTrigger
    /// </summary>
    private Trigger2DDivertor _trigger2DDivertor;

    /// <summary>
    /// 当前管道连接链
    /// </summary>
    private List<PipeCellBase> _curPipeChain = new List<PipeCellBase>();

    /// <summary>
    /// 初始化管道拖尾链Node
    /// </summary>
    private PipeCellBase _parentInitPipe;

    /// <summary>
    /// 当前进入或离开的管道碰撞器
    /// </summary>
    private PipeCellBase _toGetPipeCellBase;

    /// <summary>
    /// Stays -1 until the constructor stores the correct angle, which PipeItem.AddSonPipe later
    /// collects.
    /// </summary>
    private int _tipRotate = -1;


    /// <summary>
    ///  构造函数
    /// </summary>
    public PipeCellBase(PipeItem pipeItemParent, int curRotate, int tipRotate, Vector3 color, string type, PipeCellMgr pipeCellMgr) : base("pipe_" + type, pipeItemParent.gameObject.transform)
    {
        //获取管道图标引用 且设置其颜色
        _pipeImg = GetComponentInNode<Image>("pipe_" + type);

        // Collider and divertor share the type+"_collider" node; for type "i" the nodes looked up
        // are pipe_i and i_collider.
        SelfCollider2D = GetComponentInNode<Collider2D>(type + "_collider");
        _trigger2DDivertor = GetComponentInNode<Trigger2DDivertor>(type + "_collider");

        TipRotate = tipRotate;

        //初始化管道父对象
        _pipeItemParent = pipeItemParent;

        //初始化管道管理组件
        _pipeCellMgr = pipeCellMgr;

        //设置自身Transform
        gameObject.transform.localScale = Vector3.one;
        gameObject.transform.localPosition = Vector3.zero;
        // This sets world rotation, not local rotation, to curRotate degrees about z.
        gameObject.transform.rotation = Quaternion.Euler(0f, 0f, curRotate);

        //管道强制充满父容器
        _pipeImg.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0f);
        _pipeImg.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0f);

        //颜色设置
        ChangePipeColor(new Color(color.x, color.y, color.z));
        //设置管道类型
        CurPipeType = GetSelfPipeType(type);
        //重命名管道名
        gameObject.name = type;

        //矫正管道碰撞器大小
        var fitSize = pipeItemParent.CurSize / 100;
        // The collider is scaled to the tile size divided by 100, so a 150x150 tile gives a scale
        // of 1.5x1.5.
        _selfCollider2D.transform.localScale = new Vector2(fitSize.x, fitSize.y);

        //连接触发器
        _trigger2DDivertor.onTriggerEnter2D += (onTriggerEnter2D);
        // DoClean removes these handlers; if the same divertor got a second subscription without
        // that removal, each handler would run twice.
        _trigger2DDivertor.onTriggerExit2D += (onTriggerExit2D);
    }

    /// <summary>
    /// 管道类型
    /// </summary>
    public PipeType CurPipeType
    {
        get => _curPipeType;
        set => _curPipeType = value;
    }

    /// <summary>
    /// 配置文件中的颜色属性
    /// </summary>
    public Color ConfigColor
    {
        set
        {
            // The colour type is derived on every set, so _configColor and _curPipeColorType are
            // always written together.
            _curPipeColorType = value.GetPipeColorTypeByConfigColor();
            _configColor = value;
        }
        get => _configColor;
    }

    /// <summary>
    /// 真实渲染的颜色
    /// </summary>
    public Color TrueRenderColor => _trueRenderColor = _curPipeColorType.GetTrueColorByPipeColorType();

    /// <summary>
    /// 碰撞器
    /// </summary>
    public Collider2D SelfCollider2D
    {
        get => _selfCollider2D;
        set => _selfCollider2D = value;
    }

    /// <summary>
    /// 起点父类管道 方便拖尾的时候判断颜色
    /// </summary>
    public PipeCellBase ParentInitPipe
    {
        get => _parentInitPipe;
        set => _parentInitPipe = value;
    }

    /// <summary>
    /// 流动颜色
    /// </summary>
    public Color FlowConfigColor
    {
        get => _flowConfigColor;
        set => _flowConfigColor = value;
    }

    public int TipRotate
    {
        get => _tipRotate;
        set => _tipRotate = value;
    }

    /// <summary>
    /// 刷新整条管道
    /// </summary>
    public void RefreshPipeChain(PipeCellBase forePipe, PipeCellBase parentInitPipe)
    {
        // The start pipe is recorded first so every recursive call below carries the same origin.
        ParentInitPipe = parentInitPipe;

        // Example: A.RefreshPipeChain(S, S) with S red paints A red. A skips S as forePipe and
        // calls B.RefreshPipeChain(A, S). If B overlaps a red end pipe E, E is reported as
        // connected. Only normal segments take forePipe's colour, so forePipe must be non-null for
        // them.
        switch (CurPipeType)
        {
            case PipeType.BeginPipe:
                break;
            case PipeType.EndPipe:
                break;
            case PipeType.NormalPipe:
                ChangePipeColor(forePipe.FlowConfigColor);
                break;
        }

        //遍历管道 每次是从起点管道开始的 后续刷新视当前管道链 而定 
        foreach (PipeCellBase pipeCellBase in _curPipeChain)
        {
            //光标移动 筛除上一个管道
            if (pipeCellBase == forePipe) continue;

            //筛除自身父类完全一样的管道
            if (CurPipeType == pipeCellBase._curPipeType && pipeCellBase._curPipeType == PipeType.NormalPipe &&
                _parentInitPipe.Equals(pipeCellBase._parentInitPipe)) continue;

            //状态处理 始终保持当前管道 和下一个管道的之间的关系
            switch (pipeCellBase.CurPipeType)
            {
                //1.开始管道的作用 当当前管道开始的时候 也不应该更换起点颜色
                case PipeType.BeginPipe:
                    // Neighbours reach this point only if they are not forePipe and not a normal
                    // segment already painted from the same start, which stops the walk bouncing
                    // back. A begin pipe other than the origin whose flow colour differs raises a
                    // conflict and returns, skipping the remaining neighbours.
                    if (pipeCellBase != ParentInitPipe)
                    {
                        if (!pipeCellBase.FlowConfigColor.Equals(parentInitPipe.FlowConfigColor))
                        {
                            _pipeCellMgr.OnBeginPipeColorConflict(pipeCellBase, parentInitPipe);
                            return;
                        }
                    }

                    break;
                //2.如果遇到终点管道 不改变父类颜色 只有正确才出现
                case PipeType.EndPipe:
                    //终点颜色和管道颜色恰好相同 生成通道
                    if (pipeCellBase.ConfigColor.Equals(forePipe.FlowConfigColor))
                    {
                        //播放通道连接成功音效
                        WEntry.instance.GetManager<WAudioManager>().Play(10014);
                        // The end pipe is matched against forePipe's flow colour, which for a
                        // normal segment is the colour just copied onto it; sound 10014 plays
                        // before the manager is told.
                        _pipeCellMgr.OnConnectToEndPipeSuccess(pipeCellBase);

                        Debug.Log("成功颜色对应的连接一条");
                    }
                    else
                    {
                        Debug.LogError("连接成功但是颜色不对应!");
                    }

                    break;
                //3.如果遇到正常管道 继续递归刷新整条管道链
                case PipeType.NormalPipe:
                    //递归
                    pipeCellBase.RefreshPipeChain(this, ParentInitPipe);
                    break;
                //4.死路
                default:
                    break;
            }
        }
    }


    /// <summary>
    /// 设置自己的Pipe类型
    /// </summary>
    private PipeType GetSelfPipeType(string type)
    {
        // Only "i" and "e" are special; every other string, including an unknown one, becomes a
        // normal pipe.
        switch (type)
        {
            case "i":
                return PipeType.BeginPipe;
            case "e":
                return PipeType.EndPipe;
            default:
                return PipeType.NormalPipe;
        }
    }


    /// <summary>
    /// 修改管道颜色
    /// </summary>
    public void ChangePipeColor(Color color)
    {
        ConfigColor = FlowConfigColor = color;
        _pipeImg.color = TrueRenderColor;
    }

    /// <summary>
    /// 进入碰撞器
    /// </summary>
    private void onTriggerEnter2D(Collider2D collider2D)
    {
        //命中健康管道
        if (collider2D.gameObject.CompareTag(MyDefine.Tag_Pipe))
        {
            // Only colliders tagged as pipes count; the manager maps the collider back to its
            // segment.
            _toGetPipeCellBase = _pipeCellMgr.GetPipeByCollider(collider2D);

            //筛除同一个管道颜色的管道(会自己碰到自己)
            if (_toGetPipeCellBase._pipeItemParent.Equals(_pipeItemParent))
            {
                // Segments of the same tile overlap one another, so they are left out of the
                // chain.
                return;
            }

            // The Contains check lists each neighbour once, even if enter fires again.
            if (!_curPipeChain.Contains(_toGetPipeCellBase)) _curPipeChain.Add(_toGetPipeCellBase);
        }
    }


    /// <summary>
    /// 退出碰撞器
    /// </summary>
    private void onTriggerExit2D(Collider2D collider2D)
    {
        // Exit has no tag check; a collider the list doesn't hold changes nothing.
        _toGetPipeCellBase = _pipeCellMgr.GetPipeByCollider(collider2D);
        if (_curPipeChain.Contains(_toGetPipeCellBase))
        {
            _curPipeChain.Remove(_toGetPipeCellBase);
        }
    }

    /// <summary>
    /// 注销对象
    /// </summary>
    public override void DoClean()
    {
        //解除碰撞器连接
        _trigger2DDivertor.onTriggerEnter2D -= (onTriggerEnter2D);
        _trigger2DDivertor.onTriggerExit2D -= (onTriggerExit2D);
        // Restores the collider scale that the constructor changed.
        _selfCollider2D.transform.localScale = Vector3.one;
        base.DoClean();
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
    }
}
