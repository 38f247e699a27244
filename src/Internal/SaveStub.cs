/*
 * Header record saved in front of each AI routine: the plugin class identifier, the id of the data
 * block that follows, whether the routine was selected or enabled, and the routine kind. AiSave
 * fills it through the four-value constructor; AiLoad builds an empty one and loads its fields.
 */
using System;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Core.Widgets;

namespace SeltaVel.Ai.Internal
{
    public class SaveStub : PrototypeSystem
    {
        /// <summary>
        /// The numeric variable ids 0 to 3 key the saved fields, so renumbering them stops stubs
        /// already written from loading.
        /// </summary>
        [Variable(0u, "CodeGuid", "")]
        public Var<Guid> CodeGuid { get; set; } = new Var<Guid>(Guid.Empty);
        [Variable(1u, "DataKey", "")]
        public Var<int> DataKey { get; set; } = new Var<int>(0);
        [Variable(2u, "Selected", "")]
        public Var<bool> Selected { get; set; } = new Var<bool>(false);
        [Variable(3u, "Type", "")]
        public Var<AiRoutineType> Type { get; set; } = new Var<AiRoutineType>(AiRoutineType.None);

        public SaveStub(Guid guid, int key, bool selected, AiRoutineType type) : base(0u)
        {
            this.CodeGuid.Us = guid;
            this.DataKey.Us = key;
            this.Selected.Us = selected;
            this.Type.Us = type;
        }

        public SaveStub(int id) : base(0u)
        {
        }
    }
}
