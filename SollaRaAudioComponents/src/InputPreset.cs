/*
 * Serializable snapshot of a five-band input preset. Its IInputPreset constructor copies the name
 * and wraps each band in a new EQ, so no band objects are shared with the source. The empty
 * constructor leaves all five bands null.
 */
using System;

namespace SollaRa.Audio.Components
{
    [Serializable]
    public class InputPreset
	{
		#region PROPERTIES

		public string Name { get; set; }
        public EQ EQ1 { get; set; }
        public EQ EQ2 { get; set; }
        public EQ EQ3 { get; set; }
        public EQ EQ4 { get; set; }
        public EQ EQ5 { get; set; }

		#endregion

		#region CONSTRUCTORS

		public InputPreset() { }

		public InputPreset(IInputPreset preset)
		{
			Name = preset.Name;
			EQ1 = new EQ(preset.EQ1);
			EQ2 = new EQ(preset.EQ2);
			EQ3 = new EQ(preset.EQ3);
			EQ4 = new EQ(preset.EQ4);
			EQ5 = new EQ(preset.EQ5);
		}

		#endregion
	}
}
