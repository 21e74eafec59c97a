/*
 * An empty marker component for starting spots held by the container.
 */
using UnityEngine;

public class CEStartingPosition : MonoBehaviour
{
}
