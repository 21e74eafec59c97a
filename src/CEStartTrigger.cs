using UnityEngine;

public class CEStartTrigger : FlashReadyMonoBehaviour
{
	public override void InitializeComponent()
	{
		gameObject.layer = CEVehiclePhysicsManager.Instance.StartTriggerLayer;
	}

	// We just need to know when the player's car goes through
	// this trigger by detecting any triggerEnter event from this
	void OnTriggerEnter(Collider other)
	{
		// Every collider entering this trigger must carry a CEStartTriggerDetector; both share the
		// start trigger layer.
		other.GetComponent<CEStartTriggerDetector>().car.TryIncreaseLap();
	}
}
