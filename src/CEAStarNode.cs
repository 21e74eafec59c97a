/*
 * Node type adding a CEAstarNodeSimple parent link and float fields f, g and h.
 */
using UnityEngine;

public class CEAStarNode : CEIAstarNode
{
	public CEAstarNodeSimple parent;
	public float f;
	public float g;
	public float h;
}
