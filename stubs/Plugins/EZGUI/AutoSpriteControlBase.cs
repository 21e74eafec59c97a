// Stand-in for the UI package's (EZ GUI) AutoSpriteControlBase: the base of its sprite controls.
using UnityEngine;

/// <summary>
/// A control drawn as a sprite, with an optional text, that reacts to a press by calling its
/// value-changed delegate.
/// </summary>
public class AutoSpriteControlBase : SpriteRoot, IUIObject
{
	/// <summary>Text drawn on the control; when absent the control keeps its text itself.</summary>
	public SpriteText spriteText;

	[SerializeField]
	protected string m_text = string.Empty;

	EZValueChangedDelegate m_changeDelegate;

	public object Data { get; set; }

	public string Text
	{
		get
		{
			if (spriteText != null)
			{
				return spriteText.Text;
			}
			return m_text;
		}
		set
		{
			m_text = value;
			if (spriteText != null)
			{
				spriteText.Text = value;
			}
		}
	}

	public override void Hide(bool tf)
	{
		base.Hide(tf);
		if (spriteText != null)
		{
			spriteText.Hide(tf);
		}
	}

	/// <summary>Replaces every value-changed delegate with this one (null removes them all).</summary>
	public void SetValueChangedDelegate(EZValueChangedDelegate del)
	{
		m_changeDelegate = del;
	}

	public void AddValueChangedDelegate(EZValueChangedDelegate del)
	{
		m_changeDelegate += del;
	}

	/// <summary>
	/// A touch landing on the control: does nothing and returns false when the control is hidden
	/// or its object inactive; otherwise reacts and calls the value-changed delegate with the
	/// control.
	/// </summary>
	public bool Press()
	{
		if (m_hidden || !gameObject.activeInHierarchy)
		{
			return false;
		}
		OnPressed();
		if (m_changeDelegate != null)
		{
			m_changeDelegate(this);
		}
		return true;
	}

	/// <summary>What the control itself does on a press, before the delegate is called.</summary>
	protected virtual void OnPressed()
	{
	}
}
