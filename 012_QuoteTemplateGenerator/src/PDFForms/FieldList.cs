/*
 * Keeps a PDF form's fields keyed by name and gives each added field a running InternalIdentifier
 * such as "|1|", "|2|". Add rejects a null field, a blank name or a name already present; Get
 * looks a field up by name; Clear empties the list and restarts the numbering.
 */
using System;
using System.Collections.Generic;

namespace QuoteTemplateGenerator.PDFForms
{
    public class FieldList
    {
        /// <summary>
        /// Counter for the next InternalIdentifier. It starts at 1 and only goes back to 1 in
        /// Clear.
        /// </summary>
        private int _nextIdentifier = 1;
        Dictionary<string, PDFFormField> _fieldDictionary;
        /// <summary>
        /// Creates the dictionary on first use, so every member can go through this property
        /// without a null check.
        /// </summary>
        private Dictionary<string, PDFFormField> FieldDictionary
        {
            get
            {
                if (_fieldDictionary == null)
                {
                    _fieldDictionary = new Dictionary<string, PDFFormField>();
                }

                return _fieldDictionary;
            }
        }

        /// <summary>
        /// Checks run in this order: null field, then blank name, then duplicate name. The
        /// identifier is assigned only after the insert succeeds, so a rejected field uses up no
        /// number. Names are compared case-sensitively, so "Total" and "total" are two fields.
        /// </summary>
        public PDFFormField Add(PDFFormField field)
        {
            if (field == null)
            {
                throw new ArgumentNullException(nameof(field));
            }

            if (string.IsNullOrWhiteSpace(field.Name))
            {
                throw new ArgumentException("Cannot add field to form without a field name");
            }

            if (FieldDictionary.ContainsKey(field.Name))
            {
                throw new InvalidOperationException($"PDF form already has a field named {field.Name}");
            }

            FieldDictionary.Add(field.Name, field);
            field.InternalIdentifier = NextIdentifier();
            return field;
        }

        public IEnumerable<PDFFormField> Fields => FieldDictionary.Values;

        /// <summary>
        /// After Clear, the next added field gets "|1|" again.
        /// </summary>
        public void Clear()
        {
            FieldDictionary.Clear();
            _nextIdentifier = 1;
        }

        /// <summary>
        /// Returns null when no field has this name, but throws when the name itself is null or
        /// whitespace.
        /// </summary>
        public PDFFormField Get(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("Cannot retrieve a field without a valid name");
            }

            PDFFormField result;
            FieldDictionary.TryGetValue(name, out result);
            return result;
        }

        public int Count => FieldDictionary.Count;
        public bool Any => Count > 0;

        /// <summary>
        /// Post-increment: with the counter at 3 this returns "|3|" and leaves 4. Any other caller
        /// also uses up a number.
        /// </summary>
        internal string NextIdentifier()
        {
            return $"|{_nextIdentifier++}|";
        }
    }
}
