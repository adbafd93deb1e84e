namespace UIControl
{
    using SollaRa.Audio.Components;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// One EQ band: state, type, frequency, boost and Q of EQ, edited through the theme template.
    /// </summary>
    public class EQControl : Control
    {
        static EQControl()
        {
            EQProperty = DependencyProperty.Register(nameof(EQ), typeof(IEQ), typeof(EQControl));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EQControl), new FrameworkPropertyMetadata(typeof(EQControl)));
        }

        /// <summary>
        /// Identifies the <see cref="EQ"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EQProperty;

        public IEQ EQ
        {
            get { return (IEQ)GetValue(EQProperty); }
            set { SetValue(EQProperty, value); }
        }

        /// <summary>
        /// FilterType's named values by the int that IEQ.Type holds.
        /// </summary>
        public static Dictionary<int, string> Types { get; } =
            Enum.GetValues(typeof(FilterType)).Cast<FilterType>().ToDictionary(t => (int)t, t => t.ToString());

        public static Array States { get; } = Enum.GetValues(typeof(FilterState));
    }
}
