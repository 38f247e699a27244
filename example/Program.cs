// The start: a short console program doing what the game does with the AI module, and printing what came back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SeltaVel.Ai;
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.Uis;
using SeltaVel.Core.Drawing;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Timing;
using SeltaVel.Game;
using SeltaVel.Modding;
using SeltaVel.Pathfinding.Agents;
using SeltaVel.Ui.Consoles.Interpretters;
using SeltaVel.Ui.Displayer;
using UnityEngine;

/// <summary>
/// Each verb builds its own world, vehicle and AI, then runs fixed steps or performs one action;
/// Main returns 0 when a verb finishes and 1 when no verb is given or the verb is unknown.
/// </summary>
public static class Program
{
	/// <summary>
	/// Seconds per simulated step, used for the game clock, the AI time step and the movement of
	/// both vehicle and target, so all three advance together; the default 300 steps cover 30 s of
	/// game time.
	/// </summary>
	private const float Dt = 0.1f;

	public static int Main(string[] args)
	{
		// The invariant culture is set for new threads and this one, so float.Parse of values such
		// as turnrate=1.5 and every printed number use a dot whatever the machine's locale.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// Arguments without '=' are positional words (verb, routine names, step count); those with
		// '=' become options.
		List<string> words = args.Where(a => !a.Contains('=')).ToList();
		// Each option is split at its first '=' only and keyed by its lower-cased name, and a
		// repeated name keeps its last value: adjust=Above ADJUST=OnLand gives adjust mapped to
		// OnLand; values keep their case.
		Dictionary<string, string> options = args.Where(a => a.Contains('=')).Select(a => a.Split('=', 2)).GroupBy(a => a[0].ToLowerInvariant()).ToDictionary(g => g.Key, g => g.Last()[1]);
		if (words.Count == 0)
		{
			Console.WriteLine("verbs: list | patrol <manoeuvre> [steps] | fleet <manoeuvre> [steps] | fight <behaviour> <manoeuvre> [steps] | extra <additional> [steps] | modes <behaviour> <manoeuvre> | save <file> <routine>... | load <file> | ui [control | control=value]...   options: adjust=Unset|Above|OnWater|OnLand paths=on turnrate=<degrees per second> message=<MessageType>:<value>");
			return 1;
		}
		switch (words[0].ToLowerInvariant())
		{
			case "list":
				List();
				return 0;
			case "patrol":
			case "fleet":
				// Main checks only that a verb exists, so a verb without its routine name throws
				// ArgumentOutOfRangeException from words[1].
				return Follow(words[0].ToLowerInvariant() == "fleet", words[1], Steps(words, 2, 300), options);
			case "fight":
				return Fight(words[1], words[2], Steps(words, 3, 300), options);
			case "extra":
				return Extra(words[1], Steps(words, 2, 100), options);
			case "modes":
				return Modes(words[1], words[2], options);
			case "save":
				return Save(words[1], words.Skip(2).ToList());
			case "load":
				return Load(words[1]);
			case "ui":
				// The ui verb takes the raw arguments after the verb instead of the split words,
				// because its label=value actions contain '=' and would otherwise have been taken
				// as options.
				return Ui(args.Skip(1).ToList());
		}
		Console.WriteLine("unknown verb " + words[0]);
		return 1;
	}

	/// <summary>
	/// Optional step count at position index: absent gives fallback, so "patrol X" runs 300 steps,
	/// while a word that is not an integer throws FormatException from int.Parse.
	/// </summary>
	private static int Steps(List<string> words, int index, int fallback) => words.Count > index ? int.Parse(words[index]) : fallback;

	private static void List()
	{
		PluginLoader.Instance.Classes.AiBehaviours.ForEach(d => Console.WriteLine("behaviour:  " + d.Name));
		PluginLoader.Instance.Classes.AiManoeuvres.ForEach(d => Console.WriteLine("manoeuvre:  " + d.Name));
		PluginLoader.Instance.Classes.AiAdditionals.ForEach(d => Console.WriteLine("additional: " + d.Name));
	}

