// Stand-in for the game host's UI toolkit (not rebuilt): the controls. Each keeps the code's getters,
// setters and actions; Describe reads the label and value through them, Press and Set run the code's own action.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Localisation.Widgets;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Choices;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;
using SeltaVel.Ui.Consoles.Segments;
using SeltaVel.Ui.Elements;
using SeltaVel.Ui.Layouts.DropDowns;
using SeltaVel.Ui.Tips;
using UnityEngine;

namespace SeltaVel.Ui.Consoles.Getters
{
	public interface IValueSource<TValue>
	{
		TValue Get();
	}

	public interface IValueSource<TValue, TFocus>
	{
		TValue Get(TFocus focus);
	}

	/// <summary>Makes value sources from fixed values or getters.</summary>
	public static class M
	{
		private class Fixed<TValue, TFocus> : IValueSource<TValue, TFocus>, IValueSource<TValue>
		{
			private readonly TValue _value;
			public Fixed(TValue value) => _value = value;
			public TValue Get(TFocus focus) => _value;
			public TValue Get() => _value;
		}

		private class Getter<TValue, TFocus> : IValueSource<TValue, TFocus>
		{
			private readonly Func<TFocus, TValue> _getter;
			public Getter(Func<TFocus, TValue> getter) => _getter = getter;
			public TValue Get(TFocus focus) => _getter(focus);
		}

		private class Once<TValue, TFocus> : IValueSource<TValue, TFocus>
		{
			private readonly Func<TFocus, TValue> _getter;
			private bool _done;
			private TValue _value;
			public Once(Func<TFocus, TValue> getter) => _getter = getter;

			public TValue Get(TFocus focus)
			{
				if (!_done)
				{
					_value = _getter(focus);
					_done = true;
				}
				return _value;
			}
		}

		public static IValueSource<float, T> m<T>(float value) => new Fixed<float, T>(value);
		public static IValueSource<string, T> m<T>(string value) => new Fixed<string, T>(value);
		public static IValueSource<ToolTip, T> m<T>(ToolTip value) => new Fixed<ToolTip, T>(value);
		public static IValueSource<Color, T> m<T>(Color value) => new Fixed<Color, T>(value);
		public static IValueSource<float, T> m<T>(Func<T, float> getter) => new Getter<float, T>(getter);
		public static IValueSource<string, T> m<T>(Func<T, string> getter) => new Getter<string, T>(getter);
		public static IValueSource<bool, T> m<T>(Func<T, bool> getter) => new Getter<bool, T>(getter);
		public static IValueSource<ToolTip, T> m<T>(Func<T, ToolTip> getter) => new Getter<ToolTip, T>(getter);
		public static IValueSource<Color, T> m<T>(Func<T, Color> getter) => new Getter<Color, T>(getter);
		public static IValueSource<UiDef, T> m<T>(Func<T, UiDef> getter) => new Getter<UiDef, T>(getter);
		public static IValueSource<string> m(string value) => new Fixed<string, object>(value);
		public static IValueSource<ToolTip> m(ToolTip value) => new Fixed<ToolTip, object>(value);
		public static IValueSource<string, T> mEvalOnce<T>(Func<T, string> getter) => new Once<string, T>(getter);
		public static IValueSource<ToolTip, T> mEvalOnce<T>(Func<T, ToolTip> getter) => new Once<ToolTip, T>(getter);
	}
}

namespace SeltaVel.Ui.Consoles.Interpretters
{
	/// <summary>A control on a segment.</summary>
	public abstract class Interpretter
	{
		public ScreenSegmentAbstract Segment { get; internal set; }
		public string ToolTipCode { get; set; }
		public PixelSizing PrescribedHeight { get; set; }
		public PixelSizing PrescribedWidth { get; set; }

		/// <summary>Adds another control to the same segment, after this one.</summary>
		public TI AddInterpretter<TI>(TI interpretter) where TI : Interpretter => Segment.AddInterpretter(interpretter);

		/// <summary>The text a user reads on the control; controls are found by it.</summary>
		public abstract string Label { get; }

		public virtual string Describe() => Label;

		/// <summary>Presses the control; false when it does nothing on a press.</summary>
		public virtual bool Press() => false;

