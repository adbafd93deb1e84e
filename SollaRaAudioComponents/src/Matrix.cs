/*
 * Serializable snapshot of a matrix setting's enabled flag and gain, either copied from an IMatrix
 * or left at defaults.
 */
using System;

namespace SollaRa.Audio.Components
{
	[Serializable]
	public class Matrix
	{
		#region PROPERTIES

		public bool IsEnable { get; set; }
		public double Gain { get; set; }

		#endregion

		public Matrix() { }

		public Matrix(IMatrix matrix)
		{
			IsEnable = matrix.IsEnable;
			Gain = matrix.Gain;
		}
	}
}
