/// <summary>
/// Contract for a panel to draw its skin and set its layout.
/// </summary>
public interface IPanelStyle
{
    void DrawPanelSkin();
    void SetPanelLayout();
}
