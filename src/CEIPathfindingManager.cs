/*
 * Abstract singleton for pathfinding managers. Subclasses supply closest-node lookup and simple
 * path requests, and must call InitNodePool to create the CEAStarNodeSimplePool of m_poolSize
 * nodes before m_nodePool is used. OnDestroy drops the reference.
 */
using UnityEngine;

public abstract class CEIPathfindingManager : Singleton<CEIPathfindingManager> 
{
	[SerializeField] protected int m_poolSize = 100;
	protected CEAStarNodeSimplePool m_nodePool;

	public abstract CEIPathfindingNode GetClosestNode(Vector3 position, LayerMask obstaclesLayers, int maxNodeId = -1);
	public abstract bool RequestPathSimple(int closestNodeID, CEAstarNodeSimple[] road);
	
	protected void InitNodePool()
	{
		m_nodePool = new CEAStarNodeSimplePool(m_poolSize);
	}
	
	private void OnDestroy()
	{
		m_nodePool = null;
	}
}
