// Stand-in for the UI package's (EZ GUI) UIButton.

/// <summary>
/// A plain push button.
/// </summary>
public class UIButton : AutoSpriteControlBase
{
}
