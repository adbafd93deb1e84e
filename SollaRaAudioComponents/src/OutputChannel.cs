/*
 * Serializable snapshot of an output channel, built from a live IOutputChannel. SelectedPreset
 * picks which preset is copied: 0 takes the custom one, 1 the file one, and any other value a
 * library entry. Delay and limiter are copied after the preset.
 */
using System;

namespace SollaRa.Audio.Components
{
    [Serializable]
    public class OutputChannel
    {
        #region PROPERTIES

		public string Name { get; set; }
        public int SelectedPreset { get; set; }
		public OutputPreset Preset { get; set; }
        public double Delay { get; set; }
        public double Limiter { get; set; }

        #endregion

		#region CONSTRUCTORS

        public OutputChannel() { }

		public OutputChannel(IOutputChannel channel)
		{
			this.Name = channel.Name;
			this.SelectedPreset = channel.SelectedPreset;

			// Selected preset
			if (this.SelectedPreset == 0)
			{
				this.Preset = new OutputPreset(channel.CustomPreset);
			}
			else if (this.SelectedPreset == 1)
			{
				// With no file loaded yet, the control keeps the current EQ, so that is saved.
				this.Preset = new OutputPreset(channel.FilePreset ?? channel.CurrentPreset);
			}
			else
			{
				// Library entries start at selection 2, so SelectedPreset 4 reads PresetLib[2]. A
				// negative SelectedPreset also lands here and gives a negative index.
				this.Preset = new OutputPreset(channel.PresetLib[this.SelectedPreset - 2]);
			}

			this.Delay = channel.Delay;
            this.Limiter = channel.Limiter;
        }

		#endregion
	}
}
