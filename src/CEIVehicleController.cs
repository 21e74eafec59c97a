/*
 * Base for vehicle controllers. It holds the shared command and behaviour references, plus the
 * forced-brake and driving flags that ForceBrake, BeginRace and EndRace set for subclasses to
 * read.
 */
using UnityEngine;


public abstract class CEIVehicleController : FlashReadyMonoBehaviour
{
    protected CEVehicleCommand m_vehicleCommand;
    protected CEIVehicleBehaviour m_vehicleBehaviour;
    protected float m_minTimeToReverseGear = -1;
    protected bool m_forceBrake;
    protected bool m_isDriving;

    public void ForceBrake(bool forceBrake)
    {
        m_forceBrake = forceBrake;
    }

    public void BeginRace()
    {
        m_isDriving = true;
        m_minTimeToReverseGear = Time.time + 1;
    }

    public void EndRace()
    {
        m_isDriving = false;
    }

    public abstract void OnRespawn();
}