		/// <summary>Right-clicks the control; false when it does nothing on a right click.</summary>
		public virtual bool RightClick() => false;

		/// <summary>Sets the control's value from text; false when it takes no value.</summary>
		public virtual bool Set(string value) => false;

		protected static string Clean(string text) => (text ?? "").Replace("<<", "").Replace(">>", "").Replace("<color=green>", "").Replace("</color>", "").Replace("\n", " ").Replace("\t", " ").Trim();
	}
}

namespace SeltaVel.Ui.Consoles.Interpretters.Simple
{
	using SeltaVel.Ui.Consoles.Interpretters;

	public class Button : Interpretter
	{
		private readonly string _text;
		private readonly Action _onClick;

		private Button(string text, Action onClick)
		{
			_text = text;
			_onClick = onClick;
		}

		public static Button Quick(string text, ToolTip tip, Action onClick) => new Button(text, onClick);

		public override string Label => Clean(_text);
		public override string Describe() => "[" + Label + "]";

		public override bool Press()
		{
			_onClick();
			return true;
		}
	}

	public class Empty : Interpretter
	{
		public override string Label => "";
		public override string Describe() => "   ";
	}

	public class StringDisplay : Interpretter
	{
		private readonly IValueSource<string> _text;

		public StringDisplay(IValueSource<string> text, IValueSource<ToolTip> tip)
		{
			_text = text;
		}

		public static StringDisplay Quick(string text) => new StringDisplay(M.m(text), M.m(new ToolTip("")));

		public bool? WrapText { get; set; }
		public TextAnchor? Justify { get; set; }
		public override string Label => Clean(_text.Get());
	}

	/// <summary>A drop-down list: the selected item is shown; Set picks an item by its name (or the start of it) or its value.</summary>
	public class DropDown<TFocus, TItem> : Interpretter
	{
		private readonly TFocus _focus;
		private readonly DropDownMenuAlt<TItem> _menu;
		private readonly Func<TFocus, TItem, bool> _isSelected;
		private readonly Action<TFocus, TItem> _onSelect;

		public DropDown(TFocus focus, DropDownMenuAlt<TItem> menu, Func<TFocus, TItem, bool> isSelected, Action<TFocus, TItem> onSelect)
		{
			_focus = focus;
			_menu = menu;
			_isSelected = isSelected;
			_onSelect = onSelect;
		}

		public override string Label => Clean(_menu.Items.FirstOrDefault(i => _isSelected(_focus, i.ObjectForAction))?.Name ?? "");

		public override string Describe() => "<" + Label + "> of {" + string.Join(", ", _menu.Items.Select(i => Clean(i.Name))) + "}";

		public override bool Set(string value)
		{
			DropDownMenuAltItem<TItem> item = _menu.Items.FirstOrDefault(i => string.Equals(Clean(i.Name), value, StringComparison.OrdinalIgnoreCase) || string.Equals(i.ObjectForAction?.ToString(), value, StringComparison.OrdinalIgnoreCase))
				?? _menu.Items.FirstOrDefault(i => Clean(i.Name).StartsWith(value, StringComparison.OrdinalIgnoreCase));
			if (item == null)
			{
				return false;
			}
			_onSelect(_focus, item.ObjectForAction);
			return true;
		}
	}
}

namespace SeltaVel.Ui.Consoles.Interpretters.Subjective
{
	using SeltaVel.Ui.Consoles.Interpretters;

	public class SubjectiveDisplay<T> : Interpretter
	{
		private readonly T _focus;
		private readonly IValueSource<string, T> _text;

		public SubjectiveDisplay(T focus, IValueSource<string, T> text, IValueSource<ToolTip, T> tip)
		{
			_focus = focus;
			_text = text;
		}

		public static SubjectiveDisplay<T> Quick(T focus, IValueSource<string, T> text, string tip) => new SubjectiveDisplay<T>(focus, text, M.m<T>(new ToolTip(tip)));

		public bool? WrapText { get; set; }
		public TextAnchor? Justify { get; set; }
		public override string Label => Clean(_text.Get(_focus));
	}
}

namespace SeltaVel.Ui.Consoles.Interpretters.Subjective.Buttons
{
	using SeltaVel.Ui.Consoles.Interpretters;

