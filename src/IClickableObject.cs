/// <summary>
/// An object InputsManager offers touches to, in order of click priority.
/// </summary>
public interface IClickableObject
{
  /// <summary>
  /// The priority InputsManager sorts and compares clickable objects by.
  /// </summary>
  int GetClickPriority();
}
