// Stand-in for the game host's UI toolkit (not rebuilt): the list of open UIs, tool tips, drop-down menus, styles and the controller editor's tabs.
using System;
using System.Collections.Generic;
using System.Linq;
using SeltaVel.Core.Control;
using SeltaVel.Core.Timing;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Interpretters;
using SeltaVel.Ui.Tips;
using UnityEngine;

namespace SeltaVel.Ui.Displayer
{
	public enum GuiActivateType
	{
		Run,
		Add,
		MakeSwitchable,
		OverTop,
		FullscreenOverlay
	}

	/// <summary>The open UIs, in the order they were opened.</summary>
	public class GuiDisplayer
	{
		private static readonly GuiDisplayer _singleton = new GuiDisplayer();

		public static GuiDisplayer GetSingleton() => _singleton;

		public List<SeltaVel.Ui.Displayer.Types.GuiAbstractBase> Active { get; } = new List<SeltaVel.Ui.Displayer.Types.GuiAbstractBase>();

		public void EvenOutUisAcrossTheScreen()
		{
		}

		/// <summary>Every open window as text.</summary>
		public string Dump() => string.Join("\n\n", Active.Select(a => a.Dump()));

		/// <summary>The controls of every open window, the most recently opened window first.</summary>
		public IEnumerable<Interpretter> Controls() => Active.AsEnumerable().Reverse().ToList().SelectMany(a => a.Controls().ToList());

		/// <summary>
		/// The control a user means by a label or tool tip code (a tab by its name, a window's close button by "close " and its title):
		/// the first whose label equals it, else starts with it, else contains it, ignoring case; "label#2" takes the second.
		/// </summary>
		public Interpretter Find(string label)
		{
			int hash = label.LastIndexOf('#');
			int nth = 1;
			if (hash > 0 && int.TryParse(label.Substring(hash + 1), out nth))
			{
				label = label.Substring(0, hash);
			}
			else
			{
				nth = 1;
			}
			List<Interpretter> all = Controls().ToList();
			foreach (Func<string, bool> test in new Func<string, bool>[] { l => l.Equals(label, StringComparison.OrdinalIgnoreCase), l => l.StartsWith(label, StringComparison.OrdinalIgnoreCase), l => l.IndexOf(label, StringComparison.OrdinalIgnoreCase) >= 0 })
			{
				List<Interpretter> found = all.Where(i => test(i.Label) || (i.ToolTipCode != null && test(i.ToolTipCode))).ToList();
				if (found.Count >= nth)
				{
					return found[nth - 1];
				}
			}
			return null;
		}
	}
}

namespace SeltaVel.Ui.Displayer.Types
{
	public abstract class GuiAbstractBase
	{
		public GuiSettingsHolder GuiSettings { get; } = new GuiSettingsHolder();

		public bool IsActive { get; private set; }

		public virtual string Title => GetType().Name;

		public void ActivateGui(SeltaVel.Ui.Displayer.GuiActivateType type)
		{
			SetGuiSettings();
			IsActive = true;
			GuiDisplayer.GetSingleton().Active.Remove(this);
			GuiDisplayer.GetSingleton().Active.Add(this);
			OnActivateGui();
		}

		public void DeactivateGui()
		{
			if (!IsActive)
			{
				return;
			}
			IsActive = false;
			GuiDisplayer.GetSingleton().Active.Remove(this);
			OnDeactivateGui();
		}

		protected virtual void OnActivateGui()
		{
		}

		public virtual void SetGuiSettings()
		{
		}

		public virtual void OnDeactivateGui()
		{
		}

		public virtual void UpdateWhenActive(ITimeStep dt)
		{
		}

		public virtual void FixedUpdateWhenActive(ITimeStep dt)
		{
		}

		public virtual string Dump() => Title;

		public virtual IEnumerable<Interpretter> Controls() => Enumerable.Empty<Interpretter>();

		public class GuiSettingsHolder
		{
			public bool QGui { get; set; }
		}
	}
}

namespace SeltaVel.Ui.Tips
{
	public interface IToolTip
	{
		string Text { get; }
	}

	public class ToolTip : IToolTip
	{
		public ToolTip(string text) : this(text, 300f)
		{
		}

		public ToolTip(string text, float width)
		{
			Text = text;
		}

		public string Text { get; }
	}
}

namespace SeltaVel.Ui.Elements
{
	/// <summary>An icon to draw on a button.</summary>
	public class UiDef
	{
		public UiDef(string name, Guid guid)
		{
			Name = name;
			Guid = guid;
		}

		public string Name { get; }
		public Guid Guid { get; }
	}
}

namespace SeltaVel.Ui.Layouts.DropDowns
{
	public class DropDownMenuAlt<T>
	{
		public DropDownMenuAlt(TextAnchor alignment)
		{
		}

		public List<DropDownMenuAltItem<T>> Items { get; } = new List<DropDownMenuAltItem<T>>();

