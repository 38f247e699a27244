// Stand-in for the game host: serialisable variables and systems, written as real bytes keyed by the attributes' ids.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SeltaVel.Core.Id;
using SeltaVel.Core.Serialisation.AsDouble;
using SeltaVel.Core.Widgets;
using SeltaVel.Localisation.Widgets;
using UnityEngine;

namespace SeltaVel.Core.Serialisation.Parameters.Prototypes
{
	public enum ChangeFunctionCallType
	{
		ChangedByCode,
		ReadingFromSerialisation,
		ControlSync
	}

	public enum NoLimitMode
	{
		None = 0,
		Clamped = 0,
		NoLimit = 1,
		NoLimits = 1
	}

	public enum SaveCriteria
	{
		Full,
		SAVE,
		BROADCAST
	}

	/// <summary>What every saved variable offers to its owner's serialiser.</summary>
	public interface IVar
	{
		void Write(BinaryWriter w);
		void Read(BinaryReader r);
		void ResetToDefault();
		object Value { get; }
	}

	/// <summary>A value that remembers its default and can tell an owner when it changes.</summary>
	public class Var<T> : IVar
	{
		private T _value;
		private T _default;
		private Action<T, T, ChangeFunctionCallType> _onChange;

		public Var(T value)
		{
			_value = value;
			_default = value;
		}

		public T Us
		{
			get => _value;
			set => Set(value, ChangeFunctionCallType.ChangedByCode);
		}

		protected virtual T Limit(T value) => value;

		protected void Set(T value, ChangeFunctionCallType reason)
		{
			T old = _value;
			_value = Limit(value);
			if (_onChange != null && (reason != ChangeFunctionCallType.ChangedByCode || !EqualityComparer<T>.Default.Equals(old, _value)))
			{
				_onChange(_value, old, reason);
			}
		}

		/// <summary>Changes the default, and the value with it.</summary>
		public void AlterDefault(T value)
		{
			_default = value;
			_value = Limit(value);
		}

		public void SetChangeAction(Action<T, T, ChangeFunctionCallType> onChange) => _onChange = onChange;

		/// <summary>Sets the value as a synchronised control would, telling the change action.</summary>
		public void ControlSyncType(T value) => Set(value, ChangeFunctionCallType.ControlSync);

		public void ResetToDefault() => _value = _default;

		public object Value => _value;

		public static implicit operator T(Var<T> v) => v._value;

		public void Write(BinaryWriter w) => ValueCodec.Write(w, typeof(T), _value);

		public void Read(BinaryReader r) => Set((T)ValueCodec.Read(r, typeof(T)), ChangeFunctionCallType.ReadingFromSerialisation);

		public override string ToString() => _value == null ? "" : (_value is float f ? f.ToString("0.##") : _value.ToString());
	}

	public class VarBool : Var<bool>
	{
		public VarBool(bool value) : base(value)
		{
		}

		public void Toggle() => Us = !Us;
	}

	/// <summary>A float held between a minimum and maximum, unless the mode allows no limit.</summary>
	public class VarFloatClamp : Var<float>
	{
		public VarFloatClamp(float value, float min, float max) : this(value, min, max, NoLimitMode.None)
		{
		}

		public VarFloatClamp(float value, float min, float max, NoLimitMode mode) : base(value)
		{
			Min = min;
			Max = max;
			Mode = mode;
			AlterDefault(value);
		}

		public float Min { get; }
		public float Max { get; }
		public NoLimitMode Mode { get; }

		protected override float Limit(float value) => Mode == NoLimitMode.NoLimit ? value : Mathf.Clamp(value, Min, Max);
	}

	/// <summary>A lower and upper value kept in order, moved in steps of Step.</summary>
	public class VarVector2Pair : Var<Vector2>
	{
		public VarVector2Pair(Vector2 value, float step) : base(value)
		{
			Step = step;
		}

		public float Step { get; }

