// Stand-in for 2D Toolkit's sprite collection data (tk2dSpriteCollectionData, tk2dSpriteDefinition,
// tk2dSpriteColliderDefinition). There are no atlases: a collection makes a blank definition for any
// name on first use (no custom colliders).
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteColliderDefinition
{
	public enum Type { Box }

	public Type type;
	public Vector3 origin;
	public Vector3 Size;
	public float Radius;
}

public class tk2dSpriteDefinition
{
	public string name;
	public tk2dSpriteColliderDefinition[] customColliders = new tk2dSpriteColliderDefinition[0];
}

public class tk2dSpriteCollectionData
{
	// The one collection every sprite uses, as there is no atlas to tell collections apart.
	internal static readonly tk2dSpriteCollectionData Shared = new tk2dSpriteCollectionData();

	readonly List<tk2dSpriteDefinition> mDefinitions = new List<tk2dSpriteDefinition>();
	readonly Dictionary<string, int> mIds = new Dictionary<string, int>();

	// -1 for a null name, as no sprite can have one; any other name gets a definition.
	public int GetSpriteIdByName(string _name)
	{
		if (_name == null)
			return -1;
		int id;
		if (!mIds.TryGetValue(_name, out id))
		{
			id = mDefinitions.Count;
			mDefinitions.Add(new tk2dSpriteDefinition { name = _name });
			mIds.Add(_name, id);
		}
		return id;
	}

	internal tk2dSpriteDefinition GetDefinition(string _name)
	{
		return mDefinitions[GetSpriteIdByName(_name ?? "")];
	}
}
