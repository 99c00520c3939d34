/*
 * Code-behind for the generic integration settings view, plus two Json.NET helpers. The wheel
 * handler passes wheel scrolling from layout controls to the enclosing IntegrationSettingsWindow's
 * ScrollViewer and leaves combo boxes and multiline text boxes to scroll themselves. The grid
 * handlers seed new timer-event and setting rows. JsonEnumExampleConverter writes enums as sample
 * text, and NoAttributesContractResolver strips member-level converters so that serializer-wide
 * converters such as that one take effect.
 */
using System;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using SytaBex.Models.Plugins;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Newtonsoft.Json;
using System.Reflection;

namespace Quoter.Plugins.Generic
{
    /// <summary>
    /// Interaction logic for GenericIntegrationView.xaml
    /// </summary>
    public partial class GenericIntegrationView : UserControl
    {

        public GenericIntegrationView()
        {
            InitializeComponent();
        }
    
        /// <summary>
        /// Returns early for events already handled or coming from a multiline TextBox or a combo
        /// box. It checks both the direct source and the ancestors of the element under the
        /// pointer, so those controls keep their own wheel behaviour.
        /// </summary>
        protected void RadLayoutControl_PreviewMouseWheel(object sender, MouseWheelEventArgs e)     
        {
            if (e.Handled || (e.Source as TextBox)?.AcceptsReturn == true || e.Source is ComboBox || e.Source is Telerik.Windows.Controls.RadComboBox)
                return;

            // Do not handle combo boxes/textboxes with multiline
            if (e.OriginalSource is FrameworkElement originalSourceElement)
            {
                if (originalSourceElement.ParentOfType<ComboBox>() != null) return;
                if (originalSourceElement.ParentOfType<Telerik.Windows.Controls.RadComboBox>() != null) return;
                TextBox parentTextBox = originalSourceElement.ParentOfType<TextBox>();
                if (parentTextBox != null && parentTextBox.AcceptsReturn) return;
            }

            // Find the scroll viewer opperating within
            // For those layout controls or combo boxes not directly within a scroll, try and find the container their within

            ScrollViewer scrollViewer = null;
     
            // The three sender types are handled alike: each climbs to the
            // IntegrationSettingsWindow and takes its ScrollViewer; any other sender, or a missing
            // window or viewer, leaves the event untouched.
            if (sender is Telerik.Windows.Controls.RadLayoutControl layoutControl)
            {
                IntegrationSettingsWindow settingsWindow = HelperFunctions.TryFindParent<IntegrationSettingsWindow>(layoutControl);
                if (settingsWindow == null) return;

                scrollViewer = settingsWindow.FindChildByType<ScrollViewer>();
                if (scrollViewer == null) return;
            }
            else if (sender is Telerik.Windows.Controls.LayoutControlGroup layoutControlGroup)
            {
                IntegrationSettingsWindow settingsWindow = HelperFunctions.TryFindParent<IntegrationSettingsWindow>(layoutControlGroup);
                if (settingsWindow == null) return;

                scrollViewer = settingsWindow.FindChildByType<ScrollViewer>();
                if (scrollViewer == null) return;
            }
            else if (sender is Telerik.Windows.Controls.LayoutControlExpanderGroup layoutControlExpanderGroup)
            {
                IntegrationSettingsWindow settingsWindow = HelperFunctions.TryFindParent<IntegrationSettingsWindow>(layoutControlExpanderGroup);
                if (settingsWindow == null) return;

                scrollViewer = settingsWindow.FindChildByType<ScrollViewer>();
                if (scrollViewer == null) return;
            }

            if (scrollViewer == null) return;

            // Subtracting Delta scrolls with the wheel: one notch away from the user gives a Delta
            // of 120, so an offset of 300 becomes 180 and the view moves toward the top.
            double offset = e.Delta;
            double verticalOffset = scrollViewer.VerticalOffset;
            scrollViewer.ScrollToVerticalOffset(verticalOffset - offset);
            // Marking the preview event handled stops the bubbling MouseWheel from also scrolling
            // inner controls.
            e.Handled = true;
        }

        /// <summary>
        /// New timer-event rows start as a TimerEvent with a daily midnight cron, which the user
        /// can then edit.
        /// </summary>
        private void RadGridView_AddingNewDataItem_TimerEvent(object sender, GridViewAddingNewEventArgs e)
        {
            PluginEvent pluginEvent = new PluginEvent(PluginEventType.TimerEvent);
            pluginEvent.Cron = "0 0 * * *"; // daily at midnight
            e.NewObject = pluginEvent;
        }

        private void RadGridView_AddingNewDataItem_Setting(object sender, GridViewAddingNewEventArgs e)
        {
            var newSetting = new SytaBex.Models.Plugins.Setting()
            {
            };

            e.NewObject = newSetting;
        }
    }

    /// <summary>
    /// Produces example JSON for enums rather than real values. PluginEventType is written by name,
    /// and any other enum is written as all of its names joined; for example, an enum with Low and
    /// High gives "Low / High" whatever the value.
    /// </summary>
    public class JsonEnumExampleConverter : JsonConverter
    {
        /// <summary>
        /// Accepts plain enums and Nullable&lt;enum&gt;; Nullable.GetUnderlyingType returns null
        /// for non-nullable types, so the second test covers those.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            Type underlyingEnumType = Nullable.GetUnderlyingType(objectType);

            return (underlyingEnumType != null && underlyingEnumType.IsEnum) || objectType.IsEnum;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
            }
            else if (value.GetType() == typeof(PluginEventType))
            {
                writer.WriteValue(((PluginEventType)value).ToString());
            }
            else
            {
                // Get the type of the enum
                Type enumType = value.GetType();

                // If it's a nullable enum, get the underlying type
                if (Nullable.GetUnderlyingType(enumType) != null)
                {
                    enumType = Nullable.GetUnderlyingType(enumType);
                }

                // Get all enum values and join them with " / "
                string[] enumValues = Enum.GetNames(enumType);
                string joinedValues = string.Join(" / ", enumValues);

                // Write the joined string as the example value
                writer.WriteValue(joinedValues);
            }
        }

        /// <summary>
        /// Not reached in normal deserialization because CanRead is false, which leaves Json.NET to
        /// read enums with its default handling.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotImplementedException("Deserialization is not implemented for the example converter.");
        }

        // Default to false so standard parsing behaviour is invoked
        public override bool CanRead => false;
    }

    /// <summary>
    /// Clearing the converter that Json.NET took from a member's [JsonConverter] attribute makes
    /// that member fall back to the serializer's configured converters, or to default handling if
    /// none match.
    /// </summary>
    public class NoAttributesContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
    {
        protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(
            MemberInfo member,
            Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);

            // Remove any converter that came from attributes
            property.Converter = null;

            return property;
        }
    }
}
