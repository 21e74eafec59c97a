/*
 * Serializable track waypoint that adds an allowed distance, 30 by default, which GetNextNodes
 * copies into each road entry.
 */
using UnityEngine;

[System.Serializable]
public class CEVehicleSimpleWaypointNode : CEIPathfindingNode
{
    public float allowedDistance = 30.0f;
    
    public CEVehicleSimpleWaypointNode(int id, Vector3 position, float allowedDistance = 30.0f)
    {
        this.id = id;
        this.position = position;
        this.allowedDistance = allowedDistance; 
    }
}
