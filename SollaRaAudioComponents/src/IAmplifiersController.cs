/*
 * A named holder for a list of Int32 values called Amplifiers.
 */
using System;
using System.Collections.Generic;

namespace SollaRa.Audio.Components
{
    public interface IAmplifiersController
    {
        #region Accessors

             List<Int32> Amplifiers{get;set;}
             String Name { get; set; }

        #endregion
    }
}
