using System.Windows;

namespace Quoter
{
    /** **********************************************************************************************
     * <summary>
     * 		This class holds the attached property for the drag and drop cue template.  </summary>
     * *********************************************************************************************
     */    
    public static class TelerikDragDropHelper
    {
        /// <summary>
        /// WPF looks up these accessors by their Get/Set names for the DragDropCue attached
        /// property. The value must be a DataTemplate; null means no cue is set.
        /// </summary>
        public static DataTemplate GetDragDropCue(DependencyObject obj)
        {
            return (DataTemplate)obj.GetValue(DragDropCueProperty);
        }

        public static void SetDragDropCue(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(DragDropCueProperty, value);
        }

        // Using a DependencyProperty as the backing store for DragDropCue.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DragDropCueProperty =
            DependencyProperty.RegisterAttached("DragDropCue", typeof(DataTemplate), typeof(TelerikDragDropHelper), new UIPropertyMetadata(null));
    }
}
