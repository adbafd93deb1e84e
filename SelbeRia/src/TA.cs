/*
 * Holds a serializable copy of an amplifier's settings. The IAmplifier constructor reads the
 * model, version and names, and builds new InputChannel, Matrix, OutputChannel and InputPriority
 * objects from the device's own. The empty constructor leaves every property unset for code that
 * fills them one by one.
 */
using System;
using System.Collections.Generic;
using SollaRa.Audio.Components;

namespace SelbeRia
{
    [Serializable]
    public class TA
    {
        public ModelType Amp_Model { get; set; }
        public double Amp_Version { get; set; }
        public String Amp_Name { get; set; }
        public String In1_Name { get; set; }
        public String In2_Name { get; set; }
        public String Out1_Name { get; set; }
        public String Out2_Name { get; set; }
        public String Out3_Name { get; set; }
        public String Out4_Name { get; set; }
        public InputChannel In1 { get; set; }
        public InputChannel In2 { get; set; }
        public List<Matrix> Matrix { get; set; }
        public OutputChannel Out1 { get; set; }
        public OutputChannel Out2 { get; set; }
        public OutputChannel Out3 { get; set; }
        public OutputChannel Out4 { get; set; }
        public InputPriority InPriority { get; set; }

        /// <summary>
        /// Leaves every property at null or zero.
        /// </summary>
        public TA()
        {

        }

        public TA(IAmplifier amp)
        {
            this.Amp_Model = amp.Amp_Model;
            this.Amp_Version = amp.Amp_Version;
            this.Amp_Name = amp.Amp_Name;
            this.In1_Name = amp.In1_Name;
            this.In2_Name = amp.In2_Name;
            this.Out1_Name = amp.Out1_Name;
            this.Out2_Name = amp.Out2_Name;
            this.Out3_Name = amp.Out3_Name;
            this.Out4_Name = amp.Out4_Name;
            this.In1 = new InputChannel(amp.In1);
            this.In2 = new InputChannel(amp.In2);
            this.Matrix = new List<Matrix>();
            // Matrix gets one entry for each element of amp.SysMatrix.MatrixChannel, in the same
            // order, so SysMatrix must not be null.
            foreach (IMatrix matrix in amp.SysMatrix.MatrixChannel)
            {
                this.Matrix.Add(new Matrix(matrix));
            }
            this.Out1 = new OutputChannel(amp.Out1);
            this.Out2 = new OutputChannel(amp.Out2);
            this.Out3 = new OutputChannel(amp.Out3);
            this.Out4 = new OutputChannel(amp.Out4);
            this.InPriority = new InputPriority(amp.InPriority);
        }
    }
}
