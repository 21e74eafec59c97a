// Stand-in for the UI package's (EZ GUI) UIPanel.

/// <summary>
/// A plain panel.
/// </summary>
public class UIPanel : UIPanelBase
{
}
