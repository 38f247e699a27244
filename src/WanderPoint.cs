/*
 * Makes a vehicle loiter near a target: once it is within wanderDistance of the point
 * horizontally, the aim point is pushed beyond it.
 */
using UnityEngine;

namespace SeltaVel.Ai
{
	public class WanderPoint
	{
		private Vector3 _lastPoint;

		private bool _currentlyWandering;

		private float _lastWanderDistance;

		private Vector3 _wanderDirection;

		public bool AdjustPoint(ref Vector3 pointToAimFor, Vector3 com, float wanderDistance)
		{
			if (wanderDistance == 0f)
			{
				return false;
			}
			// A new target point or distance resets wandering.
			if ((_lastPoint != pointToAimFor) || _lastWanderDistance != wanderDistance)
			{
				_lastPoint = pointToAimFor;
				_lastWanderDistance = wanderDistance;
				_currentlyWandering = false;
			}
			Vector3 flatToPoint = pointToAimFor - com;
			flatToPoint.y = 0f;
			if (flatToPoint.magnitude <= wanderDistance)
			{
				if (!_currentlyWandering)
				{
					_currentlyWandering = true;
					_wanderDirection = flatToPoint.normalized;
				}
			}
			else if (_currentlyWandering)
			{
				_wanderDirection = flatToPoint.normalized;
			}
			if (_currentlyWandering)
			{
				// With wanderDistance 50 and the point 30 ahead, the aim moves 100 further on, 130
				// out.
				pointToAimFor += _wanderDirection * wanderDistance * 2f;
			}
			return _currentlyWandering;
		}
	}
}
