/*
 * Two-valued on/off state, which FilterViewModel keeps in step with IsFilterOn.
 */
namespace SollaRa.Audio.Components
{
    public enum FilterState
    {
        FilterOFF = 0,
        FilterON = 1
    }
}
