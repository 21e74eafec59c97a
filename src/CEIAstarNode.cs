/// <summary>
/// Base node type holding only the integer pathfindingNodeID that subclasses share.
/// </summary>
public class CEIAstarNode 
{
	public int pathfindingNodeID;
}
