using System.Collections.Generic;

/// <summary>
/// Pool of objects made up front by the subclass's Fill. Allocate hands them out and returns null
/// once the pool is empty; Release puts an object back.
/// </summary>
public abstract class TObjectPool<T> where T : class
{
  #region variables

  /// <summary>
  /// The objects ready to be handed out.
  /// </summary>
  protected List<T> m_availableObjects;

  /// <summary>
  /// How many objects Fill makes.
  /// </summary>
  private int m_size;

  #endregion

  #region constructor

  /// <summary>
  /// Makes an empty pool; the subclass's constructor fills it through SetSize.
  /// </summary>
  /// <param name="size">The number of objects the pool holds.</param>
  public TObjectPool(int size)
  {
    m_size = size;
    m_availableObjects = new List<T>(size);
  }

  #endregion

  #region public methods

  /// <summary>
  /// Empties the pool and fills it again with size new objects.
  /// </summary>
  public void SetSize(int size)
  {
    m_size = size;
    m_availableObjects.Clear();
    Fill();
  }

  /// <summary>
  /// The number of objects the pool holds when none is handed out.
  /// </summary>
  public int GetSize()
  {
    return m_size;
  }

  /// <summary>
  /// Takes an object out of the pool, or returns null when none is left.
  /// </summary>
  public T Allocate()
  {
    int last = m_availableObjects.Count - 1;
    if (last < 0)
    {
      return null;
    }

    T entry = m_availableObjects[last];
    m_availableObjects.RemoveAt(last);
    return entry;
  }

  /// <summary>
  /// Puts an object taken with Allocate back into the pool.
  /// </summary>
  public virtual void Release(object entry)
  {
    m_availableObjects.Add((T)entry);
  }

  #endregion

  #region protected methods

  /// <summary>
  /// Adds GetSize() new objects to m_availableObjects.
  /// </summary>
  protected abstract void Fill();

  #endregion
}
