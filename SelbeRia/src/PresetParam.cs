using System;
using SollaRa.Audio.Components;

namespace SelbeRia
{
    /// <summary>
    /// One entry of a .pri or .pro preset file. An int is kept as Int32 and a double as Single,
    /// which is how FileManager's readers unbox Value.
    /// </summary>
    [Serializable]
    public class PresetParam
    {
        public ParamType Param { get; private set; }
        public SubParamType SubParam { get; private set; }
        public object Value { get; private set; }

        public PresetParam(ParamType param, SubParamType subParam, Int32 value)
        {
            Param = param;
            SubParam = subParam;
            Value = value;
        }

        public PresetParam(ParamType param, SubParamType subParam, Double value)
        {
            Param = param;
            SubParam = subParam;
            Value = (Single)value;
        }
    }
}
