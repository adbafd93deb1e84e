/*
 * Serializable snapshot of a four-band output preset with its limiter. The IOutputPreset
 * constructor copies each band into a new EQ and the limiter into a new Limiter. The empty
 * constructor leaves all of them null.
 */
using System;

namespace SollaRa.Audio.Components
{
    [Serializable]
    public class OutputPreset
	{
		#region PROPERTIES

		public string Name { get; set; }

		public EQ EQ1 { get; set; }
        public EQ EQ2 { get; set; }
        public EQ EQ3 { get; set; }
        public EQ EQ4 { get; set; }

        public Limiter Limiter { get; set; }

		#endregion

		#region CONSTRUCTORS

		public OutputPreset() { }

		public OutputPreset(IOutputPreset preset)
		{
			Name = preset.Name;

			EQ1 = new EQ(preset.EQ1);
			EQ2 = new EQ(preset.EQ2);
			EQ3 = new EQ(preset.EQ3);
			EQ4 = new EQ(preset.EQ4);

			Limiter = new Limiter(preset.Limiter);
		}

		#endregion
	}
}
