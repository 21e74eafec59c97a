// Stand-in for the UI package's (EZ GUI) IUIObject interface and its value-changed delegate.

/// <summary>
/// A control the scripts receive in their value-changed handlers.
/// </summary>
public interface IUIObject
{
	/// <summary>Any value the scripts attach to the control.</summary>
	object Data { get; }
}

/// <summary>
/// Called when a control's value changes, i.e. when it is pressed; the control is passed in.
/// </summary>
public delegate void EZValueChangedDelegate(IUIObject obj);
