/*
 * Holds the pipe game's panels and forwards update and cleanup to each one in the order given. It
 * can also look up a panel by type.
 */
using System.Collections.Generic;

//管道游戏
public class PipePanelMgr : ManagerBase
{
    private readonly List<WPanel> _panelList = new List<WPanel>();
    public PipePanelMgr(WScene scene, WPanel[] panels) : base(scene)
    {
        foreach (WPanel pipePanel in panels)
        {
            _panelList.Add(pipePanel);
        }
    }


    /// <summary>
    /// Returns the first panel that is a T, or null if none is. When several panels match, the
    /// earliest one wins.
    /// </summary>
    public T GetPanel<T>() where T : WPanel
    {
        foreach (WPanel panel in _panelList)
        {
            if (panel is T)
            {
                return (T)panel;
            }
        }

        return null;
    }

    public override void DoUpdate()
    {
        foreach (WPanel panel in _panelList)
        {
            panel.DoUpdate();
        }
    }

    public override void DoClean()
    {
        foreach (WPanel panel in _panelList)
        {
            panel.DoClean();
        }
    }
}
