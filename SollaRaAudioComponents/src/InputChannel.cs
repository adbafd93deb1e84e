using System;

namespace SollaRa.Audio.Components
{
    [Serializable]
    public class InputChannel
    {
        #region PROPERTIES

		public string Name { get; set; }
        public int SelectedPreset { get; set; }
        public InputPreset Preset { get; set; }

        #endregion

		#region CONSTRUCTORS

        public InputChannel() { }

		/// <summary>
		/// SelectedPreset 0 takes CustomPreset, 1 takes FilePreset, and n ≥ 2 takes PresetLib[n -
		/// 2]; for example, 3 reads PresetLib[1].
		/// </summary>
		public InputChannel(IInputChannel channel)
		{
			this.Name = channel.Name;
			this.SelectedPreset = channel.SelectedPreset;

			// Set preset
			if (this.SelectedPreset == 0)
			{
				this.Preset = new InputPreset(channel.CustomPreset);
			}
			else if (this.SelectedPreset == 1)
			{
				// With no file loaded yet, the control keeps the current EQ, so that is saved.
				this.Preset = new InputPreset(channel.FilePreset ?? channel.CurrentPreset);
			}
			else
			{
				this.Preset = new InputPreset(channel.PresetLib[this.SelectedPreset - 2]);
			}
		}

		#endregion
	}
}
