/*
 * Reusable node with a world position, the inherited pathfindingNodeID and an allowedDistance.
 * Init overwrites all three, so a reused instance needs no separate reset.
 */
using UnityEngine;

public class CEAstarNodeSimple : CEIAstarNode
{
	public Vector3 position;
	public float allowedDistance;
	
	public CEAstarNodeSimple()
	{
	
	}
	
	public void Init(Vector3 position, int pathfindingNodeID, float allowedDistance)
	{
		this.position = position;
		this.pathfindingNodeID = pathfindingNodeID;
		this.allowedDistance = allowedDistance;
	}
	~CEAstarNodeSimple()
	{
	
	}

}
