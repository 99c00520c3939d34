/*
 * Adds interactive PDF form fields to an existing PDF, at the places marked by placeholder text.
 * InjectFormFields imports the PDF and handles each field, or each option of a radio group. For
 * each one, FindFormLocationPage finds a text fragment equal to the field's InternalIdentifier
 * that sits inside a stroked path. That path gives the field its rectangle, colours, border width
 * and dash length, and the fragment is kept so the field's text can match its style. AddFieldToDoc
 * then builds the field with one Create*Widget method, which always makes a printable widget and a
 * non-printable widget over the same area, styles both and adds them to the page. The document is
 * then exported, and fields whose placeholder is never found are dropped without error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using System.Windows.Media;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.Windows.Documents.Fixed.Model.Annotations;
using Telerik.Windows.Documents.Fixed.Model.ColorSpaces;
using Telerik.Windows.Documents.Fixed.Model.Common;
using Telerik.Windows.Documents.Fixed.Model.Editing;
using Telerik.Windows.Documents.Fixed.Model.Graphics;
using Telerik.Windows.Documents.Fixed.Model.InteractiveForms;
using Telerik.Windows.Documents.Fixed.Model.Objects;
using Telerik.Windows.Documents.Fixed.Model.Resources;
using Telerik.Windows.Documents.Fixed.Model.Text;

namespace QuoteTemplateGenerator.PDFForms
{
    /// <summary>
    /// Injects form fields defined in a <see cref="FieldList"/> object into a PDF
    /// </summary>
    public class FormFieldInjector
    {
        /// <summary>
        /// Supplies ExportStyle, which decides whether placeholder text is blanked, and
        /// WidgetBackgroundColour, which colours the non-printable widgets.
        /// </summary>
        private PDFFormFieldSettings _settings;

        /// <summary>
        /// Initalises a new <see cref="FormFieldInjector"/> with the <see cref="PDFFormFieldSettings"/> provided
        /// </summary>
        /// <param name="settings"></param>
        public FormFieldInjector(PDFFormFieldSettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Injects field list into PDF
        /// </summary>
        /// <param name="fieldList"></param>
        /// <param name="pdfSource"></param>
        /// <param name="streamOutput"></param>
        public void InjectFormFields(FieldList fieldList, System.IO.Stream pdfSource, System.IO.Stream streamOutput)
        {

            // One provider does both import and export, so the document read here is written back
            // in the same format with its fields added.
            PdfFormatProvider formatProvider = new PdfFormatProvider();
            // All changes below are made to this in-memory document; pdfSource is only read here
            // and streamOutput is only written at the end.
            RadFixedDocument doc = formatProvider.Import(pdfSource);

            //go through each form field in the field list
            foreach (var field in fieldList.Fields)
            {
                // A radio group itself is never placed. Only its Options are placed, each with its
                // own placeholder, and CreateRadioWidget joins them into one PDF radio field by
                // name.
                if (field is RadioFormField choice)
                {
                    //handle radio buttons separately, as they reuse a lot of param from eac other
                    foreach (RadioFormField option in choice.Options)
                    {
                        // Each option is located on its own, so its own placeholder gives it its
                        // own rectangle and styling.
                        RadFixedPage findFormLocationPage = FindFormLocationPage(doc, option);
                        if (findFormLocationPage == null)
                        {
                            // An option with no matching placeholder is skipped, and the rest of
                            // the group is still added.
                            continue;
                        }
                        AddFieldToDoc(doc, findFormLocationPage, option);
                    }
                }
                else
                {
                    //find form field location - the injector needs this to place the field in the correct place (it could vary per template)
                    RadFixedPage findFormLocationPage = FindFormLocationPage(doc, field);
                    // A null page means no placeholder inside a stroked path was found, so the
                    // field is silently left out of the output.
                    if (findFormLocationPage == null)
                    {
                        continue;
                    }
                    AddFieldToDoc(doc, findFormLocationPage, field);
                }
            }

            //export PDF with fields injected
            formatProvider.Export(doc, streamOutput);
        }
        /// <summary>
        /// Scans pages in order and returns the page holding the first fragment whose text equals
        /// the field's InternalIdentifier and which lies inside a stroked path. It also fills the
        /// field's Position, colours, border width, dash length and OriginalTextFragment, which the
        /// widget builders depend on, so it must run before AddFieldToDoc for the same field.
        /// Returns null when nothing matches.
        /// </summary>
        private RadFixedPage FindFormLocationPage(RadFixedDocument doc, PDFFormField field)
        {
            //get all text fragments that match the identifier for each form field
            foreach (RadFixedPage page in doc.Pages)
            {
                // The content is copied to an array so the path search below can reuse it for
                // every fragment on this page.
                ContentElementBase[] content = page.Content.ToArray();

                //caching path
                Path path = null;

                // Matching uses exact text equality, so a placeholder split across several
                // fragments or with extra characters is not found.
                foreach (ContentElementBase contentElement in content)
                {
                    //is fragment placeholder
                    if (contentElement is TextFragment textFragment && textFragment.Text == field.InternalIdentifier)
                    {
                        // A path qualifies when its geometry bounds contain or equal the
                        // fragment's clip bounds. Ordering by area picks the tightest box: if
                        // boxes of 200x20 and 500x300 both surround the placeholder, the 200x20
                        // box is used, so a cell inside a bordered table gives the cell.
                        var allObjects = content.Where(p => p is Path);
                        //try get a stroked path that contains it
                        path = allObjects.Cast<Path>().Where(p => p.IsStroked && (p.Geometry.Bounds.Contains(textFragment.Clipping.Clip.Bounds) || textFragment.Clipping.Clip.Bounds == p.Geometry.Bounds)).OrderBy(p => p.Geometry.Bounds.Width * p.Geometry.Bounds.Height).FirstOrDefault();

                        // The background comes from the stroked box itself if it is also filled.
                        // Otherwise it comes from the smallest separate filled path around the
                        // placeholder, which may be null.
                        var fillPath = path != null && path.IsFilled ? path : allObjects.Cast<Path>().Where(p => p.IsFilled && (p.Geometry.Bounds.Contains(textFragment.Clipping.Clip.Bounds) || textFragment.Clipping.Clip.Bounds == p.Geometry.Bounds)).OrderBy(p => p.Geometry.Bounds.Width * p.Geometry.Bounds.Height).FirstOrDefault();

                        // A placeholder with no stroked box around it is left unchanged, and the
                        // search moves on to later fragments and pages.
                        if (path != null)
                        {
                            //we are bound to path, set bounds marker and target field
                            Point topLeft = path.Position.Matrix.Transform(path.Geometry.Bounds.TopLeft);
                            // Geometry bounds are in the path's own coordinates, so both corners
                            // go through its position matrix to reach page coordinates. Rect then
                            // takes the box spanning the two points, so a flipping matrix still
                            // gives a positive width and height.
                            Point bottomRight = path.Position.Matrix.Transform(path.Geometry.Bounds.BottomRight);
                            // The explicit casts require fill and stroke to be RgbColor instances.
                            // A null BackgroundColor means the builders leave the background
                            // unset.
                            field.BackgroundColor = fillPath != null ? (RgbColor)fillPath.Fill : null;
                            field.BorderColor = path.IsStroked ? (RgbColor)path.Stroke : null;

                            // The path passed the IsStroked filter, so these conditions always
                            // take the stroke values.
                            field.BorderWidth = path.IsStroked ? (double?)path.StrokeThickness : null;
                            // Only the first dash length is kept, and AddFieldToDoc turns it into
                            // a one-entry dash array. A pattern of 3,1 therefore becomes 3 on, 3
                            // off. A missing dash array leaves null and gives a solid border.
                            field.DashLength = path.StrokeDashArray?.FirstOrDefault();

                            field.Position = new Rect(topLeft, bottomRight);
                            // The fragment is the source of text style: font size, fill, stroke,
                            // spacing and scaling are copied from it when the widgets are built.
                            field.OriginalTextFragment = textFragment;
                            // The placeholder text is blanked so it does not show through the
                            // field; the fragment is kept because its font size, colours and
                            // spacing style the field text later. For FDFProcessingInstruction
                            // export it stays, as the anchor a signing service places its tab on.
                            if (_settings.ExportStyle != PDFFormFieldSettings.FieldExportStyle.FDFProcessingInstruction)
                                textFragment.Text = string.Empty;
                            // Returning at the first match means a second placeholder with the
                            // same identifier is never used and keeps its text.
                            return page;
                        }
                    }
                }
            }
            // Null tells the caller to skip this field.
            return null;
        }
        /// <summary>
        /// Builds a checkbox whose starting state is Checked, with null treated as unchecked. The
        /// first widget is printed and takes the box's border and fill. The second is non-printable
        /// and shows only the configured widget background, with no border colour. The field must
        /// be a CheckFormField, or the cast throws.
        /// </summary>
        private void CreateCheckWidget(PDFFormField field, List<Widget> createdWidgets, out FormField createdField)
        {
            CheckFormField checkBoxField = (CheckFormField)field;
            CheckBoxField checkField = new CheckBoxField(checkBoxField.Name);
            checkField.IsChecked = checkBoxField.Checked ?? false;

            TwoStatesButtonWidget onWidget = checkField.Widgets.AddWidget();
            TwoStatesButtonWidget offWidget = checkField.Widgets.AddWidget();

            offWidget.IsPrintable = false;

            if (field.BorderColor != null)
            {
                onWidget.AppearanceCharacteristics.BorderColor = field.BorderColor;
            }

            if (field.BackgroundColor != null)
            {
                onWidget.AppearanceCharacteristics.Background = field.BackgroundColor;
                // Clears the off widget's background so it does not copy the box fill. It is
                // replaced just below when a widget background colour is configured.
                offWidget.AppearanceCharacteristics.Background = null;
            }

            if (field.BorderWidth.HasValue)
            {
                onWidget.Border.Width = field.BorderWidth.Value;
            }
            if (_settings.WidgetBackgroundColour != null)
            {
                offWidget.AppearanceCharacteristics.Background = _settings.WidgetBackgroundColour;
            }

            // AddFieldToDoc later sets Border.Style on every widget from BorderWidth and
            // DashLength, which replaces this value.
            offWidget.Border.Style = AnnotationBorderStyle.Solid;
            offWidget.AppearanceCharacteristics.BorderColor = null;
            offWidget.IsPrintable = false;

            // Only widgets in this list are given a rectangle and added to the page by
            // AddFieldToDoc.
            createdWidgets.Add(onWidget);
            createdWidgets.Add(offWidget);
            createdField = checkField;
        }
        /// <summary>
        /// Builds a single-line or multi-line text box. Value and DefaultValue both start as the
        /// field's value, so resetting the form brings back the prefilled text. Dates, names, email
        /// and number fields all arrive here as plain text boxes, and no format is enforced on
        /// them.
        /// </summary>
        private void CreateTextWidget(PDFFormField field, List<Widget> createdWidgets, out FormField createdField)
        {
            TextBoxField textField = new TextBoxField(field.Name);
            textField.Value = field.Value;
            textField.IsMultiline = field.FieldType == PDFFormField.PDFFieldType.MultiLineText;
            textField.DefaultValue = field.Value;
            VariableContentWidget widget = textField.Widgets.AddWidget();
            // The second widget is the non-printable copy; all its styling is done in
            // AddFieldToDoc.
            VariableContentWidget offWidget = textField.Widgets.AddWidget();
            offWidget.IsPrintable = false;
            createdWidgets.Add(widget);
            createdWidgets.Add(offWidget);
            createdField = textField;
        }
        /// <summary>
        /// Builds a signature field, then draws the field's value into a form XObject for each of
        /// its two widgets, styled like the placeholder. createdWidgets must be empty on entry,
        /// because the foreach casts every entry to SignatureWidget and any other widget type
        /// already in the list would throw.
        /// </summary>
        private void CreateSignatureWidget(PDFFormField field, RadFixedPage page, List<Widget> createdWidgets, out FormField createdField)
        {
            SignatureField signatureField = new SignatureField(field.Name);

            SignatureWidget widget = signatureField.Widgets.AddWidget();
            SignatureWidget offWidget = signatureField.Widgets.AddWidget();
            offWidget.IsPrintable = false;

            createdWidgets.Add(widget);
            createdWidgets.Add(offWidget);
            foreach (SignatureWidget w in createdWidgets)
            {

                // Each widget gets a fresh form sized to the field rectangle, so the printable and
                // non-printable appearances can use different text colours.
                Form form = new Form();
                form.FormSource = new FormSource();
                form.FormSource.Size = new Size(field.Position.Width, field.Position.Height);
                form.Position.Translate(field.Position.X, field.Position.Y);
                FixedContentEditor editor = new FixedContentEditor(form.FormSource);


                // The text style is copied from the placeholder so the value looks like the
                // surrounding template text. OriginalTextFragment is set by FindFormLocationPage
                // before any field reaches this method.
                editor.TextProperties.FontSize = field.OriginalTextFragment.FontSize;
                editor.TextProperties.CharacterSpacing = field.OriginalTextFragment.CharacterSpacing;
                editor.TextProperties.RenderingMode = field.OriginalTextFragment.RenderingMode;
                editor.TextProperties.WordSpacing = field.OriginalTextFragment.WordSpacing;
                editor.TextProperties.CharacterSpacing = field.OriginalTextFragment.CharacterSpacing;
                editor.TextProperties.HorizontalScaling = field.OriginalTextFragment.HorizontalScaling;
                editor.TextProperties.UnderlinePattern = Telerik.Windows.Documents.Fixed.Model.Editing.Flow.UnderlinePattern.None;
                editor.TextProperties.WordSpacing = field.OriginalTextFragment.WordSpacing;
                editor.TextProperties.RenderingMode = field.OriginalTextFragment.RenderingMode;


                editor.GraphicProperties.StrokeColor = field.OriginalTextFragment.Stroke;
                editor.GraphicProperties.StrokeThickness = field.OriginalTextFragment.StrokeThickness;
                // The printable appearance draws text in the placeholder's fill colour. The
                // non-printable one draws it in the widget background colour, which is null when
                // none is configured.
                editor.GraphicProperties.FillColor = w.IsPrintable ? field.OriginalTextFragment.Fill : _settings.WidgetBackgroundColour;

                // A null value draws an empty string, so the appearance is blank but keeps the
                // right size.
                editor.DrawText(field.Value ?? string.Empty);

                // The form becomes the widget's normal appearance.
                w.Content.NormalContentSource = form.FormSource;
                // The same form is also drawn straight into the page content at the field
                // position, once for each widget, so the text becomes part of the page and does
                // not depend on the annotation.
                FixedContentEditor cropBoxFormEditor = new FixedContentEditor(page);

                cropBoxFormEditor.Position.Translate(field.Position.X, field.Position.Y);

                cropBoxFormEditor.DrawForm(form.FormSource);


            }
            createdField = signatureField;


        }

        /// <summary>
        /// Builds a drop-down from ComboItems. The preselected option is the first item whose value
        /// equals field.Value: with items A, B, C and value B, B is selected; with value D, both
        /// DefaultValue and Value are null and nothing is selected. ComboText also lets the user
        /// type a value that is not in the list.
        /// </summary>
        private void CreateComboWidget(PDFFormField field, List<Widget> createdWidgets, out FormField createdField)
        {

            ComboFormField comboField = (ComboFormField)field;
            ComboBoxField choiceField = new ComboBoxField(field.Name);

            //add items to list
            foreach (var item in comboField.ComboItems)
            {
                // Each item string becomes an option with that value.
                choiceField.Options.Add(new ChoiceOption(item));
            }

            choiceField.DefaultValue = choiceField.Options.FirstOrDefault(o => o.Value == field.Value);
            choiceField.Value = choiceField.DefaultValue;
            choiceField.HasEditableTextBox = field.FieldType == PDFFormField.PDFFieldType.ComboText;

            VariableContentWidget widget = choiceField.Widgets.AddWidget();
            VariableContentWidget offWidget = choiceField.Widgets.AddWidget();
            offWidget.IsPrintable = false;
            createdWidgets.Add(widget);
            createdWidgets.Add(offWidget);
            createdField = choiceField;
        }

        private void CreateRadioWidget(PDFFormField field, RadFixedDocument document, List<Widget> createdWidgets, out FormField createdField)
        {
            /*radio buttons have some weird properties, with how they are constructed in PDF specification.
             * Each widget annotation (sometimes refered to as a option) on a radio button field has its own export value.
             * 
             *  export values define WHAT will be returned when the PDF is parsed (we only want to return the value for the selected option)
             *  widget values define the value for the specify widget/options, and MUST all be the SAME (so if a widget is selected, the widget value will return the SAME value as all the widget in the group)
             *  
             *  For example:
             *     we have a radio field 'foo' which has a two widget 'A' and 'B'
             *     if widget 'A' is selected, but widget 'B' is not, we want '{fields.foo}' to return 'A' not '{fields.foo.A}'
             *     so we want, A=Value (and B=Value) with Export Values A=A and B=B
             *     
             *     our include tag would then look like '{fields.foo}' and would return whichever widget was slected, which is what we want
             */

            createdField = null;

            // The field must be a RadioFormField, or the cast throws.
            RadioFormField radioField = (RadioFormField)field;

            /*Telerik only allows single instantiation of each Radio group, hence we need to find if the field already exists (and only create a new field if we need to)
             * This is important when access the value of a field later, else we create two field with the same name and weird things start happening
             */

            RadioButtonField radioButtonField = null;
            // An existing field with this name must be a radio field, or the cast below throws.
            // Other field types must not share a radio group's name.
            if (document.AcroForm.FormFields.Contains(field.Name))
            {
                radioButtonField = (RadioButtonField)document.AcroForm.FormFields[field.Name];
            }
            else
            {
                radioButtonField = new RadioButtonField(field.Name);
                // createdField stays null when the group already exists, so AddFieldToDoc neither
                // adds the field again nor sets IsRequired. Only the first placed option's
                // Required flag counts.
                createdField = radioButtonField;
            }


            // Each call adds one option built from this option field's Value.
            RadioOption option = new RadioOption(field.Value);
            radioButtonField.Options.Add(option);


            // When several options are marked Selected, the last one placed wins, because each
            // assignment replaces the group's value.
            if (radioField.Selected.GetValueOrDefault())
            {
                radioButtonField.Value = option;
            }

            // Both widgets are bound to the same option, so clicking either one selects it.
            RadioButtonWidget turnOn = radioButtonField.Widgets.AddWidget(option);

            // Radio borders fall back to black when the placeholder box had no border colour.
            turnOn.AppearanceCharacteristics.BorderColor = field.BorderColor ?? RgbColors.Black; ;

            if (field.BackgroundColor != null)
            {
                turnOn.AppearanceCharacteristics.Background = field.BackgroundColor;
            }

            if (field.BorderWidth.HasValue)
            {
                turnOn.Border.Width = field.BorderWidth.Value;
            }

            // Rect is set here, but AddFieldToDoc assigns Position again and pulls in the edges of
            // the non-printable widget.
            turnOn.Rect = field.Position;

            RadioButtonWidget turnOff = radioButtonField.Widgets.AddWidget(option);

            turnOff.AppearanceCharacteristics.BorderColor = field.BorderColor ?? RgbColors.Black; ;

            // The on-screen widget uses the configured background first and falls back to the box
            // fill.
            turnOff.AppearanceCharacteristics.Background = _settings.WidgetBackgroundColour ?? field.BackgroundColor;

            if (field.BorderWidth.HasValue)
            {
                // When the box has a border, the non-printable widget gets a zero-width border, so
                // only the printed widget shows a border.
                turnOff.Border.Width = 0;
            }

            turnOff.Rect = field.Position;
            turnOff.IsPrintable = false;

            createdWidgets.Add(turnOn);
            createdWidgets.Add(turnOff);
        }

        /// <summary>
        /// Builds the PDF field and its widgets for one located field and registers the field in
        /// the form. It then positions, styles and adds every widget to the page. Field types the
        /// switch does not handle produce no field and no widgets. Always returns true, so the
        /// result does not say whether anything was added.
        /// </summary>
        private bool AddFieldToDoc(RadFixedDocument document, RadFixedPage page, PDFFormField field)
        {

            //create widget each of the widgets required for this field
            List<Widget> createdWidgets = new List<Widget>();

            //holds created fields
            FormField createdField = null;

            switch (field.FieldType)
            {
                case PDFFormField.PDFFieldType.Check:
                    CreateCheckWidget(field, createdWidgets, out createdField);
                    break;

                case PDFFormField.PDFFieldType.Text:
                case PDFFormField.PDFFieldType.MultiLineText:
                case PDFFormField.PDFFieldType.Date:
                case PDFFormField.PDFFieldType.DateSigned:
                case PDFFormField.PDFFieldType.FullName:
                case PDFFormField.PDFFieldType.FirstName:
                case PDFFormField.PDFFieldType.LastName:
                case PDFFormField.PDFFieldType.Number:
                case PDFFormField.PDFFieldType.Email:
                    CreateTextWidget(field, createdWidgets, out createdField);
                    break;
                case PDFFormField.PDFFieldType.Signature:
                case PDFFormField.PDFFieldType.Initial:
                    CreateSignatureWidget(field, page, createdWidgets, out createdField);
                    break;
                case PDFFormField.PDFFieldType.Combo:
                case PDFFormField.PDFFieldType.ComboText:
                    CreateComboWidget(field, createdWidgets, out createdField);
                    break;

                case PDFFormField.PDFFieldType.Radio:
                    CreateRadioWidget(field, document, createdWidgets, out createdField);
                    break;

            }


            //add field to form
            if (createdField != null)
            {
                // Adding registers the field under its name. A radio group is only added here
                // once, on its first option.
                document.AcroForm.FormFields.Add(createdField);
                // A null Required means the field is optional.
                createdField.IsRequired = field.Required ?? false;
            }


            foreach (Widget widget in createdWidgets)
            {
                if (widget != null)
                {
                    //add widget to document
                    widget.HighlightingMode = HighlightingMode.InvertBorderOfAnnotationRectangle;

                    // The border style follows the placeholder box. A positive width gives a
                    // dashed border when a dash length was found, otherwise a solid one; a missing
                    // or zero width gives an underline. For example, width 1 with dash 3 gives
                    // dashed {3}, and width 1 with no dash array gives solid.
                    if (field.BorderWidth.GetValueOrDefault() > 0)
                    {
                        if (field.DashLength.GetValueOrDefault() > 0)
                        {
                            widget.Border.Style = AnnotationBorderStyle.Dashed;
                            widget.Border.DashArray = new[] { field.DashLength.Value };
                        }
                        else
                        {
                            widget.Border.Style = AnnotationBorderStyle.Solid;
                        }
                    }
                    else
                    {

                        widget.Border.Style = AnnotationBorderStyle.Underline;
                    }
                    // Both widgets share the field rectangle taken from the placeholder box.
                    widget.Rect = field.Position;

                    if (!widget.IsPrintable)
                    {
                        // Rect is a struct, so this edits a copy and field.Position stays as it
                        // was. Because * binds before ??, a BorderWidth of 2 gives Inflate(-2,
                        // -2), pulling each side in by 2. A null width gives Inflate(0.5, 0.5),
                        // which grows each side by 0.5.
                        var rect = field.Position;
                        rect.Inflate(-1 * field.BorderWidth ?? 0.5, -1 * field.BorderWidth ?? 0.5);
                        widget.Rect = rect;

                    }

                    // Only widgets that use dynamic appearance characteristics get text styling
                    // and a rebuilt appearance here.
                    if (widget is Widget<DynamicAppearanceCharacteristics> dynamicWidget)
                    {
                        // The current font is saved before styling, so the catch block can assign
                        // it back and try again.
                        var font = dynamicWidget.TextProperties.Font;

                        // The text style copies the placeholder fragment, so typed values look
                        // like the template text.
                        dynamicWidget.TextProperties.FontSize = field.OriginalTextFragment.FontSize;
                        dynamicWidget.TextProperties.Stroke = field.OriginalTextFragment.Stroke;
                        dynamicWidget.TextProperties.Fill = field.OriginalTextFragment.Fill;
                        dynamicWidget.TextProperties.CharacterSpacing = field.OriginalTextFragment.CharacterSpacing;
                        dynamicWidget.TextProperties.MiterLimit = field.OriginalTextFragment.MiterLimit;
                        dynamicWidget.TextProperties.RenderingMode = field.OriginalTextFragment.RenderingMode;
                        dynamicWidget.TextProperties.StrokeDashArray = field.OriginalTextFragment.StrokeDashArray;
                        dynamicWidget.TextProperties.StrokeDashOffset = field.OriginalTextFragment.StrokeDashOffset;
                        dynamicWidget.TextProperties.StrokeLineCap = field.OriginalTextFragment.StrokeLineCap;
                        dynamicWidget.TextProperties.StrokeLineJoin = field.OriginalTextFragment.StrokeLineJoin;
                        dynamicWidget.TextProperties.StrokeThickness = field.OriginalTextFragment.StrokeThickness;
                        dynamicWidget.TextProperties.TextRise = field.OriginalTextFragment.TextRise;
                        dynamicWidget.TextProperties.WordSpacing = field.OriginalTextFragment.WordSpacing;
                        dynamicWidget.TextProperties.CharacterSpacing = field.OriginalTextFragment.CharacterSpacing;
                        dynamicWidget.TextProperties.HorizontalScaling = field.OriginalTextFragment.HorizontalScaling;


                        // The printed widget takes the box's colours and width. The non-printable
                        // one is forced to an underline with no border colour, which replaces the
                        // border style chosen above.
                        if (widget.IsPrintable)
                        {
                            if (field.BackgroundColor != null)
                            {
                                dynamicWidget.AppearanceCharacteristics.Background = field.BackgroundColor;
                            }

                            if (field.BorderColor != null)
                            {
                                dynamicWidget.AppearanceCharacteristics.BorderColor = field.BorderColor;
                            }

                            if (field.BorderWidth.HasValue)
                            {
                                dynamicWidget.Border.Width = field.BorderWidth.Value;
                            }
                        }
                        else
                        {
                            dynamicWidget.Border.Style = AnnotationBorderStyle.Underline;
                            dynamicWidget.AppearanceCharacteristics.BorderColor = null;
                            dynamicWidget.AppearanceCharacteristics.Background = _settings.WidgetBackgroundColour ?? field.BackgroundColor;
                        }
                        // The appearance is rebuilt from the properties set above, so this step
                        // must come after the styling.
                        try
                        {
                            if (widget is VariableContentWidget vContentWidget)
                            {
                                vContentWidget.RecalculateContent();
                            }
                            else if (widget is SignatureWidget sContentWidget)
                            {
                                sContentWidget.RecalculateContent();
                            }
                        }
                        catch (Exception)
                        {
                            //if recalculating the content fails, restore the original font and recalculate again
                            dynamicWidget.TextProperties.Font = font;
                          
                            // A second failure is not caught. It leaves InjectFormFields before
                            // export, so nothing is written to the output stream.
                            if (widget is VariableContentWidget vContentWidget)
                            {
                                vContentWidget.RecalculateContent();
                            }
                            else if (widget is SignatureWidget sContentWidget)
                            {
                                sContentWidget.RecalculateContent();
                            }
                        }
                    }

                    // A widget only appears once it is added to the page's annotations.
                    page.Annotations.Add(widget);

                    if (widget is TwoStatesButtonWidget twoState)
                    {
                        // Two-state button appearances are rebuilt after the widget is already on
                        // the page.
                        twoState.RecalculateContent();
                    }
                }
            }

            return true;
        }

    }
}
