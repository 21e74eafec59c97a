/// <summary>
/// Empty abstract base that adds no members to FlashReadyMonoBehaviour.
/// </summary>
public abstract class CEIPathfindinMap : FlashReadyMonoBehaviour 
{
	
}
