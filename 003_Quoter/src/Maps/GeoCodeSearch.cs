/*
 * Geocodes an address through the Google Maps geocoding web service asynchronously and reports the
 * outcome through two callbacks. Search builds the request URL with the machine's country code as
 * region bias, starts a WebClient download and returns at once; the completion handler parses the
 * JSON into GoogleGeoCodeResponse and raises SearchComplete, or raises SearchFailed on a download
 * or parse error. GeoLocationHelper supplies that country code from the Windows user geographic
 * settings.
 */
using System.Net;
using System;
using System.Web;
using System.Runtime.InteropServices;

namespace Quoter.Maps
{
    class GeoCodeSearch
    {
        /// <summary>
        /// Plain delegate fields, so subscribers must attach before calling Search; with none
        /// attached, results and errors are dropped.
        /// </summary>
        internal EventHandler<GeoCodeSearchSuccessEventArgs> SearchComplete;
        internal EventHandler<GeoCodeExceptionEventArgs> SearchFailed;
        const string GoogleMapsKey = "YOUR_GOOGLE_MAPS_API_KEY";
        /// <summary>
        /// {0} receives the encoded address and {1} the region code from GeoLocationHelper.
        /// </summary>
        const string GoogleMapsApi = "https://maps.google.com/maps/api/geocode/json?address={0}&region={1}&sensor=false&key=" + GoogleMapsKey;

        internal void Search(string searchString)
        {
            string currentLocation = GeoLocationHelper.GetMachineCurrentLocation();
            // Spaces become "+" during URL encoding and are then sent as "%20", so they reach the
            // service as spaces.
            searchString = HttpUtility.UrlEncode(searchString);
            searchString = searchString.Replace("+", "%20");

            string formatted = string.Format(GoogleMapsApi, searchString, currentLocation);

            // Each search gets its own WebClient, so overlapping searches complete and report
            // independently.
            WebClient webClient = new WebClient();
            webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);
            webClient.DownloadStringAsync(new Uri(formatted));

        }

        /// <summary>
        /// Under the event-based async pattern this runs on the synchronization context current
        /// when Search was called, such as the UI thread, if there was one.
        /// </summary>
        void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    // A reply whose status is not "OK" still counts as success here, so
                    // subscribers must check status themselves.
                    GoogleGeoCodeResponse response = GoogleGeoCodeResponse.FromJson(e.Result);

                    if (SearchComplete != null)
                        SearchComplete(this, new GeoCodeSearchSuccessEventArgs() { Response = response });
                }
                else
                {
                    if (SearchFailed != null)
                        SearchFailed(this, new GeoCodeExceptionEventArgs() { Error = e.Error });
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown by a SearchComplete subscriber are also caught and reported
                // through SearchFailed.
                if (SearchFailed != null)
                    SearchFailed(this, new GeoCodeExceptionEventArgs() { Error = ex });
            }

        }

        internal class GeoCodeSearchSuccessEventArgs : EventArgs
        {
            internal GoogleGeoCodeResponse Response;
        }

        internal class GeoCodeExceptionEventArgs : EventArgs
        {
            internal Exception Error;
        }
    }


    /// <summary>
    /// Reads the user's nation setting from Windows through kernel32 calls.
    /// </summary>
    public static class GeoLocationHelper
    {
        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
        static extern int GetUserGeoID(GeoClass geoClass);

        [DllImport("kernel32.dll")]
        static extern int GetUserDefaultLCID();

        [DllImport("kernel32.dll")]
        static extern int GetGeoInfo(int geoid, int geoType, System.Text.StringBuilder lpGeoData, int cchData, int langid);
        /// <summary>
        /// GEO_ISO2 asks GetGeoInfo for the two-letter ISO country code.
        /// </summary>
        private const int GEO_ISO2 = 4;
        private const int GEO_FRIENDLYNAME = 8;   // Friendly name in the locale language

        private enum GeoClass
        {
            /// <summary>
            /// Values match the Windows GEOCLASS constants passed to GetUserGeoID.
            /// </summary>
            Nation = 16,
            Region = 14
        }

        public static string GetMachineCurrentLocation()
        {
            int user_geo = GetUserGeoID(GeoClass.Nation);
            int default_lcid = GetUserDefaultLCID();
            var country = new System.Text.StringBuilder(32);
            // The return value is ignored, so on failure the buffer stays empty and an empty
            // region is sent; a user set to the United Kingdom yields "gb" after lowercasing.
            GetGeoInfo(user_geo, GEO_ISO2, country, country.Capacity, default_lcid);
            return country.ToString().Trim().ToLower();
        }
    }
}
