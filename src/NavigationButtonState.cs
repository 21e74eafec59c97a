/// <summary>
/// The states of a page button of the level selection; each value is the index of that state in
/// the button's UIStateToggleBtn.
/// </summary>
public enum NavigationButtonState
{
  DISPLAYED,
  HIDDEN
}