		public float Lower
		{
			get => Us.x;
			set => Us = new Vector2(value, Math.Max(value, Us.y));
		}

		public float Upper
		{
			get => Us.y;
			set => Us = new Vector2(Math.Min(value, Us.x), value);
		}

		public override string ToString() => Lower.ToString("0.##") + " to " + Upper.ToString("0.##");
	}

	internal static class ValueCodec
	{
		public static void Write(BinaryWriter w, Type t, object v)
		{
			if (t.IsEnum)
			{
				w.Write(Convert.ToInt64(v));
			}
			else if (t == typeof(float))
			{
				w.Write((float)v);
			}
			else if (t == typeof(bool))
			{
				w.Write((bool)v);
			}
			else if (t == typeof(int))
			{
				w.Write((int)v);
			}
			else if (t == typeof(uint))
			{
				w.Write((uint)v);
			}
			else if (t == typeof(Guid))
			{
				w.Write(((Guid)v).ToByteArray());
			}
			else if (t == typeof(string))
			{
				w.Write((string)v ?? "");
			}
			else if (t == typeof(Vector2))
			{
				Vector2 p = (Vector2)v;
				w.Write(p.x);
				w.Write(p.y);
			}
			else if (t == typeof(ComponentId))
			{
				ComponentId c = (ComponentId)v;
				w.Write(c.Guid.ToByteArray());
				w.Write(c.Name ?? "");
			}
			else
			{
				throw new NotSupportedException("Cannot save a " + t);
			}
		}

		public static object Read(BinaryReader r, Type t)
		{
			if (t.IsEnum)
			{
				return Enum.ToObject(t, r.ReadInt64());
			}
			if (t == typeof(float))
			{
				return r.ReadSingle();
			}
			if (t == typeof(bool))
			{
				return r.ReadBoolean();
			}
			if (t == typeof(int))
			{
				return r.ReadInt32();
			}
			if (t == typeof(uint))
			{
				return r.ReadUInt32();
			}
			if (t == typeof(Guid))
			{
				return new Guid(r.ReadBytes(16));
			}
			if (t == typeof(string))
			{
				return r.ReadString();
			}
			if (t == typeof(Vector2))
			{
				return new Vector2(r.ReadSingle(), r.ReadSingle());
			}
			if (t == typeof(ComponentId))
			{
				return new ComponentId(new Guid(r.ReadBytes(16)), r.ReadString());
			}
			throw new NotSupportedException("Cannot load a " + t);
		}
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class SubPackAttribute : Attribute
	{
		public SubPackAttribute(uint id)
		{
			Id = id;
		}

		public uint Id { get; }
	}

	/// <summary>Finds the saved members of an object: attributed variables by id, and sub-packs by id.</summary>
	public static class Help
	{
		private const ulong VariableKey = 1UL << 32;
		private const ulong SubPackKey = 2UL << 32;

		public static uint? VariableId(MemberInfo m)
		{
			VariableAttribute v = m.GetCustomAttribute<VariableAttribute>(true);
			if (v != null)
			{
				return v.Id;
			}
			LocalVariableScrapedAttribute lv = m.GetCustomAttribute<LocalVariableScrapedAttribute>(true);
			if (lv != null)
			{
				return lv.Id;
			}
			LocalSliderScrapedAttribute ls = m.GetCustomAttribute<LocalSliderScrapedAttribute>(true);
			return ls?.Id;
		}

		private static IEnumerable<(PropertyInfo property, uint id, bool isSubPack)> Members(Type t)
		{
			foreach (PropertyInfo p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (p.GetIndexParameters().Length > 0)
				{
					continue;
				}
				SubPackAttribute sub = p.GetCustomAttribute<SubPackAttribute>(true);
				if (sub != null)
				{
					yield return (p, sub.Id, true);
					continue;
				}
				uint? id = VariableId(p);
				if (id.HasValue && typeof(IVar).IsAssignableFrom(p.PropertyType))
				{
					yield return (p, id.Value, false);
				}
			}
		}

