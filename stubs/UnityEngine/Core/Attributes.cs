// Stand-in for the UnityEngine serialization and inspector attributes (Unity engine) that the game's scripts use.
using System;

namespace UnityEngine
{
	/// <summary>A non-public field that is serialized (copied by Instantiate, set by prefab files, written by JsonUtility).</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class SpaceAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TextAreaAttribute : Attribute { }

	/// <summary>AddComponent adds the required components first (a RectTransform replaces the Transform).</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
