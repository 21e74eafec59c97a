/*
 * Holds an ordered waypoint track and answers the manager's queries. At initialization it
 * registers itself with the manager singleton, which causes its segment lengths to be computed. It
 * finds the closest node by linear search and fills road arrays with consecutive nodes, wrapping
 * or stopping at the end.
 */
using UnityEngine;

public class CEVehicleSimplePathfindingMap : CETPathfindinMap<CEVehicleSimpleWaypointNode> 
{
	//****************************************************************************//
	//    							 CONST VARS						    		  //
	//****************************************************************************//
	public const string PATHFINDING_NODE_MARKER_NAME = "pathfindingNode-";
	
	//****************************************************************************//
	//    							 MEMBERS 						    		  //
	//****************************************************************************//
	[SerializeField] private CEVehicleSimpleWaypointNode[] m_pathfindingNodes;

	/// <summary>
	/// Entry i is the length from node i to node i+1; the last entry wraps to node 0.
	/// </summary>
	[System.NonSerialized] public float[] m_distanceBetweenNodes;
	
	[SerializeField] private bool m_isLooping = true;

	[Range(0.01f,1.0f)][SerializeField] private float m_smoothStep = 0.1f; 
	
	
    //**********************************************************//
    //                      PUBLIC METHODS                      //
    //**********************************************************//
	public override void InitializeComponent()
	{
		((CEVehicleSimplePathfindingManager)Singleton<CEIPathfindingManager>.Instance).RegisterMap(this);
	}
	
	public void InitDistanceBetweenNodes()
	{
		m_distanceBetweenNodes = new float[m_pathfindingNodes.Length];
		for (int nodesCount = m_pathfindingNodes.Length, indNode = 0; indNode < nodesCount; ++indNode)
		{
			// With 4 nodes, entry 3 is the distance from node 3 back to node 0.
			m_distanceBetweenNodes[indNode] = (m_pathfindingNodes[(indNode + 1) % nodesCount].position - m_pathfindingNodes[indNode].position).magnitude;
		}
	}
	
	/// <summary>
	/// Linear scan; maxNodeId filters by node id, not by array index. Equal distances keep the
	/// earlier node, and the result is null if no node qualifies.
	/// </summary>
	public CEIPathfindingNode GetClosestNode(Vector3 position, LayerMask obstaclesLayers, int maxNodeId)
	{
		var closest = default(CEVehicleSimpleWaypointNode);
		var minSqrMag = float.MaxValue;
		var sqrMag = 0.0f;
		
		
		for (int nodesCount = m_pathfindingNodes.Length, indNode = 0; indNode < nodesCount; ++indNode)
		{
			sqrMag = Vector3.SqrMagnitude(position - m_pathfindingNodes[indNode].position);
			
			if (sqrMag < minSqrMag)
			{
				if (maxNodeId < 0 || m_pathfindingNodes[indNode].id <= maxNodeId)
				{
					minSqrMag = sqrMag;
					closest = m_pathfindingNodes[indNode];
				}
			}
		}
		
		return closest;
	}

	/// <summary>
	/// Reuses road entries and allocates only empty slots. closestNodeID is used as an array index:
	/// with 10 nodes, start 8 and a road of 4, looping gives 8, 9, 0, 1 and non-looping gives 8, 9,
	/// 9, 9.
	/// </summary>
	public void GetNextNodes(int closestNodeID, CEAstarNodeSimple[] road, CEAStarNodeSimplePool nodePool)
	{
		var roadIndex = 0;
		for (var i = 0; i < road.Length; ++i)
		{
			if (road[i] == null)
			{
				road[i] = nodePool.Allocate();
			}
			
			if (m_isLooping)
			{
				roadIndex = (closestNodeID + i)%m_pathfindingNodes.Length;
			}
			else
			{
				// Without looping, the road stays on the last node once past the end of the array.
				roadIndex = Mathf.Min(closestNodeID + i, m_pathfindingNodes.Length - 1);
			}
            
			var node = m_pathfindingNodes[roadIndex];
			road[i].Init(node.position, roadIndex, node.allowedDistance);
		}
	}

	/// <summary>
	/// Always wraps, whether or not the map loops.
	/// </summary>
	public Vector3 GetNextNodePosition(int nodeID)
	{
		return m_pathfindingNodes[(nodeID + 1)%m_pathfindingNodes.Length].position;
	}
}
