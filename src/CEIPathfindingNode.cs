/*
 * Abstract base holding a pathfinding node's world position and integer id.
 */
using UnityEngine;

public abstract class CEIPathfindingNode
{
	public Vector3 position;
	public int id;
}
