/*
 * Forms the base for manoeuvre routines. It holds the shared saved settings, such as wander
 * distance, order completion distance, pitch limits and banking-turn limits, along with default
 * texts saying which control modules go unused. Callers steer through GoHere, which records a
 * compliance measurement, prints it in debug builds, stores the point as LastSteerPoint and only
 * then hands it to the derived class's SteerHere. Derived classes supply the actual steering and
 * the reaction to disabled movement, and may override the usage texts and the compliance check.
 */
namespace SeltaVel.Ai.Modules.Manoeuvre
{
    using Core.Help;
    using Core.Serialisation.Parameters.Prototypes;
    using Core.Widgets;
    using Localisation;
    using Localisation.Runtime.FileManagers.Files;
    using Localisation.Widgets;

    public abstract class ManoeuvreAbstract : AiBaseAbstract, IManoeuvre
    {
        /// <summary>
        /// Set by the static constructor, which runs before any instance is made, so the usage-text
        /// initializers below always find it loaded.
        /// </summary>
        public static ILocFile _locFile;

        static ManoeuvreAbstract()
        {
            _locFile = Loc.GetFile("AI_Modules_Manoeuvre_ManoeuvreAbstract");
        }

        [VariableModifier(SaveModifier.SaveOnly, true, true)]
        [LocalVariableScraped(1532U, "###AI_Modules_Manoeuvre_ManoeuvreAbstract.Attribute_UseVelocity", "Use velocity instead of forward", "Should we manoeuvre based on the velocity of the platform instead of the forward vector? This can often help to stop a plane falling into the water.", new object[0])]
        public Var<bool> IsUsingVelocityInsteadOfForward { get; set; } = new Var<bool>(true);

        [LocalSliderScraped(1533U, "###AI_Modules_Manoeuvre_ManoeuvreAbstract.Attribute_WanderDistance", "Wander distance {0}m", "When idling around a placeholder waypoint, how far should we wander from it before we turn around to aim at it again? It is useful to set this high for planes so they don't endlessly spiral.", 0f, 500f, 1f)]
        public VarFloatClamp WanderDistance { get; set; } = new VarFloatClamp(0f, 0f, 500f);

        /// <summary>
        /// The VarFloatClamp arguments 15, 10 and 500 line up with the slider's default of 15 and
        /// its range of 10 to 500.
        /// </summary>
        [LocalSliderScraped(1534u, "###AI_Modules_Manoeuvre_ManoeuvreAbstract.Attribute_OrderCompleteDistance", "Order complete distance {0}m", "The distance between us and our waypoint before we consider it reached, and move on to the next one", 10f, 500f, 5f, 15f)]
        public VarFloatClamp OrderReachedThreshold { get; set; } = new VarFloatClamp(15f, 10f, 500f);

        [LocalSliderScraped(2645U, "###AI_Modules_Manoeuvre_ManoeuvreAbstract.Attribute_MaxPitch", "<<Max pitch for altitude control>>: {0}°", "How much pitch can be used to control altitude", 0f, 75f, 0.1f, 15f)]
        public VarFloatClamp PitchForAltitude { get; set; } = new VarFloatClamp(0f, 0f, 75f);

        [LocalVariableScraped(2651U, "###AI_Modules_Manoeuvre_ManoeuvreAbstract.Attribute_PitchType", "Pitch type", "", new object[0])]
        public Var<PitchType> PitchTypeToUse { get; set; } = new Var<PitchType>(PitchType.ToTargetPoint);

        [LocalSliderScraped(2646U, "###AI_Modules_Manoeuvre_ManoeuvreAbstract.Attribute_BankingTurnsAboveAngle", "<<Banking turns above angle>>: {0}°", "Use banking turns when the turn is sharper than this angle", 0f, 180f, 0.1f, 30f)]
        public VarFloatClamp BankingTurnAbove { get; set; } = new VarFloatClamp(30f, 0f, 180f);

        [LocalSliderScraped(2647u, "###AI_Modules_Manoeuvre_ManoeuvreAbstract.Attribute_MaximumRoll", "<<Maximum roll for banking turns>>: {0}°", "The maximum roll to use when doing banking turns", 0f, 90f, 0.1f, 30f)]
        public VarFloatClamp BankingTurnRoll { get; set; } = new VarFloatClamp(0f, 0f, 90f);

