/*
 * Registers a profile named for the full fixed-step execute of AI routines, under an "AI Routines"
 * grouping in the given collection.
 */
using SeltaVel.Profiling;
using SeltaVel.Profiling.ProfileTypes;

namespace SeltaVel.Ai
{
    public class AiMasterProfiler : AbstractModule<AiMasterProfiler>
    {
        /// <summary>
        /// Stays null until OnAdd runs.
        /// </summary>
        public IProfile AiRoutines { get; private set; }

        public override void OnAdd(IProfileCollection collection)
        {
            Grouping parent = new Grouping(collection, "AI Routines");
            AiRoutines = new BasicProfileInDefault(collection, parent, "Full fixed step execute");
        }
    }
}