		private static bool DontAutoSave(PropertyInfo p) =>
			p.GetCustomAttributes<VariableModifierAttribute>(true).Any(m => m.Modifier == SaveModifier.DontAutoSave);

		/// <summary>Writes every attributed variable and sub-pack of source into s.</summary>
		public static void SaveAll(SuperSaverBytesWithId s, object source, SaveCriteria criteria)
		{
			foreach (var (property, id, isSubPack) in Members(source.GetType()))
			{
				object value = property.GetValue(source);
				if (value == null)
				{
					continue;
				}
				if (isSubPack)
				{
					SuperSaverBytesWithId inner = new SuperSaverBytesWithId(true);
					if (value is PrototypeSystem system)
					{
						system.Save(inner, criteria);
					}
					else
					{
						SaveAll(inner, value, criteria);
					}
					s.Set(SubPackKey | id, inner.ToBytes());
				}
				else if (!DontAutoSave(property))
				{
					using MemoryStream m = new MemoryStream();
					using (BinaryWriter w = new BinaryWriter(m))
					{
						((IVar)value).Write(w);
					}
					s.Set(VariableKey | id, m.ToArray());
				}
			}
		}

		/// <summary>Reads back into target every variable and sub-pack that s holds; others keep their values.</summary>
		public static void LoadAll(SuperSaverBytesWithId s, object target, SaveCriteria criteria, Version version)
		{
			foreach (var (property, id, isSubPack) in Members(target.GetType()))
			{
				object value = property.GetValue(target);
				if (value == null)
				{
					continue;
				}
				if (isSubPack)
				{
					if (s.TryGet(SubPackKey | id, out byte[] innerBytes))
					{
						SuperSaverBytesWithId inner = SuperSaverBytesWithId.FromBytes(innerBytes);
						if (value is PrototypeSystem system)
						{
							system.Load(inner, criteria, version);
						}
						else
						{
							LoadAll(inner, value, criteria, version);
						}
					}
				}
				else if (s.TryGet(VariableKey | id, out byte[] bytes))
				{
					using BinaryReader r = new BinaryReader(new MemoryStream(bytes));
					((IVar)value).Read(r);
				}
			}
		}

		public static void ResetAll(object target)
		{
			foreach (var (property, _, isSubPack) in Members(target.GetType()))
			{
				object value = property.GetValue(target);
				if (value is PrototypeSystem system && isSubPack)
				{
					system.ResetToDefault();
				}
				else if (value is IVar v)
				{
					v.ResetToDefault();
				}
			}
		}
	}

	/// <summary>A set of saved variables under a header that carries its unique id.</summary>
	public class PrototypeSystem
	{
		internal const ulong HeaderKey = 0UL;

		public PrototypeSystem(uint uniqueId)
		{
			UniqueId = uniqueId;
		}

		public uint UniqueId { get; internal set; }

		/// <summary>Returns false, loading nothing, when s holds no header.</summary>
		public virtual bool Load(SuperSaverBytesWithId s, SaveCriteria criteria, Version version = null)
		{
			if (!s.TryGet(HeaderKey, out _))
			{
				return false;
			}
			Help.LoadAll(s, this, criteria, version);
			return true;
		}

		public void Save(SuperSaverBytesWithId s, SaveCriteria criteria)
		{
			s.Set(HeaderKey, BitConverter.GetBytes(UniqueId));
			Help.SaveAll(s, this, criteria);
			OnSave(s, criteria);
		}

		protected virtual void OnSave(SuperSaverBytesWithId s, SaveCriteria criteria)
		{
		}

		public void ResetToDefault() => Help.ResetAll(this);
	}

	/// <summary>Holds systems of one base type, saved by the Guid of their kind and rebuilt through MakeSystem.</summary>
	public abstract class PackageManager<TSystem> : PrototypeSystem where TSystem : PrototypeSystem
	{
		private const ulong PackageKey = 3UL << 32;
		private readonly uint _firstId;

