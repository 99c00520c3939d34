/*
 * Public-field schedule record serialized through DataObjectBase. Pattern and BasedOn are not
 * interpreted here.
 */
namespace DataObjects.Web
{
    public class TargetSchedule : DataObjectBase
    {
        public int idTargetSchedule;
        public string Name;
        public string Pattern;
        public int BasedOn;
    }
}