	public class SubjectiveButton<T> : Interpretter
	{
		protected readonly T _focus;
		private readonly IValueSource<string, T> _label;
		private readonly Action<T> _onClick;

		public SubjectiveButton(T focus, IValueSource<string, T> label, IValueSource<ToolTip, T> tip, IValueSource<string, T> description, Action<T> onClick, params string[] keywords)
		{
			_focus = focus;
			_label = label;
			_onClick = onClick;
		}

		public static SubjectiveButton<T> Quick(T focus, string label, ToolTip tip, Action<T> onClick) => new SubjectiveButton<T>(focus, M.m<T>(label), M.m<T>(tip), null, onClick);

		public IValueSource<Color, T> TextColor { get; set; }
		public IValueSource<bool, T> FadeOut { get; set; }
		public Action<T> fnEffectRightClick { get; set; }

		public override string Label => Clean(_label.Get(_focus));

		public override string Describe() => "[" + Label + "]" + (FadeOut != null && FadeOut.Get(_focus) ? " (faded)" : "") + (TextColor != null ? " (" + TextColor.Get(_focus) + ")" : "");

		public override bool Press()
		{
			_onClick?.Invoke(_focus);
			return _onClick != null;
		}

		public override bool RightClick()
		{
			fnEffectRightClick?.Invoke(_focus);
			return fnEffectRightClick != null;
		}
	}
}

namespace SeltaVel.Ui.Consoles.Interpretters.Subjective.Buttons.Custom
{
	using SeltaVel.Ui.Consoles.Interpretters;
	using SeltaVel.Ui.Consoles.Interpretters.Subjective.Buttons;

	public class SubjectiveButtonSpecialDelete<T> : SubjectiveButton<T>
	{
		public SubjectiveButtonSpecialDelete(T focus, IValueSource<ToolTip, T> tip, IValueSource<string, T> label, Action<T> onClick, params string[] keywords)
			: base(focus, label, tip, null, onClick, keywords)
		{
		}

		public override string Label => "delete";
		public override string Describe() => "[x]";
	}

	public class SubjectiveButtonSpecialUiDefinition<T> : SubjectiveButton<T>
	{
		private readonly IValueSource<UiDef, T> _uiDefinition;

		public SubjectiveButtonSpecialUiDefinition(T focus, IValueSource<ToolTip, T> tip, IValueSource<string, T> label, Action<T> onClick, IValueSource<UiDef, T> uiDefinition, params string[] keywords)
			: base(focus, label, tip, null, onClick, keywords)
		{
			_uiDefinition = uiDefinition;
		}

		public IValueSource<bool, T> fnIsSelectedOverride { get; set; }

		public override string Label => "icon";
		public override string Describe() => "(icon " + _uiDefinition.Get(_focus).Guid.ToString().Substring(0, 8) + ")" + (fnIsSelectedOverride != null && fnIsSelectedOverride.Get(_focus) ? "*" : "");
	}
}

namespace SeltaVel.Ui.Consoles.Interpretters.Subjective.Choices
{
	using SeltaVel.Ui.Consoles.Interpretters;

	/// <summary>An on/off control; Press flips it.</summary>
	public class SubjectiveToggle<T> : Interpretter
	{
		private readonly T _focus;
		private readonly string _label;
		private readonly Func<T, bool> _get;
		private readonly Action<T, bool> _set;

		public SubjectiveToggle(T focus, string label, Func<T, bool> get, Action<T, bool> set)
		{
			_focus = focus;
			_label = label;
			_get = get;
			_set = set;
		}

		public override string Label => Clean(_label);
		public override string Describe() => "[" + (_get(_focus) ? "x" : " ") + "] " + Label;

		public override bool Press()
		{
			_set(_focus, !_get(_focus));
			return true;
		}

		public override bool Set(string value)
		{
			if (!bool.TryParse(value, out bool b))
			{
				b = value == "1" || value.Equals("on", StringComparison.OrdinalIgnoreCase);
			}
			_set(_focus, b);
			return true;
		}
	}
}

namespace SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers
{
	using SeltaVel.Ui.Consoles.Interpretters;

