/*
 * Filter kinds with fixed, non-contiguous numeric codes, which FilterViewModel switches on as
 * plain Int32 values.
 */
namespace SollaRa.Audio.Components
{
    public enum FilterType
    {
        L_SH = 2,
        H_SH = 3,
        PEQ = 4,
        H_BT12 = 16,
        LowPass = 17,
        HighPass = 18,
        L_BT12 = 48,

    }
}
