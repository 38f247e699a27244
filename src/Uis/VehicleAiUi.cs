/*
 * Top-level window for customising a vehicle's AI, built with behaviour, adjustment, manoeuvre and
 * additional tabs. It keeps at most one popped-up editor: each PopThisUp call closes the previous
 * one before possibly opening another, and deactivating this window also closes it.
 */
using SeltaVel.Ai.Modules;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Displayer;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using SeltaVel.Localisation.Runtime.FileManagers.Files;

namespace SeltaVel.Ai.Uis
{
	public class VehicleAiUi : ConsoleUi<IAi>
	{
		public static ILocFile _locFile = Localisation.Loc.GetFile("AI_UIs_VehicleAiUi");

		private readonly string _name;

		/// <summary>
		/// The editor currently opened over this window, or null.
		/// </summary>
		public IConsoleUi _poppedUp;

		public VehicleAiUi(IAi focus, string name = null) : base(focus)
		{
			_name = name;
		}

		protected override ConsoleWindow BuildInterface(string suggestedName = "")
		{
			// A name given at construction overrides the localised default title.
			ConsoleWindow consoleWindow = NewWindow(0, _name ?? _locFile.Get("WindowTitle", "Vehicle AI Customisation"), WindowSizing.GetLhs());
			consoleWindow.DisplayTextPrompt = false;
			consoleWindow.SetMultipleTabs(new BehaviourTab(consoleWindow, _focus), new AdjustmentTab(consoleWindow, _focus.Adjustments), new ManoeuvreTab(consoleWindow, _focus), new AdditionalTab(consoleWindow, _focus));
			return consoleWindow;
		}

		public void PopThisUp(IAiBase baseAi)
		{
			// The previous editor is always closed first, so passing null just closes it.
			_poppedUp?.DeactivateGui();
			_poppedUp = null;
			if (baseAi != null)
			{
				_poppedUp = baseAi.LaunchUi(GuiActivateType.OverTop);
				if (_poppedUp != null)
				{
					// A launched editor gets a fixed scaled rectangle, then all open UIs are
					// spread across the screen.
					_poppedUp.Windows[0].SetSizeAndPosition(new ScaledRectangle(690f, 800f, 590f, 800f));
					GuiDisplayer.GetSingleton().EvenOutUisAcrossTheScreen();
				}
			}
		}

		public override void OnDeactivateGui()
		{
			base.OnDeactivateGui();
			// Closes any popped-up editor so it does not outlive this window.
			_poppedUp?.DeactivateGui();
		}
	}
}
