/*
 * Routine store with no selection; callers track each routine's Enabled state.
 */
namespace SeltaVel.Ai.Internal
{
    public class AiRoutineStoreMultiSelect<T> : AiRoutineStore<T>
    {
    }
}
