/*
 * Connects the simple waypoint map to the pathfinding system. When a map registers, segment
 * lengths are computed and handed to CEPathfindingComponent's shared data; closest-node and path
 * requests are forwarded to the map, with road entries taken from the node pool.
 */
using UnityEngine;


public class CEVehicleSimplePathfindingManager : CETPathfindingManager<CEVehicleSimplePathfindingMap> 
{
    //**********************************************************//
    //                      PUBLIC METHODS                      //
    //**********************************************************//
	public override void InitializeComponent()
	{
		InitNodePool();
	}
	
	public override void OnRegisterMap()
	{
		//Init distance between nodes
		m_map.InitDistanceBetweenNodes();
		// The map's distances must be computed before they are shared.
		CEPathfindingComponent.InitCommonData(m_map.m_distanceBetweenNodes, this);
	}		

	public override CEIPathfindingNode GetClosestNode(Vector3 position, LayerMask obstaclesLayers, int maxNodeId = -1)
	{
		return m_map.GetClosestNode(position, obstaclesLayers, maxNodeId);
	}
	
	/// <summary>
	/// Always reports success; the road is filled in place.
	/// </summary>
	public override bool RequestPathSimple(int closestNodeID, CEAstarNodeSimple[] road)
	{
		m_map.GetNextNodes(closestNodeID, road, m_nodePool);
		return true;
	}
}
