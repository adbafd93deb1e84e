/*
 * Lists the parameter block kinds, numbered 0 to 11, that IAmplifier's GetDataChanged and
 * SetDataChanged select by.
 */
namespace SollaRa.Audio.Components
{
    public enum AmplifierParamType
    {
        NO = 0,
        INFO = 1,
        STRINGINFO=2,
        IN1 = 3,
        IN2 = 4,
        MATRIX = 5,
        OUT1 = 6,
        OUT2 = 7,
        OUT3 = 8,
        OUT4=9,
        INPUTPRIORITY=10,
        SYNCHRONIZED=11,
    }
}
