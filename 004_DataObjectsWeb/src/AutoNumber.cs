/*
 * Plain data object with public fields whose JSON and XML conversion is inherited from
 * DataObjectBase.
 */
namespace DataObjects.Web {
    public class AutoNumber : DataObjectBase
    {
        public string Prefix;
        public int Next;
        public short ZeroPadding;
    }
}