		protected PackageManager(uint uniqueId, uint secondId) : base(uniqueId)
		{
			_firstId = secondId;
		}

		public List<TSystem> Packages { get; } = new List<TSystem>();

		/// <summary>Adds the system, giving it a unique id not used by any other package.</summary>
		public virtual TP NewPackage<TP>(TP system) where TP : TSystem
		{
			uint id = _firstId;
			while (Packages.Any(p => p.UniqueId == id))
			{
				id++;
			}
			system.UniqueId = id;
			Packages.Add(system);
			return system;
		}

		public virtual void RemovePackage(TSystem system) => Packages.Remove(system);

		protected abstract TSystem MakeSystem(Guid id);

		protected abstract Guid GetIdOfSystem(TSystem system);

		protected override void OnSave(SuperSaverBytesWithId s, SaveCriteria criteria)
		{
			for (int i = 0; i < Packages.Count; i++)
			{
				SuperSaverBytesWithId inner = new SuperSaverBytesWithId(true);
				inner.Set(1, GetIdOfSystem(Packages[i]).ToByteArray());
				SuperSaverBytesWithId data = new SuperSaverBytesWithId(true);
				Packages[i].Save(data, criteria);
				inner.Set(2, data.ToBytes());
				s.Set(PackageKey | (uint)i, inner.ToBytes());
			}
		}

		/// <summary>Replaces the packages with those saved; a package whose kind MakeSystem cannot build is skipped.</summary>
		public override bool Load(SuperSaverBytesWithId s, SaveCriteria criteria, Version version = null)
		{
			if (!base.Load(s, criteria, version))
			{
				return false;
			}
			List<TSystem> previous = Packages.ToList();
			Packages.Clear();
			for (uint i = 0; s.TryGet(PackageKey | i, out byte[] bytes); i++)
			{
				SuperSaverBytesWithId inner = SuperSaverBytesWithId.FromBytes(bytes);
				inner.TryGet(1, out byte[] guidBytes);
				inner.TryGet(2, out byte[] data);
				SuperSaverBytesWithId dataSaver = SuperSaverBytesWithId.FromBytes(data);
				dataSaver.TryGet(HeaderKey, out byte[] header);
				uint uniqueId = BitConverter.ToUInt32(header, 0);
				Guid guid = new Guid(guidBytes);
				// A package already here with the same id and kind is loaded in place (its change actions see the load); others are built anew.
				TSystem system = previous.FirstOrDefault(p => p.UniqueId == uniqueId && GetIdOfSystem(p) == guid) ?? MakeSystem(guid);
				if (system == null)
				{
					continue;
				}
				system.Load(dataSaver, criteria, version);
				system.UniqueId = uniqueId;
				Packages.Add(system);
			}
			return true;
		}
	}
}

namespace SeltaVel.Core.Serialisation.AsDouble
{
	/// <summary>Entries of bytes keyed by id, written to and read from a byte array.</summary>
	public class SuperSaverBytesWithId
	{
		private readonly SortedDictionary<ulong, byte[]> _entries = new SortedDictionary<ulong, byte[]>();

		public SuperSaverBytesWithId(bool forWriting)
		{
		}

		public void Set(ulong id, byte[] data) => _entries[id] = data;

		public bool TryGet(ulong id, out byte[] data) => _entries.TryGetValue(id, out data);

		public byte[] ToBytes()
		{
			using MemoryStream m = new MemoryStream();
			using (BinaryWriter w = new BinaryWriter(m))
			{
				w.Write(_entries.Count);
				foreach (KeyValuePair<ulong, byte[]> e in _entries)
				{
					w.Write(e.Key);
					w.Write(e.Value.Length);
					w.Write(e.Value);
				}
			}
			return m.ToArray();
		}

