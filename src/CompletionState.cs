/// <summary>
/// The states of a level button's medal; each value is the index of that state in the medal's
/// UIStateToggleBtn, state 0 being the empty medal.
/// </summary>
public enum CompletionState
{
  NOT_COMPLETED,
  EASY,
  MEDIUM,
  HARD
}
