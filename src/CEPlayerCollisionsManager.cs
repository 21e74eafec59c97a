/*
 * Forwards every collision this object enters to the vehicle behaviour on the same GameObject,
 * which is looked up at initialization.
 */
using UnityEngine;


public class CEPlayerCollisionsManager : FlashReadyMonoBehaviour
{
    private CEIVehicleBehaviour m_carBehaviour;

	public override void InitializeComponent()
	{
		m_carBehaviour = GetComponent<CEIVehicleBehaviour>();
	}

    private void OnDestroy()
    {
        m_carBehaviour = null;
    }

    void OnCollisionEnter(Collision col)
    {
        m_carBehaviour.OnCollisionBegin(col);
    }
}
