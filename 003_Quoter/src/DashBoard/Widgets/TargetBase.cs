/*
 * Holds the values one radial target gauge binds to: the value range, the current value, the
 * period, and start and end points for bronze, silver, gold, platinum and over-target bands. Each
 * setter raises a property change only when its value differs. The four medal Start setters also
 * set the matching visibility on every assignment. Prepare takes the gauge maximum and derives the
 * band ends from the starts, then queues ResetRanges on the dispatcher. Ranges lazily builds a
 * Telerik GaugeRangeCollection from the current values whenever it is empty. Clearing it and
 * raising "Ranges" makes a bound scale rebuild its bands on the next read.
 */
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Gauge;
using Quoter.Targets;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace Quoter.DashBoard.Widgets
{
    /// <summary>
    /// Derived targets override RefreshCurrentTargetValue to load their values; this base only
    /// stores and arranges them.
    /// </summary>
    public class TargetBase : ViewModel
    {
        internal int TargetID;
        /// <summary>
        /// Width of each coloured band; the outline band uses a fixed 0.01.
        /// </summary>
        internal double RangeWidth = 0.1;
        /// <summary>
        /// When false, BuildRanges adds no thin band spanning MinValue to MaxValue.
        /// </summary>
        internal bool ShowScaleOutline = true;

        public TargetBase() { }

        private double m_MinValue;
        public double MinValue
        {
            get { return m_MinValue; }
            set
            {
                if (m_MinValue != value)
                {
                    m_MinValue = value;
                    OnPropertyChanged("MinValue");
                }
            }
        }

        private double m_MaxValue;
        public double MaxValue
        {
            get { return m_MaxValue; }
            set
            {
                if (m_MaxValue != value)
                {
                    m_MaxValue = value;
                    OnPropertyChanged("MaxValue");
                }
            }
        }

        private double m_CurrentValue;
        public double CurrentValue
        {
            get { return m_CurrentValue; }
            set
            {
                if (m_CurrentValue != value)
                {
                    m_CurrentValue = value;
                    OnPropertyChanged("CurrentValue");
                }
            }
        }

        private double m_BronzeStart;
        public double BronzeStart
        {
            get { return m_BronzeStart; }
            set
            {
                if (m_BronzeStart != value)
                {
                    m_BronzeStart = value;
                    OnPropertyChanged("BronzeStart");
                }
                // Recomputed even when the value is unchanged, so a start of exactly 0 hides the
                // band. For example, setting BronzeStart to 0 makes BronzeVisibility Hidden.
                BronzeVisibility = (value == 0) ? Visibility.Hidden : Visibility.Visible;
            }
        }

        private double m_BronzeEnd;
        public double BronzeEnd
        {
            get { return m_BronzeEnd; }
            set
            {
                if (m_BronzeEnd != value)
                {
                    m_BronzeEnd = value;
                    OnPropertyChanged("BronzeEnd");
                }
            }
        }

        private double m_SilverStart;
        public double SilverStart
        {
            get { return m_SilverStart; }
            set
            {
                if (m_SilverStart != value)
                {
                    m_SilverStart = value;
                    OnPropertyChanged("SilverStart");
                }
                SilverVisibility = (value == 0) ? Visibility.Hidden : Visibility.Visible;
            }
        }

        private double m_SilverEnd;
        public double SilverEnd
        {
            get { return m_SilverEnd; }
            set
            {
                if (m_SilverEnd != value)
                {
                    m_SilverEnd = value;
                    OnPropertyChanged("SilverEnd");
                }
            }
        }

        private double m_GoldStart;
        public double GoldStart
        {
            get { return m_GoldStart; }
            set
            {
                if (m_GoldStart != value)
                {
                    m_GoldStart = value;
                    OnPropertyChanged("GoldStart");
                }
                GoldVisibility = (value == 0) ? Visibility.Hidden : Visibility.Visible;
            }
        }

        private double m_GoldEnd;
        public double GoldEnd
        {
            get { return m_GoldEnd; }
            set
            {
                if (m_GoldEnd != value)
                {
                    m_GoldEnd = value;
                    OnPropertyChanged("GoldEnd");
                }
            }
        }

        private double m_PlatinumStart;
        public double PlatinumStart
        {
            get { return m_PlatinumStart; }
            set
            {
                if (m_PlatinumStart != value)
                {
                    m_PlatinumStart = value;
                    OnPropertyChanged("PlatinumStart");
                }
                PlatinumVisibility = (value == 0) ? Visibility.Hidden : Visibility.Visible;
            }
        }

        private double m_PlatinumEnd;
        public double PlatinumEnd
        {
            get { return m_PlatinumEnd; }
            set
            {
                if (m_PlatinumEnd != value)
                {
                    m_PlatinumEnd = value;
                    OnPropertyChanged("PlatinumEnd");
                }
            }
        }

        /// <summary>
        /// The over-target band has no visibility flag, and Prepare leaves its start and end
        /// unchanged.
        /// </summary>
        private double m_OverTargetStart;
        public double OverTargetStart
        {
            get { return m_OverTargetStart; }
            set
            {
                if (m_OverTargetStart != value)
                {
                    m_OverTargetStart = value;
                    OnPropertyChanged("OverTargetStart");
                }
            }
        }

        private double m_OverTargetEnd;
        public double OverTargetEnd
        {
            get { return m_OverTargetEnd; }
            set
            {
                if (m_OverTargetEnd != value)
                {
                    m_OverTargetEnd = value;
                    OnPropertyChanged("OverTargetEnd");
                }
            }
        }

        private double m_MajorTickStep;
        public double MajorTickStep
        {
            get { return m_MajorTickStep; }
            set
            {
                if (m_MajorTickStep != value)
                {
                    m_MajorTickStep = value;
                    OnPropertyChanged("MajorTickStep");
                }
            }
        }

        private DateTime m_CurrentPeriodStart;
        public DateTime CurrentPeriodStart
        {
            get { return m_CurrentPeriodStart; }
            set
            {
                if (m_CurrentPeriodStart != value)
                {
                    m_CurrentPeriodStart = value;
                    OnPropertyChanged("CurrentPeriodStart");
                }
            }
        }

        private DateTime m_CurrentPeriodEnd;
        public DateTime CurrentPeriodEnd
        {
            get { return m_CurrentPeriodEnd; }
            set
            {
                if (m_CurrentPeriodEnd != value)
                {
                    m_CurrentPeriodEnd = value;
                    OnPropertyChanged("CurrentPeriodEnd");
                }
            }
        }

        private int m_DaysRemaining;
        public int DaysRemaining
        {
            get { return m_DaysRemaining; }
            set
            {
                if (m_DaysRemaining != value)
                {
                    m_DaysRemaining = value;
                    OnPropertyChanged("DaysRemaining");
                }
            }
        }

        private string m_TargetName;
        public string TargetName
        {
            get { return m_TargetName; }
            set
            {
                if (m_TargetName != value)
                {
                    m_TargetName = value;
                    OnPropertyChanged("TargetName");
                }
            }
        }
    
        private Visibility m_BronzeVisibility;
        public Visibility BronzeVisibility
        {
            get { return m_BronzeVisibility;}
            set
            {
                if(m_BronzeVisibility!=value) { m_BronzeVisibility=value; OnPropertyChanged(nameof(BronzeVisibility)); }
                
            }
        }
        private Visibility m_SilverVisibility;
        public Visibility SilverVisibility
        {
            get { return m_SilverVisibility; }
            set
            {
                if (m_SilverVisibility != value) { m_SilverVisibility = value; OnPropertyChanged(nameof(SilverVisibility)); }

            }
        }
        private Visibility m_GoldVisibility;
        public Visibility GoldVisibility
        {
            get { return m_GoldVisibility; }
            set
            {
                if (m_GoldVisibility != value) { m_GoldVisibility = value; OnPropertyChanged(nameof(GoldVisibility)); }

            }
        }

        /// <summary>
        /// Default does nothing and completes at once.
        /// </summary>
        internal virtual Task RefreshCurrentTargetValue(int id)
        {
            return Task.CompletedTask;
        }

        private Visibility m_PlatinumVisibility;
        public Visibility PlatinumVisibility
        {
            get { return m_PlatinumVisibility; }
            set
            {
                if (m_PlatinumVisibility!=value) { m_PlatinumVisibility=value; OnPropertyChanged(nameof(PlatinumVisibility)); }
                
            }
        }

        /// <summary>
        /// Null until first read.
        /// </summary>
        Telerik.Windows.Controls.Gauge.GaugeRangeCollection? m_ranges;
        
        public Telerik.Windows.Controls.Gauge.GaugeRangeCollection Ranges
        {
            get 
            {
                // The collection is created on the application's dispatcher thread even when the
                // getter runs on another thread.
                if (m_ranges == null)
                {
                    //turns out you HAVE to create the GaugeRangeCollection in the UI thread apparently regardless of whether you havent yet loaded into XAML
                    Application.Current.Dispatcher.Invoke(()=>m_ranges = new GaugeRangeCollection());
                }
                // An empty collection is rebuilt from the current start and end values, so a
                // cleared collection refills on the next read.
                if (m_ranges.Count == 0)
                {
                    Application.Current.Dispatcher.Invoke(() => BuildRanges());
                }
                return m_ranges; 
            }
            // A new collection is used as given. It is rebuilt only if it is empty when next read.
            set
            {
                m_ranges = value;
                OnPropertyChanged("Ranges");
            }
        }
        /// <summary>
        /// Used to set the dimensions of the pie in relation to the absolute values of its sub-parts
        /// </summary>
        internal double MaxTargetEndRangeValue { get; set; }
        internal SytaBex.Models.Targets.TargetBasedOn? BasedOn { get; set; }

        /// <summary>
        /// Colour strings go through BrushConverter, so both named colours ("Gold") and hex forms
        /// ("#FFD45F13") are accepted. Ticks, stroke and indicator are all transparent, leaving
        /// only the band fill visible.
        /// </summary>
        private GaugeRange CreateRange(string backColourString, string labelForegroundString, double min, double max, double width)
        {
            GaugeRange range= new GaugeRange();
            range.Background=(SolidColorBrush)(new BrushConverter().ConvertFromString(backColourString));
            range.LabelForeground=(SolidColorBrush)(new BrushConverter().ConvertFromString(labelForegroundString));
            range.Min=min;
            range.Max=max;
            range.StartWidth=width;
            range.EndWidth=width;

            range.TickBackground = new SolidColorBrush(Colors.Transparent);
            range.StrokeThickness = 0;
            range.Stroke = new SolidColorBrush(Colors.Transparent);
            // Shares the stroke's transparent brush.
            range.IndicatorBackground = range.Stroke;
            return range;
        }

        internal void ResetRanges()
        {
            // Safe before the first read, since a null collection is skipped. The notification
            // still fires, and bound scales then re-read and rebuild.
            m_ranges?.Clear();
            OnPropertyChanged("Ranges");
        }

        /// <summary>
        /// Each band with a nonzero start is made to end at the running top value. That value
        /// starts at dMax and rises to any higher start found while walking down from platinum to
        /// bronze. For example, with dMax 100, PlatinumStart 120 and GoldStart 80, PlatinumEnd is
        /// 100, while GoldEnd, SilverEnd and BronzeEnd are all 120. A start of 0 sets that band's
        /// end to 0.
        /// </summary>
        internal void Prepare(double dMax)
        {
            MaxValue = dMax;
            MaxTargetEndRangeValue = dMax;
            //When the bronzestart is > 0 it means we want to calculate the whole prize % of say 100 for getting gold figure as the whole dial instead of gold/platinum covering 80 -100%
            //So we change the final range (the end of the bar) to match the previous range end

            double dTopRangeValue = dMax;
            PlatinumEnd = (PlatinumStart == 0) ? 0 : dMax;

            // Taken after PlatinumEnd is set, so platinum itself never ends above dMax.
            dTopRangeValue = System.Math.Max(dTopRangeValue, PlatinumStart);

            GoldEnd = (GoldStart == 0) ? 0 : dTopRangeValue;

            dTopRangeValue = System.Math.Max(dTopRangeValue, GoldStart);

            SilverEnd = (SilverStart == 0) ? 0 : dTopRangeValue;

            dTopRangeValue = System.Math.Max(dTopRangeValue, SilverStart);

            BronzeEnd = (BronzeStart == 0) ? 0 : dTopRangeValue;
            

            //Ok - not exactly clean doing this as a manner of course but
            //ensures starts/ends are 'relative' to each other on the gauge range (or else they will gap)
            //might be nice to have more elegance in this process but hey
            Application.Current.Dispatcher.BeginInvoke(() => ResetRanges());
        }


        /// <summary>
        /// Fills the existing collection in place. It is only called through the Ranges getter,
        /// which makes sure the collection exists first.
        /// </summary>
        private void BuildRanges()
        {
            //Build and apply ranges
            m_ranges.Clear(); //In case recalc is called
            // Bands go in a fixed order: bronze, silver, gold, platinum, then over-target.
            m_ranges.Add(CreateRange("#FFD45F13", "#FFD45F13", BronzeStart, BronzeEnd, RangeWidth));
            m_ranges.Add(CreateRange("#FFDBD5D5", "#FFDBD5D5", SilverStart, SilverEnd, RangeWidth));
            m_ranges.Add(CreateRange("Gold", "Gold", GoldStart, GoldEnd, RangeWidth));
            m_ranges.Add(CreateRange("#FFE5E5E5", "#FFD45F13", PlatinumStart, PlatinumEnd, RangeWidth));
            m_ranges.Add(CreateRange("#FF149A14", "#FFE5E5E5", OverTargetStart, OverTargetEnd, RangeWidth));
            // A thin outline band covering the whole scale from MinValue to MaxValue.
            if(ShowScaleOutline) m_ranges.Add(CreateRange("#FF6F6F6F", "#FFE5E5E5", MinValue, MaxValue, 0.01d));
            // A bound scale's handler reads Ranges again, but the collection is no longer empty,
            // so the same filled collection comes back without another rebuild.
            OnPropertyChanged("Ranges");
        }
    }

}