	/// <summary>A slider between min and max in steps; Set clamps the value to its range and hands it to the setter.</summary>
	public class SubjectiveFloatClampedWithBar<T> : Interpretter
	{
		protected readonly IValueSource<float, T> _min;
		protected readonly IValueSource<float, T> _max;
		protected readonly IValueSource<float, T> _value;
		protected readonly IValueSource<float, T> _step;
		protected readonly T _focus;
		protected readonly IValueSource<string, T> _label;
		protected readonly Action<T, float> _set;

		public SubjectiveFloatClampedWithBar(IValueSource<float, T> min, IValueSource<float, T> max, IValueSource<float, T> value, IValueSource<float, T> step, T focus, IValueSource<string, T> label, Action<T, float> set, Func<T, float, string> describeChange, IValueSource<ToolTip, T> tip, params string[] keywords)
		{
			_min = min;
			_max = max;
			_value = value;
			_step = step;
			_focus = focus;
			_label = label;
			_set = set;
		}

		public IValueSource<Color, T> TextColor { get; set; }
		public bool DisplayTextBox { get; set; } = true;

		public float Min => _min.Get(_focus);
		public float Max => _max.Get(_focus);
		public float Value => _value.Get(_focus);

		/// <summary>The label, with {0} filled by the value.</summary>
		public override string Label => Clean(string.Format(CultureInfo.InvariantCulture, _label.Get(_focus) ?? "", Value.ToString("0.##", CultureInfo.InvariantCulture)));

		public override string Describe() => Label + "  [" + Min.ToString("0.##", CultureInfo.InvariantCulture) + " .. " + Max.ToString("0.##", CultureInfo.InvariantCulture) + "] = " + Value.ToString("0.##", CultureInfo.InvariantCulture);

		public override bool Set(string value)
		{
			float f = float.Parse(value, CultureInfo.InvariantCulture);
			float step = _step.Get(_focus);
			if (step > 0f)
			{
				f = Min + (float)Math.Round((f - Min) / step) * step;
			}
			_set(_focus, Mathf.Clamp(f, Min, Max));
			return true;
		}
	}

	/// <summary>A slider drawn from a middle value.</summary>
	public class SubjectiveFloatClampedWithBarFromMiddle<T> : SubjectiveFloatClampedWithBar<T>
	{
		public SubjectiveFloatClampedWithBarFromMiddle(IValueSource<float, T> min, IValueSource<float, T> max, IValueSource<float, T> value, IValueSource<float, T> step, IValueSource<float, T> middle, T focus, IValueSource<string, T> label, Action<T, float> set, Func<T, float, string> describeChange, IValueSource<ToolTip, T> tip, params string[] keywords)
			: base(min, max, value, step, focus, label, set, describeChange, tip, keywords)
		{
		}

		public static SubjectiveFloatClampedWithBarFromMiddle<T> Quick(T focus, float min, float max, float step, float middle, IValueSource<float, T> value, string label, Action<T, float> set, ToolTip tip) =>
			new SubjectiveFloatClampedWithBarFromMiddle<T>(M.m<T>(min), M.m<T>(max), value, M.m<T>(step), M.m<T>(middle), focus, M.m<T>(label), set, null, M.m<T>(tip));
	}

	public class SubjectiveFloatClampedWithNub<T> : SubjectiveFloatClampedWithBar<T>
	{
		public SubjectiveFloatClampedWithNub(IValueSource<float, T> min, IValueSource<float, T> max, IValueSource<float, T> value, IValueSource<float, T> step, T focus, IValueSource<string, T> label, Action<T, float> set, Func<T, float, string> describeChange, IValueSource<ToolTip, T> tip, params string[] keywords)
			: base(min, max, value, step, focus, label, set, describeChange, tip, keywords)
		{
		}
	}

	/// <summary>Controls bound to a routine's saved variable by its property name; range and text come from the variable's attribute.</summary>
	public static class Quick
	{
		private static (Var<T> variable, string text, float min, float max, float step) Bind<TFocus, T>(TFocus focus, Func<TFocus, string> memberName)
		{
			string name = memberName(focus);
			PropertyInfo p = focus.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				?? throw new ArgumentException(focus.GetType().Name + " has no property " + name);
			Var<T> variable = (Var<T>)p.GetValue(focus);
			LocalSliderScrapedAttribute slider = p.GetCustomAttribute<LocalSliderScrapedAttribute>(true);
			if (slider != null)
			{
				return (variable, slider.Text, slider.Min, slider.Max, slider.Step);
			}
			LocalVariableScrapedAttribute v = p.GetCustomAttribute<LocalVariableScrapedAttribute>(true);
			string text = v?.Text ?? p.GetCustomAttribute<SeltaVel.Core.Widgets.VariableAttribute>(true)?.Name ?? name;
			VarFloatClamp clamp = variable as VarFloatClamp;
			return (variable, text, clamp?.Min ?? 0f, clamp?.Max ?? 100f, 1f);
		}

