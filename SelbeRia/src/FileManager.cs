/*
 * Saves and loads project, amplifier, input-preset and output-preset files through WPF file
 * dialogs, using BinaryFormatter. Projects and amplifiers are written as whole object graphs.
 * Presets are flattened into PresetParam arrays by PresetParamInput/PresetParamOutput before
 * saving, and their overloads rebuild them into view models after loading. Every load goes through
 * FileTypeBinder, so a file that names a type outside its list fails and is reported with a
 * message box. Constructing a FileManager creates the program's folder and its three preset
 * subfolders under the user's Documents folder.
 */
using System;
using System.Windows;
using System.IO;
using Microsoft.Win32;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using SollaRa.Audio.Components;
using SollaRa.Audio.Components.ViewModels;
using System.Collections.Generic;

namespace SelbeRia
{
    public class FileManager
    {
        /// <summary>
        /// Folder name under Documents; the constructor creates it along with the preset subfolders
        /// below.
        /// </summary>
        private static String ProgramName = "CA-control";
        /// <summary>
        /// Static initializers run in textual order, so this must stay above the paths built from
        /// it; moved below, it would still be null when they are combined, and Path.Combine would
        /// throw.
        /// </summary>
        private static String documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        private static String AppDir = Path.Combine(documentsPath, ProgramName);
        /// <summary>
        /// The subfolder is joined into the second argument with a backslash, so the result is, for
        /// example, Documents\CA-control\Amplifier Presets.
        /// </summary>
        private static String AmpPresetDir = Path.Combine(documentsPath, ProgramName+@"\Amplifier Presets");
        private static String InPresetDir  = Path.Combine(documentsPath, ProgramName+@"\Input Presets");
        private static String OutPresetDir = Path.Combine(documentsPath, ProgramName+@"\Output Presets");

        /// <summary>
        /// Longest preset name, extension included, that the two preset loaders keep; a longer file
        /// name is cut to exactly this many characters.
        /// </summary>
        private const int nameLengthMax = 20;

 
        /// <summary>
        /// Makes sure the folder tree exists; folders that already exist are left as they are.
        /// </summary>
        public FileManager()
        {
            // Only IOException is caught, so other failures, such as missing permissions, leave
            // the constructor as exceptions.
            try
            {
                if (!Directory.Exists(AppDir))
                {
                    // AppDir is created first, though CreateDirectory would also create it as a
                    // parent of the subfolders.
                    Directory.CreateDirectory(AppDir);
                }
                if (!Directory.Exists(AmpPresetDir))
                {
                    Directory.CreateDirectory(AmpPresetDir);
                }
                if (!Directory.Exists(OutPresetDir))
                {
                    Directory.CreateDirectory(OutPresetDir);
                }
                if (!Directory.Exists(InPresetDir))
                {
                    Directory.CreateDirectory(InPresetDir);
                }
            }
            catch (IOException e)
            {
                // The failure is only written to the console, and construction still completes.
                if (e.Source != null)
                    Console.WriteLine("OOPS, We have a problem {0}", e.Source);
            }
        }

        /// <summary>
        /// Writes the list as one object graph to a file the user picks. Every object in it must be
        /// serializable by BinaryFormatter, and DeserializeProject reads the file back only if all
        /// of its types are in FileTypeBinder's list.
        /// </summary>
        public void SerializeProject(List<object> proj)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.Filter = "Project (*.prj)|*.prj|All files (*.*)|*.*";
            saveFileDialog.FileName = "Project";
            // ShowDialog returns a nullable bool, so comparing with true treats both cancel and
            // null as "don't save".
            if (saveFileDialog.ShowDialog() == true)
            {
                // Exceptions from opening the file or serializing are not caught here and reach
                // the caller.
                using (FileStream stream = new FileStream(
                    saveFileDialog.FileName, FileMode.OpenOrCreate))
                {
                    formatter.Serialize(stream, proj);
                }
            }
        }

