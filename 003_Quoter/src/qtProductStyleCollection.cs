/*
 * Holds product styles and answers lookups by id and for the single default style, assigning a
 * default on demand.
 */
using System.Linq;

namespace Quoter
{
    public class qtProductStyleCollection : System.Collections.ObjectModel.ObservableCollection<qtProductStyle>
    {
        internal qtProductStyle GetStyleByID(int iStyleID)
        {
            // SingleOrDefault returns null when no style matches and throws when two styles share
            // the id. DefaultStyle behaves the same way if two styles are marked default.
            return this.SingleOrDefault(s => s.idProductStyle == iStyleID);
        }

        internal void EnsureDefaultStyle()
        {
            if (DefaultStyle == null)
            {
                // make the first unit type the default, keeping its dirty state unchanged
                var unitStyle = this.FirstOrDefault(s => s.BaseStyle == ProductStyleEnum.Units);

                if (unitStyle != null)
                {
                    bool wasDirty = unitStyle.IsDirty;
                    unitStyle.DefaultStyle = true;
                    unitStyle.IsDirty = wasDirty;
                }
            }
        }

        internal qtProductStyle DefaultStyle
        {
            get {
                return this.SingleOrDefault(s => s.DefaultStyle == true);
            }
        }
    }
}
