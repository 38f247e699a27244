/*
 * Restores a vehicle's AI state from a MiscDataSerialisation: first the shared common variables,
 * then one serialised routine per "MOD" key. Each routine is rebuilt from a registered plugin
 * class and placed in the manoeuvre, behaviour or additional store. Each routine entry holds two
 * blocks: a SaveStub header with id 0, then the routine's data under the id the stub names, in the
 * layout AiSave.SaveOne writes. Load drives the key loop, and LoadOne decodes one entry and hands
 * it to the routine loader that matches the stub's type. Entries whose block ids don't match, or
 * whose plugin class isn't registered, are dropped without a warning.
 */
using System;
using System.Linq;
using SeltaVel.Ai.Common;
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Additional;
using SeltaVel.Ai.Modules.Additional.Examples;
using SeltaVel.Ai.Modules.Behaviour;
using SeltaVel.Ai.Modules.Behaviour.Examples;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.Modules.Manoeuvre.Examples;
using SeltaVel.Core.Id;
using SeltaVel.Core.JsonPlus;
using SeltaVel.Core.Logger;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Serialisation.AsDouble;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Modding;
using SeltaVel.Modding.Helper;

namespace SeltaVel.Ai.Internal
{
    public static class AiLoad
    {
        internal static void Load(MiscDataSerialisation serialiser, ConfigurationManagerComponentLinker linker, string keyRoot, IRoutineSelector<IManoeuvre> ManoeuvreRoutines, IRoutineSelector<IBehaviour> behaviourRoutines, AiRoutineStoreMultiSelect<IAiVehicleAdditionalRoutine> additionalRoutines, AiVehicleManoeuvreCommonVariables common)
        {
            SuperSaverBytesWithId superSaver;
            // A missing "aicommon" entry leaves common untouched and logs nothing; the warning
            // below fires only when a present entry fails to load.
            if (serialiser.GetByteSaver(keyRoot + "aicommon", out superSaver))
            {
                if (!common.Load(superSaver, SaveCriteria.SAVE, null))
                {
                    AdvLogger.LogWarning("Did not manage to load the Common Variables (header not found).", LogOptions.WriteToLog);
                }
            }
            SuperSaverBytesWithId superSaver2;
            // A missing "aidata" entry only logs a warning; the routine loading below still runs.
            if (!serialiser.GetByteSaver(keyRoot + "aidata", out superSaver2))
            {
                AdvLogger.LogWarning("Did not manage to load the Data Variables (header not found).", LogOptions.WriteToLog);
            }
            // Keys run keyRoot+"MOD0", "MOD1" and so on, and the loop stops at the first index
            // GetBytes can't find, so the indices must be contiguous. AiSave numbers them with one
            // counter across all three routine kinds. For keyRoot "car" the post-increment makes
            // the first key "carMOD0".
            int index = 0;
            byte[] bytes = null;
            while (serialiser.GetBytes(string.Concat(new object[]
            {
                keyRoot,
                "MOD",
                index++
            }), ref bytes))
            {
                AiLoad.LoadOne(bytes, ManoeuvreRoutines, behaviourRoutines, additionalRoutines);
            }
        }

        public static void LoadOne(byte[] bytes, IRoutineSelector<IManoeuvre> manoeuvreRoutines, IRoutineSelector<IBehaviour> behaviourRoutines, AiRoutineStoreMultiSelect<IAiVehicleAdditionalRoutine> additionalRoutines)
        {
            SuperSaverBytesWithId superSaverBytesWithId = new SuperSaverBytesWithId(false);
            uint offset = 0U;
            // The first block must carry id 0, the stub header, or the entry is dropped; the same
            // offset then moves on to the data block.
            if (superSaverBytesWithId.Deserialise(bytes, ref offset, AiSave.BytesToLoadAndSaveWith) == 0UL)
            {
                SaveStub saveStub = new SaveStub(0);
                saveStub.Load(superSaverBytesWithId, SaveCriteria.SAVE, new Version(0, 0));
                // The second block's id must equal the stub's DataKey, which AiSave writes as 1.
                // That block is read through the same saver object the routine loaders receive.
                if ((int)superSaverBytesWithId.Deserialise(bytes, ref offset, AiSave.BytesToLoadAndSaveWith) == saveStub.DataKey.Us)
                {
                    if (saveStub.Type.Us == AiRoutineType.Behaviour)
                    {
                        AiLoad.LoadTheBehaviourRoutine(saveStub, superSaverBytesWithId, behaviourRoutines);
                    }
                    else
                    {
                        if (saveStub.Type.Us == AiRoutineType.Manoeuvre)
                        {
                            AiLoad.LoadTheManoeuvreRoutine(saveStub, superSaverBytesWithId, manoeuvreRoutines);
                        }
                        else
                        {
                            if (saveStub.Type.Us == AiRoutineType.Additional)
                            {
                                AiLoad.LoadTheAdditionalRoutine(saveStub, superSaverBytesWithId, additionalRoutines);
                            }
                            else
                            {
                                // A None type is the only case here that logs anything; other
                                // unmatched values fall through silently.
                                if (saveStub.Type.Us == AiRoutineType.None)
                                {
                                    AdvLogger.LogWarning("No AI routine type set", LogOptions.WriteToLog);
                                }
                            }
                        }
                    }
                }
            }
        }