		private static string WithValue(string text) => text.Contains("{0}") ? text : text + ": {0}";

		public static SubjectiveFloatClampedWithBar<Var<float>> Slider<T>(this T focus, Func<T, string> memberName, Func<float, string> formatter = null)
		{
			var (variable, text, min, max, step) = Bind<T, float>(focus, memberName);
			return new SubjectiveFloatClampedWithBar<Var<float>>(M.m<Var<float>>(min), M.m<Var<float>>(max), M.m<Var<float>>(v => v.Us), M.m<Var<float>>(step), variable, M.m<Var<float>>(WithValue(text)), (v, f) => v.Us = f, null, M.m<Var<float>>(new ToolTip(text)));
		}

		public static SubjectiveFloatClampedWithNub<Var<float>> SliderNub<T>(T focus, Func<T, string> memberName, Func<float, string> formatter)
		{
			var (variable, text, min, max, step) = Bind<T, float>(focus, memberName);
			return new SubjectiveFloatClampedWithNub<Var<float>>(M.m<Var<float>>(min), M.m<Var<float>>(max), M.m<Var<float>>(v => v.Us), M.m<Var<float>>(step), variable, M.m<Var<float>>(WithValue(text)), (v, f) => v.Us = f, null, M.m<Var<float>>(new ToolTip(text)));
		}

		public static SubjectiveFloatClampedWithBarFromMiddle<Var<float>> SliderFromMiddle<T>(T focus, Func<T, string> memberName, Func<float, string> formatter = null)
		{
			var (variable, text, min, max, step) = Bind<T, float>(focus, memberName);
			return new SubjectiveFloatClampedWithBarFromMiddle<Var<float>>(M.m<Var<float>>(min), M.m<Var<float>>(max), M.m<Var<float>>(v => v.Us), M.m<Var<float>>(step), M.m<Var<float>>(0f), variable, M.m<Var<float>>(WithValue(text)), (v, f) => v.Us = f, null, M.m<Var<float>>(new ToolTip(text)));
		}

		public static SubjectiveToggle<Var<bool>> Toggle<T>(T focus, Func<T, string> memberName)
		{
			var (variable, text, _, _, _) = Bind<T, bool>(focus, memberName);
			return new SubjectiveToggle<Var<bool>>(variable, text, v => v.Us, (v, b) => v.Us = b);
		}
	}
}

namespace SeltaVel.Ui.Consoles.Interpretters.Subjective.Texts
{
	using SeltaVel.Ui.Consoles.Interpretters;

	/// <summary>A text field; Set passes the text through sanitise and validate, then to the setter.</summary>
	public class TextInput<T> : Interpretter
	{
		private readonly T _focus;
		private readonly IValueSource<string, T> _value;
		private readonly IValueSource<string, T> _label;
		private readonly Action<T, string> _set;
		private readonly Func<string, string> _sanitise;
		private readonly Func<T, string, string> _validate;

		public TextInput(T focus, IValueSource<string, T> value, IValueSource<string, T> label, IValueSource<ToolTip, T> tip, Action<T, string> set, Func<T, string, string> describeChange, Func<string, string> sanitise, Func<T, string, string> validate, params string[] keywords)
		{
			_focus = focus;
			_value = value;
			_label = label;
			_set = set;
			_sanitise = sanitise;
			_validate = validate;
		}

		public override string Label => Clean(_label.Get(_focus));
		public override string Describe() => Label + ": \"" + _value.Get(_focus) + "\"";

		public override bool Set(string value)
		{
			string s = _sanitise(value);
			if (_validate(_focus, s) != null)
			{
				return false;
			}
			_set(_focus, s);
			return true;
		}
	}
}
