// Stand-in for Telerik UI for WPF: the field classes of Telerik.Windows.Documents.Model (Field,
// CodeBasedField, MergeField, IncludePictureField) and the factory that maps field type names to
// field classes.
using System;
using System.Collections.Generic;

namespace Telerik.Windows.Documents.Model
{
    public abstract class Field
    {
        public abstract string FieldTypeName { get; }

        /// <summary>The document the field is being evaluated in.</summary>
        public RadDocument Document { get; set; }

        public abstract Field CreateInstance();

        /// <summary>The content the field shows as its result.</summary>
        protected virtual DocumentFragment GetResultFragment()
        {
            return this.CreateFragmentFromText(string.Empty);
        }

        internal DocumentFragment GetResult()
        {
            return this.GetResultFragment();
        }

        protected DocumentFragment CreateFragmentFromText(string text)
        {
            var paragraph = new Paragraph();
            paragraph.Inlines.Add(new Span(text));
            return new DocumentFragment(new DocumentElement[] { paragraph });
        }
    }

    public abstract class CodeBasedField : Field
    {
        /// <summary>The general format switch (\*) of the field code.</summary>
        public string GeneralFormatting { get; set; }

        /// <summary>The numeric format switch (\#) of the field code.</summary>
        public string NumericFormatting { get; set; }

        /// <summary>The date-time format switch (\@) of the field code.</summary>
        public string DateTimeFormatting { get; set; }
    }

    public class MergeField : CodeBasedField
    {
        public override string FieldTypeName
        {
            get { return "MERGEFIELD"; }
        }

        public string PropertyPath { get; set; }

        public override Field CreateInstance()
        {
            return new MergeField();
        }
    }

    public class IncludePictureField : CodeBasedField
    {
        public override string FieldTypeName
        {
            get { return "INCLUDEPICTURE"; }
        }

        public override Field CreateInstance()
        {
            return new IncludePictureField();
        }
    }

    /// <summary>Maps field type names to constructors, so imported field codes build the right class.</summary>
    public static class CodeBasedFieldFactory
    {
        private static readonly Dictionary<string, Func<Field>> registered = new Dictionary<string, Func<Field>>(StringComparer.OrdinalIgnoreCase)
        {
            { "MERGEFIELD", () => new MergeField() },
            { "INCLUDEPICTURE", () => new IncludePictureField() },
        };

        public static void RegisterFieldType(string fieldTypeName, Func<Field> initializer)
        {
            lock (registered)
            {
                registered[fieldTypeName] = initializer;
            }
        }

        /// <summary>Returns a new field of the registered type, or null for an unknown name.</summary>
        internal static Field CreateField(string fieldTypeName)
        {
            lock (registered)
            {
                return registered.TryGetValue(fieldTypeName, out var initializer) ? initializer() : null;
            }
        }
    }
}
