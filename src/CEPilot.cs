/*
 * Holds a pilot's material loader and animator, and clears both on destroy.
 */
using UnityEngine;


public class CEPilot : MonoBehaviour
{
    public CEMaterialLoader m_materialLoader;
    public CEVehicleAnimator m_animator;

    private void OnDestroy()
    {
        m_materialLoader = null;
        m_animator = null;
    }
}
