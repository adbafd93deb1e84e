/*
 * Declares the handler signature for EQ change events, taking a sender and EQChangedEventArgs.
 */
using System.Windows;

namespace SollaRa.Audio.Components
{
     public delegate void EQChangedEventHandler(object sender, EQChangedEventArgs e);
}
