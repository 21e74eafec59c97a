/// <summary>
/// Array of at most a fixed number of elements, kept packed from index 0.
/// </summary>
public class FixedSizeArray<T>
{
  #region variables

  /// <summary>
  /// The storage; its length is the capacity.
  /// </summary>
  private T[] m_elements;

  /// <summary>
  /// The number of elements in use.
  /// </summary>
  private int m_count;

  #endregion

  #region constructor

  /// <summary>
  /// Makes an empty array that holds up to size elements.
  /// </summary>
  public FixedSizeArray(int size)
  {
    m_elements = new T[size];
    m_count = 0;
  }

  #endregion

  #region public methods

  /// <summary>
  /// Appends the element; when the array is full the element is dropped.
  /// </summary>
  public void Add(T element)
  {
    if (m_count < m_elements.Length)
    {
      m_elements[m_count] = element;
      ++m_count;
    }
  }

  /// <summary>
  /// The element at index, from 0 to GetCount() - 1.
  /// </summary>
  public T Get(int index)
  {
    return m_elements[index];
  }

  /// <summary>
  /// The number of elements in use.
  /// </summary>
  public int GetCount()
  {
    return m_count;
  }

  /// <summary>
  /// Removes the element at index and moves the following ones down by one.
  /// </summary>
  public void RemoveWithShifting(int index)
  {
    for (int i = index; i < m_count - 1; ++i)
    {
      m_elements[i] = m_elements[i + 1];
    }
    --m_count;
    m_elements[m_count] = default(T);
  }

  /// <summary>
  /// Removes every element.
  /// </summary>
  public void Clear()
  {
    System.Array.Clear(m_elements, 0, m_count);
    m_count = 0;
  }

  #endregion
}
