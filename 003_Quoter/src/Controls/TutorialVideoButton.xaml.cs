/*
 * Button that, when clicked, passes its VideoLink string to the OpenWithShell extension.
 */
using CommonExtensions;
using System.Windows;
using System.Windows.Controls;

namespace Quoter.Controls
{
    public class TutorialVideoButton : Button
    {
        public string VideoLink
        {
            get { return (string)GetValue(VideoLinkProperty); }
            set { SetValue(VideoLinkProperty, value); }
        }

        // Using a DependencyProperty as the backing store for VideoLink.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty VideoLinkProperty =
            DependencyProperty.Register("VideoLink", typeof(string), typeof(TutorialVideoButton), new PropertyMetadata(null));

        /// <summary>
        /// Lets code start the same action that a user click starts.
        /// </summary>
        public void FireClick()
        {
            OnClick();
        }

        /// <summary>
        /// base.OnClick is not called, so the Click event and any bound Command do not run;
        /// OpenWithShell is the only effect.
        /// </summary>
        protected override void OnClick()
        {
            VideoLink.OpenWithShell();
        }
    }
}
