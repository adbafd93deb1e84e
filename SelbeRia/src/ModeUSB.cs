/*
 * Defines integer-backed choices for a USB mode and an input source.
 */
namespace SelbeRia
{
    public enum ModeUSB
    {
        ModeUSB_OFF = 0,
        /// <summary>
        /// Unassigned members count up from zero, so ModeUSB_Data is 1.
        /// </summary>
        ModeUSB_Data,
        ModeUSB_Update,
        ModeUSB_UpdateError
    }  

    public enum InputSourceType
    {
        ANALOG = 0,
        PINKNOISE
    }
}
