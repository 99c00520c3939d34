/*
 * View model pieces for a grid that mixes payment options with factor level rows. FactorLevels
 * holds ten numeric levels and a parallel list of ten selection flags, and raises property change
 * notifications so bound cells refresh. FactorLevelsRow pairs one FactorLevels with a category
 * name. The template and style selectors choose each cell's template and style by row type, and
 * for payment options they highlight every level column whose slot SetSelected has flagged.
 */
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Quoter.PackageEditor.PaymentOptions
{
    public class FactorLevels : Telerik.Windows.Controls.ViewModelBase, IEqualityComparer<FactorLevels>
    {
        public List<double> Levels { get => _levels; }
        private List<double> _levels = new List<double>();
        private List<bool> _levelsSelected = new List<bool>();

        public FactorLevels()
        {
            // Both lists start as ten zeros and ten false flags. Indexes 0 to 9 line up with the
            // Level1 to Level10 columns.
            _levels.AddRange( new double[10] );
            _levelsSelected.AddRange( new bool[10] );
        }

        public double this[int index]
        {
            get
            {
                return _levels[index];
            }
            set
            {
                _levels[index] = value;
                // "Item[]" is the name WPF bindings watch for an indexer, so cells bound to an
                // index re-read after a set. Writes made directly through the Levels list raise no
                // notification.
                PropertyChange( "Item[]" );
            }
        }

        public List<bool> Selected
        {
            get
            {
                return _levelsSelected;
            }
        }

        /// <summary>
        /// Flags every slot whose level equals factor exactly. With levels [1, 2, 2, ...] and
        /// factor 2, slots 1 and 2 are flagged, and a factor matching nothing clears all flags.
        /// </summary>
        internal void SetSelected( double factor)
        {
            for ( int i = 0; i < _levels.Count; i++ )
            {
                _levelsSelected[i] = _levels[i] == factor;
            }
            PropertyChange( "Selected" );
        }

        private void PropertyChange( string name )
        {
            OnPropertyChanged( name );
        }

        public override int GetHashCode()
        {
            return GetHashCode( this );
        }

        /// <summary>
        /// Equality depends only on the level values in order; selection flags are ignored.
        /// </summary>
        public bool Equals( FactorLevels? x, FactorLevels? y )
        {
            return y.Levels.SequenceEqual( x.Levels );
        }

        /// <summary>
        /// Hashes the levels joined by spaces, e.g. "1.5 2 0 ...". Lists that are equal under
        /// SequenceEqual build the same string and so get the same hash.
        /// </summary>
        public int GetHashCode( FactorLevels obj )
        {
            StringBuilder sb = new StringBuilder();
            foreach ( var x in obj.Levels )
            {
                sb.Append( x );
                sb.Append( ' ' );
            }
            return sb.ToString().GetHashCode();
        }
    }

    public class FactorLevelsRow
    {
        private FactorLevels _levels;

        public FactorLevels Levels => _levels;
        public string Category
        {
            get;
            set;
        }

        public FactorLevelsRow()
        {
            _levels = new FactorLevels();
        }
    }


    public class PaymentNameCellTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PaymentOptionTemplate { get; set; }
        public DataTemplate FactorLevelTemplate { get; set; }

        public override DataTemplate SelectTemplate( object item, DependencyObject container )
        {
            if ( item is FactorLevelsRow )
            {
                return FactorLevelTemplate;
            }
            else if ( item is PaymentOptionViewModel )
            {
                return PaymentOptionTemplate;
            }

            // Items of any other type fall back to the base selector.
            return base.SelectTemplate( item, container );
        }
    }


    public class PaymentOptionCellStyleSelector : StyleSelector
    {
        public Style FactorLevelRowStyle { get; set; }
        public Style FactorCellStyle { get; set; }
        public Style FactorUsedCellStyle { get; set; }

        public override Style SelectStyle( object item, DependencyObject container )
        {
            if ( item is FactorLevelsRow )
            {
                return FactorLevelRowStyle;
            }
            else if ( item is PaymentOptionViewModel )
            {
                var row = item as PaymentOptionViewModel;
                // The column Tag holds the index of a level slot, so a tag of 3 checks
                // Selected[3]. Columns whose tag does not parse as an integer get the plain factor
                // style.
                var cell = container as Telerik.Windows.Controls.GridView.GridViewCell;
                var col = cell.Column;
                int columnIndex = 0;
                if ( int.TryParse( $"{col.Tag}", out columnIndex ) )
                {
                    if ( row.Levels.Selected[columnIndex] )
                        return FactorUsedCellStyle;
                }
                return FactorCellStyle;
            }
            else
                return null;
        }
    }

}
