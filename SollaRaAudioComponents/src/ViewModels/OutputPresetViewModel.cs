/*
 * Groups four EQ bands and a limiter into one output preset, which channels select, copy and match
 * against their library by name. The constructors either build default bands and a default limiter
 * or convert a stored OutputPreset. In both cases the limiter is bounded by the given amplifier's
 * maximum output voltage and power. Clone produces a deep copy whose bands and limiter are new
 * objects.
 */
using System.Windows;
using System.Windows.Controls;

using Caliburn.Micro;

namespace SollaRa.Audio.Components.ViewModels
{
    public class OutputPresetViewModel : PropertyChangedBase, IOutputPreset
    {
        string m_name;
        public string Name
        {
            get { return m_name; }
            set
            {
                m_name = value;
                NotifyOfPropertyChange(() => Name);
            }
        }

        IEQ m_eq1;
        public IEQ EQ1
        {
            get { return m_eq1; }
            set
            {
                m_eq1 = value;
                NotifyOfPropertyChange(() => EQ1);
            }
        }

        IEQ m_eq2;
        public IEQ EQ2
        {
            get { return m_eq2; }
            set
            {
                m_eq2 = value;
                NotifyOfPropertyChange(() => EQ2);
            }
        }


        IEQ m_eq3;
        public IEQ EQ3
        {
            get { return m_eq3; }
            set
            {
                m_eq3 = value;
                NotifyOfPropertyChange(() => EQ3);
            }
        }


        IEQ m_eq4;
        public IEQ EQ4
        {
            get { return m_eq4; }
            set
            {
                m_eq4 = value;
                NotifyOfPropertyChange(() => EQ4);
            }
        }
        ILimiter m_limiter;
        public ILimiter Limiter
        {
            get { return m_limiter; }
            set
            {
                m_limiter = value;
                NotifyOfPropertyChange(() => Limiter); }

        }
        /// <summary>
        /// Leaves all bands and the limiter null; Clone fills them in through its object
        /// initializer.
        /// </summary>
        public OutputPresetViewModel()
        {
           
        }
        public OutputPresetViewModel(string name, IAmplifier amplifier)
        {
            Name = name;

            // The default bands differ only in name and in the fourth argument: 50, 100, 500 and
            // 2000.
            EQ1 = new EQViewModel("Band1", FilterState.FilterON, 4, 50, 0, 1);
            EQ2 = new EQViewModel("Band2", FilterState.FilterON, 4, 100, 0, 1);
            EQ3 = new EQViewModel("Band3", FilterState.FilterON, 4, 500, 0,1);
            EQ4 = new EQViewModel("Band4", FilterState.FilterON, 4, 2000, 0,1);
            // Voltage 50 is only a request: the limiter constructor lowers it to the amplifier's
            // MaxOutVoltage and to what MaxOutPower allows at impedance 4.
            Limiter = new LimiterViewModel("Limit", 50, 4, amplifier.MaxOutVoltage,amplifier.MaxOutPower);
        }
        public OutputPresetViewModel(OutputPreset preset, IAmplifier amplifier)
        {
            Name = preset.Name;
            EQ1 = new EQViewModel(preset.EQ1);
            EQ2 = new EQViewModel(preset.EQ2);
            EQ3 = new EQViewModel(preset.EQ3);
            EQ4 = new EQViewModel(preset.EQ4);
            // The stored voltage and impedance are clamped again against this amplifier, so they
            // can come out lower than the saved values.
            Limiter = new LimiterViewModel(preset.Limiter.Name, preset.Limiter.Voltage, preset.Limiter.Impedance, amplifier.MaxOutVoltage,amplifier.MaxOutPower);
        }
        public IOutputPreset Clone()
        {
            // The casts need the concrete view-model types: if a Clone returns another type, the
            // cast throws InvalidCastException. Assigning through the setters raises
            // PropertyChanged for each member of the new object.
            return new OutputPresetViewModel()
            {
                Name = this.Name,
                EQ1 = (EQViewModel)this.EQ1.Clone(),
                EQ2 = (EQViewModel)this.EQ2.Clone(),
                EQ3 = (EQViewModel)this.EQ3.Clone(),
                EQ4 = (EQViewModel)this.EQ4.Clone(),
                Limiter = (LimiterViewModel)this.Limiter.Clone()
            };


        }

    }
}
