/*
 * Loading panel for FIRST_LOADING_PANEL; after the base start runs, it binds the progress slider
 * and text by node name.
 */
using UnityEngine.UI;

public class WFirstLoadingPanel : WBaseLoadingPanel
{
    public WFirstLoadingPanel()
        : base(WDefine.FIRST_LOADING_PANEL)
    {

    }

    public override void DoStart()
    {
        base.DoStart();
        _progress_bar = GetComponentInNode<Slider>("progress_bar");
        _progress_text = GetComponentInNode<Text>("progress_text");
    }
}