		public void SetItems(params DropDownMenuAltItem<T>[] items)
		{
			Items.Clear();
			Items.AddRange(items);
		}
	}

	public class DropDownMenuAltItem<T>
	{
		public string Name { get; set; }
		public string ToolTip { get; set; }
		public T ObjectForAction { get; set; }
	}
}

namespace SeltaVel.Ui.Consoles.Styles
{
	public class ConsoleStyles
	{
		public static ConsoleStyles Instance { get; } = new ConsoleStyles();

		public int HudKeyDimension => 32;
		public float HeightOfCommonStyles => 28f;
		public StyleSet Styles { get; } = new StyleSet();

		public class StyleSet
		{
			public SegmentStyles Segments { get; } = new SegmentStyles();
		}

		public class SegmentStyles
		{
			public StyleEntry OptionalSegmentDarkBackground { get; } = new StyleEntry("dark");
		}

		public class StyleEntry
		{
			public StyleEntry(string name)
			{
				Style = new ConsoleStyle(name);
			}

			public ConsoleStyle Style { get; }
		}

		public class ConsoleStyle
		{
			public ConsoleStyle(string name)
			{
				Name = name;
			}

			public string Name { get; }
		}
	}
}

namespace SeltaVel.Ui.Examples.Pids
{
	using SeltaVel.Core.Serialisation.Parameters.Prototypes;
	using SeltaVel.Ui.Consoles.Interpretters.Simple;
	using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;
	using SeltaVel.Ui.Consoles.Getters;

	/// <summary>The controller editor's main tab: its gains, and a graph of its response (drawn as text: the last outputs).</summary>
	public class PidGraphTab : ConsoleUiScreen
	{
		private readonly VariableControllerMaster _focus;
		private readonly List<float> _samples = new List<float>();

		public PidGraphTab(ConsoleWindow window, VariableControllerMaster focus) : base(window)
		{
			_focus = focus;
		}

		public override Content Name => new Content("Graph", new ToolTip("The controller's gains and response"));

		public override void Build()
		{
			ScreenSegmentAbstractExtensions.AddGain(CreateStandardSegment(), _focus.Kp, "Proportional gain: {0}", 0f, 1f, 0.005f);
			ScreenSegmentAbstractExtensions.AddGain(CreateStandardSegment(), _focus.IntegralTime, "Integral time: {0}s", 0f, 20f, 0.05f);
			ScreenSegmentAbstractExtensions.AddGain(CreateStandardSegment(), _focus.DerivativeTime, "Derivative time: {0}s", 0f, 5f, 0.01f);
			CreateStandardSegment().AddInterpretter(new SeltaVel.Ui.Consoles.Interpretters.Subjective.SubjectiveDisplay<PidGraphTab>(this, M.m<PidGraphTab>(t => "Type " + t._focus.Type + ". Test set point " + t._focus.MinimumOfFakeSetPoint + " to " + t._focus.MaximumOfFakeSetPoint + " in steps of " + t._focus.IncrementOfFakeSetPoint + ". Response: " + string.Join(" ", t._samples.Select(s => s.ToString("0.00")))), M.m<PidGraphTab>(new ToolTip(""))));
		}

		public void UpdateWhenActive(ITimeStep dt, bool active)
		{
		}

		/// <summary>Steps a test plant towards the fake set point's maximum and records the controller's output.</summary>
		public void FixedUpdateWhenActive(ITimeStep dt)
		{
			_samples.Add(_focus.NewMeasurement(_focus.MaximumOfFakeSetPoint, _samples.Count == 0 ? _focus.MinimumOfFakeSetPoint : _samples.Sum() * _focus.IncrementOfFakeSetPoint, GameTimer.Instance.TimeCache));
			if (_samples.Count > 10)
			{
				_samples.RemoveAt(0);
			}
		}
	}

	public class PidInfoTab : ConsoleUiScreen
	{
		public PidInfoTab(ConsoleWindow window) : base(window)
		{
		}

		public override Content Name => new Content("Info", new ToolTip("How the controller works"));

		public override void Build()
		{
			CreateStandardSegment().AddInterpretter(StringDisplay.Quick("Output = gain x (error + integral of error / integral time + derivative time x rate of change of error), clamped to -1..1."));
		}
	}

	internal static class ScreenSegmentAbstractExtensions
	{
		public static void AddGain(SeltaVel.Ui.Consoles.Segments.ScreenSegmentAbstract s, Var<float> gain, string label, float min, float max, float step)
		{
			s.AddInterpretter(new SubjectiveFloatClampedWithBar<Var<float>>(M.m<Var<float>>(min), M.m<Var<float>>(max), M.m<Var<float>>(v => v.Us), M.m<Var<float>>(step), gain, M.m<Var<float>>(label), (v, f) => v.Us = f, null, M.m<Var<float>>(new ToolTip(label))));
		}
	}
}
