/*
 * Tracks the closest distance seen while inside the idle distance, and returns true once a reading
 * fails to get closer.
 */
namespace SeltaVel.Ai.Modules.Manoeuvre
{
    public class IdleDistanceModule
    {
        private float _tarryRange = -1f;

        public bool RunLogic(float actualImpliedTravelDistance, float idleDistance)
        {
            var result = false;

            if (actualImpliedTravelDistance < idleDistance)
            {
                // -1 marks that there is no reading yet, and leaving the idle range resets it;
                // with an idle distance of 10, readings 8, 6, 7 give false, false, true.
                if (_tarryRange == -1f)
                {
                    _tarryRange = actualImpliedTravelDistance;
                    return false;
                }

                if (_tarryRange <= actualImpliedTravelDistance)
                {
                    return true;
                }

                _tarryRange = actualImpliedTravelDistance;
            }
            else
            {
                _tarryRange = -1f;
            }

            return result;
        }
    }
}