        [LocalSliderScraped(2648U, "###AI_Modules_Manoeuvre_ManoeuvreAbstract.Attribute_Forward/BackwardsMovement", "<<Max pitch for forward/backwards movement>>: +/-{0}°", "Maximum pitch magnitude to help in forward/backwards movement. When moving backwards the opposite pitch will be used.", 0f, 45f, 0.1f, 15f)]
        public VarFloatClamp PitchForForward { get; set; } = new VarFloatClamp(0f, 0f, 45f);

        [LocalSliderScraped(2649U, "###AI_Modules_Manoeuvre_ManoeuvreAbstract.Attribute_Left/RightMovement", "<<Roll for left/right movement>>: +/-{0}°", "Maximum roll magnitude to help in side movement", 0f, 45f, 0.1f, 15f)]
        public VarFloatClamp RollForStrafe { get; set; } = new VarFloatClamp(0f, 0f, 45f);

        [LocalSliderScraped(2650U, "###AI_Modules_Manoeuvre_ManoeuvreAbstract.Attribute_BankingTurnGradualRollIncrease", "<<Banking turn gradual roll increase over>>: {0}°", "Banking turn roll angle goes from 0° at the minimum angle to max at minimum+this angle", 0f, 180f, 0.1f, 30f)]
        public VarFloatClamp BankingTurnRollRange { get; set; } = new VarFloatClamp(30f, 0f, 180f);

        [LocalVariableScraped(2652u, "###AI_Modules_Manoeuvre_ManoeuvreAbstract.Attribute_IgnorePitchLock", "Ignore pitch demand from behaviour", "Some behaviours try to force us to pitch at a certain angle. Toggle this to ignore those commands. This can be useful for helicopters that need to pitch in order to move.", new object[0])]
        public Var<bool> IgnorePitchLock { get; set; } = new Var<bool>(false);

        protected abstract void SteerHere(SteerPoint point);
        public abstract void OnMovementDisabled();

        public SteerPoint LastSteerPoint { get; private set; }

        /// <summary>
        /// Sealed, so every derived routine reports itself as a manoeuvre routine.
        /// </summary>
        public sealed override AiRoutineType RoutineType => AiRoutineType.Manoeuvre;

        /// <summary>
        /// These are getter-only auto-properties with initializers, so each text is fetched once
        /// per instance at construction, unlike the expression-bodied texts of DefaultPidUsage;
        /// derived classes can override them to describe their own use of each axis.
        /// </summary>
        public virtual string RollUsage { get; } = _locFile.Get("String_RollControlModuleNotUsed", "Roll control module not used");

        public virtual string PitchUsage { get; } = _locFile.Get("String_PitchControlModuleNotUsed", "Pitch control module not used");

        public virtual string YawUsage { get; } = _locFile.Get("String_YawControlModuleNotUsed","Yaw control module not used");

        public virtual string ForwardUsage { get; } = _locFile.Get("String_Forward/BackControlModuleNotUsed", "Forward/Back control module not used");

        public virtual string StrafeUsage { get; } = _locFile.Get("String_StrafeControlModuleNotUsed","Strafe control module not used");

        public virtual string HoverUsage { get; } = _locFile.Get("String_HoverControlModuleNotUsed","Hover control module not used");

        /// <summary>
        /// Returning true does not skip the measurement; GoHere then records it with an implied
        /// travel distance of 0 instead of the point's own.
        /// </summary>
        public virtual bool DisableComplianceCheck(SteerPoint p)
        {
            return false;
        }

        /// <summary>
        /// Entry point for steering; SteerHere is protected and abstract, so outside callers reach
        /// it only through here, after the compliance step.
        /// </summary>
        public void GoHere(SteerPoint point)
        {
            if (!DisableComplianceCheck(point))
            {
                // Passes our velocity, our forward vector, the offset from our position to the
                // point's GamePos, the implied travel distance, the current wander distance and
                // the external-forces flag.
                Common.Compliance.NewMeasurement(point.OurVelocity, point.OurForward, point.GamePos - point.OurPos, point.ActualImpliedTravelDistance, WanderDistance.Us, C.AreExternalForcesActingOnUs);
            }
            else
            {
                Common.Compliance.NewMeasurement(point.OurVelocity, point.OurForward, point.GamePos - point.OurPos, 0f, WanderDistance.Us, C.AreExternalForcesActingOnUs);
            }

            if (Aux.IsDebugBuild())
            {
                // Writes the compliance printout only in debug builds, once per GoHere call.
                Messenger.Write(Common.Compliance.PrintStuff());
            }

            // Set before SteerHere runs, so inside SteerHere and anything it calls, LastSteerPoint
            // already equals the current point.
            LastSteerPoint = point;
            SteerHere(point);
        }
    }
}
