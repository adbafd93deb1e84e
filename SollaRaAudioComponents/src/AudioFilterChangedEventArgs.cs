/*
 * Event data that reports a filter's frequency, boost, Q, type and state as one set. The
 * constructor fills every property, and the private setters keep handlers from changing them
 * afterwards.
 */
using System;

namespace SollaRa.Audio.Components
{
    public class AudioFilterChangedEventArgs : EventArgs
    {
		#region PROPERTIES

		public int Frequency { get; private set; }
        public double Boost { get; private set; }
        public double Q { get; private set; }
        public int Type { get; private set; }
        public FilterState State { get; private set; }

		#endregion

		#region CONSTRUCTORS

		public AudioFilterChangedEventArgs(
			int frequency,
			double boost,
			double q,
			int type,
			FilterState state)
		{
			Frequency = frequency;
			Boost = boost;
			Q = q;
			Type = type;
			State = state;
		}

		#endregion
	}
}
