// Stand-in for the game host: the plug-in loader, its registration attributes and mod-class construction.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SeltaVel.Core.Id;
using SeltaVel.Core.Modding;
using SeltaVel.Modding.Containers;
using SeltaVel.Modding.Types;

namespace SeltaVel.Core.Modding
{
	/// <summary>
	/// Who may add a routine. UiOnly, InternalNotStandard and Creation are the bits the add windows test;
	/// every usage a concrete routine carries holds all three, Nothing and AbstractBase hold none.
	/// </summary>
	[Flags]
	public enum RoutineUsage
	{
		Nothing = 0,
		UiOnly = 1 << 0,
		InternalNotStandard = 1 << 1,
		Creation = 1 << 2,
		AbstractBase = 1 << 3,
		Aircraft = 1 << 4 | UiOnly | InternalNotStandard | Creation,
		Both = 1 << 5 | UiOnly | InternalNotStandard | Creation,
		ByAi = 1 << 6 | UiOnly | InternalNotStandard | Creation,
		CombatOnly = 1 << 7 | UiOnly | InternalNotStandard | Creation,
		Flying = 1 << 8 | UiOnly | InternalNotStandard | Creation,
		ForControllerNotDone = 1 << 9 | UiOnly | InternalNotStandard | Creation,
		Ground = 1 << 10 | UiOnly | InternalNotStandard | Creation,
		LandAirAndSea = 1 << 11 | UiOnly | InternalNotStandard | Creation,
		Machine = 1 << 12 | UiOnly | InternalNotStandard | Creation,
		SeaBased = 1 << 13 | UiOnly | InternalNotStandard | Creation,
		Standard = 1 << 14 | UiOnly | InternalNotStandard | Creation
	}

	/// <summary>Registers an AI routine class with the loader: its Guid, name, description and usage.</summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public abstract class AiBaseAttribute : Attribute
	{
		protected AiBaseAttribute(string locKey, string guid, string name, string description, RoutineUsage usage)
		{
			Identifier = new Guid(guid);
			Name = name;
			Description = description;
			Usage = usage;
		}

		public Guid Identifier { get; }
		public string Name { get; }
		public string Description { get; }
		public RoutineUsage Usage { get; }

		/// <summary>The class carrying the attribute; the loader fills it in.</summary>
		public Type TheType { get; internal set; }
	}

	public class AiBehaviour : AiBaseAttribute
	{
		public AiBehaviour(string locKey, string guid, string name, string description, RoutineUsage usage) : base(locKey, guid, name, description, usage)
		{
		}
	}

	public class AiManoeuvre : AiBaseAttribute
	{
		public AiManoeuvre(string locKey, string guid, string name, string description, RoutineUsage usage) : base(locKey, guid, name, description, usage)
		{
		}
	}

	public class AiAdditional : AiBaseAttribute
	{
		public AiAdditional(string locKey, string guid, string name, string description, RoutineUsage usage) : base(locKey, guid, name, description, usage)
		{
		}
	}
}

namespace SeltaVel.Modding
{
	/// <summary>Finds the routine classes of the loaded assemblies by their attributes.</summary>
	public class PluginLoader
	{
		private static PluginLoader _instance;

		public static PluginLoader Instance => _instance ??= new PluginLoader();

		public LoadedClasses Classes { get; } = new LoadedClasses();

		private PluginLoader()
		{
			// Routine assemblies referenced by the program are loaded before they are scanned.
			foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies().ToList())
			{
				foreach (AssemblyName name in loaded.GetReferencedAssemblies().Where(n => n.Name.StartsWith("SeltaVel")))
				{
					Assembly.Load(name);
				}
			}
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types.Where(t => t != null).ToArray();
				}
				foreach (Type type in types)
				{
					if (!type.IsClass || type.IsAbstract)
					{
						continue;
					}
					AiBaseAttribute attribute = type.GetCustomAttribute<AiBaseAttribute>(false);
					if (attribute == null)
					{
						continue;
					}
					attribute.TheType = type;
					switch (attribute)
					{
						case AiBehaviour b:
							Classes.AiBehaviours.Add(b);
							break;
						case AiManoeuvre m:
							Classes.AiManoeuvres.Add(m);
							break;
						case AiAdditional a:
							Classes.AiAdditionals.Add(a);
							break;
					}
				}
			}
		}

		public class LoadedClasses
		{
			public List<AiBehaviour> AiBehaviours { get; } = new List<AiBehaviour>();
			public List<AiManoeuvre> AiManoeuvres { get; } = new List<AiManoeuvre>();
			public List<AiAdditional> AiAdditionals { get; } = new List<AiAdditional>();
		}
	}

	public class Configured
	{
		public static Configured i { get; } = new Configured();

		public UiElements UiElements { get; } = new UiElements();

		public T Get<T>() where T : class => UiElements as T;
	}
}

namespace SeltaVel.Modding.Types
{
	/// <summary>An icon the game offers; a blank placeholder here.</summary>
	public class UiElementDefinition
	{
		public UiElementDefinition(ComponentId componentId)
		{
			ComponentId = componentId;
		}

		public ComponentId ComponentId { get; }
		public bool IsNotPartOfAFace => true;
		public bool IsTaggedAsUnselectable => false;
		public bool IsAvailableForAi => true;
	}
}

namespace SeltaVel.Modding.Containers
{
	/// <summary>The game's icon list: a few blank placeholder icons.</summary>
	public class UiElements
	{
		public List<UiElementDefinition> UiElementList { get; } = new List<UiElementDefinition>
		{
			new UiElementDefinition(new ComponentId(new Guid("0b2beab7-7bb1-47fc-86f7-79325403a18a"), "Default icon")),
			new UiElementDefinition(new ComponentId(new Guid("5f0caa0e-332f-4a08-b7fa-25e917d348b7"), "Balloon icon")),
			new UiElementDefinition(new ComponentId(new Guid("9c1e4a52-0d7b-4a8e-8f6c-3b1d2a7e5f10"), "Plane icon")),
			new UiElementDefinition(new ComponentId(new Guid("2d6f8b31-5c4e-4f9a-a1b2-7e8c9d0f1a23"), "Ship icon"))
		};

		public UiElementDefinition Find(Guid guid, out bool found)
		{
			UiElementDefinition d = UiElementList.FirstOrDefault(e => e.ComponentId.Guid == guid);
			found = d != null;
			return d ?? UiElementList[0];
		}
	}
}

namespace SeltaVel.Modding.Helper
{
	public static class Helper
	{
		/// <summary>Builds the named class when it is a concrete TBase, else the default class.</summary>
		public static TBase ConstructModClass<TBase, TDefault>(Type type) where TDefault : TBase, new()
		{
			if (type != null && !type.IsAbstract && typeof(TBase).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				return (TBase)Activator.CreateInstance(type);
			}
			return new TDefault();
		}

		public static TBase ConstructModClass<TBase, TDefault>(string typeName) where TDefault : TBase, new()
		{
			Type type = AppDomain.CurrentDomain.GetAssemblies()
				.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
				.FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
			return ConstructModClass<TBase, TDefault>(type);
		}
	}
}
