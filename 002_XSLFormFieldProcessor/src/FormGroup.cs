/*
 * A labelled container whose Elements hold nested fields, labels or further groups.
 */
using System.Collections.Generic;

namespace XSLFormFieldProcessor
{
    public class FormGroup:FormElement
    {
        public string Label { get; set; }
        public List<FormElement> Elements { get; set; } = new List<FormElement>();
    }
}
