// Stand-in for the game host's UI toolkit (not rebuilt): windows, screens and segments are plain objects
// that keep the code's getters, setters and actions; a window can be dumped as text and its controls pressed or set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SeltaVel.Core.Gifs.Reader;
using SeltaVel.Modding.Types;
using SeltaVel.Ui.Consoles.Interpretters;
using SeltaVel.Ui.Consoles.Segments;
using SeltaVel.Ui.Displayer;
using SeltaVel.Ui.Displayer.Types;
using SeltaVel.Ui.Tips;

namespace SeltaVel.Ui.Consoles
{
	public enum BackgroundType
	{
		Standard,
		None
	}

	public enum Dimension
	{
		X,
		Y,
		Width = X,
		Height = Y
	}

	public enum InsertPosition
	{
		OnCursor,
		PushAllDown,
		ZeroCursor,
		EndOfCurrentSegment,
		Belowtitle,
		Here,
		Pre,
		LastElement
	}

	public class PixelSizing
	{
		public PixelSizing(float size, Dimension dimension)
		{
		}
	}

	public class ScaledSizing
	{
		public ScaledSizing(float size, Dimension dimension)
		{
		}
	}

	public class ScaledRectangle
	{
		public ScaledRectangle(float x, float y, float width, float height)
		{
		}
	}

	public static class WindowSizing
	{
		public static ScaledRectangle GetLhs() => new ScaledRectangle(0f, 0f, 680f, 900f);
		public static ScaledRectangle GetCentralLarge() => new ScaledRectangle(300f, 100f, 800f, 800f);
	}

	/// <summary>A tab's name.</summary>
	public class Content
	{
		public Content(string text, IToolTip tip) : this(text, tip, "")
		{
		}

		public Content(string text, IToolTip tip, string code)
		{
			Text = text;
		}

		public string Text { get; }
	}

	public interface IConsoleWindowToGoverningUi
	{
	}

	public interface IConsoleUi
	{
		List<ConsoleWindow> Windows { get; }
		void DeactivateGui();
	}

	/// <summary>A UI of the game's: it builds its window when activated.</summary>
	public abstract class ConsoleUi<T> : GuiAbstractBase, IConsoleUi, IConsoleWindowToGoverningUi
	{
		protected T _focus;

		protected ConsoleUi()
		{
		}

		protected ConsoleUi(T focus)
		{
			_focus = focus;
		}

		public List<ConsoleWindow> Windows { get; } = new List<ConsoleWindow>();

		public override string Title => Windows.Count > 0 ? Windows[0].Title : GetType().Name;

		protected abstract ConsoleWindow BuildInterface(string suggestedName = "");

		protected ConsoleWindow NewWindow(int id = 0, string title = "", ScaledRectangle rectangle = null)
		{
			ConsoleWindow window = new ConsoleWindow(this, title);
			Windows.Add(window);
			return window;
		}

		public void ActivateGui(T focus, GuiActivateType type)
		{
			_focus = focus;
			ActivateGui(type);
		}

		protected override void OnActivateGui()
		{
			Windows.Clear();
			ConsoleWindow window = BuildInterface(GetType().Name);
			window.Screen?.EnsureBuilt();
		}

		public override void OnDeactivateGui()
		{
			base.OnDeactivateGui();
			foreach (ConsoleWindow w in Windows)
			{
				w.IsOpen = false;
			}
		}

		public override string Dump()
		{
			return string.Join("\n", Windows.Where(w => w.IsOpen).Select(w => w.Dump()));
		}

		public override IEnumerable<Interpretter> Controls() => Windows.Where(w => w.IsOpen).SelectMany(w => w.Controls());
	}

	public class ConsoleWindow
	{
		public ConsoleWindow(IConsoleWindowToGoverningUi governingUi, string title)
		{
			_governingUi = governingUi;
			Title = title;
			Screen = new ConsoleUiScreenPlain(this);
			AllScreens.Add(Screen);
		}

		public IConsoleWindowToGoverningUi _governingUi;
		public string Title { get; }
		public bool IsOpen { get; set; } = true;
		public bool DisplayTextPrompt { get; set; }
		public List<ConsoleUiScreen> AllScreens { get; } = new List<ConsoleUiScreen>();
		public ScaledSizing MinimumWindowWidth { get; set; }
		public ScaledSizing MinimumWindowHeight { get; set; }
		public BackgroundType BackgroundType { get; set; }

		private ConsoleUiScreen _screen;

		public ConsoleUiScreen Screen
		{
			get => _screen;
			set => _screen = value;
		}

		public void CloseWindow()
		{
			IsOpen = false;
			(_governingUi as GuiAbstractBase)?.DeactivateGui();
		}

		/// <summary>Shows the tabs, the first one selected.</summary>
		public void SetMultipleTabs(params ConsoleUiScreen[] tabs)
		{
			AllScreens.Clear();
			AllScreens.AddRange(tabs);
			Screen = tabs[0];
		}

