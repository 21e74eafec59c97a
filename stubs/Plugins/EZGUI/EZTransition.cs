// Stand-in for the UI package's (EZ GUI) EZTransition: a transition a panel plays, passed to the
// handlers called when it ends.

/// <summary>
/// A panel transition.
/// </summary>
public class EZTransition
{
}
