/*
 * Driving inputs that controllers write into the behaviour's CarCommand.
 */
using UnityEngine;


public class CEVehicleCommand
{
    public float		throttle;
    public float		steer;
    public bool			isBraking;
    public bool			isMovingBack;
}
