/*
 * Describes units of measure by name, symbol and plural, and supplies a fixed catalogue of them
 * that callers can only enumerate. Each unit's ToString shows the plural followed by the symbol in
 * parentheses.
 */
using System.Collections.Generic;

namespace Quoter
{
    public class UnitOfMeasure
    {
        public string Name;
        public string Symbol;
        public string Plural;

        public UnitOfMeasure(string name, string symbol, string plural)
        {
            Name = name;
            Symbol = symbol;
            Plural = plural;
        }

        /// <summary>
        /// Builds the plural by appending "s", so ("Meter", "m") gets the plural "Meters" and
        /// ToString gives "Meters (m)". Irregular plurals such as Feet and Inches must use the
        /// three-argument constructor.
        /// </summary>
        public UnitOfMeasure(string name, string symbol)
            : this(name, symbol, name + "s")
        {
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", Plural, Symbol);
        }

    }

    public class UnitOfMeasureList : IEnumerable<UnitOfMeasure>
    {
        List<UnitOfMeasure> m_Units;

        /// <summary>
        /// The order of the catalogue is set here and cannot be changed from outside. The first
        /// entry, Custom, has an empty symbol, so its ToString reads "Custom ()".
        /// </summary>
        public UnitOfMeasureList()
        {
            m_Units = new List<UnitOfMeasure>();

            m_Units.Add(new UnitOfMeasure("Custom", "", "Custom"));

            m_Units.Add(new UnitOfMeasure("Kilometer", "km"));
            m_Units.Add(new UnitOfMeasure("Meter", "m"));
            m_Units.Add(new UnitOfMeasure("Centimeter", "cm"));
            m_Units.Add(new UnitOfMeasure("Millimeter", "mm"));

            m_Units.Add(new UnitOfMeasure("Mile", "mi"));
            m_Units.Add(new UnitOfMeasure("Yard", "y"));
            m_Units.Add(new UnitOfMeasure("Foot", "ft", "Feet"));
            m_Units.Add(new UnitOfMeasure("Inch", "in", "Inches"));

            m_Units.Add(new UnitOfMeasure("Kilogram", "kg"));
            m_Units.Add(new UnitOfMeasure("Gram", "g"));

            m_Units.Add(new UnitOfMeasure("Liter", "l"));
            m_Units.Add(new UnitOfMeasure("Milliliter", "ml"));
        }

        public IEnumerator<UnitOfMeasure> GetEnumerator()
        {
            return m_Units.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_Units.GetEnumerator();
        }
    }
}
