/*
 * Smooths a stream of analog readings by keeping the most recent samples in a fixed-size ring
 * buffer and, for the Linear type, returning their mean. Each DoFiltering call stores the new
 * sample first, then picks the result by the filter type chosen at construction. Setting
 * FilterLength discards the stored samples and restarts the ring.
 */
using System;

namespace NetduinoRobot.Common
{
    /// <summary>
    /// Filteres analog readings to filter out noise
    /// </summary>
    public class Filter
    {

        public enum FilterType
        {
            None,
            Linear, //Moving mean algorithm
            LowPass,
            Kalman
        }

        #region Fields

        private FilterType _filterType;

        /// <summary>
        /// Ring buffer of recent samples; slots not yet written hold 0.
        /// </summary>
        private float[] _filterValues;

        private int _defaulFilterLength = 5;
        /// <summary>
        /// Next slot to overwrite; it wraps to 0 after the last slot, so the oldest sample is
        /// replaced first.
        /// </summary>
        private int _filterIndex = 0;

        public int FilterLength
        {
            get
            {
                return _defaulFilterLength;
            }
            set
            {
                _defaulFilterLength = value;
                // Reallocating drops all stored samples, so averaging starts again from zeros.
                _filterValues = new float[_defaulFilterLength];
                _filterIndex = 0;
            }
        }
        

        #endregion //Fields

        #region Constructors
        public Filter() : this(FilterType.None) { }

        public Filter(FilterType Type)
        {
            _filterValues = new float[_defaulFilterLength];
            _filterType = Type;
        }
        #endregion //Constructors

        #region Methods
        /// <summary>
        /// Filters the received value and returns the filtered value
        /// </summary>
        /// <param name="value">The value to filter</param>
        /// <returns>The filtered value</returns>
        public float DoFiltering(float value)
        {
            _filterValues[_filterIndex] = value;
            _filterIndex++;
            if (_filterIndex == _defaulFilterLength)
            {
                _filterIndex = 0;
            }

            switch (_filterType)
            {
                case FilterType.None:
                    return value;
                case FilterType.Linear:
                    return FilterLinear();
                case FilterType.LowPass:
                    throw new NotImplementedException(FilterType.LowPass.ToString());
                case FilterType.Kalman:
                    throw new NotImplementedException(FilterType.Kalman.ToString());
                default:
                    return value;
            }

        }

        /// <summary>
        /// Simple linear algorithm, performs the average on the last n samples
        /// </summary>
        /// <returns></returns>
        private float FilterLinear()
        {
            float sumOfvalues = 0;

            foreach (float value in _filterValues)
            {
                sumOfvalues += value;
            }
            // Divides by the full buffer length, not by the number of samples seen. With length 5,
            // a first reading of 10 returns 10 / 5 = 2 until the buffer fills.
            return sumOfvalues / _defaulFilterLength;
        }

        #endregion //Methods
    }
}
