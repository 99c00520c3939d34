namespace SytaBex.ClientAPI.Extensions
{
    public static class StringExtensions
    {
        //This handles encoding of spaces as "%20" instead of "+" in path parameters for HttpClient
        //See https://github.com/dotnet/aspnetcore/issues/31195
        public static string UrlEncode(this string value)
        {
            try
            { 
                // Encodes a space as "%20", not "+"; a null value throws here and is returned
                // unchanged.
                return Uri.EscapeDataString(value);
            }
            catch (Exception)
            {
                return value;
            }
        }
    }
}
