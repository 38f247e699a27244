// Stand-in for the game host: the attributes that name saved variables, and localised text.
using System;
using SeltaVel.Localisation.Runtime.FileManagers.Files;

namespace SeltaVel.Core.Widgets
{
	public enum SaveModifier
	{
		DontAutoSave,
		EmbeddedInStructures,
		SaveOnly
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class VariableAttribute : Attribute
	{
		public VariableAttribute(uint id) : this(id, "", "")
		{
		}

		public VariableAttribute(uint id, string name, string description)
		{
			Id = id;
			Name = name;
		}

		public uint Id { get; }
		public string Name { get; }
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
	public class VariableModifierAttribute : Attribute
	{
		public VariableModifierAttribute(SaveModifier modifier) : this(modifier, false, false)
		{
		}

		public VariableModifierAttribute(SaveModifier modifier, bool a, bool b)
		{
			Modifier = modifier;
		}

		public SaveModifier Modifier { get; }
	}
}

namespace SeltaVel.Localisation
{
	/// <summary>No translations are shipped: every file gives back the English text it is handed.</summary>
	public static class Loc
	{
		public static ILocFile GetFile(string name) => new EnglishLocFile(name);

		private class EnglishLocFile : ILocFile
		{
			public EnglishLocFile(string name)
			{
				Name = name;
			}

			public string Name { get; }

			public string Get(string key, string defaultText, bool isUiText = false) => defaultText;

			public string Format(string key, string defaultText, params object[] args) => string.Format(defaultText, args ?? new object[0]);
		}
	}
}

namespace SeltaVel.Localisation.Runtime.FileManagers.Files
{
	public interface ILocFile
	{
		string Get(string key, string defaultText, bool isUiText = false);
		string Format(string key, string defaultText, params object[] args);
	}
}

namespace SeltaVel.Localisation.Widgets
{
	/// <summary>Names a saved slider variable: its id, text, and range.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class LocalSliderScrapedAttribute : Attribute
	{
		public LocalSliderScrapedAttribute(uint id, string key, string text, string description, float min, float max, float step)
			: this(id, key, text, description, min, max, step, 0f)
		{
		}

		public LocalSliderScrapedAttribute(uint id, string key, string text, string description, float min, float max, float step, float defaultValue)
		{
			Id = id;
			Text = text;
			Min = min;
			Max = max;
			Step = step;
		}

		public uint Id { get; }
		public string Text { get; }
		public float Min { get; }
		public float Max { get; }
		public float Step { get; }
	}

	/// <summary>Names a saved variable: its id and text.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class LocalVariableScrapedAttribute : Attribute
	{
		public LocalVariableScrapedAttribute(uint id, string key, string text, string description, params object[] args)
		{
			Id = id;
			Text = text;
		}

		public uint Id { get; }
		public string Text { get; }
	}
}
