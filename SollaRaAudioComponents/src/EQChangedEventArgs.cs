/*
 * Event data for a band change, giving state, type, frequency, boost and Q, all set once by the
 * constructor. Unlike EQ it carries no name. Frequency is an int, while boost and Q are doubles.
 */
using System;

namespace SollaRa.Audio.Components
{
    public class EQChangedEventArgs : EventArgs
    {
		#region PROPERTIES

		public FilterState State { get; private set; }
        public int Type { get; private set; }
        public int Frequency { get; private set; }
        public double Boost { get; private set; }
        public double Q { get; private set; }

        #endregion

        #region CONSTRUCTORS

        public EQChangedEventArgs(
			FilterState state,
			int type,
            int frequency,
            double boost,
            double q)
        {
			State = state;
			Type = type;
            Frequency = frequency;
            Boost = boost;
            Q = q;

		}

		#endregion
	}
}
