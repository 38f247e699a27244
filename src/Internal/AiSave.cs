/*
 * Writes a vehicle's AI state for AiLoad to read back: the common variables under
 * keyRoot+"aicommon" and also under "aidata", then one entry per routine under keyRoot+"MOD"+n.
 * One counter numbers manoeuvres, behaviours and additional routines in that order with no gaps,
 * since AiLoad stops at the first missing index. For example, two manoeuvres, one behaviour and
 * one additional routine give MOD0, MOD1, MOD2 and MOD3. BytesToLoadAndSaveWith is passed to
 * Serialise here and to Deserialise in AiLoad.
 */
using SeltaVel.Ai.Common;
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Additional;
using SeltaVel.Ai.Modules.Behaviour;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Core.JsonPlus;
using SeltaVel.Core.Serialisation.AsDouble;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;

namespace SeltaVel.Ai.Internal
{
    public static class AiSave
    {
        /// <summary>
        /// Public static and read by both save and load, so a change here affects both from then
        /// on.
        /// </summary>
        public static byte BytesToLoadAndSaveWith = 1;

        public static void Save(MiscDataSerialisation serialiser, string keyRoot, AiVehicleManoeuvreCommonVariables common, IRoutineSelector<IManoeuvre> ManoeuvreRoutines, IRoutineSelector<IBehaviour> behaviourRouines, AiRoutineStoreMultiSelect<IAiVehicleAdditionalRoutine> additionalRoutines)
        {
            SuperSaverBytesWithId superSaverBytesWithId = new SuperSaverBytesWithId(true);
            common.Save(superSaverBytesWithId, SaveCriteria.SAVE);
            serialiser.DumpByteSaver(keyRoot + "aicommon", superSaverBytesWithId);
            serialiser.DumpByteSaver(keyRoot + "aidata", superSaverBytesWithId);
            int index = 0;
            foreach (System.Collections.Generic.KeyValuePair<SeltaVel.Core.Id.ComponentId, IManoeuvre> entry in ManoeuvreRoutines.All())
            {
                AiSave.SaveOne(serialiser, keyRoot + "MOD" + index++, entry.Value, ManoeuvreRoutines.IsSelected(entry.Key), AiRoutineType.Manoeuvre);
            }
            foreach (System.Collections.Generic.KeyValuePair<SeltaVel.Core.Id.ComponentId, IBehaviour> entry in behaviourRouines.All())
            {
                AiSave.SaveOne(serialiser, keyRoot + "MOD" + index++, entry.Value, behaviourRouines.IsSelected(entry.Key), AiRoutineType.Behaviour);
            }
            foreach (System.Collections.Generic.KeyValuePair<SeltaVel.Core.Id.ComponentId, IAiVehicleAdditionalRoutine> entry in additionalRoutines.All())
            {
                // Additional routines pass their Enabled state as the stub's selected flag, which
                // AiLoad copies back into Enabled.
                AiSave.SaveOne(serialiser, keyRoot + "MOD" + index++, entry.Value, entry.Value.Enabled, AiRoutineType.Additional);
            }
        }

        /// <summary>
        /// Writes a stub block with id 0, followed by the routine's data block with id 1. Both go
        /// into the shared ByteStore.MegaBytes buffer, and byteCount keeps track of how many bytes have
        /// been used.
        /// </summary>
        public static void SaveOne(MiscDataSerialisation serialiser, string keyRoot, IAiBase toSave, bool enabled, AiRoutineType type)
        {
            SuperSaverBytesWithId superSaverBytesWithId = new SuperSaverBytesWithId(true);
            // DataKey 1 must match the 1UL id given to the data block below, because LoadOne
            // compares the two before loading.
            SaveStub saveStub = new SaveStub(toSave.CodeGuid, 1, enabled, type);
            saveStub.Save(superSaverBytesWithId, SaveCriteria.SAVE);
            // Starting at 0 means each call writes over the shared buffer from its start.
            uint byteCount = 0U;
            superSaverBytesWithId.Serialise(ByteStore.MegaBytes, ref byteCount, 0UL, AiSave.BytesToLoadAndSaveWith);
            SuperSaverBytesWithId s = new SuperSaverBytesWithId(true);
            Help.SaveAll(s, toSave, SaveCriteria.SAVE);
            // Continues from the byteCount left by the stub block, so the data block follows it
            // directly, which is the order LoadOne reads them in.
            s.Serialise(ByteStore.MegaBytes, ref byteCount, 1UL, AiSave.BytesToLoadAndSaveWith);
            // Only the first byteCount bytes of the shared buffer are encoded and stored under this key.
            string bytes = ByteStore.TruncateAsBase64(byteCount);
            serialiser.DumpBytes(keyRoot, bytes);
        }
    }
}
