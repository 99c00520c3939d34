/*
 * Maps the geocoding service's JSON reply onto classes for Newtonsoft.Json; the lowercase class
 * and property names mirror the JSON keys so default name matching binds them without attributes.
 * One reply holds a status and an array of results, each with an address, address components and
 * geometry.
 */
using System.Web;
using Newtonsoft.Json;
using System.Net.Http;


namespace Quoter.Maps
{
    public class GoogleGeoCodeResponse
    {
        public static GoogleGeoCodeResponse FromJson(string json)
        {
            // JSON keys with no matching property are ignored by default, so extra fields in the
            // reply do not fail deserialization.
            return JsonConvert.DeserializeObject<GoogleGeoCodeResponse>(json);
        }
        public string status { get; set; }
        public results[] results { get; set; }
    }

    public class results
    {
        public string formatted_address { get; set; }
        public geometry geometry { get; set; }
        public string[] types { get; set; }
        public address_component[] address_components { get; set; }

    }

    public class geometry
    {
        public string location_type { get; set; }
        public location location { get; set; }
        public viewport viewport { get; set; }

    }

    public class location
    {
        /// <summary>
        /// Latitude and longitude in decimal degrees.
        /// </summary>
        public double lat { get; set; }
        public double lng { get; set; }
    }

    public class address_component
    {
        public string long_name { get; set; }
        public string short_name { get; set; }
        public string[] types { get; set; }

    }

    /// <summary>
    /// Corners of the suggested bounding box for displaying the result.
    /// </summary>
    public class viewport
    {
        public location southwest { get; set; }
        public location northeast { get; set; }
    }
}
