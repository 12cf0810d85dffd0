// Stand-in for the engine's script attributes: markers for the editor, no effect here.
using System;

namespace UnityEngine
{
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) {}
	}

	public sealed class HideInInspector : Attribute {}

	public sealed class SerializeField : Attribute {}

	public sealed class ExecuteInEditMode : Attribute {}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent(Type requiredComponent) {}
		public RequireComponent(Type requiredComponent, Type requiredComponent2) {}
	}
}