		public static SuperSaverBytesWithId FromBytes(byte[] bytes)
		{
			SuperSaverBytesWithId s = new SuperSaverBytesWithId(false);
			using BinaryReader r = new BinaryReader(new MemoryStream(bytes));
			int n = r.ReadInt32();
			for (int i = 0; i < n; i++)
			{
				ulong key = r.ReadUInt64();
				s._entries[key] = r.ReadBytes(r.ReadInt32());
			}
			return s;
		}

		/// <summary>Writes a block: the id in bytesPerEntry bytes, the length, then this saver's entries.</summary>
		public void Serialise(byte[] bytes, ref uint position, ulong id, byte bytesPerEntry)
		{
			for (int i = 0; i < bytesPerEntry; i++)
			{
				bytes[position++] = (byte)(id >> (8 * i));
			}
			byte[] body = ToBytes();
			BitConverter.GetBytes(body.Length).CopyTo(bytes, position);
			position += 4;
			body.CopyTo(bytes, position);
			position += (uint)body.Length;
		}

		/// <summary>Reads the block at position into this saver, replacing its entries, and returns the block's id.</summary>
		public ulong Deserialise(byte[] bytes, ref uint position, byte bytesPerEntry)
		{
			ulong id = 0;
			for (int i = 0; i < bytesPerEntry; i++)
			{
				id |= (ulong)bytes[position++] << (8 * i);
			}
			int length = BitConverter.ToInt32(bytes, (int)position);
			position += 4;
			byte[] body = new byte[length];
			Array.Copy(bytes, position, body, 0, length);
			position += (uint)length;
			SuperSaverBytesWithId read = FromBytes(body);
			_entries.Clear();
			foreach (KeyValuePair<ulong, byte[]> e in read._entries)
			{
				_entries[e.Key] = e.Value;
			}
			return id;
		}
	}

	/// <summary>A shared scratch buffer for building saved records.</summary>
	public static class ByteStore
	{
		public static byte[] MegaBytes { get; } = new byte[1 << 20];

		public static string TruncateAsBase64(uint length) => Convert.ToBase64String(MegaBytes, 0, (int)length);
	}
}

namespace SeltaVel.Core.JsonPlus
{
	using SeltaVel.Core.Serialisation.AsDouble;

	/// <summary>The game's save file: named entries of bytes, written to and read from a stream.</summary>
	public class MiscDataSerialisation
	{
		private readonly SortedDictionary<string, byte[]> _entries = new SortedDictionary<string, byte[]>();

		public bool GetByteSaver(string key, out SuperSaverBytesWithId saver)
		{
			saver = _entries.TryGetValue(key, out byte[] b) ? SuperSaverBytesWithId.FromBytes(b) : null;
			return saver != null;
		}

		public void DumpByteSaver(string key, SuperSaverBytesWithId saver) => _entries[key] = saver.ToBytes();

		public bool GetBytes(string key, ref byte[] bytes)
		{
			if (_entries.TryGetValue(key, out byte[] b))
			{
				bytes = b;
				return true;
			}
			return false;
		}

		public void DumpBytes(string key, string base64) => _entries[key] = Convert.FromBase64String(base64);

		public void WriteTo(Stream stream)
		{
			using BinaryWriter w = new BinaryWriter(stream, System.Text.Encoding.UTF8, true);
			w.Write(_entries.Count);
			foreach (KeyValuePair<string, byte[]> e in _entries)
			{
				w.Write(e.Key);
				w.Write(e.Value.Length);
				w.Write(e.Value);
			}
		}

		public static MiscDataSerialisation ReadFrom(Stream stream)
		{
			MiscDataSerialisation d = new MiscDataSerialisation();
			using BinaryReader r = new BinaryReader(stream, System.Text.Encoding.UTF8, true);
			int n = r.ReadInt32();
			for (int i = 0; i < n; i++)
			{
				string key = r.ReadString();
				d._entries[key] = r.ReadBytes(r.ReadInt32());
			}
			return d;
		}
	}
}