        /// <summary>
        /// Same flow as SerializeProject, for one amplifier object; DeserializeAmplifier reads it
        /// back.
        /// </summary>
        public void SerializeAmplifier(object amp)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.Filter = "Amplifier (*.amp)|*.amp|All files (*.*)|*.*";
            saveFileDialog.FileName = "Amplifier";
            if (saveFileDialog.ShowDialog() == true)
            {
                using (FileStream stream = new FileStream(
                    saveFileDialog.FileName, FileMode.OpenOrCreate))
                {
                    formatter.Serialize(stream, amp);
                }
            }
        }

        /// <summary>
        /// Saves the preset not as an object but as the flat PresetParam array from
        /// PresetParamInput, which is the type DeserializeInputPreset casts the file back to.
        /// </summary>
        public void SerializeInputPreset(IInputPreset preset)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.Filter = "Input preset (*.pri)|*.pri|All files (*.*)|*.*";
            // The preset's name is offered as the default file name, and the loader later turns
            // the chosen file name back into the preset name.
            saveFileDialog.FileName = preset.Name;
            if (saveFileDialog.ShowDialog() == true)
            {
                using (FileStream stream = new FileStream(
                    saveFileDialog.FileName, FileMode.OpenOrCreate))
                {
                    formatter.Serialize(stream, PresetParamInput(preset));
                }
            }
        }

        /// <summary>
        /// Output counterpart of SerializeInputPreset; it writes the 22 entries from
        /// PresetParamOutput.
        /// </summary>
        public void SerializeOutputPreset(IOutputPreset preset)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            // Only .pro is offered here, while DeserializeOutputPreset also accepts .spk files.
            saveFileDialog.Filter = "Output preset or speaker(*.pro)|*.pro|All files (*.*)|*.*";
            saveFileDialog.FileName = preset.Name;
            if (saveFileDialog.ShowDialog() == true)
            {
                using (FileStream stream = new FileStream(
                    saveFileDialog.FileName, FileMode.OpenOrCreate))
                {
                    formatter.Serialize(stream, PresetParamOutput(preset));
                }
            }
        }

        /// <summary>
        /// Returns the stored list, or an empty list when the dialog is cancelled or the file fails
        /// to read, so callers can't tell those cases apart from an empty project.
        /// </summary>
        public List<object> DeserializeProject()
        {
            // The binder makes any type outside FileTypeBinder's list throw during Deserialize,
            // and that exception lands in the catch below.
            BinaryFormatter formatter = new BinaryFormatter { Binder = new FileTypeBinder() };
            OpenFileDialog openFileDialog = new OpenFileDialog();
            List<object> output = new List<object>();

            openFileDialog.Filter = "Project (*.prj)|*.prj|All files (*.*)|*.*";
            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    using (FileStream stream = new FileStream(
                        openFileDialog.FileName, FileMode.OpenOrCreate))
                    {
                        // The cast throws if the root object is not a List<object>, which the
                        // catch treats as an unsupported file.
                        output = (List<object>)formatter.Deserialize(stream);
                    }
                }
                catch
                {
                    // Every failure ends here, whether it is a rejected type, an unreadable stream
                    // or the wrong root type; output keeps its empty list.
                    MessageBox.Show("Unsupported file!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            return output;
        }

        /// <summary>
        /// Returns the deserialized object without checking or casting it, or null on cancel or
        /// failure.
        /// </summary>
        public object DeserializeAmplifier()
        {
            BinaryFormatter formatter = new BinaryFormatter { Binder = new FileTypeBinder() };
            OpenFileDialog openFileDialog = new OpenFileDialog();
            object output = null;

            openFileDialog.Filter = "Amplifier (*.amp)|*.amp|All files (*.*)|*.*";
            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    using (FileStream stream = new FileStream(
                        openFileDialog.FileName, FileMode.OpenOrCreate))
                    {
                        output = formatter.Deserialize(stream);
                    }
                }
                catch
                {
                    MessageBox.Show("Unsupported file!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            return output;
        }

        /// <summary>
        /// Loads a PresetParam array and builds an input preset view model from it, named after the
        /// file. On cancel or failure output stays null; the name is still derived, but
        /// PresetParamInput then returns null.
        /// </summary>
        public InputPresetViewModel DeserializeInputPreset()
        {
            BinaryFormatter formatter = new BinaryFormatter { Binder = new FileTypeBinder() };
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // Stays null unless a file is chosen and read successfully.
            PresetParam[] output = null;
        

            openFileDialog.Filter = "Input preset (*.pri)|*.pri|All files (*.*)|*.*";
            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    using (FileStream stream = new FileStream(
                        openFileDialog.FileName, FileMode.OpenOrCreate))
                    {
                        // A file holding anything but a PresetParam array throws
                        // InvalidCastException here and is reported the same way as an unreadable
                        // one.
                        output = (PresetParam[])formatter.Deserialize(stream);
                    }
                }
                catch
                {
                    MessageBox.Show("Unsupported file!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            // Derives the preset name from the file path: start is just past the last backslash,
            // and end is at the last dot. After a cancel FileName is empty, so start is 0, end
            // falls back to 0 and the name is empty.
            int start = openFileDialog.FileName.LastIndexOf(@"\")+1;
            int end = openFileDialog.FileName.LastIndexOf("."); 
            // A dot before the last backslash belongs to a folder name, not the file, so it is
            // ignored and the extension length becomes 0.
            if (end < start) { end = openFileDialog.FileName.Length; } // no extension to keep
            // length runs to the end of the string, so fileName keeps the extension; e.g.
            // C:\p\Vocal.pri gives start 5, end 10, fileName Vocal.pri and extensionLength 4.
            int length = openFileDialog.FileName.Length - start;
            int extensionLength = openFileDialog.FileName.Length - end;
            char[] nameChars = new char[length];
            // CopyTo takes length characters from start, which ends exactly at the string's end.
            openFileDialog.FileName.CopyTo(start, nameChars, 0, length);
            String fileName = new string(nameChars);

            if (fileName.Length > nameLengthMax) //limiting the name length but keeping the extension
            {
                // Removes characters just before the extension so the result is exactly
                // nameLengthMax long. E.g. the 26-character LongMainVocalPresetXY1.pri (extension
                // 4) loses 6 characters from index 16, leaving LongMainVocalPre.pri.
                fileName = fileName.Remove(nameLengthMax-extensionLength, fileName.Length - nameLengthMax); 
            }

            // The file name, extension included, becomes the preset's Name.
            return PresetParamInput(output, fileName);
        }

        /// <summary>
        /// Output counterpart of DeserializeInputPreset; the amplifier is passed on to the
        /// OutputPresetViewModel that PresetParamOutput builds.
        /// </summary>
        public OutputPresetViewModel DeserializeOutputPreset(IAmplifier amplifier)
        {
            BinaryFormatter formatter = new BinaryFormatter { Binder = new FileTypeBinder() };
            OpenFileDialog openFileDialog = new OpenFileDialog();
            PresetParam[] output = null;

            // Both .pro and .spk files are listed, and either kind must hold a PresetParam array
            // to load.
            openFileDialog.Filter = "Output preset or speaker(*.pro;*.spk)|*.pro;*.spk|All files (*.*)|*.*";
            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    using (FileStream stream = new FileStream(
                        openFileDialog.FileName, FileMode.OpenOrCreate))
                    {
                        output = (PresetParam[])formatter.Deserialize(stream);
                    }
                }
                catch
                {
                    MessageBox.Show("Unsupported file!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            // Same name derivation and truncation as in DeserializeInputPreset; the two must
            // change together if the rule changes.
            int start = openFileDialog.FileName.LastIndexOf(@"\")+1;
            int end = openFileDialog.FileName.LastIndexOf(".");
            if (end < start) { end = openFileDialog.FileName.Length; } // no extension to keep
            int length = openFileDialog.FileName.Length - start;
            int extensionLength = openFileDialog.FileName.Length - end;
            char[] nameChars = new char[length];
            
            
            openFileDialog.FileName.CopyTo(start, nameChars, 0, length);
            String fileName = new string(nameChars);

            if (fileName.Length > nameLengthMax) //limiting the name length but keeping the extension
            {
                fileName = fileName.Remove(nameLengthMax - extensionLength, fileName.Length - nameLengthMax);  
            }

            return PresetParamOutput(output, fileName, amplifier);
        }

        /// <summary>
        /// Flattens the five input EQ bands into 25 entries, five per band. Each entry is tagged
        /// with its band and setting, so the reader matches entries by tag and their order in the
        /// array doesn't matter.
        /// </summary>
        public PresetParam[] PresetParamInput(IInputPreset in_preset)
        {
           // State is cast to Int32 so the entry holds a number; the reading overload turns it
           // back into a FilterState through Int32.
           return new PresetParam[]
            {
               new PresetParam(ParamType.EQ1, SubParamType.EQ_STATE, (Int32)in_preset.EQ1.State),
               new PresetParam(ParamType.EQ1, SubParamType.EQ_TYPE, in_preset.EQ1.Type),
               new PresetParam(ParamType.EQ1, SubParamType.EQ_BOOST, in_preset.EQ1.Boost),
               new PresetParam(ParamType.EQ1, SubParamType.EQ_FREQ, in_preset.EQ1.Freq),
               new PresetParam(ParamType.EQ1, SubParamType.EQ_Q, in_preset.EQ1.Q),
               new PresetParam(ParamType.EQ2, SubParamType.EQ_STATE, (Int32)in_preset.EQ2.State),
               new PresetParam(ParamType.EQ2, SubParamType.EQ_TYPE, in_preset.EQ2.Type),
               new PresetParam(ParamType.EQ2, SubParamType.EQ_BOOST, in_preset.EQ2.Boost),
               new PresetParam(ParamType.EQ2, SubParamType.EQ_FREQ, in_preset.EQ2.Freq),
               new PresetParam(ParamType.EQ2, SubParamType.EQ_Q, in_preset.EQ2.Q),
               new PresetParam(ParamType.EQ3, SubParamType.EQ_STATE, (Int32)in_preset.EQ3.State),
               new PresetParam(ParamType.EQ3, SubParamType.EQ_TYPE, in_preset.EQ3.Type),
               new PresetParam(ParamType.EQ3, SubParamType.EQ_BOOST, in_preset.EQ3.Boost),
               new PresetParam(ParamType.EQ3, SubParamType.EQ_FREQ, in_preset.EQ3.Freq),
               new PresetParam(ParamType.EQ3, SubParamType.EQ_Q, in_preset.EQ3.Q),
               new PresetParam(ParamType.EQ4, SubParamType.EQ_STATE, (Int32)in_preset.EQ4.State),
               new PresetParam(ParamType.EQ4, SubParamType.EQ_TYPE, in_preset.EQ4.Type),
               new PresetParam(ParamType.EQ4, SubParamType.EQ_BOOST, in_preset.EQ4.Boost),
               new PresetParam(ParamType.EQ4, SubParamType.EQ_FREQ, in_preset.EQ4.Freq),
               new PresetParam(ParamType.EQ4, SubParamType.EQ_Q, in_preset.EQ4.Q),
               new PresetParam(ParamType.EQ5, SubParamType.EQ_STATE, (Int32)in_preset.EQ5.State),
               new PresetParam(ParamType.EQ5, SubParamType.EQ_TYPE, in_preset.EQ5.Type),
               new PresetParam(ParamType.EQ5, SubParamType.EQ_BOOST, in_preset.EQ5.Boost),
               new PresetParam(ParamType.EQ5, SubParamType.EQ_FREQ, in_preset.EQ5.Freq),
               new PresetParam(ParamType.EQ5, SubParamType.EQ_Q, in_preset.EQ5.Q)
            };
        }

        /// <summary>
        /// Flattens four EQ bands plus the limiter's voltage and impedance into 22 entries; the
        /// output side has no fifth band.
        /// </summary>
        public PresetParam[] PresetParamOutput(IOutputPreset in_preset)
        {
            return new PresetParam[]
            {
                new PresetParam(ParamType.EQ1, SubParamType.EQ_STATE, (Int32)in_preset.EQ1.State),
                new PresetParam(ParamType.EQ1, SubParamType.EQ_TYPE, in_preset.EQ1.Type),
                new PresetParam(ParamType.EQ1, SubParamType.EQ_BOOST, in_preset.EQ1.Boost),
                new PresetParam(ParamType.EQ1, SubParamType.EQ_FREQ, in_preset.EQ1.Freq),
                new PresetParam(ParamType.EQ1, SubParamType.EQ_Q, in_preset.EQ1.Q),
                new PresetParam(ParamType.EQ2, SubParamType.EQ_STATE, (Int32)in_preset.EQ2.State),
                new PresetParam(ParamType.EQ2, SubParamType.EQ_TYPE, in_preset.EQ2.Type),
                new PresetParam(ParamType.EQ2, SubParamType.EQ_BOOST, in_preset.EQ2.Boost),
                new PresetParam(ParamType.EQ2, SubParamType.EQ_FREQ, in_preset.EQ2.Freq),
                new PresetParam(ParamType.EQ2, SubParamType.EQ_Q, in_preset.EQ2.Q),
                new PresetParam(ParamType.EQ3, SubParamType.EQ_STATE, (Int32)in_preset.EQ3.State),
                new PresetParam(ParamType.EQ3, SubParamType.EQ_TYPE, in_preset.EQ3.Type),
                new PresetParam(ParamType.EQ3, SubParamType.EQ_BOOST, in_preset.EQ3.Boost),
                new PresetParam(ParamType.EQ3, SubParamType.EQ_FREQ, in_preset.EQ3.Freq),
                new PresetParam(ParamType.EQ3, SubParamType.EQ_Q, in_preset.EQ3.Q),
                new PresetParam(ParamType.EQ4, SubParamType.EQ_STATE, (Int32)in_preset.EQ4.State),
                new PresetParam(ParamType.EQ4, SubParamType.EQ_TYPE, in_preset.EQ4.Type),
                new PresetParam(ParamType.EQ4, SubParamType.EQ_BOOST, in_preset.EQ4.Boost),
                new PresetParam(ParamType.EQ4, SubParamType.EQ_FREQ, in_preset.EQ4.Freq),
                new PresetParam(ParamType.EQ4, SubParamType.EQ_Q, in_preset.EQ4.Q),
                new PresetParam(ParamType.LIMITER, SubParamType.LIMITER_VOLTAGE, in_preset.Limiter.Voltage),
                new PresetParam(ParamType.LIMITER, SubParamType.LIMITER_IMPEDANCE, in_preset.Limiter.Impedance)
            };
        }

        /// <summary>
        /// Starts from a default view model with every band off and overwrites only the settings
        /// the array holds. Missing entries keep their defaults, a repeated entry is overwritten by
        /// the last one, and entries with an unknown Param or SubParam are skipped.
        /// </summary>
        public InputPresetViewModel PresetParamInput(PresetParam[] preset, String name)
        {
            InputPresetViewModel output = new InputPresetViewModel
            {
                Name = "Default",
                EQ1 = new EQViewModel("Band1", FilterState.FilterOFF, 4, 1000, 0.00, 1.00),
                EQ2 = new EQViewModel("Band2", FilterState.FilterOFF, 4, 2000, 0.00, 1.00),
                EQ3 = new EQViewModel("Band3", FilterState.FilterOFF, 4, 3000, 0.00, 1.00),
                EQ4 = new EQViewModel("Band4", FilterState.FilterOFF, 4, 4000, 0.00, 1.00),
                EQ5 = new EQViewModel("Band5", FilterState.FilterOFF, 4, 4000, 0.00, 1.00),
            };

            // A null array, from a cancelled or failed load, yields null, and the default model is
            // dropped along with the name.
            if (preset != null)
            {
                output.Name = name;
                // Entries are applied in array order, which is why a later duplicate wins.
                for (int i = 0; i < preset.Length; i++)
                {
                    if (preset[i].Param == ParamType.EQ1)
                    {
                        // Values are read as Int32 for state, type and frequency, and as Single
                        // for boost and Q, then widened to double where the view model takes a
                        // double.
                        if (preset[i].SubParam == SubParamType.EQ_STATE)
                        { output.EQ1.State = (FilterState)(Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_TYPE)
                        { output.EQ1.Type = (Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_BOOST)
                        { output.EQ1.Boost = (double)(Single)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_FREQ)
                        { output.EQ1.Freq = (Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_Q)
                        { output.EQ1.Q = (double)(Single)preset[i].Value; }
                    }
                    else if (preset[i].Param == ParamType.EQ2)
                    {
                        // Band 2 uses the same mapping as band 1.
                        if (preset[i].SubParam == SubParamType.EQ_STATE)
                        { output.EQ2.State = (FilterState)(Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_TYPE)
                        { output.EQ2.Type = (Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_BOOST)
                        { output.EQ2.Boost = (double)(Single)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_FREQ)
                        { output.EQ2.Freq = (Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_Q)
                        { output.EQ2.Q = (double)(Single)preset[i].Value; }
                    }
                    else if (preset[i].Param == ParamType.EQ3)
                    {
                        if (preset[i].SubParam == SubParamType.EQ_STATE)
                        { output.EQ3.State = (FilterState)(Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_TYPE)
                        { output.EQ3.Type = (Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_BOOST)
                        { output.EQ3.Boost = (double)(Single)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_FREQ)
                        { output.EQ3.Freq = (Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_Q)
                        { output.EQ3.Q = (double)(Single)preset[i].Value; }
                    }
                    else if (preset[i].Param == ParamType.EQ4)
                    {
                        if (preset[i].SubParam == SubParamType.EQ_STATE)
                        { output.EQ4.State = (FilterState)(Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_TYPE)
                        { output.EQ4.Type = (Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_BOOST)
                        { output.EQ4.Boost = (double)(Single)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_FREQ)
                        { output.EQ4.Freq = (Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_Q)
                        { output.EQ4.Q = (double)(Single)preset[i].Value; }
                    }
                    else if (preset[i].Param == ParamType.EQ5)
                    {
                        // Only input presets have a fifth band; the output overload has no branch
                        // for EQ5 and skips such entries.
                        if (preset[i].SubParam == SubParamType.EQ_STATE)
                        { output.EQ5.State = (FilterState)(Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_TYPE)
                        { output.EQ5.Type = (Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_BOOST)
                        { output.EQ5.Boost = (double)(Single)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_FREQ)
                        { output.EQ5.Freq = (Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_Q)
                        { output.EQ5.Q = (double)(Single)preset[i].Value; }
                    }
                }
            }
            else
            { output = null; }

            return output;
        }

        /// <summary>
        /// Same rebuild as the input overload, but the defaults come from the OutputPresetViewModel
        /// constructor, and only four bands plus the limiter are read.
        /// </summary>
        public OutputPresetViewModel PresetParamOutput(PresetParam[] preset, String name, IAmplifier amplifier)
        {
            // The amplifier is only handed to the view model constructor; this method reads
            // nothing from it.
            OutputPresetViewModel output = new OutputPresetViewModel("Default", amplifier);

            // A null array yields null, as in the input overload.
            if (preset != null)
            {
                output.Name = name;
                for (int i = 0; i < preset.Length; i++)
                {
                    if (preset[i].Param == ParamType.EQ1)
                    {
                        if (preset[i].SubParam == SubParamType.EQ_STATE)
                        { output.EQ1.State = (FilterState)(Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_TYPE)
                        { output.EQ1.Type = (Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_BOOST)
                        { output.EQ1.Boost = (double)(Single)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_FREQ)
                        { output.EQ1.Freq = (Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_Q)
                        { output.EQ1.Q = (double)(Single)preset[i].Value; }
                    }
                    else if (preset[i].Param == ParamType.EQ2)
                    {
                        if (preset[i].SubParam == SubParamType.EQ_STATE)
                        { output.EQ2.State = (FilterState)(Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_TYPE)
                        { output.EQ2.Type = (Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_BOOST)
                        { output.EQ2.Boost = (double)(Single)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_FREQ)
                        { output.EQ2.Freq = (Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_Q)
                        { output.EQ2.Q = (double)(Single)preset[i].Value; }
                    }
                    else if (preset[i].Param == ParamType.EQ3)
                    {
                        if (preset[i].SubParam == SubParamType.EQ_STATE)
                        { output.EQ3.State = (FilterState)(Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_TYPE)
                        { output.EQ3.Type = (Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_BOOST)
                        { output.EQ3.Boost = (double)(Single)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_FREQ)
                        { output.EQ3.Freq = (Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_Q)
                        { output.EQ3.Q = (double)(Single)preset[i].Value; }
                    }
                    else if (preset[i].Param == ParamType.EQ4)
                    {
                        if (preset[i].SubParam == SubParamType.EQ_STATE)
                        { output.EQ4.State = (FilterState)(Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_TYPE)
                        { output.EQ4.Type = (Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_BOOST)
                        { output.EQ4.Boost = (double)(Single)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_FREQ)
                        { output.EQ4.Freq = (Int32)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.EQ_Q)
                        { output.EQ4.Q = (double)(Single)preset[i].Value; }
                    }
                    else if (preset[i].Param == ParamType.LIMITER)
                    {
                        // Limiter values are read as Single and widened to double; other limiter
                        // sub-parameters are skipped.
                        if (preset[i].SubParam == SubParamType.LIMITER_VOLTAGE)
                        { output.Limiter.Voltage = (double)(Single)preset[i].Value; }
                        else if (preset[i].SubParam == SubParamType.LIMITER_IMPEDANCE)
                        { output.Limiter.Impedance = (double)(Single)preset[i].Value; }
                    }
                }

            }
            else
            { output = null; }

            return output;
        }

        /// <summary>
        /// Lets the formatter build only the types that the program's own files hold; a file that
        /// names any other type fails to read and is reported as unsupported.
        /// </summary>
        private class FileTypeBinder : SerializationBinder
        {
            /// <summary>
            /// Arrays are checked by their element type, so PresetParam[] passes as PresetParam.
            /// Generic types such as List&lt;Matrix&gt; are matched as a whole and must be listed
            /// themselves.
            /// </summary>
            private static readonly Type[] FileTypes =
            {
                typeof(List<object>), typeof(TA), typeof(List<Matrix>), typeof(Matrix), typeof(InputChannel),
                typeof(OutputChannel), typeof(InputPreset), typeof(OutputPreset), typeof(EQ), typeof(Limiter),
                typeof(InputPriority), typeof(PresetParam), typeof(ModelType), typeof(FilterState),
                typeof(PriorityState), typeof(InputChannelType), typeof(ParamType), typeof(SubParamType)
            };

            /// <summary>
            /// BinaryFormatter calls this for each type name in the stream; returning a type lets
            /// it build objects of that type, and throwing aborts the read.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                // If the name does not resolve, GetType returns null, and the check below rejects
                // it.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                Type element = type;
                // Unwraps nested arrays, e.g. PresetParam[][] to PresetParam, before the lookup in
                // the list.
                while (element != null && element.IsArray)
                {
                    element = element.GetElementType();
                }
                // Array.IndexOf compares with Equals, so only exactly listed types pass, and a
                // subclass of a listed type is rejected.
                if (element == null || Array.IndexOf(FileTypes, element) < 0)
                {
                    throw new SerializationException("Unsupported type " + typeName);
                }
                // Returns the full type, array included, rather than the element type, so the
                // formatter builds exactly what the stream names.
                return type;
            }
        }
    }
}
