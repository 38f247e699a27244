/*
 * Keeps a running mean of the last 100 values in a ring buffer prefilled with the default, so
 * early averages lean toward it. Each call overwrites the oldest bin and adjusts the running sum
 * instead of adding up every bin again.
 */
namespace SeltaVel.Ai.Common
{
    public class Averager
    {
        private float[] _bins;

        private int _binCount = 100;

        private int _index;
        private float sum;

        public Averager(float def)
        {
            _bins = new float[_binCount];
            for (var i = 0; i < _binCount; i++)
                _bins[i] = def;

            sum = _binCount*def;
        }

        public float GetAverage(float newValue)
        {
            _index++;

            if (_index >= _binCount)
                _index = 0;

            sum -= _bins[_index];
            _bins[_index] = newValue;
            sum += newValue;

            return sum/_binCount;
        }
    }
}
