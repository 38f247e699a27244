/*
 * Holds AI routines in a dictionary keyed by ComponentId, which subclasses read and change
 * directly.
 */
using System.Collections.Generic;
using SeltaVel.Core.Id;

namespace SeltaVel.Ai.Internal
{
    public abstract class AiRoutineStore<T>
    {
        protected Dictionary<ComponentId, T> Routines = new Dictionary<ComponentId, T>();

        public void AddThisRoutine(ComponentId id, T newRoutine)
        {
            this.Routines.Add(id, newRoutine);
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes through it alter the store.
        /// </summary>
        public Dictionary<ComponentId, T> All()
        {
            return this.Routines;
        }

        public virtual void DeleteRoutine(ComponentId id)
        {
            this.Routines.Remove(id);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown id; check Has first.
        /// </summary>
        public T Get(ComponentId id)
        {
            return this.Routines[id];
        }

        public bool Has(ComponentId id)
        {
            return this.Routines.ContainsKey(id);
        }
    }
}
