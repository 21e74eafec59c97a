/// <summary>
/// Fixed-size pool of nodes, filled once up front.
/// </summary>
public class CEAStarNodeSimplePool : TObjectPool<CEAstarNodeSimple> 
{
	/// <summary>
	/// Instanciate a new TObjectPool.
	/// </summary>
	/// <param name="size">The maximum size of the TObjectPool.</param>
	public CEAStarNodeSimplePool( int size )
		: base(size)
	{
		SetSize(size);
	}
	
	/// <summary>
	/// Filling the TObjectPool with new instances of the object.
	/// </summary>
	protected override void Fill()
	{
		for (int i = 0; i < GetSize(); ++i)
		{
			m_availableObjects.Add(new CEAstarNodeSimple());
		}
	}
	
	/// <summary>
	/// Release an object and put it back to the TObjectPool.
	/// </summary>
	/// <param name="entry">The object to release.</param>
	public override void Release(object entry)
	{
		base.Release(entry);
	}
	
	/// <summary>
	/// After this the pool cannot be used again.
	/// </summary>
	public void Destroy()
	{
		m_availableObjects.Clear();
		m_availableObjects = null;
	}
}
