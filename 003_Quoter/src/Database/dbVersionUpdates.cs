/*
 * Brings a SQLite database schema up to date by running an ordered list of update items, with one
 * list for the main database and another for the offline database. Each item pairs a probe query
 * with an update script, and whether the probe fails or succeeds decides if the script runs. In
 * online mode the DBVersion table also gates items by their number and records the number of each
 * applied update; offline mode keeps no version and probes every item on each run. Callers
 * construct the object, call OpenConnection and then DoUpdates, and Dispose closes the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using Quoter.Extensions;

namespace Quoter.Database
{
    public class dbVersionUpdates : IDisposable
    {
        /// <summary>
        /// OpenConnection sets this and every probe and script shares it, so it must be open before
        /// DoUpdates runs.
        /// </summary>
        SQLiteConnection con = null;
        /// <summary>
        /// The items run in list order, so one item may rely on tables or columns made by an
        /// earlier one; for example offline item 12 alters user_smtp, which item 11 creates.
        /// </summary>
        List<dbUpdateItem> Updates = new List<dbUpdateItem>();
        /// <summary>
        /// This chooses which list the constructor builds, and it turns off every read and write of
        /// DBVersion in PerformUpdate.
        /// </summary>
        bool bOfflineModeUpdates = false;

        internal dbVersionUpdates(bool bOfflineMode)
        {
            bOfflineModeUpdates = bOfflineMode;

            dbUpdateItem item = null;

            // ---------------------------------------------------------------
            if (!bOfflineMode)
            {
                // This item runs on every pass whatever version is stored. Its probe succeeds even
                // on an empty DBVersion table, so the table is created and seeded only when it is
                // missing, with VersionID 0 and VersionNumber 1.
                item = new dbUpdateItem(1);
                item.bAlwaysRun = true;
                item.sNeeded = "select * from DBVersion limit 1";
                item.sUpdateScript = "CREATE TABLE IF NOT EXISTS [DBVersion] ([VersionID] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, [VersionNumber] INTEGER NULL);" +
                         "Insert INTO DBVersion VALUES (0, 1);";
                Updates.Add(item);

                // For default items the script runs only when the probe fails, here because the
                // column is missing, so each ALTER adds its column at most once.
                item = new dbUpdateItem(2);
                item.sNeeded = "select ExcelInputSalesTax from PaymentOptions";
                item.sUpdateScript = "ALTER TABLE PaymentOptions ADD COLUMN ExcelInputSalesTax TEXT;";
                Updates.Add(item);


                item = new dbUpdateItem(3);
                item.sNeeded = "select ExcelInputSalesWithTax from PaymentOptions";
                item.sUpdateScript = "ALTER TABLE PaymentOptions ADD COLUMN ExcelInputSalesWithTax TEXT;";
                Updates.Add(item);

                item = new dbUpdateItem(4);
                item.sNeeded = "select QuoteDescription from PaymentOptions";
                item.sUpdateScript = "ALTER TABLE PaymentOptions ADD COLUMN QuoteDescription TEXT;";
                Updates.Add(item);
                
                // Marked to always run, so ProductStyles is probed even when the stored version is
                // above 5; the CREATE TABLE has no IF NOT EXISTS and is reached only when that
                // probe failed.
                item = new dbUpdateItem(5);
                item.bAlwaysRun = true;
                item.sNeeded = "select * from ProductStyles";
                item.sUpdateScript = "CREATE TABLE [ProductStyles] (\r\n" +
                        "[StyleID] INTEGER  PRIMARY KEY AUTOINCREMENT NOT NULL,\r\n" +
                        "[Name] TEXT  NULL,\r\n" +
                        "[BaseType] TEXT  NULL,\r\n" +
                        "[UnitLabel] TEXT  NULL,\r\n" +
                        "[XLabel] TEXT  NULL,\r\n" +
                        "[YLabel] TEXT  NULL,\r\n" +
                        "[ZLabel] TEXT  NULL\r\n" +
                        ");";
                Updates.Add(item);

                item = new dbUpdateItem(6);
                item.sNeeded = "select StyleID from products";
                item.sUpdateScript = "ALTER TABLE Products ADD COLUMN StyleID INTEGER;";
                Updates.Add(item);

                item = new dbUpdateItem(7);
                item.sNeeded = "select Name from CustomFields";
                item.sUpdateScript = "CREATE TABLE [CustomFields] (\r\n" +
                                     "[Name] TEXT  NULL,\r\n" +
                                     "[Type] TEXT  NULL,\r\n" +
                                     "[DefaultValue] TEXT  NULL,\r\n" +
                                     "[Min] TEXT  NULL,\r\n" +
                                     "[Max] TEXT  NULL,\r\n" +
                                     "[Sort] INTEGER  NULL,\r\n" +
                                     "[AppliesTo] TEXT  NULL,\r\n" +
                                     "[ComboItems] TEXT  NULL\r\n" +
                        ")";
                Updates.Add(item);

                item = new dbUpdateItem(8);
                item.sNeeded = "select TreeCategory from products";
                item.sUpdateScript = "ALTER TABLE Products ADD COLUMN TreeCategory TEXT;";
                Updates.Add(item);

                item = new dbUpdateItem(9);
                item.sNeeded = "select Warehouse from products";
                item.sUpdateScript = "ALTER TABLE Products ADD COLUMN Warehouse TEXT;";
                Updates.Add(item);

                item = new dbUpdateItem(10);
                item.sNeeded = "select Code from currency";
                item.sUpdateScript = "CREATE TABLE [Currency] (\r\n" +
                                     "[Code] TEXT  NULL PRIMARY KEY,\r\n" +
                                     "[Symbol] TEXT  NULL,\r\n" +
                                     "[Rate] REAL  NULL,\r\n" +
                                     "[IsBase] BOOLEAN NULL\r\n" +
                        ");";
                Updates.Add(item);

                item = new dbUpdateItem(11);
                item.sNeeded = "select ClassName from MandatoryFields";
                item.sUpdateScript = "CREATE TABLE [MandatoryFields] (\r\n" +
                                     "[ClassName] TEXT  NULL,\r\n" +
                                     "[FieldName] TEXT  NULL,\r\n" +
                                     "[IsMandatory] BOOLEAN  NULL\r\n" +
                        ");";
                Updates.Add(item);

                item = new dbUpdateItem(12);
                item.sNeeded = "select IntegrationProductID from products";
                item.sUpdateScript = "ALTER TABLE Products ADD COLUMN IntegrationProductID INTEGER;";
                Updates.Add(item);


                item = new dbUpdateItem(13);
                item.sNeeded = "select ProductID from ProductStockNotification";
                item.sUpdateScript = "CREATE TABLE [ProductStockNotification] (\r\n" +
                                    "[ProductID] INTEGER NOT NULL PRIMARY KEY,\r\n" +
                                    "[Message] TEXT NULL,\r\n" +
                                    "[BaseColour] TEXT NULL,\r\n" +
                                    "[DetailedMessage] TEXT NULL\r\n" +
                        ");";


                Updates.Add(item);


                item = new dbUpdateItem(14);
                item.sNeeded = "select Item from VisibilitySettings";
                item.sUpdateScript = "CREATE TABLE [VisibilitySettings] (\r\n" +
                                    "[Item] TEXT  NULL,\r\n" +
                                    "[Visibility] BOOLEAN  NULL\r\n" +
                        ");";


                Updates.Add(item);
            }

            // ---------------------------------------------------------------


            if (bOfflineMode)
            {
                // Offline numbers never gate anything: PerformUpdate leaves the current version at
                // 0 in this mode, so every item from 3 to 17 is probed on each run and bAlwaysRun
                // changes nothing.
                item = new dbUpdateItem(3);
                item.sNeeded = "select OfflineProfileExpiryDays from user_companies";
                item.sUpdateScript = "ALTER TABLE user_companies ADD COLUMN OfflineProfileExpiryDays INTEGER;";
                Updates.Add(item);

                item = new dbUpdateItem(4);
                item.sNeeded = "select LastOnlineLogin from users";
                item.sUpdateScript = "ALTER TABLE users ADD COLUMN LastOnlineLogin TIMESTAMP;";
                Updates.Add(item);

                item = new dbUpdateItem(5);
                item.sNeeded = "select Position from users";
                item.sUpdateScript = "ALTER TABLE users ADD COLUMN Position TEXT;";
                Updates.Add(item);

                item = new dbUpdateItem(6);
                item.sNeeded = "select ManagerPosition from users";
                item.sUpdateScript = "ALTER TABLE users ADD COLUMN ManagerPosition TEXT;";
                Updates.Add(item);

                item = new dbUpdateItem(7);
                item.bAlwaysRun = true;
                item.sNeeded = "select UniqueID from user_companies";
                item.sUpdateScript = "ALTER TABLE user_companies ADD COLUMN UniqueID TEXT;";
                Updates.Add(item);

                item = new dbUpdateItem(8);
                item.bAlwaysRun = true;
                item.sNeeded = "select DatabaseUniqueID from users";
                item.sUpdateScript = "ALTER TABLE users ADD COLUMN DatabaseUniqueID TEXT;";
                Updates.Add(item);

                item = new dbUpdateItem(9);
                item.bAlwaysRun = true;
                item.sNeeded = "select UserProfilePic from users";
                item.sUpdateScript = "ALTER TABLE users ADD COLUMN UserProfilePic BLOB;";
                Updates.Add(item);

                // On a database without security this creates the single-key table, which item 13
                // then drops and recreates with the composite key in the same run.
                item = new dbUpdateItem(10);
                item.sNeeded = "select idUser from security";
                item.sUpdateScript = "CREATE TABLE [security] (\r\n" +
                                        "[idUser] INTEGER PRIMARY KEY,\r\n" +
                                        "[UniqueID] TEXT  NULL,\r\n" +
                                        "[SecurityObject] TEXT  NULL\r\n" +
                                        ");";
                Updates.Add(item);



                item = new dbUpdateItem(11);
                // With count(*) the probe fails only when the user_smtp table itself is missing;
                // item 12 then adds UseSSL to it.
                item.sNeeded = "select count(*) from user_smtp";
                item.sUpdateScript = "CREATE TABLE [user_smtp] (\r\n" +
                                        "[CompanyUniqueID] TEXT  NULL,\r\n" +
                                        "[idUser] INTEGER  NULL,\r\n" +
                                        "[Host] TEXT  NULL,\r\n" +
                                        "[Port] INTEGER  NULL,\r\n" +
                                        "[UserName] TEXT  NULL,\r\n" +
                                        "[Password] TEXT  NULL,\r\n" +
                                        "[Authentication] BOOLEAN  NULL,\r\n" +
                                        "[UseProxy] BOOLEAN  NULL,\r\n" +
                                        "[ProxyServer] TEXT  NULL,\r\n" +
                                        "[ProxyUser] TEXT  NULL,\r\n" +
                                        "[ProxyPassword] TEXT  NULL,\r\n" +
                                        "[EmailFrom] TEXT  NULL\r\n" +
                                        ")";
                Updates.Add(item);



                item = new dbUpdateItem(12);
                item.sNeeded = "select UseSSL from user_smtp";
                item.sUpdateScript = "ALTER TABLE user_smtp ADD COLUMN UseSSL BOOLEAN NULL;";
                Updates.Add(item);

                item = new dbUpdateItem(13);
                // The composite primary key creates sqlite_autoindex_security_1; the older
                // INTEGER PRIMARY KEY table has no such index, so this probe fails only there.
                item.sNeeded = "select idUser from security indexed by sqlite_autoindex_security_1 where idUser = 0";
                // Dropping the table discards every row it held before the composite-key table is
                // created.
                item.sUpdateScript =    "DROP TABLE [security];\r\n" +
                                        "CREATE TABLE [security] (\r\n" +
                                        "[idUser] INTEGER NULL,\r\n" +
                                        "[UniqueID] TEXT NULL,\r\n" +
                                        "[SecurityObject] TEXT NULL,\r\n" +
                                        "PRIMARY KEY([idUser], [UniqueID])\r\n" +
                                        ")";
                Updates.Add(item);


                item = new dbUpdateItem(14);
                item.sNeeded = "select TeamID from user_companies";
                item.sUpdateScript = "ALTER TABLE [user_companies] ADD COLUMN TeamID INTEGER NULL;";
                Updates.Add(item);

                item = new dbUpdateItem(15);
                item.sNeeded = "select TeamID from users";
                item.sUpdateScript = "ALTER TABLE [users] ADD COLUMN TeamID INTEGER NULL;";
                Updates.Add(item);

                item = new dbUpdateItem(16);
                item.sNeeded = "select TeamName from users";
                item.sUpdateScript = "ALTER TABLE [users] ADD COLUMN TeamName TEXT NULL;";
                Updates.Add(item);

                // This item is reversed: with bRunUpdateWhenNeededSucceeds the script runs while
                // the probe succeeds, that is while user_companies still has APIKey. Once the
                // column is dropped the probe fails and later runs skip the item.
                item = new dbUpdateItem(17);
                item.bAlwaysRun = true;
                item.bRunUpdateWhenNeededSucceeds = true;
                item.sNeeded = "select APIKey from user_companies limit 1";
                // With secure_delete on, SQLite overwrites deleted content; the UPDATE clears the
                // stored values before the column is dropped, and VACUUM rebuilds the file so
                // freed pages are not kept.
                item.sUpdateScript = "PRAGMA secure_delete = ON;\r\n" +
                                    "UPDATE user_companies SET APIKey = NULL WHERE APIKey IS NOT NULL;\r\n" +
                                    "ALTER TABLE user_companies DROP COLUMN APIKey;\r\n" +
                                    "VACUUM;";
                Updates.Add(item);
            }

        }

        /// <summary>
        /// Closes the connection and forgets it; calling this again, or without an opened
        /// connection, does nothing.
        /// </summary>
        public void Dispose()
        {
            if (con != null)
            {
                con.Close();
                con = null;
            }
        }

        /// <summary>
        /// Returns false instead of throwing when the file cannot be opened, and the
        /// Compression=True option is passed through in the connection string.
        /// </summary>
        internal bool OpenConnection(string sFile)
        {
            try
            {
                con = new SQLiteConnection("Data Source=" + sFile + ";Compression=True;");
                con.Open();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Stops at the first item that fails and returns false; items applied before it stay
        /// applied and the rest are not tried.
        /// </summary>
        internal bool DoUpdates()
        {
            bool bRes = true;

            foreach (dbUpdateItem item in Updates)
            {
                if (!PerformUpdate(item))
                {
                    bRes = false;
                    break;
                }
            }
            return bRes;
        }

        /// <summary>
        /// Returns false only when the update script or the version write throws; items skipped by
        /// their version, or whose probe means no script is needed, return true.
        /// </summary>
        private bool PerformUpdate(dbUpdateItem item)
        {
            // This stays 0 in offline mode and whenever DBVersion cannot be read, so every item
            // then passes the version check below.
            int iCurVersion = 0;

            if (!bOfflineModeUpdates)
            {
                // Get the current version number.
                try
                {
                    // The version is read again for every item, so a version written by the
                    // previous item counts for the next one; for example, after item 1 creates
                    // DBVersion with 1, item 2 sees 1 and is probed.
                    using (SQLiteCommand cmd = new SQLiteCommand("select VersionNumber from DBVersion limit 1", con))
                    {
                        iCurVersion = cmd.ExecuteScalar().SafeToInt32();
                    }
                }
                catch (Exception)
                {
                    // Probably means there is no version number.
                }
            }

            // For example, in online mode with a stored version of 4, items 1 and 5 pass because
            // of bAlwaysRun, items 2 to 4 are skipped and return true, and items 6 to 14 pass on
            // their numbers.
            if (item.bAlwaysRun || item.iDBVersion > iCurVersion)
            {
                // Check if it needs to be run.
                bool bItemIsNeeded = false;


                try
                {
                    // The probe only has to compile and execute, and the reader is closed without
                    // reading any rows, so an empty table still counts as success and only a
                    // missing table, column or index makes it throw.
                    using (SQLiteCommand cmd = new SQLiteCommand(item.sNeeded, con))
                    {
                        SQLiteDataReader r = cmd.ExecuteReader();
                        r.Close();
                        bItemIsNeeded = true; // Need the update query
                    }
                }
                catch (Exception)
                {
                    bItemIsNeeded = false; // Don't need the update query.
                }

                // bItemIsNeeded is true when the probe ran without error; normal items run their
                // script when it is false, and items with bRunUpdateWhenNeededSucceeds run it when
                // it is true.
                var shouldRunUpdateQuery = item.bRunUpdateWhenNeededSucceeds ? bItemIsNeeded : !bItemIsNeeded;
                if (!shouldRunUpdateQuery)
                    return true;

                // Run the Update
                try
                {
                    // A script may hold several statements separated by semicolons, and they run
                    // as one command, as item 1's create and insert do.
                    using (SQLiteCommand cmd = new SQLiteCommand(item.sUpdateScript, con))
                    {
                        cmd.ExecuteNonQuery();

                        if (!bOfflineModeUpdates)
                        {  // Update the version table.
                            // Records this item's number as the stored version, which the next
                            // item's version check reads.
                            cmd.CommandText = "update DBVersion set VersionNumber = " + item.iDBVersion.ToString();
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception)
                {
                    // Any error in the script or in the version write fails the item, and
                    // DoUpdates then stops.
                    return false;
                }
            }

            return true;
        }
    }

    // ===============================================================

    internal class dbUpdateItem
    {
        /// <summary>
        /// In online mode this is compared with the stored version, and it is also the number
        /// written to DBVersion after the script runs.
        /// </summary>
        internal int iDBVersion;
        /// <summary>
        /// The probe query whose success or failure, together with bRunUpdateWhenNeededSucceeds,
        /// decides whether sUpdateScript runs.
        /// </summary>
        internal string sNeeded;
        internal string sUpdateScript;
        /// <summary>
        /// Skips the version comparison, so the probe runs on every pass.
        /// </summary>
        internal bool bAlwaysRun = false;
        /// <summary>
        /// Inverts the probe: when true, the script runs if the probe succeeds rather than if it
        /// fails.
        /// </summary>
        internal bool bRunUpdateWhenNeededSucceeds = false;

        internal dbUpdateItem(int ver)
        {
            iDBVersion = ver;
        }
    }
}