        private static void LoadTheManoeuvreRoutine(SaveStub stub, SuperSaverBytesWithId ss, IRoutineSelector<IManoeuvre> manoeuvreRoutines)
        {
            // The stub's CodeGuid picks the plugin class by Identifier; if no registered class
            // matches, the saved routine is dropped.
            AiManoeuvre aiManoeuvre = PluginLoader.Instance.Classes.AiManoeuvres.FirstOrDefault((AiManoeuvre t) => t.Identifier == stub.CodeGuid.Us);
            if (aiManoeuvre != null)
            {
                IManoeuvre manoeuvre = Helper.ConstructModClass<IManoeuvre, ManoeuvreDefault>(aiManoeuvre.TheType.Name);
                // LoadAll runs before AddThisRoutine, so OurId is read after the saved data is
                // applied. With AiRoutineStoreWithSelector behind the interface, a duplicate OurId
                // makes Dictionary.Add throw.
                Help.LoadAll(ss, manoeuvre, SaveCriteria.SAVE, new Version(0, 0));
                manoeuvreRoutines.AddThisRoutine(manoeuvre.OurId, manoeuvre);
                // Only routines saved as selected are selected again; the others leave the current
                // selection as it is.
                if (stub.Selected.Us)
                {
                    manoeuvreRoutines.SelectThis(manoeuvre.OurId);
                }
            }
        }

        private static void LoadTheBehaviourRoutine(SaveStub stub, SuperSaverBytesWithId ss, IRoutineSelector<IBehaviour> behaviourRoutines)
        {
            AiBehaviour aiBehaviour = PluginLoader.Instance.Classes.AiBehaviours.FirstOrDefault((AiBehaviour t) => t.Identifier == stub.CodeGuid.Us);
            if (aiBehaviour != null)
            {
                IBehaviour behaviour = Helper.ConstructModClass<IBehaviour, BehaviourDefault>(aiBehaviour.TheType.Name);
                Help.LoadAll(ss, behaviour, SaveCriteria.SAVE, null);
                behaviourRoutines.AddThisRoutine(behaviour.OurId, behaviour);
                if (stub.Selected.Us)
                {
                    behaviourRoutines.SelectThis(behaviour.OurId);
                }
            }
        }

        private static void LoadTheAdditionalRoutine(SaveStub stub, SuperSaverBytesWithId ss, AiRoutineStoreMultiSelect<IAiVehicleAdditionalRoutine> additionalRoutines)
        {
            AiAdditional aiAdditional = PluginLoader.Instance.Classes.AiAdditionals.FirstOrDefault((AiAdditional t) => t.Identifier == stub.CodeGuid.Us);
            if (aiAdditional != null)
            {
                IAiVehicleAdditionalRoutine aiVehicleAdditionalRoutine = Helper.ConstructModClass<IAiVehicleAdditionalRoutine, AiVehicleAdditionalRoutineDefault>(aiAdditional.TheType.Name);
                Help.LoadAll(ss, aiVehicleAdditionalRoutine, SaveCriteria.SAVE, null);
                // Additional routines keep their on/off state in the stub's Selected flag. Setting
                // Enabled after LoadAll makes the stub's value the one that stays.
                aiVehicleAdditionalRoutine.Enabled.Us = stub.Selected.Us;
                additionalRoutines.AddThisRoutine(aiVehicleAdditionalRoutine.OurId, aiVehicleAdditionalRoutine);
            }
        }
    }
}
