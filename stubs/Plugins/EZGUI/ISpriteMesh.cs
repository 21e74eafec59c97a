// Stand-in for the UI package's (EZ GUI) ISpriteMesh interface and its sprite mesh.
using UnityEngine;

/// <summary>
/// The quad a sprite is drawn on.
/// </summary>
public interface ISpriteMesh
{
	/// <summary>
	/// The four corners in the sprite's local space: top left, bottom left, bottom right, top right.
	/// </summary>
	Vector3[] vertices { get; }
}

/// <summary>
/// Quad of the owner's width and height, centred on its origin.
/// </summary>
public class SpriteMesh : ISpriteMesh
{
	SpriteRoot m_sprite;

	public SpriteMesh(SpriteRoot sprite)
	{
		m_sprite = sprite;
	}

	public Vector3[] vertices
	{
		get
		{
			float halfWidth = m_sprite.width * 0.5f;
			float halfHeight = m_sprite.height * 0.5f;
			return new Vector3[]
			{
				new Vector3(-halfWidth, halfHeight, 0f),
				new Vector3(-halfWidth, -halfHeight, 0f),
				new Vector3(halfWidth, -halfHeight, 0f),
				new Vector3(halfWidth, halfHeight, 0f),
			};
		}
	}
}
