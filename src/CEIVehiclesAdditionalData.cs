/*
 * Declares an empty abstract singleton base for subclasses to extend with their own members.
 */
using UnityEngine;

public abstract class CEIVehiclesAdditionalData : Singleton<CEIVehiclesAdditionalData>
{

}
