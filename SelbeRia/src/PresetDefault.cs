namespace SelbeRia
{
    /// <summary>
    /// The first two preset indexes of a channel: 0 the custom preset, 1 the file preset. Index 2
    /// and up are the preset library.
    /// </summary>
    public enum PresetDefault
    {
        DEFAULT = 0,
        FILE = 1
    }
}
