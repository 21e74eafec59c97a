/// <summary>
/// The background states of a level button; each value is the index of that state in the
/// button's UIStateToggleBtn.
/// </summary>
public enum LevelState
{
  /// <summary>
  /// Unlocked and not completed yet.
  /// </summary>
  INIT,

  /// <summary>
  /// Unlocked and completed.
  /// </summary>
  UNLOCK,

  /// <summary>
  /// Locked.
  /// </summary>
  LOCK
}
