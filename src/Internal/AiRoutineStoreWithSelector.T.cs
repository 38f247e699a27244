/*
 * Extends the routine store with one selected routine, held as a ReferenceToComponentId rather
 * than as a routine object. The selection is tracked apart from the dictionary. SelectThis does
 * not check that the id is stored, and DeleteRoutine clears the reference when it removes the
 * selected id. GetSelected falls back to the first stored routine when the reference is empty or
 * names an id that isn't stored.
 */
using System.Linq;
using SeltaVel.Ai.Common;
using SeltaVel.Core.Id;

namespace SeltaVel.Ai.Internal
{
    public class AiRoutineStoreWithSelector<T> : AiRoutineStore<T>, IRoutineSelector<T>
    {

        public ReferenceToComponentId SelectedRoutineReference { get; private set; }

        public AiRoutineStoreWithSelector()
        {
            this.SelectedRoutineReference = new ReferenceToComponentId();
        }

        /// <summary>
        /// Returns true whenever the reference is valid, even if its id isn't stored; routine is
        /// then the first stored value, or default(T) for an empty store. Example: with routines
        /// {A, B} and a reference to an id never added, this gives the first enumerated routine and
        /// true; with no reference, the same routine and false.
        /// </summary>
        public bool GetSelected(out T routine)
        {
            if (this.SelectedRoutineReference.IsValidReference)
            {
                if (base.Routines.TryGetValue(this.SelectedRoutineReference.Reference, out routine))
                {
                    return true;
                }
                routine = base.Routines.Values.FirstOrDefault();
                return true;
            }
            else
            {
                routine = base.Routines.Values.FirstOrDefault();
                return false;
            }
        }

        /// <summary>
        /// Checks only the reference, not that its id is still in the dictionary.
        /// </summary>
        public bool IsAnySelected
        {
            get
            {
                return this.SelectedRoutineReference.IsValidReference;
            }
        }

        public void DeselectAll()
        {
            this.SelectedRoutineReference.ClearReference();
        }

        public override void DeleteRoutine(ComponentId id)
        {
            base.Routines.Remove(id);
            if (this.SelectedRoutineReference.Is(id))
            {
                this.SelectedRoutineReference.ClearReference();
            }
        }

        public int Count
        {
            get
            {
                return base.Routines.Count;
            }
        }

        /// <summary>
        /// Picks whichever key the dictionary enumerates first; a valid reference to an unstored id
        /// counts as selected and is left alone.
        /// </summary>
        public void EnsureSomethingSelected()
        {
            if (this.Count > 0 && !this.IsAnySelected)
            {
                this.SelectThis(base.Routines.First().Key);
            }
        }

        public bool IsSelected(ComponentId id)
        {
            return this.SelectedRoutineReference.Is(id);
        }

        public void SelectThis(ComponentId id)
        {
            this.SelectedRoutineReference.Set(id);
        }
    }
}
