/*
 * A singleton component with an empty initialisation and no behaviour.
 */
using UnityEngine;

public class CEGameCameraUI : Singleton<CEGameCameraUI>
{
	public override void InitializeComponent()
	{
	}
}
