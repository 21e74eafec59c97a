/*
 * Exposes an average allowed distance as an editable value on an object.
 */
using UnityEngine;

public class CEPathfindingNodeViewer : MonoBehaviour {

    public float averageAllowedDistance;
}