		/// <summary>Switches to the tab and runs its OnSelectTab.</summary>
		public void SelectTab(ConsoleUiScreen tab)
		{
			Screen = tab;
			tab.EnsureBuilt();
			tab.OnSelectTab?.Invoke();
		}

		public void SetSizeAndPosition(ScaledRectangle rectangle)
		{
		}

		/// <summary>The window's close button, its tabs' names (pressing one selects it), then the current tab's controls.</summary>
		public IEnumerable<Interpretter> Controls()
		{
			Screen?.EnsureBuilt();
			IEnumerable<Interpretter> tabs = AllScreens.Count > 1 ? AllScreens.Select(s => new Tab(this, s)) : Enumerable.Empty<Interpretter>();
			return new Interpretter[] { new Close(this) }.Concat(tabs).Concat(Screen == null ? Enumerable.Empty<Interpretter>() : Screen.Controls());
		}

		private class Tab : Interpretter
		{
			private readonly ConsoleWindow _window;
			private readonly ConsoleUiScreen _tab;

			public Tab(ConsoleWindow window, ConsoleUiScreen tab)
			{
				_window = window;
				_tab = tab;
			}

			public override string Label => Clean(_tab.Name?.Text);
			public override bool Press() { _window.SelectTab(_tab); return true; }
		}

		private class Close : Interpretter
		{
			private readonly ConsoleWindow _window;

			public Close(ConsoleWindow window) => _window = window;

			public override string Label => "close " + _window.Title;
			public override bool Press() { _window.CloseWindow(); return true; }
		}

		public string Dump()
		{
			Screen?.EnsureBuilt();
			StringBuilder b = new StringBuilder();
			b.AppendLine("=== " + Title + " ===");
			if (AllScreens.Count > 1)
			{
				b.AppendLine("Tabs: " + string.Join(" | ", AllScreens.Select(s => s == Screen ? "[" + s.Name?.Text + "]" : s.Name?.Text)));
			}
			Screen?.Dump(b);
			return b.ToString().TrimEnd();
		}
	}

	/// <summary>One page of a window: its segments, built by Build.</summary>
	public abstract class ConsoleUiScreen
	{
		private bool _built;

		protected ConsoleUiScreen(ConsoleWindow window)
		{
			Window = window;
		}

		public ConsoleWindow Window { get; }
		public List<ScreenSegmentAbstract> Segments { get; } = new List<ScreenSegmentAbstract>();
		public abstract Content Name { get; }
		public virtual Action OnSelectTab => null;
		public abstract void Build();

		internal void EnsureBuilt()
		{
			if (!_built)
			{
				_built = true;
				Build();
			}
		}

		private TS Insert<TS>(TS segment, InsertPosition position) where TS : ScreenSegmentAbstract
		{
			if (position == InsertPosition.ZeroCursor || position == InsertPosition.PushAllDown)
			{
				Segments.Insert(0, segment);
			}
			else
			{
				Segments.Add(segment);
			}
			return segment;
		}

		public ScreenSegmentStandard CreateStandardSegment(InsertPosition position = default, bool flag = false) => Insert(new ScreenSegmentStandard(), position);

		public ScreenSegmentStandardHorizontal CreateStandardHorizontalSegment(InsertPosition position = default, bool flag = false) => Insert(new ScreenSegmentStandardHorizontal(), position);

		public ScreenSegmentTable CreateTableSegment(int columns, int rows, InsertPosition position = default, bool flag = false) => Insert(new ScreenSegmentTable(columns), position);

		public ScreenSegmentAbstract CreateHeader(string text, IToolTip tip, InsertPosition position = default, bool flag = false) => Insert(new ScreenSegmentHeader(text), position);

		public ScreenSegmentAbstract CreateSpace(int size = 0, InsertPosition position = default, bool flag = false) => Insert(new ScreenSegmentStandard(), position);

		public ScreenSegmentAbstract CreateIconSelectorTableSegment(int columns, int rows, IEnumerable<UiElementDefinition> elements, Func<UiElementDefinition, bool> filter, Func<UiElementDefinition, bool> isSelected, Action<UiElementDefinition> onSelect)
		{
			ScreenSegmentTable table = new ScreenSegmentTable(columns);
			foreach (UiElementDefinition e in elements.Where(filter))
			{
				table.AddInterpretter(new IconChoice(e, isSelected, onSelect));
			}
			return Insert(table, InsertPosition.OnCursor);
		}

		public TS AddSegment<TS>(TS segment, InsertPosition position = default) where TS : ScreenSegmentAbstract => Insert(segment, position);

		/// <summary>Clears the segments and builds them again.</summary>
		public void TriggerRebuild()
		{
			Segments.Clear();
			_built = true;
			Build();
		}

		public void TriggerScreenRebuild() => TriggerRebuild();

