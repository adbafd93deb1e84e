/*
 * Event data pairing a preset name with one band; the band is kept as the IEQ reference passed in
 * and is not copied.
 */
using System;

namespace SollaRa.Audio.Components
{
    public class InputPresetChangedEventArgs : EventArgs
    {
		#region PROPERTIES

		public string Name { get; private set; }
        public IEQ EQ { get; private set; }

		#endregion

		#region CONSTRUCTORS

		public InputPresetChangedEventArgs(string name, IEQ eq)
		{
			Name = name;
			EQ = eq;
		}

		#endregion
	}
}
