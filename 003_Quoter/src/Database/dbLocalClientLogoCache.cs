/*
 * Caches customer logo images in a per-company SQLite file, keyed by customer ID. GetImage and
 * StoreImage each open a fresh connection through OpenConnection, which also creates the images
 * table if needed, and close it when done. Images are stored and read as byte arrays converted by
 * HelperFunctions. Errors go to ExceptionViewManager and come back to the caller as a null image
 * or a false result.
 */
using System.Data.SQLite;
using System.IO;
using Quoter.ExceptionViewer;
using System.Windows.Media.Imaging;

namespace Quoter.Database
{
    class dbLocalClientLogoCache
    {
        /// <summary>
        /// Full path of the SQLite file, fixed at construction from the root package path and the
        /// session's company ID, so each company has its own cache file.
        /// </summary>
        string m_localCacheFile = null;
        internal dbLocalClientLogoCache()
        {
            m_localCacheFile = Path.Combine(Global.RootPackagePath, Global.Session.UniqueCompanyID, "clientlogos.s3db");
        }

        /// <summary>
        /// Looks up sqlite_master for a table named images and creates it with CustomerID and Image
        /// columns only when that lookup returns no row; runs on every new connection.
        /// </summary>
        void EnsureTable(SQLiteConnection con)
        {
            string Sqlstring = @"SELECT name FROM sqlite_master WHERE type='table' AND name='images';";
            using (SQLiteCommand cmdcheck = con.CreateCommand())
            {
                cmdcheck.CommandText = Sqlstring;

                if (cmdcheck.ExecuteScalar() == null)
                {
                    cmdcheck.CommandText = @"Create TABLE [images] (CustomerID NUMERIC, Image BLOB);";
                    cmdcheck.ExecuteNonQuery();
                }
            }
        }

        internal BitmapImage GetImage(long CustomerID)
        {
            // A customer ID of 0 counts as no customer and is never queried.
            if (CustomerID == 0) return null;

            BitmapImage bmi = null;
            using (SQLiteConnection con = OpenConnection())
            {
                if (con != null)
                {
                    try
                    {
                        SQLiteCommand cmd = con.CreateCommand();
                        cmd.CommandText = @"select Image from images where CustomerID = @custid";
                        cmd.Parameters.AddWithValue("@custid", CustomerID);
                        object imagename = cmd.ExecuteScalar();
                        // ExecuteScalar gives null when no row matches, so a customer with no
                        // cached logo yields a null image; if several rows matched, only the first
                        // one's Image would be read.
                        if (imagename != null)
                        {
                            bmi = HelperFunctions.ImageFromBytes(imagename as byte[]);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        ExceptionViewManager.AddException(ex);
                    }

                    con.Close();
                }
            }
            return bmi;
        }


        internal bool StoreImage(long CustomerID, BitmapImage bmi)
        {
            if (CustomerID == 0) return false;

            bool result = false;
            byte[] imageBytes = HelperFunctions.BytesFromImage(bmi);

            SQLiteConnection con = OpenConnection();
            if (con != null)
            {
                try
                {
                    SQLiteCommand cmd = con.CreateCommand();
                    // The delete and the insert go in one command text, so storing replaces any
                    // earlier logo and leaves one row per customer for writes made here.
                    cmd.CommandText = @"delete from images where CustomerID = @custid;";

                    cmd.CommandText += @" insert into images (CustomerID, Image) values (@custid, @image); ";

                    cmd.Parameters.AddWithValue("@custid", CustomerID);
                    cmd.Parameters.AddWithValue("@image", imageBytes);

                    cmd.ExecuteNonQuery();
                    // Set only when the command ran without throwing; any exception leaves the
                    // result false.
                    result = true;
                }
                catch (System.Exception ex)
                {
                    ExceptionViewManager.AddException(ex);
                }

                con.Close();
            }
            return result;
        }

        SQLiteConnection OpenConnection()
        {
            SQLiteConnection con = null;

            try
            {
                // FailIfMissing=false lets SQLite create the database file on first use instead of
                // failing.
                string connectionString = @"Data Source=" + m_localCacheFile + @";FailIfMissing=false;Compression=true;";

                con = new SQLiteConnection(connectionString);
                con.Open();
                // The table check runs right after Open, so callers can query images without
                // creating it themselves.
                this.EnsureTable(con);
            }
            catch (System.Exception)
            {

            }
            return con;
        }
    }
}
