/*
 * Serializable snapshot of one filter band. The empty constructor leaves all six members at their
 * defaults. The IEQ constructor copies each value from a live band, so later edits there don't
 * reach the copy, and it throws on a null band. The last constructor sets all six values directly.
 */
using System;

namespace SollaRa.Audio.Components
{
    [Serializable]
    public class EQ
	{
		#region PROPERTIES

		public string Name { get; set; }
		public FilterState State { get; set; }
        public int Type { get; set; }
        public int Freq { get; set; }
        public double Boost { get; set; }
        public double Q { get; set; }

		#endregion

		#region CONSTRUCTORS

		public EQ() { }

		public EQ(IEQ eq)
		{
			this.Name = eq.Name;
			this.State = eq.State;
			this.Type = eq.Type;
			this.Freq = eq.Freq;
			this.Boost = eq.Boost;
			this.Q = eq.Q;
		}

		public EQ(
			string name, 
			FilterState state, 
			int type, 
			int freq, 
			double boost, 
			double q)
		{
			this.Name = name;
			this.State = state;
			this.Type = type;
			this.Freq = freq;
			this.Boost = boost;
			this.Q = q;
		}

		#endregion
	}
}
