namespace SecCom
{
    /// <summary>
    /// One named value carried by an EncodedParam.
    /// </summary>
    public class Param
    {
        public Param(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }
}
