/// <summary>
/// Where the buttons of a row that is not full are placed.
/// </summary>
public enum AlignType
{
  LEFT,
  CENTER,
  RIGHT
}
