/*
 * Describes a set of routines of type T, each stored under a ComponentId, with the selected
 * routine exposed through a reference. GetSelected returns success as a bool and hands the routine
 * back in an out parameter.
 */
using System.Collections.Generic;
using SeltaVel.Ai.Modules;
using SeltaVel.Core.Id;

namespace SeltaVel.Ai.Internal
{
    public interface IRoutineSelector<T>
    {
        bool IsAnySelected { get; }
        void AddThisRoutine(ComponentId id, T newRoutine);
        bool GetSelected(out T selectedRoutine);
        void SelectThis(ComponentId id);
        Dictionary<ComponentId, T> All();
        ReferenceToComponentId SelectedRoutineReference { get; }

        void DeselectAll();
        bool IsSelected(ComponentId id);
        void DeleteRoutine(ComponentId id);
        int Count { get; }
        T Get(ComponentId id);
        bool Has(ComponentId definitionOurId);

        void EnsureSomethingSelected();
    }
}
