/*
 * Models one equalizer filter for a WPF view, using Caliburn.Micro property notification, and
 * computes its frequency response for plotting. Each of the State, Type, Freq, Boost and Q setters
 * raises a typed old/new event where one exists, sets IsChanged, raises FilterChanged and
 * AudioFilterChanged, then notifies bindings. SetFilterParamter writes all five at once with fewer
 * events. State and IsFilterOn update each other, and State picks FilterColorLast.
 * CalculateFilterModule and CalculateFilterFase sample CalculateFilterFdt on a log grid from 20 to
 * 20000 into ModuleList and FaseList and clear IsChanged, so IsChanged shows whether those lists
 * lag the parameters.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Windows;
using System.Windows.Media;
using Caliburn.Micro;

namespace SollaRa.Audio.Components.ViewModels
{
    public class FilterViewModel : PropertyChangedBase, IFilter
    {
        #region Constants
           
        /// <summary>
        /// Frequency limits read by CheckFreqValidity: the PK pair serves its default branch,
        /// LS_MIN_FREQ the L_SH floor and HS_MAX_FREQ the H_SH ceiling.
        /// </summary>
        private const Double PK_MAX_FREQ = 20000;
        private const Double PK_MIN_FREQ = 20;
        private const Double LS_MAX_FREQ = 20000;
        private const Double LS_MIN_FREQ = 20;
        private const Double HS_MAX_FREQ = 20000;
        private const Double HS_MIN_FREQ = 20;
        /// <summary>
        /// Boost clamp range applied by CheckBoostValidity on every Boost set; the MaxBoost and
        /// MinBoost properties take no part in that clamp.
        /// </summary>
        private const Double FILTER_MAX_BOOST = 12;
        private const Double FILTER_MIN_BOOST = -12;
        private const Double PK_MAX_Q = 10;
        /// <summary>
        /// 0.3f is a float literal, so as a double the floor is about 0.30000001, and a requested Q
        /// of exactly 0.3 is raised to that value.
        /// </summary>
        private const Double PK_MIN_Q = 0.3f;
        /// <summary>
        /// Shelving Q range; it equals the peaking range, so every branch of CheckQValidity clamps
        /// to the same bounds.
        /// </summary>
        private const Double SHELVING_MAX_Q = 10;
        private const Double SHELVING_MIN_Q = 0.3f;

        #endregion

        #region Fields
            
        /// <summary>
        /// Magnitude samples in dB, refilled by CalculateFilterModule. Each constructor creates the
        /// list once and later code only clears it, so a reference taken from ModuleList keeps
        /// seeing new results.
        /// </summary>
        private List<Double> m_moduleList;
        /// <summary>
        /// Phase samples in degrees, refilled by CalculateFilterFase and CalculateFilterFaseRad.
        /// </summary>
        private List<Double> m_faseList;
        private Color m_filterColor;
        private Color m_filterColorLast;
        private bool _isSingleFilterEnable;
        /// <summary>
        /// Set by every parameter setter and by SetFilterParamter, and cleared by the Calculate
        /// methods; true means the sample lists are older than the parameters.
        /// </summary>
        private bool _isChanged;
        private Int32 _index;
       
        private FilterState _state;
        private Int32 _type;
        private Int32 _freq;
        private Double _boost;
        private Double _q;
        private bool _param;

        /// <summary>
        /// Start at 15 and -15 in the parameterless constructor and are set to 12 and -12 by the
        /// other one.
        /// </summary>
        private double _maxBoost;
        private double _minBoost;

        private bool _isFilterOn;

        /// <summary>
        /// oldFreq and oldBoost are the last values seen by SetFilterParamter, starting at 0. Only
        /// that method reads or writes them, so they can differ from values set through the
        /// properties.
        /// </summary>
        private double oldFreq = 0;
        private double oldBoost = 0;
        private double oldQ = 0;


        #endregion


        #region Accessors


        public List<Double> ModuleList
        {
            get { return m_moduleList; }
        }
        public List<Double> FaseList
        {
            get { return m_faseList; }
        }
        /// <summary>
        /// Raises ColorChanged while the field still holds the old color, then calls OnStateChanged
        /// so FilterColorLast follows the new color when the state is FilterON. It raises
        /// FilterChanged but not AudioFilterChanged. There is no equality check, so assigning the
        /// same color still raises every event.
        /// </summary>
        public Color FilterColor
        {
            get { return m_filterColor; }
            set
            {
                this.OnFilterColorChanged(m_filterColor, value);
                m_filterColor = value;
                this.OnFilterChanged();
                this.OnStateChanged();
                NotifyOfPropertyChange(() => FilterColor);
            }
        }
        /// <summary>
        /// Written by OnStateChanged: a copy of FilterColor when the state is FilterON, and a fixed
        /// color literal when it is FilterOFF.
        /// </summary>
        public Color FilterColorLast
        {
            get { return m_filterColorLast; }
            set
            {
                m_filterColorLast = value;
                NotifyOfPropertyChange(() => FilterColorLast);
            }
        }
        

        /// <summary>
        /// Raises SelectionChanged with the old and new values before storing, then FilterChanged;
        /// it neither marks IsChanged nor raises AudioFilterChanged.
        /// </summary>
        public Boolean IsEnable
        {
            get { return _isSingleFilterEnable; }
            set
            {
                this.OnFilterSelectionChanged(_isSingleFilterEnable, value);
                _isSingleFilterEnable = value;
                this.OnFilterChanged();
                NotifyOfPropertyChange(() => IsEnable);
            }
        }

        public Boolean IsChanged
        {
            get { return _isChanged; }
            set
            {
                _isChanged = value;
                NotifyOfPropertyChange(() => IsChanged);
            }
        }
        public Int32 Index
        {
            get { return _index; }
            set
            {
                _index = value;
                NotifyOfPropertyChange(() => Index);
            }
        }
        public String Name { get; set; }
        /// <summary>
        /// Stores the new state before syncing IsFilterOn. IsFilterOn's setter then finds State
        /// already matching and does not set it back, which keeps the two setters from recursing
        /// into each other.
        /// </summary>
        public virtual FilterState State
        {
            get { return _state; }
            set
            {
                _state = value;
                if (value == FilterState.FilterON)
                {
                    if (!IsFilterOn)
                    {
                        IsFilterOn = true;
                    }
                }
                else if (value == FilterState.FilterOFF)
                {
                    if (IsFilterOn)
                    {
                        IsFilterOn = false;
                    }
                }
               // Runs after the store because OnStateChanged reads _state to choose
               // FilterColorLast.
               OnStateChanged();
                IsChanged = true;
                this.OnFilterChanged();
                // Raised after the field holds the new state, so its arguments carry it.
                this.OnAudioFilterChanged();
                                
                NotifyOfPropertyChange(() => State);
            }
        }
        /// <summary>
        /// Not clamped. Changing Type does not re-clamp Freq or Q for the new type; it raises
        /// TypeChanged and then the same IsChanged, FilterChanged, AudioFilterChanged sequence as
        /// the other parameters.
        /// </summary>
        public virtual Int32 Type
        {
            get { return _type; }
            set
            {
                this.OnTypeChanged(this._type, value);
                _type = value;
                IsChanged = true;
                this.OnFilterChanged();
                this.OnAudioFilterChanged();
                
                NotifyOfPropertyChange(() => Type);
        }
        }
        /// <summary>
        /// Stored as given, because this setter does not call CheckFreqValidity. A Freq of 0 or
        /// below is kept and makes CalculateFilterFdt return zero for every sample.
        /// </summary>
        public  virtual Int32 Freq
        {
            get
            {
                return _freq;
            }
            set
            {
                this.OnFrequencyChanged(this._freq, value);
                _freq = value;
                IsChanged = true;
                this.OnFilterChanged();
                this.OnAudioFilterChanged();

                NotifyOfPropertyChange(() => Freq);
            }
        }
        /// <summary>
        /// CheckBoostValidity clamps first, so BoostChanged, AudioFilterChanged and the field all
        /// see the clamped value; for example, setting 20 stores 12 and setting -15 stores -12.
        /// </summary>
        public virtual Double Boost
        {
            get
            {
                return _boost;
            }
            set
            {
                this.CheckBoostValidity(value, out value);
                this.OnBoostChanged(this._boost, value);
                _boost = value;
                IsChanged = true;
                this.OnFilterChanged();
                this.OnAudioFilterChanged();

                NotifyOfPropertyChange(() => Boost);
            }
        }
        /// <summary>
        /// Clamped through CheckQValidity against the current Type before any event fires; for
        /// example, 25 becomes 10 and 0.1 becomes the 0.3f floor.
        /// </summary>
        public virtual Double Q
        {
            get
            {
                return _q;
            }
            set
            {
                this.CheckQValidity(value, out value);
                this.OnQChanged(this._q, value);
                _q = value;
                IsChanged = true;
                this.OnFilterChanged();
                this.OnAudioFilterChanged();

                NotifyOfPropertyChange(() => Q);
            }
        }

        /// <summary>
        /// The equality guard means a repeated value raises no notification; CheckBoostValidity
        /// does not read this bound.
        /// </summary>
        public double MaxBoost
        {
            get
            {
                return _maxBoost;
            }
            set
            {
                if (_maxBoost == value)
                    return;
                _maxBoost = value;
                NotifyOfPropertyChange(() => MaxBoost);
            }
        }
        public double MinBoost
        {
            get
            {
                return _minBoost;
            }
            set
            {
                if (_minBoost == value)
                    return;
                _minBoost = value;
                NotifyOfPropertyChange(() => MinBoost);
            }
        }
        /// <summary>
        /// Stores and notifies first, then changes State only when it disagrees. For example,
        /// setting true while State is FilterOFF sets State to FilterON; State's setter sees
        /// IsFilterOn already true and leaves it alone, so State's events run once.
        /// </summary>
        public bool IsFilterOn
        {
            get
            {
                return _isFilterOn;
            }
            set
            {
                _isFilterOn = value;
                NotifyOfPropertyChange(() => IsFilterOn);
                if (_isFilterOn && State == FilterState.FilterOFF)
                {
                    State = FilterState.FilterON;
                }
                else
                {
                    if (!_isFilterOn && State == FilterState.FilterON)
                    {
                        State = FilterState.FilterOFF;
                    }
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// FilterChanged fires from the FilterColor, IsEnable and parameter setters, from
        /// FilterUpdate and from SetFilterParamter. AudioFilterChanged fires only from the State,
        /// Type, Freq, Boost and Q setters.
        /// </summary>
        public event FilterChangedEventHandler FilterChanged;
        public event AudioFilterChangedEventHandler AudioFilterChanged;
        public event SingleFilterChangedEventHandler FilterVisibilityChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<Double>> FrequencyChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<Double>> BoostChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<Double>> QChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<Int32>> TypeChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<Boolean>> ParamChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<Color>> ColorChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<Boolean>> SelectionChanged;
        #endregion

        /// <summary>
        /// Leaves State at FilterOFF and Freq, Boost, Q and Type at 0. Until Freq and Q are set
        /// above 0, CalculateFilterFdt returns zero for every sample.
        /// </summary>
        public FilterViewModel()
            :base()
        {
            m_moduleList = new List<Double>();
            m_faseList = new List<Double>();
            _maxBoost = 15;
            _minBoost = -15;
            _index = 0;
        }

        /// <summary>
        /// Assigns through the public setters, so clamping and events apply. Q is set before Type,
        /// so CheckQValidity sees Type 0 and takes its default branch, which has the same bounds.
        /// FilterColor comes last, and its setter calls OnStateChanged again, so FilterColorLast
        /// ends up as this color when the state is FilterON.
        /// </summary>
        public FilterViewModel(FilterState state, Int32 type, Int32 freq, Double boost, Double q)
        {
            this.m_moduleList = new List<Double>();
            this.m_faseList = new List<Double>();
            this.State = state;
            this.Freq = freq;
            this.Boost = boost;
            this.Q = q;
            this.Type = type;
            this.MaxBoost = FILTER_MAX_BOOST;
            this.MinBoost = FILTER_MIN_BOOST;
            _index = 0;
            this.FilterColor = (Color)ColorConverter.ConvertFromString("#3eb5f1");
        }

        #region Protected Methods

        /// <summary>
        /// When called from the Freq setter, the field still holds the old value, so a handler
        /// reading Freq sees the old one. When called from SetFilterParamter, the field already
        /// holds the new value.
        /// </summary>
        protected virtual void OnFrequencyChanged(Double OldValue, Double NewValue)
        {
            if (FrequencyChanged != null)
            {
                FrequencyChanged(this, new RoutedPropertyChangedEventArgs<double>(OldValue, NewValue));
            }
        }

        /// <summary>
        /// Same timing as OnFrequencyChanged: from the Boost setter the old field value is still in
        /// place, and from SetFilterParamter it is not.
        /// </summary>
        protected virtual void OnBoostChanged(Double OldValue, Double NewValue)
        {
            if (BoostChanged != null)
            {
                BoostChanged(this, new RoutedPropertyChangedEventArgs<double>(OldValue, NewValue));
            }
        }
        protected virtual void OnQChanged(Double OldValue, Double NewValue)
        {
            if (QChanged != null)
            {
                QChanged(this, new RoutedPropertyChangedEventArgs<double>(OldValue, NewValue));
            }
        }
        /// <summary>
        /// Only writes FilterColorLast and is called from the State and FilterColor setters.
        /// Through FilterColorLast's setter it raises a property notification even when the color
        /// is unchanged.
        /// </summary>
        protected virtual void OnStateChanged()
        {
            if (_state == FilterState.FilterON)
            {
                FilterColorLast = FilterColor;
            }
            else if ( _state == FilterState.FilterOFF )
            {
                FilterColorLast = (Color)ColorConverter.ConvertFromString("#626262");
            }
        }
        protected virtual void OnTypeChanged(Int32 OldValue, Int32 NewValue)
        {
            if (TypeChanged != null)
            {
                TypeChanged(this, new RoutedPropertyChangedEventArgs<Int32>(OldValue, NewValue));
            }
        }


        /// <summary>
        /// Raises FilterChanged without changing any value or IsChanged, so callers can prompt
        /// listeners on demand.
        /// </summary>
        public void FilterUpdate()
        {
            this.OnFilterChanged();
        }
        protected virtual void OnFilterChanged()
        {
            // Copying the delegate into a local first means a handler removed between the null
            // check and the call cannot leave a null to invoke.
            FilterChangedEventHandler eh = FilterChanged;
            if (eh != null)
            {
                FilterChangedEventArgs ea = new FilterChangedEventArgs("");
                eh(this, ea);
            }
        }

        /// <summary>
        /// Reads the fields, so it must run after the new value is stored; each setter that calls
        /// it does so last, just before the property notification.
        /// </summary>
        protected virtual void OnAudioFilterChanged()
        {
            AudioFilterChangedEventHandler eh = AudioFilterChanged;
            if (eh != null)
            {
                AudioFilterChangedEventArgs ea = new AudioFilterChangedEventArgs(this._freq,this._boost, this._q, this._type, this._state);
                eh(this, ea);
            }
        }
        protected virtual void OnFilterVisibilityChanged()
        {
            SingleFilterChangedEventHandler eh = FilterVisibilityChanged;
            if (eh != null)
            {
                eh(this);
            }
        }

        protected virtual void OnFilterColorChanged(Color oldValue, Color newValue)
        {
            if (ColorChanged != null)
            {
                ColorChanged(this, new RoutedPropertyChangedEventArgs<Color>(oldValue, newValue));
            }
        }

        protected virtual void OnFilterColorLastChanged(Color oldValue, Color newValue)
        {
        }

        protected virtual void OnFilterSelectionChanged(Boolean oldValue, Boolean newValue)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new RoutedPropertyChangedEventArgs<Boolean>(oldValue, newValue));
            }
        }

        #endregion


        #region Calculate

        /// <summary>
        /// Sets the filter paramter.
        /// </summary>
        public void SetFilterParamter(FilterState state, Int32 type, Int32 freq, Double boost, Double q)
        {
            // Writes all five fields directly and bypasses the setters. There is no clamping, no
            // TypeChanged, QChanged or AudioFilterChanged, and no IsFilterOn sync; only Boost and
            // Freq get property notifications.
            _type = type;
            _state = state;
            _freq = freq;
            _boost = boost;
            _q = q;
            // Compares against oldBoost, not the previous _boost. So if Boost was already 3
            // through the setter, a first call with boost 3 still raises BoostChanged(0, 3).
            if (_boost != oldBoost)
            {
                OnBoostChanged(oldBoost, _boost);
                oldBoost = _boost;
                NotifyOfPropertyChange(() => Boost);
            }
            // Same pattern for frequency; calling again with an unchanged freq raises neither the
            // event nor the notification.
            if (_freq != oldFreq)
            {
                OnFrequencyChanged(oldFreq, _freq);
                oldFreq = freq;
                NotifyOfPropertyChange(() => Freq);
            }
            // FilterChanged fires on every call, even when no value differs.
            IsChanged = true;
            this.OnFilterChanged();
        }
        /// <summary>
        /// Steps log10(f) from log10(20) to just below log10(20000) in increments of 3/precision
        /// decades; precision 300 gives 0.01-decade steps and about 300 points. Precision must be
        /// positive: 0 yields one sample at 20, and a negative value never ends the loop. Unlike
        /// CalculateFilterModule, it does not check State, so an OFF filter still gets its active
        /// phase curve.
        /// </summary>
        public void CalculateFilterFase(double precision)
        {
            var dec_i = Math.Log10(20);
            var dec_f = Math.Log10(20000);
            var step = (dec_f - dec_i) / precision;
            double oldPos = 0;
            FaseList.Clear();
            for (double i = dec_i; i < dec_f; i += step)
            {
               
                var f = Math.Pow(10.0, i);
                if (f != oldPos)
                {
                    // Complex.Phase is in radians within -π to π, so each stored value lies within
                    // -180 to 180 degrees.
                    FaseList.Add((CalculateFilterFdt(f, this.Freq, this.Boost, this.Q, this.Type)).Phase *180 / Math.PI);
                }
            }
            this.IsChanged = false;
        }
        /// <summary>
        /// Fills FaseList on the same grid and by the same formula as CalculateFilterFase, storing
        /// degrees, and clears IsChanged.
        /// </summary>
        public void CalculateFilterFaseRad(double precision)
        {
            var dec_i = Math.Log10(20);
            var dec_f = Math.Log10(20000);
            var step = (dec_f - dec_i) / precision;
            double oldPos = 0;
            FaseList.Clear();
            for (double i = dec_i; i < dec_f; i += step)
            {

                var f = Math.Pow(10.0, i);
                if (f != oldPos)
                {
                    FaseList.Add((CalculateFilterFdt(f, this.Freq, this.Boost, this.Q, this.Type)).Phase * 180 / Math.PI);
                }
            }
            this.IsChanged = false;
        }


        /// <summary>
        /// Uses the same grid as CalculateFilterFase and stores 20·log10 of the response magnitude.
        /// A zero response from CalculateFilterFdt, as with Freq or Q of 0 or a Type its switch
        /// does not list, gives negative infinity.
        /// </summary>
        public void CalculateFilterModule(double precision)
        {
            var dec_i = Math.Log10(20);
            var dec_f = Math.Log10(20000);
            var step = (dec_f - dec_i) / precision;
            double oldPos = 0;
            ModuleList.Clear(); 
            for (double i = dec_i; i < dec_f; i += step)
            {
                var f = Math.Pow(10.0, i );
               
                if (f != oldPos)
                {
                    // With the state FilterOFF, every point is 20·log10(1) = 0 dB, a flat line,
                    // whatever the other parameters are.
                    if(State == FilterState.FilterOFF)
                    { 
                        ModuleList.Add(20 * Math.Log10(1));
                    }
                    else
                    {
                       // Example: a PEQ with Boost 6 sampled at f equal to Freq has magnitude G² ≈
                       // 1.995, giving about 6 dB.
                       ModuleList.Add(20 * Math.Log10(CalculateFilterFdt(f, this.Freq, this.Boost, this.Q, this.Type).Magnitude));
                    }
                }
            }
            // IsChanged is shared with the phase methods, so recalculating only the module also
            // marks FaseList as current.
            this.IsChanged = false;
        }
        /// <summary>
        /// Returns 2^(k + precision), where k is 4, 3, 2 or 0 for freq in [10,100), [100,1000),
        /// [1000,10000) or [10000,100000). For example, freq 500 with precision 1 gives 2^4 = 16.
        /// Any freq outside 10 to 99999 returns 0.
        /// </summary>
        private Double calculateStepFactor(Int32 freq, Int32 precision)
        {
            Double parameter = 0;
            if (freq >= 10 && freq < 100)
            {
                parameter = Math.Pow(2, (4 + precision));
            }
            else if (freq >= 100 && freq < 1000)
            {
                parameter = Math.Pow(2, (3 + precision));
            }
            else if (freq >= 1000 && freq < 10000)
            {
                parameter = Math.Pow(2, (2 + precision));
            }
            else if (freq >= 10000 && freq < 100000)
            {
                parameter = Math.Pow(2, (precision));
            }
            return parameter;
        }
        /// <summary>
        /// Returns the response in dB at frequency f for a filter centred at fzero, clamped to ±30.
        /// A non-positive f, fzero or Q, a thrown exception or a type the switch does not list each
        /// give 0. omega is f/fzero, since the 2π factors cancel.
        /// </summary>
        private Double Calculate(Double f, Double fzero, Double boost, Double Q, Int32 filterType)
        {
            Double magnitude = 0.0f;
            Double gain = 40;
            // G = 10^(boost/40), so G² is the boost as a linear amplitude; boost 12 gives G ≈
            // 1.995 and G² ≈ 3.98.
            Double G = Math.Pow(10, (boost / gain));
            Double w0 = 2 * Math.PI * fzero;
            Double omega = 2 * Math.PI *f / w0;

            if (f <= 0 || fzero <= 0 || Q <= 0)
                return 0f;
            try
            {
                switch (filterType)
                {
                    case (int)FilterType.PEQ: // PEQ
                        // At omega 1, den reduces to 1/(G·Q)², denRe to 1/Q² and denIm to 0. The
                        // ratio is then G², so the result equals boost in dB, for example 6 dB for
                        // boost 6.
                        Double den = Math.Pow((1 - Math.Pow(omega, 2)), 2) + Math.Pow(omega * (1 / (G * Q)), 2);
                        Double denRe = Math.Pow(omega / Q, 2) + Math.Pow((1 - Math.Pow(omega, 2)), 2);
                        Double denIm = (1 - Math.Pow(omega, 2)) * ((G * omega / Q) - omega / (G * Q));

                        magnitude = 20 * Math.Log10(Math.Sqrt((Math.Pow(denRe / den, 2) + Math.Pow(denIm / den, 2))));
                        break;
                    case (int)FilterType.L_SH: // L_SH
                        // At omega 0 the ratio is G², so the low end sits at the full boost.
                        Double num = Math.Pow(1 - G * Math.Pow(omega, 2), 2) + G * Math.Pow(omega / Q, 2);
                        Double numRe = (G * ((G - Math.Pow(omega, 2)) * (1 - G * Math.Pow(omega, 2)) + G * Math.Pow((omega / Q), 2)));
                        Double numIm = (G * omega * (Math.Sqrt(G) / Q) * (1 - G) * (1 + Math.Pow(omega, 2)));

                        magnitude = 20 * Math.Log10(Math.Sqrt(Math.Pow(numRe / num, 2) + Math.Pow(numIm / num, 2)));

                        break;
                    case (int)FilterType.H_SH: // H_SH
                        // At omega 0, numerator and denominator are both G², which gives 0 dB at
                        // the low end.
                        Double numHs = (G * ((1 - G * Math.Pow(omega, 2)) * (G - Math.Pow(omega, 2)) + Math.Pow(Math.Sqrt(G) / Q * omega, 2)));
                        Double hsRe = (G * (omega * (Math.Sqrt(G) / Q) * (G - 1 +  Math.Pow(omega,2)*(G-1))));

                        Double denHs = Math.Pow(G-Math.Pow(omega, 2), 2) + Math.Pow(Math.Sqrt(G) / Q * omega, 2);

                        magnitude = 20 * Math.Log10(Math.Sqrt(Math.Pow(numHs / denHs, 2) + Math.Pow(hsRe / denHs, 2)));
                        break;
                    case 5: // LowPass
                        double lpNum = 1 - Math.Pow(omega, 2);
                        double lpNumRe = -(omega /0.7);

                        double lpDen = Math.Pow((1 - Math.Pow(omega, 2)),2) + Math.Pow(omega / 0.7,2);

                        magnitude = 20 * Math.Log10(Math.Sqrt(Math.Pow(lpNum/lpDen, 2) + Math.Pow(lpNumRe/lpDen, 2)));
                        break;
                    case 6: // HighPass
                        double hpNum = (Math.Pow(omega, 2) * (Math.Pow(omega, 2) - 1));
                        double hpNumRe = (omega /0.7 * Math.Pow(omega, 2));
                                                
                        double hpDen = Math.Pow(1 - Math.Pow(omega, 2),2) + Math.Pow(omega/0.7,2);

                        magnitude = 20 * Math.Log10(Math.Sqrt(Math.Pow(hpNum/hpDen,2) + Math.Pow(hpNumRe/ hpDen,2)));
                        break;
                    case (int)FilterType.L_BT12: // L_BT12

                        // This is -10·log10(1 + omega⁴) plus boost: at omega 1 that is about boost
                        // minus 3.01 dB.
                        magnitude = 20 * Math.Log10(1 / Math.Sqrt(1 + Math.Pow(omega, 4))) + boost;
                        break;
                }
                // Limits the result to the ±30 dB range; for example, -45 becomes -30.
                if (magnitude > 30)
                {
                    magnitude = 30;
                }
                else if (magnitude < -30)
                {
                    magnitude = -30;
                }
                return magnitude;
            }
            catch
            {
                return 0f;
            }
        }
        /// <summary>
        /// Phase in degrees for the same cases as Calculate, with 0 for invalid inputs or an
        /// exception. PEQ uses Complex.Phase and L_SH Math.Atan2, both within ±180; the other cases
        /// use Math.Atan of a ratio and so stay within ±90.
        /// </summary>
        private Double CalculateFase(Double f, Double fzero, Double boost, Double Q, Int32 filterType)
        {
            Double fase = 0.0f;
            Double gain = 40;
            Double G = Math.Pow(10, (boost / gain));
            Double w0 = 2 * Math.PI * fzero;
            Double omega = 2 * Math.PI * f / w0;

            if (f <= 0 || fzero <= 0 || Q <= 0)
                return 0f;
            try
            {
                switch (filterType)
                {
                    case (int)FilterType.PEQ: // PEQ
                        Double den = Math.Pow((1 - Math.Pow(omega, 2)), 2) + Math.Pow(omega * (1 / (G * Q)), 2);
                        Double denRe = Math.Pow(omega / Q, 2) + Math.Pow((1 - Math.Pow(omega, 2)), 2);
                        Double denIm = (1 - Math.Pow(omega, 2)) * ((G * omega / Q) - omega / (G * Q));
                        fase = new Complex(denRe / den , denIm / den ).Phase * 180 / Math.PI;
                        break;
                    case (int)FilterType.L_SH: // L_SH
                        Double num = Math.Pow(1 - G * Math.Pow(omega, 2), 2) + G * Math.Pow(omega / Q, 2);
                        Double numRe = (G * ((G - Math.Pow(omega, 2)) * (1 - G * Math.Pow(omega, 2)) + G * Math.Pow((omega / Q), 2)));
                        Double numIm = (G * omega * (Math.Sqrt(G) / Q) * (1 - G) * (1 + Math.Pow(omega, 2)));

                        fase = Math.Atan2(numIm / num, numRe / num) * 180 / Math.PI ;

                        break;
                    case (int)FilterType.H_SH: // H_SH
                        Double numHs = (G * ((1 - G * Math.Pow(omega, 2)) * (G - Math.Pow(omega, 2)) + Math.Pow(Math.Sqrt(G) / Q * omega, 2)));
                        Double hsRe = (G * (omega * (Math.Sqrt(G) / Q) * (G - 1 + Math.Pow(omega, 2) * (G - 1))));

                        Double denHs = Math.Pow(G - Math.Pow(omega, 2), 2) + Math.Pow(Math.Sqrt(G) / Q * omega, 2);

                        fase = Math.Atan(hsRe / denHs / (numHs / denHs)) * 180 / Math.PI;
                        break;
                    case 5: // LowPass
                        double lpNum = 1 - Math.Pow(omega, 2);
                        double lpNumRe = -(omega / 0.7);

                        double lpDen = Math.Pow((1 - Math.Pow(omega, 2)), 2) + Math.Pow(omega / 0.7, 2);
                        fase = Math.Atan(lpNumRe / lpDen / (lpNum / lpDen)) * 180 / Math.PI;
                        break;
                    case 6: // HighPass
                        double hpNum = (Math.Pow(omega, 2) * (Math.Pow(omega, 2) - 1));
                        double hpNumRe = (omega / 0.7 * Math.Pow(omega, 2));

                        double hpDen = Math.Pow(1 - Math.Pow(omega, 2), 2) + Math.Pow(omega / 0.7, 2);

                        fase = Math.Atan(hpNumRe / hpDen / (hpNum / hpDen)) * 180 / Math.PI;
                        break;
                }
                return fase;
            }
            catch
            {
                return 0f;
            }
        }

        /// <summary>
        /// Complex response at f that feeds CalculateFilterModule and both phase methods; each
        /// branch writes its real and imaginary parts over a shared real denominator. A
        /// non-positive f, fzero or Q, an exception or an unlisted type returns Complex zero.
        /// </summary>
        private Complex CalculateFilterFdt(Double f, Double fzero, Double boost, Double Q, Int32 filterType)
        {
            Double gain = 40;
            Complex cpx = new Complex();
            Double G = Math.Pow(10, (boost / gain));
            Double w0 = 2 * Math.PI * fzero;
            Double omega = 2 * Math.PI * f / w0;

            if (f <= 0 || fzero <= 0 || Q <= 0)
                return new Complex();
            try
            {
                switch (filterType)
                {
                    case (int)FilterType.PEQ: // PEQ
                        Double den = Math.Pow((1 - Math.Pow(omega, 2)), 2) + Math.Pow(omega * (1 / (G * Q)), 2);
                        Double denRe = Math.Pow(omega / Q, 2) + Math.Pow((1 - Math.Pow(omega, 2)), 2);
                        Double denIm = (1 - Math.Pow(omega, 2)) * ((G * omega / Q) - omega / (G * Q));
                        cpx = new Complex(denRe / den, denIm / den);
                        break;
                    case (int)FilterType.L_SH: // L_SH
                        Double num = Math.Pow(1 - G * Math.Pow(omega, 2), 2) + G * Math.Pow(omega / Q, 2);
                        Double numRe = (G * ((G - Math.Pow(omega, 2)) * (1 - G * Math.Pow(omega, 2)) + G * Math.Pow((omega / Q), 2)));
                        Double numIm = (G * omega * (Math.Sqrt(G) / Q) * (1 - G) * (1 + Math.Pow(omega, 2)));

                        cpx = new Complex(numRe / num, numIm / num);

                        break;
                    case (int)FilterType.H_SH: // H_SH
                        Double numHs = (G * ((1 - G * Math.Pow(omega, 2)) * (G - Math.Pow(omega, 2)) + Math.Pow(Math.Sqrt(G) / Q * omega, 2)));
                        Double hsRe = (G * (omega * (Math.Sqrt(G) / Q) * (G - 1 + Math.Pow(omega, 2) * (G - 1))));

                        Double denHs = Math.Pow(G - Math.Pow(omega, 2), 2) + Math.Pow(Math.Sqrt(G) / Q * omega, 2);

                        cpx = new Complex(numHs / denHs, hsRe / denHs);
                        break;
                    // Uses the Q argument. At omega 0 the response is 1; at omega 1 the real part
                    // vanishes and the response is -jQ, so its magnitude is Q, for example 0.707
                    // for Q 0.707.
                    case (int)FilterType.LowPass: // LowPass
                        double lpNum = 1 - Math.Pow(omega, 2);
                        double lpNumRe = -(omega / Q);

                        double lpDen = Math.Pow((1 - Math.Pow(omega, 2)), 2) + Math.Pow(omega / Q, 2);
                        cpx = new Complex(lpNum/lpDen,lpNumRe/lpDen);
                        break;
                    // At omega 1 the response is jQ; as omega grows it tends to 1 and the
                    // imaginary part to 0.
                    case (int)FilterType.HighPass: // HighPass
                        double hpNum = (Math.Pow(omega, 2) * (Math.Pow(omega, 2) - 1));
                        double hpNumRe = (omega / Q * Math.Pow(omega, 2));

                        double hpDen = Math.Pow(1 - Math.Pow(omega, 2), 2) + Math.Pow(omega / Q, 2);

                        cpx = new Complex(hpNum/hpDen, hpNumRe/hpDen);
                        break;
                    case 0:
                        // G² is the boost as a linear gain, as the magnitude here is linear.
                        cpx = new Complex(1 / Math.Sqrt(1 + Math.Pow(omega, 4)) * G * G, 0);
                        break;
                    // At omega 1 the real part is 0 and the response is -j/√2, about -3 dB; this
                    // branch has no boost term.
                    case (int)FilterType.L_BT12: // L_BT12
                        double hshNum = 1 - Math.Pow(omega, 2);
                        double hshNumRe = -Math.Sqrt(2) * omega;

                        double hshDen = 1 + Math.Pow(omega, 4);
                        cpx = new Complex(hshNum / hshDen, hshNumRe / hshDen);
                        break;
                    // At omega 0 the response is 0; at omega 1 it is j/√2, also about -3 dB.
                    case (int)FilterType.H_BT12: // H_BT12
                        double hbpNum = Math.Pow(omega, 4) - Math.Pow(omega, 2);
                        double hbpNumRe = Math.Sqrt(2) * Math.Pow(omega, 3);

                        double hbpDen = 1 + Math.Pow(omega, 4);

                        cpx = new Complex(hbpNum / hbpDen, hbpNumRe / hbpDen);
                        break;
                }
                return cpx;
            }
            catch
            {
                return new Complex();
            }
        }

        #endregion

        /// <summary>
        /// Clamps by the current Type: L_SH to 20..12000, H_SH to 1000..20000 and every other type
        /// to 20..20000. For example, H_SH with 500 gives 1000.
        /// </summary>
        protected void CheckFreqValidity(double freq,out double freqOut)
        {
            switch (this.Type)
            {
                default:
                    if ((freq) > PK_MAX_FREQ)
                    {
                        freq = PK_MAX_FREQ;
                    }
                    else if ((freq) < PK_MIN_FREQ)
                    {
                        freq = PK_MIN_FREQ;
                    }
                    break;
                case (int)FilterType.L_SH:
                    if ((freq) > 12000)
                    {
                        freq = 12000;
                    }
                    else if ((freq) < LS_MIN_FREQ)
                    {
                        freq = LS_MIN_FREQ;
                    }
                    break;
                case (int)FilterType.H_SH:
                    if ((freq) > HS_MAX_FREQ)
                    {
                        freq = HS_MAX_FREQ;
                    }
                    else if ((freq) < 1000)
                    {
                        freq = 1000;
                    }
                    break;
            }
            freqOut = freq;
        }
        /// <summary>
        /// A type-independent clamp to ±12. NaN fails both comparisons and passes through
        /// unchanged.
        /// </summary>
        protected void CheckBoostValidity(double boost,out double boostOut)
        {
            if ((boost) > FILTER_MAX_BOOST)
            {
                boost = FILTER_MAX_BOOST;
            }
            else if ((boost) < FILTER_MIN_BOOST)
            {
                boost = FILTER_MIN_BOOST;
            }
            boostOut = boost;
        }
        /// <summary>
        /// All three branches clamp to 0.3f..10, so changing Type never changes Q's range; NaN
        /// likewise passes through unchanged.
        /// </summary>
        protected void CheckQValidity(double q,out double qOut)
        {
            switch (this.Type)
            {
                case (int)FilterType.PEQ:
                    if ((q) > PK_MAX_Q)
                    {
                        q = PK_MAX_Q;
                    }
                    else if ((q) < PK_MIN_Q)
                    {
                        q = PK_MIN_Q;
                    }
                    break;
                case (int)FilterType.L_SH:
                case (int)FilterType.H_SH:
                    if ((q) > SHELVING_MAX_Q)
                    {
                        q = SHELVING_MAX_Q;
                    }
                    else if ((q) < SHELVING_MIN_Q)
                    {
                        q = SHELVING_MIN_Q;
                    }
                    break;
                default:
                    if (q > PK_MAX_Q)
                    {
                        q = PK_MAX_Q;
                    }
                    else if ((q) < PK_MIN_Q)
                    {
                        q = PK_MIN_Q;
                    }
                    break;
            }
            qOut = q;
        }
    }
}
