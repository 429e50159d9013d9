// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite, tk2dClippedSprite).
// No atlases here: a sprite only knows its sprite name, colour and shape values; nothing is drawn.
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
	// The name of the shown sprite in its collection; a prefab may set it for the starting image.
	[SerializeField] protected string _spriteName = "";
	[SerializeField] protected Color _color = Color.white;

	// Collections are not serialized here, so a copy (Instantiate) falls back to the shared one.
	[System.NonSerialized] private tk2dSpriteCollectionData mCollection;

	public tk2dSpriteCollectionData Collection
	{
		get { return mCollection ?? (mCollection = tk2dSpriteCollectionData.Shared); }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public tk2dSpriteDefinition CurrentSprite
	{
		get { return Collection.GetDefinition(_spriteName); }
	}

	public void SetSprite(string _name)
	{
		int id = Collection.GetSpriteIdByName(_name);
		if (id < 0)
		{
			Debug.LogError("SetSprite - Sprite not found in collection: " + _name);
			return;
		}
		_spriteName = _name;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _dimensions = new Vector2(50.0f, 50.0f);

	// Size in pixels of the sliced sprite.
	public Vector2 dimensions
	{
		get { return _dimensions; }
		set { _dimensions = value; }
	}
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _clipBottomLeft = new Vector2(0, 0);
	[SerializeField] Vector2 _clipTopRight = new Vector2(1, 1);

	// The visible part in sprite-relative units (0..1 each way), clamped as the real one does.
	public Rect ClipRect
	{
		get { return new Rect(_clipBottomLeft.x, _clipBottomLeft.y, _clipTopRight.x - _clipBottomLeft.x, _clipTopRight.y - _clipBottomLeft.y); }
		set
		{
			_clipBottomLeft = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
			_clipTopRight = new Vector2(Mathf.Clamp01(value.x + value.width), Mathf.Clamp01(value.y + value.height));
		}
	}
}