		public IEnumerable<Interpretter> Controls() => Segments.Where(s => s.Visible).SelectMany(s => s.Interpretters);

		internal void Dump(StringBuilder b)
		{
			foreach (ScreenSegmentAbstract s in Segments.Where(s => s.Visible))
			{
				s.Dump(b);
			}
		}

		private class IconChoice : Interpretter
		{
			private readonly UiElementDefinition _element;
			private readonly Func<UiElementDefinition, bool> _isSelected;
			private readonly Action<UiElementDefinition> _onSelect;

			public IconChoice(UiElementDefinition element, Func<UiElementDefinition, bool> isSelected, Action<UiElementDefinition> onSelect)
			{
				_element = element;
				_isSelected = isSelected;
				_onSelect = onSelect;
			}

			public override string Label => "icon " + _element.ComponentId.Name;
			public override string Describe() => "(icon) " + _element.ComponentId.Name + (_isSelected(_element) ? " [selected]" : "");
			public override bool Press() { _onSelect(_element); return true; }
		}
	}

	/// <summary>The screen a new window starts with; its segments are added by the UI that made it.</summary>
	public class ConsoleUiScreenPlain : ConsoleUiScreen
	{
		public ConsoleUiScreenPlain(ConsoleWindow window) : base(window)
		{
		}

		public override Content Name => new Content("Main", null);

		public override void Build()
		{
		}
	}

	/// <summary>A tab whose segments are about one focus object.</summary>
	public abstract class SuperScreen<T> : ConsoleUiScreen
	{
		protected T _focus;

		protected SuperScreen(ConsoleWindow window, T focus) : base(window)
		{
			_focus = focus;
		}
	}
}

namespace SeltaVel.Ui.Consoles.Segments
{
	/// <summary>A block of controls on a screen.</summary>
	public abstract class ScreenSegmentAbstract
	{
		private Func<bool> _condition;

		public List<Interpretter> Interpretters { get; } = new List<Interpretter>();
		public float SpaceAbove { get; set; }
		public bool Visible => _condition == null || _condition();

		public TI AddInterpretter<TI>(TI interpretter, InsertPosition position = default, bool flag = false) where TI : Interpretter
		{
			interpretter.Segment = this;
			if (position == InsertPosition.ZeroCursor || position == InsertPosition.PushAllDown)
			{
				Interpretters.Insert(0, interpretter);
			}
			else
			{
				Interpretters.Add(interpretter);
			}
			return interpretter;
		}

		public ScreenSegmentAbstract SetConditionalDisplay(Func<bool> condition)
		{
			_condition = condition;
			return this;
		}

		internal virtual void Dump(StringBuilder b)
		{
			foreach (Interpretter i in Interpretters)
			{
				b.AppendLine("  " + i.Describe());
			}
		}
	}

	public class ScreenSegmentStandard : ScreenSegmentAbstract
	{
		public bool SqueezeSides { get; set; }
		public SeltaVel.Ui.Consoles.Styles.ConsoleStyles.ConsoleStyle BackgroundStyleWhereApplicable { get; set; }
	}

	public class ScreenSegmentStandardHorizontal : ScreenSegmentAbstract
	{
		public bool SqueezeSides { get; set; }

		internal override void Dump(StringBuilder b)
		{
			b.AppendLine("  " + string.Join("  |  ", Interpretters.Select(i => i.Describe())));
		}
	}

	public class ScreenSegmentHeader : ScreenSegmentAbstract
	{
		public ScreenSegmentHeader(string text)
		{
			Text = text;
		}

		public string Text { get; }

		internal override void Dump(StringBuilder b)
		{
			b.AppendLine("-- " + Text + " --");
			base.Dump(b);
		}
	}

	public class ScreenSegmentTable : ScreenSegmentAbstract
	{
		public enum TableOrder
		{
			Row,
			Column,
			PushToHorizon,
			LeftTopRight
		}

		private readonly int _columns;

		public ScreenSegmentTable(int columns)
		{
			_columns = Math.Max(1, columns);
		}

		public bool SqueezeTable { get; set; }
		public TableOrder eTableOrder { get; set; }

		internal override void Dump(StringBuilder b)
		{
			for (int i = 0; i < Interpretters.Count; i += _columns)
			{
				b.AppendLine("  " + string.Join("  |  ", Interpretters.Skip(i).Take(_columns).Select(x => x.Describe())));
			}
		}
	}

	/// <summary>An animated help image; a blank placeholder.</summary>
	public class ScreenSegmentGif : ScreenSegmentAbstract
	{
		public ScreenSegmentGif(ConsoleUiScreen screen, GifReaderResources resources)
		{
			Resources = resources;
		}

		public GifReaderResources Resources { get; }

		internal override void Dump(StringBuilder b)
		{
			b.AppendLine("  (animation " + Resources.Path + ")");
		}
	}
}
