using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Quoter
{
    
    /// <summary>
    /// A badge is a little circle that can appear over an icon to indicate
    /// a counter of something (e.g. unread messages, etc.)
    /// Use the Count dependency property to specify a value, and the badge control
    /// will appear with an animation when it becomes a non-zero value. It will
    /// animate away when it hits zero.
    /// </summary>
    public partial class Badge : UserControl
    {
        /// <summary>
        /// The number to display within the badge
        /// </summary>
        public int? Count
        {
            get { return (int?)GetValue(CountProperty); }
            // Bindings and styles skip this setter; the property callback re-assigns Count so they
            // also reach the refresh. An unchanged value raises no second callback, so the round
            // trip ends.
            set { SetValue(CountProperty, value); OnCountChanged(); }
        }
        public static readonly DependencyProperty CountProperty = DependencyProperty.Register(
            "Count",
            typeof(int?),
            typeof(Badge),
            new UIPropertyMetadata((int?)null, OnCountChanged));

        /// <summary>
        /// Dependency notification for Count property
        /// </summary>
        public static void OnCountChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var badge = sender as Badge;
            if (badge != null)
            {
                badge.Count = (int?)args.NewValue;
            }
        }

        public bool VisibileAtZero
        {
            get { return (bool)GetValue(VisibileAtZeroProperty); }
            // Only this setter refreshes the badge; the registration has no callback, so a bound
            // value applies at the next Count change.
            set { SetValue(VisibileAtZeroProperty, value); OnCountChanged(); }
        }
        public static readonly DependencyProperty VisibileAtZeroProperty = DependencyProperty.Register(
            "VisibileAtZero",
            typeof(bool),
            typeof(Badge),
            new UIPropertyMetadata(false));

        public Badge()
        {
            InitializeComponent();
            m_storyboardHiding = false;
            this.Visibility = System.Windows.Visibility.Hidden;
            OnCountChanged();
        }


        private void OnCountChanged()
        {
            try
            {
                // Null counts as zero here.
                if (Count != 0 && Count != null)
                {
                    SetVisibility(Visibility.Visible);
                    text.Text = string.Format("{0}", Count);
                }
                else
                {
                    if (VisibileAtZero == false)
                    {
                        SetVisibility(Visibility.Hidden);
                    }
                    else
                    {
                        SetVisibility(Visibility.Visible);
                        // A null Count formats as an empty string, so the badge shows without a
                        // number.
                        text.Text = string.Format("{0}", Count);
                    }
                }
            }
            catch (Exception) { }
        }

        private void SetVisibility(Visibility vis)
        {
            if (vis == Visibility.Visible)
            {
                // IF we want to show, set that then animate onscreen
                this.Visibility = vis;
                AnimateShow();
            }
            else
            {
                // If we want to hide, animate off then set the variable afterwards (in the storyboard event)
                AnimateHide();
            }
        }

        private void AnimateShow()
        {
            m_storyboardHiding = false;
            Animate(0, 1, 500);
        }

        private void AnimateHide()
        {
            m_storyboardHiding = true;
            Animate(1, 0, 200);
        }

        /// <summary>
        /// A show started before a pending hide completes clears this, so the older storyboard's
        /// Completed leaves the badge visible.
        /// </summary>
        private bool m_storyboardHiding;

        private void Animate(double from, double to, int millis)
        {
            Storyboard sb = new Storyboard();
            // We need to start the animation at the right point or we look strange
            double scaleFactor = from == 0 ? 0 : 1;

            ScaleTransform transform = new ScaleTransform(scaleFactor, scaleFactor);
            theBorder.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            theBorder.RenderTransform = transform;

            // Each run waits 2 s, then lasts millis: a show ends about 2.5 s after the change, a
            // hide about 2.2 s, when Visibility becomes Hidden.
            var animationX = new DoubleAnimation()
            {
                BeginTime = TimeSpan.FromSeconds(2),
                Duration = TimeSpan.FromMilliseconds(millis),
                From = from,
                To = to,
                EasingFunction = new BackEase() { Amplitude = 1, EasingMode = EasingMode.EaseOut }
            };

            // The target property is attached to the animation itself, so one instance cannot
            // drive both ScaleX and ScaleY.
            var animationY = animationX.Clone();
            sb.Children.Add(animationX);
            sb.Children.Add(animationY);

            Storyboard.SetTargetProperty(animationX, new PropertyPath("RenderTransform.ScaleX"));
            Storyboard.SetTargetProperty(animationY, new PropertyPath("RenderTransform.ScaleY"));

            Storyboard.SetTarget(animationX, theBorder);
            Storyboard.SetTarget(animationY, theBorder);

            sb.Completed += storyboard_Completed;
            sb.Begin();
        }

        private void storyboard_Completed(object sender, EventArgs e)
        {
            if (m_storyboardHiding)
            {
                this.Visibility = Visibility.Hidden;
                m_storyboardHiding = false;
            }
        }
    }
}
