/*
 * Declares an abstract singleton whose subclasses supply a speed index and an acceleration index.
 */
using UnityEngine;

public abstract class CEICharacsCalculator : Singleton<CEICharacsCalculator>
{
  #region others

  public abstract int GetSpeedIdx();
  public abstract int GetAccIdx();

  #endregion
}