	/// <summary>
	/// Case-insensitive lookup where the first match wins; with no match it throws
	/// ArgumentException listing every available name, which Main does not catch.
	/// </summary>
	private static T Find<T>(List<T> definitions, string name) where T : AiBaseAttribute =>
		definitions.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase))
		?? throw new ArgumentException("no routine called " + name + "; try: " + string.Join(", ", definitions.Select(d => d.Name)));

	/// <summary>
	/// Searches behaviours, then manoeuvres, then additionals, so a name shared by two kinds
	/// resolves to the earlier kind; only the additionals search throws, and its message lists only
	/// additional names.
	/// </summary>
	private static AiBaseAttribute FindAny(string name) =>
		(AiBaseAttribute)PluginLoader.Instance.Classes.AiBehaviours.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase))
		?? (AiBaseAttribute)PluginLoader.Instance.Classes.AiManoeuvres.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase))
		?? Find(PluginLoader.Instance.Classes.AiAdditionals, name);

	/// <summary>A world, a vehicle of the kind the adjustment suits, an enemy, and the AI the game builds for the vehicle.</summary>
	private static (World world, Vehicle vehicle, AiMaster ai) Build(VehicleKind kind, Dictionary<string, string> options)
	{
		World world = new World().Install();
		// Start points: air 50 m up at z -600, ship at sea level at z 200, land at z 520, whose
		// height is replaced from the terrain just below.
		Vector3 start = kind == VehicleKind.Air ? new Vector3(0f, 50f, -600f) : kind == VehicleKind.Ship ? new Vector3(0f, 0f, 200f) : new Vector3(0f, 0f, 520f);
		Vehicle vehicle = new Vehicle(world, kind, start);
		if (options.TryGetValue("turnrate", out string turnRate))
		{
			vehicle.TurnRate = float.Parse(turnRate);
		}
		if (kind == VehicleKind.Land)
		{
			// Only land vehicles take their height from the terrain; air and ship keep the fixed y
			// of start.
			vehicle.Position = new Vector3(start.x, world.TerrainHeight(start), start.z);
		}
		// The enemy is offset from the vehicle by (150, 0, 100) for land, otherwise by (300, 0,
		// 500) with an extra 50 m of height for air, and it is given a velocity of 5 m/s along -x.
		Target target = new Target(vehicle.Position + (kind == VehicleKind.Land ? new Vector3(150f, 0f, 100f) : new Vector3(300f, kind == VehicleKind.Air ? 50f : 0f, 500f)), new Vector3(-5f, 0f, 0f)) { Observer = vehicle };
		vehicle.Target = target;
		AiMaster ai = new AiMaster(vehicle, target, new NavAgent("vehicle"));
		// The game asks whether the vehicle has lost control; the first question turns measuring on.
		ai.Common.Compliance.OutOfControl(out _);
		if (options.TryGetValue("adjust", out string adjust))
		{
			// The value is parsed case-insensitively into AltRefType; a name outside that enum
			// throws from Enum.Parse.
			ai.Adjustments.AltReferenceType.Us = (AltRefType)Enum.Parse(typeof(AltRefType), adjust, true);
		}
		// Only the exact lowercase value "on" matches. Run later checks this counter to decide
		// whether to count the shapes drawn.
		if (options.TryGetValue("paths", out string paths) && paths == "on")
		{
			ai.ViewPathsCounter = float.MaxValue;
		}
		return (world, vehicle, ai);
	}

	/// <summary>
	/// adjust=OnLand gives Land; adjust=OnWater, or the manoeuvre "Ship or tank" with no adjust
	/// option, gives Ship; anything else gives Air, including "Ship or tank" with adjust=Above.
	/// </summary>
	private static VehicleKind KindFor(string manoeuvre, Dictionary<string, string> options)
	{
		options.TryGetValue("adjust", out string adjust);
		if (string.Equals(adjust, "OnLand", StringComparison.OrdinalIgnoreCase))
		{
			return VehicleKind.Land;
		}
		if (string.Equals(adjust, "OnWater", StringComparison.OrdinalIgnoreCase) || (manoeuvre.Equals("Ship or tank", StringComparison.OrdinalIgnoreCase) && adjust == null))
		{
			return VehicleKind.Ship;
		}
		return VehicleKind.Air;
	}

	private static List<Vector3> WaypointsFor(VehicleKind kind, World world)
	{
		switch (kind)
		{
			case VehicleKind.Ship:
				// Beyond the island, then on its shore (moved out to deep enough water).
				return new List<Vector3> { new Vector3(0f, 0f, 1000f), new Vector3(150f, 0f, 650f) };
			case VehicleKind.Land:
				// Across the island, then out at sea beyond it (moved onto land: it stops at the shore).
				return new List<Vector3> { new Vector3(0f, 0f, 700f), new Vector3(600f, 0f, 600f) }.Select(p => new Vector3(p.x, world.TerrainHeight(p), p.z)).ToList();
			// Air flies three points at 100, 90 and 80 m, each lower than the last.
			default:
				return new List<Vector3> { new Vector3(0f, 100f, -300f), new Vector3(300f, 90f, -100f), new Vector3(300f, 80f, -500f) };
		}
	}

	/// <summary>One fixed update as the game runs it: the clock, the AI, the queued main-thread work, then physics.</summary>
	private static void Step(AiMaster ai, Vehicle vehicle)
	{
		GameTimer.Instance.Advance(Dt);
		ai.RunFixedUpdate(new TimeStep(Dt));
		GameEvents.Callbacks.RunQueued();
		// Only the target moves here; each caller moves the vehicle itself with vehicle.Step after
		// reporting.
		vehicle.Target?.Step(Dt);
	}

	/// <summary>
	/// Joins the messenger text of every routine and then the adjustments' text, drops empty ones
	/// and flattens newlines, so "a", "" and "b\nc" give "a / b c".
	/// </summary>
	private static string Messages(AiMaster ai) =>
		string.Join(" / ", ai.Pack.Packages.Select(p => p.Messenger.ToString()).Concat(new[] { ai.Adjustments.Messenger.ToString() }).Where(m => m.Length > 0)).Replace("\n", " ");

	private static void Report(int step, AiMaster ai, Vehicle vehicle, string extra = "")
	{
		// OutOfControl is asked on every report, and the seconds are appended only when it returns
		// true.
		Console.WriteLine($"step {step,4}  pos {vehicle.Position}  heading {vehicle.Rotation.eulerAngles.y:0}  speed {vehicle.Velocity.magnitude:0.0}{extra}{(ai.Common.Compliance.OutOfControl(out float lost) ? $"  out of control for {lost:0}s" : "")}");
		Console.WriteLine($"           requests: {vehicle.DescribeRequests()}");
		string messages = Messages(ai);
		if (messages.Length > 0)
		{
			Console.WriteLine($"           messages: {messages}");
		}
	}

	private static void Run(AiMaster ai, Vehicle vehicle, World world, int steps, Dictionary<string, string> options, Func<string> extra = null)
	{
		// Reports about 15 times plus the last step: 300 steps report every 20th step, and fewer
		// than 30 steps report every step.
		int every = Math.Max(1, steps / 15);
		// Running minimum and maximum of the terrain height under the vehicle; with zero steps
		// they keep float.MaxValue and MinValue.
		float lowest = float.MaxValue, highest = float.MinValue;
		for (int i = 1; i <= steps; i++)
		{
			Step(ai, vehicle);
			// After the first step, whose default adjustments would overwrite the altitude limits.
			if (i == 1 && options.TryGetValue("message", out string message))
			{
				// message=Type:value splits at ':', parsing the type case-insensitively into
				// MessageType and the value as a float; without a ':' the read of parts[1] throws.
				string[] parts = message.Split(':');
				ai.Pack.ExternalMessage((MessageType)Enum.Parse(typeof(MessageType), parts[0], true), float.Parse(parts[1]));
			}
			lowest = Math.Min(lowest, world.TerrainHeight(vehicle.Position));
			highest = Math.Max(highest, world.TerrainHeight(vehicle.Position));
			if (i % every == 0 || i == steps)
			{
				Report(i, ai, vehicle, (extra?.Invoke() ?? "") + $"  terrain below {world.TerrainHeight(vehicle.Position):0}");
			}
			// The vehicle moves after the report, so each report shows the position the AI worked
			// from in that step.
			vehicle.Step(Dt);
		}
		Console.WriteLine($"adjustment {ai.Adjustments.AltReferenceType.Us}; terrain under the vehicle: lowest {lowest:0.0}m, highest {highest:0.0}m");
		if (ai.ViewPathsCounter > 0f)
		{
			// Reached only when the counter is still above zero after the run; each shape kind is
			// counted separately in the current drawer.
			VectorLineDrawer drawn = VectorLines.i.Current;
			Console.WriteLine($"drawn: {drawn.Count("line")} lines, {drawn.Count("arrow")} arrows, {drawn.Count("stick")} altitude sticks, {drawn.Count("circle")} circles, {drawn.Count("arrowhead")} arrow heads");
		}
	}

	private static int Follow(bool fleet, string manoeuvreName, int steps, Dictionary<string, string> options)
	{
		AiManoeuvre definition = Find(PluginLoader.Instance.Classes.AiManoeuvres, manoeuvreName);
		VehicleKind kind = KindFor(definition.Name, options);
		var (world, vehicle, ai) = Build(kind, options);
		ai.UiOnly.AddManoeuvre(definition);
		vehicle.Waypoints.Points.AddRange(WaypointsFor(kind, world));
		// OrdersFor is set to match the mode chosen just below: Fleet for a fleet move, Manual for
		// a patrol.
		vehicle.Waypoints.OrdersFor = fleet ? MovementType.Fleet : MovementType.Manual;
		if (fleet)
		{
			ai.SetFleetMove();
		}
		else
		{
			ai.SetPatrol();
		}
		Console.WriteLine($"{(fleet ? "fleet move" : "patrol")} with {definition.Name} ({kind} vehicle, adjustment {ai.Adjustments.AltReferenceType.Us}); waypoints {string.Join(" ", vehicle.Waypoints.Points)}");
		// Each report adds the 1-based number of the current waypoint and the distance to it.
		Run(ai, vehicle, world, steps, options, () => $"  waypoint {vehicle.Waypoints.Current + 1} at {Vector3.Distance(vehicle.Position, vehicle.Waypoints.Points[vehicle.Waypoints.Current]):0}m");
		return 0;
	}

	/// <summary>An AI with the named manoeuvre and behaviour, on a vehicle of the kind the manoeuvre suits, with its waypoints.</summary>
	private static (World world, Vehicle vehicle, AiMaster ai, ManoeuvreAbstract manoeuvre, IAiBase behaviour) Armed(string behaviourName, string manoeuvreName, Dictionary<string, string> options)
	{
		AiManoeuvre manoeuvre = Find(PluginLoader.Instance.Classes.AiManoeuvres, manoeuvreName);
		VehicleKind kind = KindFor(manoeuvre.Name, options);
		var (world, vehicle, ai) = Build(kind, options);
		// The result is cast so Fight can read the last steer point; a routine of another type
		// throws InvalidCastException.
		ManoeuvreAbstract steering = (ManoeuvreAbstract)ai.UiOnly.AddManoeuvre(manoeuvre);
		IAiBase behaviour = ai.UiOnly.AddBehaviour(Find(PluginLoader.Instance.Classes.AiBehaviours, behaviourName));
		vehicle.Waypoints.Points.AddRange(WaypointsFor(kind, world));
		return (world, vehicle, ai, steering, behaviour);
	}

	private static int Fight(string behaviourName, string manoeuvreName, int steps, Dictionary<string, string> options)
	{
		var (world, vehicle, ai, steering, _) = Armed(behaviourName, manoeuvreName, options);
		ai.SetAutomatic();
		Console.WriteLine($"fight with {behaviourName} and {manoeuvreName} ({vehicle.Kind} vehicle); target at {vehicle.Target.Position} moving {vehicle.Target.Velocity}");
		// Each report adds the target's position and range and the manoeuvre's last steer point
		// with its final yaw; before any steer point exists these print empty, and "reverse"
		// appears only when Reverse is true.
		Run(ai, vehicle, world, steps, options, () => $"  target {vehicle.Target.Position} range {Vector3.Distance(vehicle.Position, vehicle.Target.Position):0}m  goal {steering.LastSteerPoint?.GamePos} facing {steering.LastSteerPoint?.RotationToEndOn.eulerAngles.y:0}{(steering.LastSteerPoint?.Reverse == true ? " reverse" : "")}");
		return 0;
	}

	private static int Extra(string additionalName, int steps, Dictionary<string, string> options)
	{
		AiAdditional definition = Find(PluginLoader.Instance.Classes.AiAdditionals, additionalName);
		var (world, vehicle, ai) = Build(VehicleKind.Air, options);
		vehicle.Position = new Vector3(0f, 5f, -600f);
		// Unity's Euler x of -30 raises the nose, as the printed description says.
		vehicle.Rotation = Quaternion.Euler(-30f, 0f, 10f);
		vehicle.BalloonsToDeploy = 4;
		// A null result prints as "(no slot free)".
		IAiBase routine = ai.UiOnly.AddAdditional(definition);
		Console.WriteLine($"{definition.Name} added: {routine?.OurId.Name ?? "(no slot free)"}; vehicle 5m above the water, pitched 30° nose up, rolled 10°, 4 balloons, wind {world.WindDirection}");
		// Runs steps + 20 steps: the routine is disabled at the start of step steps + 1, which
		// leaves 20 steps after it.
		for (int i = 1; i <= steps + 20; i++)
		{
			// Only a routine implementing IAiVehicleAdditionalRoutine is disabled; for any other
			// result, null included, the loop simply runs on.
			if (i == steps + 1 && routine is SeltaVel.Ai.Modules.Additional.IAiVehicleAdditionalRoutine additional)
			{
				additional.Enabled.Us = false;
				Console.WriteLine("routine disabled");
			}
			Step(ai, vehicle);
			// With 100 steps the reports fall at 1, every tenth step through 120, and 101.
			if (i % Math.Max(1, steps / 10) == 0 || i == 1 || i == steps + 1 || i == steps + 20)
			{
				Report(i, ai, vehicle, "  calls since last report: " + string.Join(", ", vehicle.Calls));
				vehicle.Calls.Clear();
			}
			vehicle.Step(Dt);
		}
		return 0;
	}

	/// <summary>
	/// All modes are applied in turn to one AI without rebuilding, so each mode starts from the
	/// state left by the ones before it; every mode gets ten steps and a report of the last.
	/// </summary>
	private static int Modes(string behaviourName, string manoeuvreName, Dictionary<string, string> options)
	{
		var (_, vehicle, ai, _, added) = Armed(behaviourName, manoeuvreName, options);
		// This additional routine gives the reports calls to list under each mode; if the name is
		// missing, Find throws.
		ai.UiOnly.AddAdditional(Find(PluginLoader.Instance.Classes.AiAdditionals, "Thruster balancing"));
		var modes = new (string name, Action set)[]
		{
			("SetAutomatic", ai.SetAutomatic),
			("SetPatrol", () => { vehicle.Waypoints.OrdersFor = MovementType.Manual; ai.SetPatrol(); }),
			("SetFleetMove", () => { vehicle.Waypoints.OrdersFor = MovementType.Fleet; ai.SetFleetMove(); }),
			("SetOn", ai.SetOn),
			("SetOff", ai.SetOff),
			("EnableBehaviour", () => ai.EnableBehaviour(added.UniqueId)),
			("player override", () => { ai.SetAutomatic(); vehicle.PlayerOverriding = true; })
		};
		foreach (var (name, set) in modes)
		{
			set();
			// A null selection prints as "none".
			ai.Pack.GetSelectedBehaviour(out var selected);
			Console.WriteLine($"{name}: movement {ai.MovementType}, firing {ai.FiringType}, behaviour {(selected == null ? "none" : selected.OurId.Name)}, set requests: {string.Join(", ", vehicle.SetRequests)}");
			// Cleared after the mode line, so the report at step 10 lists only the calls made
			// under this mode.
			vehicle.Calls.Clear();
			for (int i = 1; i <= 10; i++)
			{
				Step(ai, vehicle);
				if (i == 10)
				{
					Report(i, ai, vehicle, "  additional routine calls: " + string.Join(", ", vehicle.Calls));
				}
				vehicle.Step(Dt);
			}
		}
		return 0;
	}

	/// <summary>
	/// Adds the named routines, renames each "My &lt;name&gt;", sets 120 as the wander distance of
	/// manoeuvres and sets non-default values on a few shared settings; Load prints the same
	/// fields, so the two outputs can be compared.
	/// </summary>
	private static int Save(string file, List<string> routineNames)
	{
		var (_, vehicle, ai) = Build(VehicleKind.Air, new Dictionary<string, string>());
		foreach (string name in routineNames)
		{
			AiBaseAttribute definition = FindAny(name);
			// The definition's runtime type picks the add method, and anything that is neither a
			// behaviour nor a manoeuvre is cast to AiAdditional.
			IAiBase added = definition is AiBehaviour b ? ai.UiOnly.AddBehaviour(b) : definition is AiManoeuvre m ? (IAiBase)ai.UiOnly.AddManoeuvre(m) : ai.UiOnly.AddAdditional((AiAdditional)definition);
			added.OurId.Name = "My " + definition.Name;
			if (added is ManoeuvreAbstract manoeuvre)
			{
				manoeuvre.WanderDistance.Us = 120f;
			}
		}
		ai.Pack.EnsureSomethingSelected();
		ai.Common.YawControl.Kp.Us = 0.3f;
		ai.Adjustments.MaximumAltitude.Us = 750f;
		ai.Adjustments.AltReferenceType.Us = AltRefType.Above;
		ai.MovementType = MovementType.Fleet;
		SeltaVel.Core.JsonPlus.MiscDataSerialisation data = new SeltaVel.Core.JsonPlus.MiscDataSerialisation();
		// Every value is stored under keys prefixed "vehicle0_", the prefix Load reads with.
		ai.Save(data, "vehicle0_");
		// File.Create replaces an existing file.
		using (FileStream f = File.Create(file))
		{
			data.WriteTo(f);
		}
		Console.WriteLine("saved to " + file + ":");
		Print(ai);
		return 0;
	}

	private static int Load(string file)
	{
		SeltaVel.Core.JsonPlus.MiscDataSerialisation data;
		using (FileStream f = File.OpenRead(file))
		{
			data = SeltaVel.Core.JsonPlus.MiscDataSerialisation.ReadFrom(f);
		}
		var (_, vehicle, ai) = Build(VehicleKind.Air, new Dictionary<string, string>());
		// The file is read fully and closed first; the data then loads into a freshly built air
		// AI, with a new, empty linker.
		ai.LoadPublicAfterBlocks(data, new SeltaVel.Core.Id.ConfigurationManagerComponentLinker(), "vehicle0_");
		Console.WriteLine("loaded from " + file + ":");
		Print(ai);
		return 0;
	}

	private static void Print(AiMaster ai)
	{
		Console.WriteLine($"movement {ai.MovementType}, firing {ai.FiringType}, selected manoeuvre id {ai.Pack.SelectedManoeuvreId.Us}, selected behaviour id {ai.Pack.SelectedBehaviourId.Us}, slots used {ai.Pack.RoutineAvailability.Used}");
		foreach (AiBaseAbstract p in ai.Pack.Packages)
		{
			// Manoeuvres also show their wander distance, the value Save sets to 120.
			Console.WriteLine($"  {p.RoutineType} \"{p.OurId.Name}\" id {p.UniqueId} kind {p.CodeGuid} icon {p.IconGuid.Us}{(p is ManoeuvreAbstract m ? $", wander distance {m.WanderDistance.Us}" : "")}");
		}
		Console.WriteLine($"  yaw controller gain {ai.Common.YawControl.Kp.Us}, adjustment {ai.Adjustments.AltReferenceType.Us}, maximum altitude {ai.Adjustments.MaximumAltitude.Us}");
	}

	/// <summary>
	/// Opens the Vehicle AI window on a ship's AI with a behaviour, a manoeuvre and an additional routine and prints the open
	/// windows; each action presses ("label", "right:label" for a right click, "label#2" for the second such) or sets
	/// ("label=value") a control in whichever open window shows it; then prints the open windows again.
	/// </summary>
	private static int Ui(List<string> actions)
	{
		var (_, _, ai) = Build(VehicleKind.Ship, new Dictionary<string, string>());
		// The vehicle's four AI cards give four routine slots.
		ai.Pack.RoutineAvailability.Available = 4;
		ai.UiOnly.AddBehaviour(Find(PluginLoader.Instance.Classes.AiBehaviours, "Naval"));
		ai.UiOnly.AddManoeuvre(Find(PluginLoader.Instance.Classes.AiManoeuvres, "Ship or tank"));
		ai.UiOnly.AddAdditional(Find(PluginLoader.Instance.Classes.AiAdditionals, "Sailing"));
		ai.Pack.EnsureSomethingSelected();
		new VehicleAiUi(ai).ActivateGui(GuiActivateType.Run);
		Console.WriteLine(GuiDisplayer.GetSingleton().Dump());
		foreach (string action in actions)
		{
			// The split is at the first '=' only, so a value may contain '='; the six characters
			// of "right:" are stripped before the lookup.
			string[] parts = action.Split('=', 2);
			bool right = parts[0].StartsWith("right:", StringComparison.OrdinalIgnoreCase);
			Interpretter control = GuiDisplayer.GetSingleton().Find(right ? parts[0].Substring(6) : parts[0]);
			// When a value is given, Set is used even with "right:"; a false result from Set,
			// RightClick or Press prints "nothing happens on" before the control's description.
			bool done = control != null && (parts.Length == 2 ? control.Set(parts[1]) : right ? control.RightClick() : control.Press());
			Console.WriteLine($"\n> {action}: " + (control == null ? "no such control in the open windows" : (done ? "" : "nothing happens on ") + control.Describe()));
		}
		Console.WriteLine("\n" + GuiDisplayer.GetSingleton().Dump());
		return 0;
	}
}
