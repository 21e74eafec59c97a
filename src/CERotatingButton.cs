/// <summary>
/// The loading wheel: a HUD button shown while a scene loads.
/// </summary>
public class CERotatingButton : UIButton
{
}
