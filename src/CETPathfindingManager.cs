/*
 * Holds one map of type T; RegisterMap stores it and then calls the subclass's OnRegisterMap hook.
 */
using UnityEngine;

public abstract class CETPathfindingManager<T> : CEIPathfindingManager
    where T : CEIPathfindinMap
{
    [SerializeField]
    protected T m_map;

    public void RegisterMap(T map)
    {
        m_map = map;
        OnRegisterMap();
    }

    public abstract void OnRegisterMap();
}
