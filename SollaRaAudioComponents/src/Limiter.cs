/*
 * Serializable snapshot of a limiter's name, voltage and impedance, either copied field by field
 * from an ILimiter or left at defaults.
 */
using System;

namespace SollaRa.Audio.Components
{
    [Serializable]
    public class Limiter
	{
		#region PROPERTIES

		public string Name { get; set; }
		public double Voltage { get; set; }
		public double Impedance { get; set; }

		#endregion

		#region CONSTRUCTORS

		public Limiter() { }

		public Limiter(ILimiter lim)
		{
			Name = lim.Name;
			Voltage = lim.Voltage;
			Impedance = lim.Impedance;
		}

		#endregion
    }
}
