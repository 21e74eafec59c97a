using UnityEngine;
using System;


/// <summary>
/// Suspension tuning; springs are set apart for the front and rear axles.
/// </summary>
[Serializable]
public class CESuspensionInfo
{
    public float    m_suspensionRange = 0.1f;   // Power of the suspensions
    public float    m_suspensionDamper = 50.0f; // Slacken suspensions return
    public float    m_susprensionSpringFront = 18500;
    public float    m_suspensionSpringRear = 9000;
}
