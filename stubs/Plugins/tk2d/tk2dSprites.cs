// Stand-in for 2D Toolkit (tk2d): sprites, sprite collections, text mesh. Keeps state only; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor { LowerLeft, LowerCenter, LowerRight, MiddleLeft, MiddleCenter, MiddleRight, UpperLeft, UpperCenter, UpperRight }

	tk2dSpriteCollectionData collection;
	Color _color = Color.white;
	Vector3 _scale = Vector3.one;
	int _spriteId;

	// A sprite without a collection gets a blank one, as a blank asset would be.
	public tk2dSpriteCollectionData Collection
	{
		get { if ((object)collection == null) collection = new tk2dSpriteCollectionData(); return collection; }
		set { collection = value; }
	}

	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }
	public int spriteId { get { return _spriteId; } set { _spriteId = value; } }

	public bool FlipX
	{
		get { return _scale.x < 0; }
		set { _scale.x = Mathf.Abs(_scale.x) * (value ? -1 : 1); }
	}
	public bool FlipY
	{
		get { return _scale.y < 0; }
		set { _scale.y = Mathf.Abs(_scale.y) * (value ? -1 : 1); }
	}

	public void SetSprite(int newSpriteId) { _spriteId = newSpriteId; }

	// False when the collection has no sprite of that name.
	public bool SetSprite(string spriteName)
	{
		int id = Collection.GetSpriteIdByName(spriteName, -1);
		if (id == -1) return false;
		SetSprite(id);
		return true;
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		SetSprite(newSpriteId);
	}

	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		collection = newCollection;
		return SetSprite(spriteName);
	}

	public tk2dSpriteDefinition CurrentSprite { get { return Collection.Definition(_spriteId); } }
	public tk2dSpriteDefinition GetCurrentSpriteDef() { return CurrentSprite; }

	public virtual Bounds GetBounds() { return Scaled(CurrentSprite.GetBounds()); }
	public virtual Bounds GetUntrimmedBounds() { return Scaled(CurrentSprite.GetUntrimmedBounds()); }

	protected Bounds Scaled(Bounds b)
	{
		Vector3 size = Vector3.Scale(b.size, _scale);
		return new Bounds(Vector3.Scale(b.center, _scale), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	Vector2 _dimensions = new Vector2(50, 50);
	Anchor _anchor = Anchor.LowerLeft;

	public Vector2 dimensions { get { return _dimensions; } set { _dimensions = value; } }
	public Anchor anchor { get { return _anchor; } set { _anchor = value; } }
}

public class tk2dClippedSprite : tk2dBaseSprite
{
}

// One sprite of a collection: its name and bounds (centre, size), in sprite units.
public class tk2dSpriteDefinition
{
	public string name = "";
	public Vector3[] boundsData = new Vector3[2];
	public Vector3[] untrimmedBoundsData = new Vector3[2];

	public Bounds GetBounds() { return new Bounds(boundsData[0], boundsData[1]); }
	public Bounds GetUntrimmedBounds() { return new Bounds(untrimmedBoundsData[0], untrimmedBoundsData[1]); }
}

// A collection found by name; a blank one (no art here) gains a blank definition for each new name it is asked for,
// so every name keeps one id.
public class tk2dSpriteCollectionData : MonoBehaviour
{
	public string spriteCollectionName = "";
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	[NonSerialized] Dictionary<string, int> m_IdByName;

	public int GetSpriteIdByName(string name) { return GetSpriteIdByName(name, 0); }

	public int GetSpriteIdByName(string name, int defaultValue)
	{
		if (string.IsNullOrEmpty(name)) return defaultValue;
		if (m_IdByName == null)
		{
			m_IdByName = new Dictionary<string, int>();
			for (int i = 0; i < spriteDefinitions.Length; i++)
				if (spriteDefinitions[i] != null && !m_IdByName.ContainsKey(spriteDefinitions[i].name)) m_IdByName[spriteDefinitions[i].name] = i;
		}
		int id;
		if (!m_IdByName.TryGetValue(name, out id))
		{
			id = spriteDefinitions.Length;
			Array.Resize(ref spriteDefinitions, id + 1);
			spriteDefinitions[id] = new tk2dSpriteDefinition { name = name };
			m_IdByName[name] = id;
		}
		return id;
	}

	internal tk2dSpriteDefinition Definition(int id)
	{
		if (id >= 0 && id < spriteDefinitions.Length && spriteDefinitions[id] != null) return spriteDefinitions[id];
		return new tk2dSpriteDefinition();
	}
}

public class tk2dSpriteCollectionSize
{
	public float pixelsPerMeter = 100;

	public static tk2dSpriteCollectionSize PixelsPerMeter(float pixelsPerMeter)
	{
		return new tk2dSpriteCollectionSize { pixelsPerMeter = pixelsPerMeter };
	}
}

// Makes the sprite on this object show a whole texture.
public class tk2dSpriteFromTexture : MonoBehaviour
{
	public Texture texture;
	public tk2dSpriteCollectionSize spriteCollectionSize;
	public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;

	// src names the anchor values through this class too.
	public static class Anchor
	{
		public const tk2dBaseSprite.Anchor MiddleCenter = tk2dBaseSprite.Anchor.MiddleCenter;
	}

	public void Create(tk2dSpriteCollectionSize spriteCollectionSize, Texture texture, tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter)
	{
		this.spriteCollectionSize = spriteCollectionSize;
		this.texture = texture;
		this.anchor = anchor;
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
		if (sprite != null && texture != null)
		{
			var data = new tk2dSpriteCollectionData { spriteCollectionName = texture.name };
			sprite.SetSprite(data, texture.name);
		}
	}
}

public class tk2dSystem : ScriptableObject
{
	// tk2d's own resource index is not here: the asset comes from Resources (a blank one when missing).
	public static T LoadResourceByName<T>(string name) where T : UnityEngine.Object
	{
		T asset = Resources.Load(name, typeof(T)) as T;
		var data = asset as tk2dSpriteCollectionData;
		if (data != null && string.IsNullOrEmpty(data.spriteCollectionName)) data.spriteCollectionName = name;
		return asset;
	}
}

public class tk2dTextMesh : MonoBehaviour
{
	string _text = "";
	Color _color = Color.white;
	Vector3 _scale = Vector3.one;

	public string text { get { return _text; } set { _text = value ?? ""; } }
	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }
}

// Added by name (AddComponent("tk2dSpriteAttachPoint")); holds nothing the code reads.
public class tk2dSpriteAttachPoint : MonoBehaviour
{
}
