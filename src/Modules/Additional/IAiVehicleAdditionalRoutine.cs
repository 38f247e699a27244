/*
 * Contract for an extra per-vehicle AI routine that is run each sector time step, set up after
 * loading and switched by Enabled.
 */
using SeltaVel.Core.Id;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Core.Timing;
namespace SeltaVel.Ai.Modules.Additional
{
	public interface IAiVehicleAdditionalRoutine : IAiBase
	{
		void Run(ISectorTimeStep dt);

		void PostLoadInitiate(ConfigurationManagerComponentLinker linker);

		VarBool Enabled { get; set; }
	}
}
