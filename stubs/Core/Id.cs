// Stand-in for the game host: component and object ids.
using System;
using System.Collections.Generic;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;

namespace SeltaVel.Core.Id
{
	/// <summary>A component's identity: equal when the Guids are equal; the name is only a label.</summary>
	public class ComponentId : IEquatable<ComponentId>
	{
		public ComponentId(Guid guid, string name)
		{
			Guid = guid;
			Name = name;
		}

		public Guid Guid { get; internal set; }
		public string Name { get; set; }

		public bool Equals(ComponentId other) => !(other is null) && other.Guid == Guid;
		public override bool Equals(object obj) => Equals(obj as ComponentId);
		public override int GetHashCode() => Guid.GetHashCode();
		public static bool operator ==(ComponentId a, ComponentId b) => a is null ? b is null : a.Equals(b);
		public static bool operator !=(ComponentId a, ComponentId b) => !(a == b);
		public override string ToString() => Name + " (" + Guid + ")";
	}

	public class ConfigurationManagerComponentLinker
	{
		public List<ComponentId> Components { get; } = new List<ComponentId>();

		public void AddComponent(ComponentId id) => Components.Add(id);
	}

	/// <summary>A team or object id.</summary>
	public class ObjectId
	{
		public ObjectId(int id)
		{
			Id = id;
		}

		public int Id { get; }
	}

	public class ReferenceToComponentId
	{
		public bool IsValidReference => Reference != null;
		public ComponentId Reference { get; private set; }
		public void ClearReference() => Reference = null;
		public bool Is(ComponentId id) => Reference != null && Reference == id;
		public void Set(ComponentId id) => Reference = id;
	}

	/// <summary>A saved component id; two are equal when their ids are.</summary>
	public class VarComponentId : Var<ComponentId>
	{
		public VarComponentId(ComponentId id) : base(id)
		{
		}

		public string Name
		{
			get => Us.Name;
			set => Us.Name = value;
		}

		public Guid Guid => Us.Guid;

		public void RandomiseGuid() => Us.Guid = Guid.NewGuid();

		public override bool Equals(object obj) => obj is VarComponentId other && other.Us == Us;
		public override int GetHashCode() => Us.GetHashCode();
	}
}
