using UnityEngine;

// This script is used in cooperation with CEStartTrigger
public class CEStartTriggerDetector : FlashReadyMonoBehaviour
{
	public CEVehicle car;

	public override void InitializeComponent()
	{
		gameObject.layer = CEVehiclePhysicsManager.Instance.StartTriggerLayer;
		car = transform.root.GetComponent<CEVehicle>();
	}

	void OnDestroy()
	{
		car = null;
	}
}
