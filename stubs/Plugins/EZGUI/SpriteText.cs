// Stand-in for the UI package's (EZ GUI) SpriteText: a text drawn with a sprite font.
using UnityEngine;

/// <summary>
/// A line of text with a colour and a character size, hidden or shown.
/// </summary>
public class SpriteText : MonoBehaviour
{
	public float characterSize = 1f;
	public Color color = Color.white;

	[SerializeField]
	string m_text = string.Empty;

	[SerializeField]
	bool m_hidden;

	public string Text
	{
		get { return m_text; }
		set { m_text = value; }
	}

	public void SetCharacterSize(float size)
	{
		characterSize = size;
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	public void Hide(bool tf)
	{
		m_hidden = tf;
	}

	public bool IsHidden()
	{
		return m_hidden;
	}
}
