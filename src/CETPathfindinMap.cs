/*
 * Generic abstract map base constrained to a node type; it adds no members.
 */
using UnityEngine;
using System.Xml.Serialization;

public abstract class CETPathfindinMap<T> : CEIPathfindinMap
    where T : CEIPathfindingNode
{
}
