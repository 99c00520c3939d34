/*
 * Keeps a local SQLite copy of user accounts, their company links, team IDs, security settings and
 * SMTP settings, so that login and settings lookups can run without the server. The constructor
 * opens offline.s3db, applies schema updates and creates the tables if they are missing. Every
 * method then shares that one connection. Most rows are scoped by a lowercased email or user ID
 * together with a database unique ID, so one email can hold separate profiles for several
 * databases. Save and set methods write that data, and the load, validate and check methods read
 * it back for an offline login.
 */
using DataObjects;
using DataObjects.Web;
using Dapper;
using Quoter.Database;
using Quoter.Extensions;
using Quoter.Properties;
using SecCom;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Company = SytaBex.Models.Company;
using User = SytaBex.Models.User;


namespace Quoter.OfflineMode
{
    public class Manager
    {
        /// <summary>
        /// The one connection used by every method. It is opened by OpenOfflineDatabase and reset
        /// to null by CloseDatabase.
        /// </summary>
        private SQLiteConnection sqlCon = null;


        public Manager()
        {
            // The database is opened here so that the shared connection is already open before any
            // public method runs.
            OpenOfflineDatabase();
        }


        /// <summary>
        /// Upserts one users row keyed by idUser plus sUniqueID. The column list is built by
        /// reflection from User's public properties, so a new property needs a matching column. An
        /// iPassword of zero leaves the stored Password untouched on update and out of the insert.
        /// Any failure returns false and is not reported.
        /// </summary>
        internal bool SaveUser(User user, int iPassword, string sUniqueID)
        {
            bool bReturn = false;

            try 
            {
                using (var cmd = new SQLiteCommand("", this.sqlCon))
                {
                    // This existence check decides between UPDATE and INSERT. The reader is closed
                    // and the parameters cleared so the same command can be reused for the write.
                    cmd.CommandText = "select idUser from users where idUser = @selIdUser and DatabaseUniqueID = @selUniqueID";
                    cmd.Parameters.AddWithValue("@selIdUser", user.idUser);
                    cmd.Parameters.AddWithValue("@selUniqueID", sUniqueID);
                    var reader = cmd.ExecuteReader();
                    var hasRows = reader.HasRows;
                    reader.Close();
                    cmd.Parameters.Clear();

                    var props = user.GetType().GetProperties();
                    if (hasRows)
                    {
                        // With properties idUser and Email and iPassword 0, this builds "UPDATE
                        // users SET idUser = @idUser, Email = @Email, DatabaseUniqueID =
                        // @dbUniqueID WHERE idUser = @idUser and DatabaseUniqueID = @dbUniqueID".
                        cmd.CommandText = "UPDATE users SET ";

                        foreach (var prop in props)
                        {
                            // FullName is left out of both statements, so it is never written as a
                            // column.
                            if (!prop.Name.Equals("FullName", StringComparison.OrdinalIgnoreCase))
                                    cmd.CommandText += prop.Name + " = @" + prop.Name + ", ";
                        }

                        cmd.CommandText += "DatabaseUniqueID = @dbUniqueID, ";
                        if (iPassword != 0) 
                            cmd.CommandText += "Password = @Password";
                        else
                            cmd.CommandText = cmd.CommandText.Remove(cmd.CommandText.Length - 2);

                        cmd.CommandText += " WHERE idUser = @idUser and DatabaseUniqueID = @dbUniqueID";
                    }
                    else
                    {

                        cmd.CommandText = "INSERT into users (";
                        foreach (var prop in props)
                        {
                            if (!prop.Name.Equals("FullName", StringComparison.OrdinalIgnoreCase))
                                cmd.CommandText += prop.Name + ",";
                        }
                       
                        cmd.CommandText += "DatabaseUniqueID,";
                        if (iPassword != 0) 
                            cmd.CommandText += "Password";
                        else
                            cmd.CommandText = cmd.CommandText.Remove(cmd.CommandText.Length - 1);

                        cmd.CommandText += ") VALUES (";
                        
                        foreach (var prop in props)
                        {
                            if (!prop.Name.Equals("FullName", StringComparison.OrdinalIgnoreCase))
                                cmd.CommandText += "@" + prop.Name + ",";
                        }
                        
                        cmd.CommandText += "@dbUniqueID,";
                        if (iPassword != 0) 
                            cmd.CommandText += "@Password";
                        else
                            cmd.CommandText = cmd.CommandText.Remove(cmd.CommandText.Length - 1);

                        cmd.CommandText += ")";
                    }

                    foreach (var prop in props)
                    {
                        // Values are bound by property name, matching the @names written into the
                        // SQL above.
                        cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name, prop.GetValue(user)));
                    }
                    cmd.Parameters.AddWithValue("@Password", iPassword);
                    cmd.Parameters.AddWithValue("@dbUniqueID", sUniqueID);
                    
                    cmd.ExecuteNonQuery();
                    
                    bReturn = true;
                }
            }
            catch (Exception ex)
            {
            }
            
            return bReturn;
        }


        /// <summary>
        /// Stamps LastOnlineLogin with SQLite's datetime('now'), which is UTC text.
        /// CheckOfflineProfileExpiry later reads this value. Errors appear in a message box and are
        /// not thrown to the caller.
        /// </summary>
        internal bool RegisterLoginTime(string sEmail, string sUniqueID)
        {
            var bReturn = false;

            try
            {
                using (var cmd = new SQLiteCommand("update users set LastOnlineLogin = datetime('now') where lower(Email) = @email and DatabaseUniqueID = @uniqueid", this.sqlCon))
                {
                    // The email is lowercased to match the lower(Email) comparison in the SQL.
                    cmd.Parameters.AddWithValue("@email", sEmail.ToLower());
                    cmd.Parameters.AddWithValue("@uniqueid", sUniqueID);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (SQLiteException ex)
            {
                MessageBox.Show("Database error: " + ex.Message);
            }
            catch (Exception ex)
            {
                MessageBox.Show("System error: " + ex.Message);
            }

            return(bReturn);
        }

        /// <summary>
        /// Returns one Company per database unique ID that this email has a users row for. Rows are
        /// joined through users.DatabaseUniqueID = user_companies.UniqueID. Query failures yield an
        /// empty sequence.
        /// </summary>
        internal async Task<IEnumerable<Company>> LoadCompaniesForUserAsync(string email)
        {
            email = email.Trim().ToLower();

            try
            {
                var companyRecords = await sqlCon.QueryAsync("select uc.* from user_companies uc inner join users u on u.DatabaseUniqueID = uc.UniqueID where lower(u.Email) = @email", new { email }).ConfigureAwait(false);

                // DistinctBy keeps the first company row for each UniqueID. The projection is
                // deferred and runs when the caller enumerates the result. LicenseExpires is not
                // stored offline, so it is set to two months from now.
                return companyRecords.DistinctBy(c => c.UniqueID).Select(c => new Company()
                    {
                        CompanyName = c.CompanyName,
                        LicenseExpires = DateTime.Now.AddMonths(2),
                        Logo = c.Logo,
                        CompanyID = (int)c.idCompany,
                        UniqueID = new Guid(string.Format("{0}", c.UniqueID)),
                        OfflineDays = (int)c.OfflineProfileExpiryDays
                    });
            }
            catch(Exception ex)
            {
                return Enumerable.Empty<Company>();
            }
        }

        /// <summary>
        /// Dapper maps columns onto User by name. The result is null when no row matches, and
        /// QuerySingleOrDefault throws when more than one row matches.
        /// </summary>
        internal async Task<User?> LoadUserAsync(string email, string uniqueId)
        {
            email = email.Trim().ToLower();

            User? userData = await sqlCon.QuerySingleOrDefaultAsync<User>("select * from users where lower(Email) = @email and DatabaseUniqueID = @uniqueId", new { email, uniqueId}).ConfigureAwait(false);
            return userData;
        }

        

        /// <summary>
        /// Rebuilds the login payload from offline data. The result holds keys Database1, Database2
        /// and so on, one per database profile of the email that has a company row, each containing
        /// the user's fields plus a CompanyData array. The whole result is null if anything fails.
        /// </summary>
        internal EncodedParam LoadUser(string sEmail, bool bWithCompanies)
        {
            EncodedParam epRet = new EncodedParam();
            sEmail = sEmail.ToLower();

            try 
            {
                using (var cmd = new SQLiteCommand("select * from users where lower(Email) = @Email", this.sqlCon))
                {
                    var iDatabase = 0;
                    // This is keyed by DatabaseUniqueID, so when two user rows share an ID, the
                    // later row replaces the earlier one.
                    var users = new Dictionary<string, SytaBex.Models.UserFull>();

                    cmd.Parameters.AddWithValue("@Email", sEmail);
                    
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var user = new SytaBex.Models.UserFull();
                            // Properties are copied by matching column name. DBNull values leave
                            // the property at its default.
                            var props = user.GetType().GetProperties();
                            foreach (var prop in props)
                            {
                                try
                                {
                                    if (reader[prop.Name] != DBNull.Value)
                                        prop.SetValue(user, reader[prop.Name]);
                                }
                                catch (Exception ex)
                                {//ignore this property does not exist yet.
                                }
                            }

                            // idUser is set explicitly after the reflective copy, through
                            // SafeToInt32, so the company lookup below always has an int key.
                            user.idUser = reader["idUser"].SafeToInt32();

                            users[reader["DatabaseUniqueID"].SafeToString()] = user;
                        }
                    }

                    cmd.CommandText = "select * from user_companies where UniqueID = @uniqueid and fidUser = @iduser";
                    cmd.Parameters.Clear();
                    // Placeholders are added once here and only their values change on each loop
                    // pass, so the command text is prepared one time.
                    cmd.Parameters.AddWithValue("@uniqueid", null);
                    cmd.Parameters.AddWithValue("@iduser", null);

                    foreach (var pair in users)
                    {
                        cmd.Parameters["@uniqueid"].Value = pair.Key;
                        cmd.Parameters["@iduser"].Value = pair.Value.idUser;

                        using (var reader = cmd.ExecuteReader())
                        {
                            // Only the first company row per profile is used. A profile with no
                            // company row adds no entry, so the DatabaseN numbering stays
                            // contiguous.
                            if (reader.Read())
                            {
                                // Same shape as the online LoginUser result: Database1, Database2... each the user's fields plus its CompanyData
                                var company = new EncodedParam();
                                company["CompanyName"] = reader["CompanyName"].SafeToString();
                                company["Description"] = reader["Description"].SafeToString();
                                company["Logo"] = reader["Logo"].SafeTo<byte[]?>();
                                company["CompanyID"] = reader["idCompany"].SafeToInt32();
                                company["UniqueID"] = reader["UniqueID"].SafeToString();
                                company["OfflineProfileExpiryDays"] = reader["OfflineProfileExpiryDays"].SafeToInt32();
                                // The license expiry is not stored offline. It is filled with
                                // today plus two months, in the same way as
                                // LoadCompaniesForUserAsync.
                                company["LicenseExpires"] = DateTime.Today.AddMonths(2);

                                var dbparam = new EncodedParam();
                                foreach (var prop in pair.Value.GetType().GetProperties())
                                    dbparam[prop.Name] = prop.GetValue(pair.Value);
                                dbparam["CompanyData"] = new object[] { company };

                                // The counter is pre-incremented, so the first profile becomes
                                // "Database1".
                                epRet["Database" + (++iDatabase).ToString()] = dbparam;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                epRet = null;
            }

            return(epRet);
        }

        /// <summary>
        /// Returns false when the offline profile has expired. A missing profile throws instead of
        /// returning false, and SQLite errors are rethrown as a generic "Unable to validate"
        /// message.
        /// </summary>
        internal bool CheckOfflineProfileExpiry(string sEmail, string sUniqueID)
        {
            bool iReturn = true;

            try 
            {
                sEmail = sEmail.ToLower();

                // The join can return several company rows, but only the first row read supplies
                // LastOnlineLogin and OfflineProfileExpiryDays.
                using (var cmd = new SQLiteCommand("select LastOnlineLogin, OfflineProfileExpiryDays from users inner join user_companies on users.idUser = user_companies.fidUser where lower(Email) = @Email and DatabaseUniqueID = @uniqueid", this.sqlCon))
                {
                    cmd.Parameters.AddWithValue("@Email", sEmail);
                    cmd.Parameters.AddWithValue("@uniqueid", sUniqueID);
                    
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // A profile with no recorded online login is treated as not expired.
                            if (!reader.IsDBNull(0))
                            {
                                var dLastOnlineLogin = reader.GetDateTime(0);
                                var bTestExpiry = true;
                                // TimeSpan.Days truncates to whole days. With an expiry of 7, a
                                // login 7 days and 23 hours ago gives 7, which is not more than 7,
                                // so it still passes. A login 8 days ago gives 8 and fails, unless
                                // the current global user is a super admin.
                                if (bTestExpiry && ((DateTime.Now - dLastOnlineLogin).Days > reader["OfflineProfileExpiryDays"].SafeToInt32()) && !(Global.User.SuperAdmin.GetValueOrDefault()))
                                {
                                    iReturn = false;
                                }
                            }
                        }
                        else
                        {
                            throw new Exception("Offline user was not found with the provided email address. You must log on in Online Mode at least once to create an Offline profile.");
                        }
                        reader.Close();
                    }
                }
            }
            catch (SQLiteException ex)
            {
                throw new Exception("Unable to validate offline user.");
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return(iReturn);
        }

        
        
        /// <summary>
        /// The stored form of the offline password: the first four bytes of its SHA-256, the same in every run
        /// (string.GetHashCode changes per process).
        /// </summary>
        internal static int PasswordHash(string sPassword)
        {
            return BitConverter.ToInt32(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(sPassword)), 0);
        }

        /// <summary>
        /// Compares the given password's PasswordHash with the stored int for the first users row
        /// matching the email. It returns false on a mismatch. It throws if no offline profile
        /// exists and rethrows SQLite errors as a generic message.
        /// </summary>
        internal bool ValidateUser(string sEmail, string sPassword)
        {
            bool bReturn = false;

            try 
            {
                sEmail = sEmail.ToLower();

                using (var cmd = new SQLiteCommand("select idUser, Password from users where lower(Email) = @Email", this.sqlCon))
                {
                    cmd.Parameters.AddWithValue("@Email", sEmail);
                    var reader = cmd.ExecuteReader();
                    if (reader.Read())
                    {
                        // The stored Password is the int that SaveUser wrote, so the two values
                        // match only when both sides hashed the same string.
                        if (reader["Password"].SafeToInt32() == PasswordHash(sPassword))
                        {
                            bReturn = true;
                        }
                        else
                        {
                            bReturn = false;
                        }
                        
                    }
                    else
                    {
                        throw new Exception("Offline user was not found with the provided email address. You must log on in Online Mode at least once to create an Offline profile.");
                    }

                    reader.Close();
                }
            }
            catch (SQLiteException ex)
            {
                throw new Exception("Unable to validate offline user.");
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return(bReturn);
        }


        /// <summary>
        /// Removes the email's user rows whose DatabaseUniqueID is not in validCompanyUniqueIds.
        /// Dapper expands the array into the SQL "not in" list. On error it rolls back and returns
        /// false.
        /// </summary>
        internal async Task<bool> DeleteUsersNotInListAsync(string email, string[] validCompanyUniqueIds)
        {
            email = email.ToLower().Trim();

            //for rollback if needed throughout the method
            var transaction = sqlCon.BeginTransaction();

            try
            {
                await sqlCon.ExecuteAsync("delete from users where lower(Email) = @email and DatabaseUniqueID not in @validCompanyUniqueIds", new { email, validCompanyUniqueIds }).ConfigureAwait(false);
                transaction.Commit();
                return true;
            }
            catch (Exception ex)
            {
                transaction.Rollback();
                return false;
            }
        }

        /// <summary>
        /// Deletes the user_companies rows for every profile of this email inside one transaction.
        /// A failure rolls all of them back and returns false.
        /// </summary>
        internal bool ClearUserCompanies(string sEmail)
        {
            bool bReturn = false;
            SQLiteTransaction? tran = null;

            try
            {
                var items = new Dictionary<string, int>();

                tran = sqlCon.BeginTransaction();
                // The command is bound to the transaction, so both the select and the deletes run
                // inside it.
                using (var cmd = new SQLiteCommand("", sqlCon) { Transaction = tran})
                {
                    cmd.CommandText = "select DatabaseUniqueID, idUser from users where lower(Email) = @email";
                    cmd.Parameters.AddWithValue("@email", sEmail);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // This maps each DatabaseUniqueID to its idUser, giving the key pairs
                            // that identify the company rows to delete.
                            items[reader.GetString(0)] = reader.GetInt32(1);
                        }
                        reader.Close();
                    }

                    cmd.CommandText = "delete from user_companies where UniqueID = @uniqueid and fidUser = @fiduser";
                    cmd.Parameters.Clear();
                    // Placeholders are created once and then refilled for each profile in the loop
                    // below.
                    cmd.Parameters.AddWithValue("@uniqueid", null);
                    cmd.Parameters.AddWithValue("@fiduser", null);
                    foreach (var pair in items)
                    {
                        cmd.Parameters["@uniqueid"].Value = pair.Key;
                        cmd.Parameters["@fiduser"].Value = pair.Value;
                        cmd.ExecuteNonQuery();
                    }

                    tran.Commit();

                    bReturn = true;
                }
            }
            catch (Exception ex)
            {
                tran?.Rollback();
            }

            return(bReturn);
        }

        /// <summary>
        /// Upserts one user_companies row keyed by idCompany, idUser and sUniqueID. Failures are
        /// written to the emergency log and return false.
        /// </summary>
        internal bool SaveUserCompany(int idUser, int idCompany, string sCompanyName, string sDescription, byte[] logo, int iOfflineProfileExpiryDays, string sUniqueID)
        {
            var bRetVal = false;

            try
            {
                using (var cmd = new SQLiteCommand("", this.sqlCon))
                {
                    var where = "where idCompany = @idCompany and fidUser = @fidUser and UniqueID = @UniqueID";
                    cmd.CommandText = "select idCompany from user_companies " + where;
                    cmd.Parameters.AddWithValue("@idCompany", idCompany);
                    cmd.Parameters.AddWithValue("@fidUser", idUser);
                    cmd.Parameters.AddWithValue("@UniqueID", sUniqueID);
                    var reader = cmd.ExecuteReader();
                    var hasRows = reader.HasRows;
                    reader.Close();
                    // The check parameters are cleared because the UPDATE or INSERT below needs
                    // the full set, which is re-added after the statement is chosen.
                    cmd.Parameters.Clear();

                    if (hasRows)
                    {
                        // The UPDATE reuses the same WHERE clause as the existence check, so it
                        // touches exactly the row that was found.
                        cmd.CommandText = "UPDATE user_companies SET CompanyName = @CompanyName, Description = @Description, Logo = @Logo, OfflineProfileExpiryDays = @OfflineProfileExpiryDays, UniqueID = @UniqueID " + where;
                    }
                    else
                    {
                        cmd.CommandText = "INSERT INTO user_companies (idCompany, fidUser, CompanyName, Description, Logo, OfflineProfileExpiryDays, UniqueID) VALUES (@idCompany, @fidUser, @CompanyName, @Description, @Logo, @OfflineProfileExpiryDays, @UniqueID)";
                    }

                    cmd.Parameters.Add(new SQLiteParameter("@idCompany", idCompany));
                    cmd.Parameters.Add(new SQLiteParameter("@fidUser", idUser));
                    cmd.Parameters.Add(new SQLiteParameter("@CompanyName", sCompanyName));
                    cmd.Parameters.Add(new SQLiteParameter("@Description", sDescription));
                    cmd.Parameters.Add(new SQLiteParameter("@Logo", logo));
                    cmd.Parameters.Add(new SQLiteParameter("@OfflineProfileExpiryDays", iOfflineProfileExpiryDays));
                    cmd.Parameters.Add(new SQLiteParameter("@UniqueID", sUniqueID));

                    cmd.ExecuteNonQuery();

                    bRetVal = true;
                }
            }
            catch (Exception ex)
            {
                App.EmergencyWriteLog(ex);
            }

            return(bRetVal);
        }




        /// <summary>
        /// Sets TeamID on the matching company row. A null teamId stores NULL. The method returns
        /// true even when no row matched, because the affected-row count is not checked.
        /// </summary>
        internal bool SetUserTeam(int idUser, int idCompany, string sUniqueID, int? teamId)
        {
            try
            {
                using (var cmd = new SQLiteCommand("", this.sqlCon))
                {
                    cmd.CommandText = "update user_companies SET TeamID = @teamId where idCompany = @idCompany and fidUser = @fidUser and UniqueID = @uniqueId";

                    cmd.Parameters.Add(new SQLiteParameter("@teamId", teamId));
                    cmd.Parameters.Add(new SQLiteParameter("@idCompany", idCompany));
                    cmd.Parameters.Add(new SQLiteParameter("@fidUser", idUser));
                    cmd.Parameters.Add(new SQLiteParameter("@uniqueId", sUniqueID));

                    cmd.ExecuteNonQuery();

                    return true;
                }
            }
            catch (Exception ex)
            {
                App.EmergencyWriteLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Reads TeamID from the first user_companies row for this user and database. Errors are
        /// rethrown to the caller.
        /// </summary>
        internal int GetUserTeam(int idUser, string uniqueId)
        {
            try
            {
                using (var cmd = new SQLiteCommand("select TeamID from user_companies where fidUser = @fidUser and UniqueID = @uniqueId", sqlCon))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@fidUser", idUser));
                    cmd.Parameters.Add(new SQLiteParameter("@uniqueId", uniqueId));
                    return cmd.ExecuteScalar().SafeTo<int>();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        internal bool SaveSecurity(int idUser, string sUniqueID, Quoter.Security.SecurityObject secObject)
        {
            try
            {
                using (var cmd = new SQLiteCommand("", this.sqlCon))
                {
                    cmd.CommandText = "delete from security where idUser = @iduser and UniqueID = @uniqueid";
                    cmd.Parameters.AddWithValue("@iduser", idUser);
                    cmd.Parameters.AddWithValue("@uniqueid", sUniqueID);
                    cmd.ExecuteNonQuery();

                    string secData = secObject.ToXml();
                    cmd.CommandText = "insert into security (idUser, UniqueID, SecurityObject) values (@iduser, @uniqueid, @security)";
                    cmd.Parameters.AddWithValue("@security", secData);
                    cmd.ExecuteNonQuery();

                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Parses the stored XML into a SecurityObject. Any exception while reading or parsing
        /// falls back to a fresh SecurityObject built from idUser and admin.
        /// </summary>
        internal Quoter.Security.SecurityObject LoadSecurity(int idUser, string sUniqueID, bool admin)
        {
            try
            {
                using (var cmd = new SQLiteCommand("", this.sqlCon))
                {
                    cmd.CommandText = "select securityobject from security where idUser = @iduser and UniqueID = @uniqueid";
                    cmd.Parameters.AddWithValue("@iduser", idUser);
                    cmd.Parameters.AddWithValue("@uniqueid", sUniqueID);
                    string secData = cmd.ExecuteScalar().SafeTo<string>();
                    Quoter.Security.SecurityObject secObject = Quoter.Security.SecurityObject.FromXml(secData);
                    return secObject;
                }
            }
            catch (Exception ex)
            {
                return new Quoter.Security.SecurityObject(idUser, admin);
            }
        }

        /// <summary>
        /// Returns the user_smtp row as a dynamic object with one member per column, plus a _Valid
        /// flag that is true only when a row was found.
        /// </summary>
        internal ExpandoObject GetSMTPSettings(int idUser, string sUniqueID)
        {
            dynamic settings = new ExpandoObject();
            // The password members are preset so they exist even when no row is read. A row that
            // has these columns overwrites them.
            settings.Password = string.Empty;
            settings.ProxyPassword = string.Empty;

            try
            {
                using (var cmd = new SQLiteCommand("", this.sqlCon))
                {
                    cmd.CommandText = "select * from user_smtp where idUser = @iduser and CompanyUniqueID = @uniqueid";
                    cmd.Parameters.AddWithValue("@iduser", idUser);
                    cmd.Parameters.AddWithValue("@uniqueid", sUniqueID);

                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows && reader.Read())
                        {
                            for (var i = 0; i < reader.FieldCount; i++)
                            {
                                ((IDictionary<string, object>)settings)[reader.GetName(i)] = reader[i];
                            }
                            // The leading underscore marks _Valid as a flag and not a column, so
                            // SaveSMTPSettings skips it.
                            settings._Valid = true;
                        }
                        else
                        {
                            settings._Valid = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                settings._Valid = false;
            }

            // These two are set last, so the object always carries the key that SaveSMTPSettings
            // needs for its delete, whether or not a row was found.
            settings.idUser = idUser;
            settings.CompanyUniqueID = sUniqueID;

            return settings;
        }

        /// <summary>
        /// Replaces the stored SMTP row with the members of settings. The object must contain
        /// idUser and CompanyUniqueID, because the delete binds them by name. Errors are only
        /// logged.
        /// </summary>
        internal void SaveSMTPSettings(ExpandoObject settings)
        {
            try
            {
                using (var cmd = new SQLiteCommand("", this.sqlCon))
                {
                    var cmdText = new System.Text.StringBuilder("insert into user_smtp (");

                    // Each member not starting with "_" becomes both a column and a parameter. For
                    // members Host, idUser and CompanyUniqueID, the final SQL is "insert into
                    // user_smtp (Host,idUser,CompanyUniqueID) values
                    // (@Host,@idUser,@CompanyUniqueID)".
                    foreach (var pair in ((IDictionary<string, Object>)settings).AsEnumerable())
                    {
                        if (pair.Key.StartsWith("_"))
                            continue;
                        
                        cmd.Parameters.AddWithValue("@" + pair.Key, pair.Value);
                        cmdText.Append(pair.Key);
                        cmdText.Append(',');
                    }

                    // This removes the trailing comma after the last column name.
                    cmdText.Remove(cmdText.Length - 1, 1);
                    cmdText.Append(") values (");

                    foreach (var pair in ((IDictionary<string, Object>)settings).AsEnumerable())
                    {
                        if (pair.Key.StartsWith("_"))
                            continue;

                        cmdText.Append('@');
                        cmdText.Append(pair.Key);
                        cmdText.Append(',');
                    }
                    cmdText.Remove(cmdText.Length - 1, 1);
                    cmdText.Append(")");
                    
                    // The delete runs first on the same parameter collection, so the insert below
                    // leaves a single row for the user and company.
                    cmd.CommandText = "delete from user_smtp where idUser = @idUser and CompanyUniqueID = @CompanyUniqueID";
                    cmd.ExecuteNonQuery();
                    
                    cmd.CommandText = cmdText.ToString(); 
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                App.EmergencyWriteLog(ex);
            }
        }

        /// <summary>
        /// Closes any previous connection and runs the version updates on the file. It then opens
        /// the shared connection and creates the schema when the probe queries fail. Errors are
        /// logged and the method returns false.
        /// </summary>
        private bool OpenOfflineDatabase()
        {
            bool bRetVal = false;

            CloseDatabase();

            try
            {
                var dbPath = Path.Combine(Global.OfflineModePath, "offline.s3db");
                string sDBConnectionString = "Data Source=" + dbPath;

                // Schema updates run through their own connection before the shared one is opened.
                using (var vu = new dbVersionUpdates(true))
                {
                    if (vu.OpenConnection(dbPath))
                    {
                        vu.DoUpdates();
                    }
                }

                sqlCon = new SQLiteConnection(sDBConnectionString);
                sqlCon.Open();

                try
                {
                    // These probe selects fail when the users or user_companies table is missing,
                    // and that failure sends control to the table-creation script below.
                    using (var cmd = new SQLiteCommand("select * from users", this.sqlCon))
                    {
                        var reader = cmd.ExecuteReader();
                        reader.Close();
                    }

                    using (var cmd = new SQLiteCommand("select * from user_companies", this.sqlCon))
                    {
                        var reader = cmd.ExecuteReader();
                        reader.Close();
                    }
                }
                catch (Exception ex)
                {
                    //new db, create the tables
                    string sCreate = Resources.OfflineDatabaseSQL;

                    using (var cmd = new SQLiteCommand(sCreate, this.sqlCon))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }

                bRetVal = true;
            }
            catch (Exception ex)
            {
                Global.Session.RemoteLogTrace(ex);
                App.EmergencyWriteLog(ex);

                // On failure the half-opened connection is disposed, although the field still
                // refers to it.
                if (sqlCon != null)
                    sqlCon.Dispose();
            }

            return bRetVal;
        }

        /// <summary>
        /// Closes the shared connection if there is one. The finally block leaves sqlCon null even
        /// when Close throws.
        /// </summary>
        private void CloseDatabase()
        {
            try
            {
                if (sqlCon != null)
                    sqlCon.Close();
            }
            catch (Exception ex)
            {
                App.EmergencyWriteLog(ex);
            }
            finally
            {
                sqlCon = null;
            }
        }

    }
}
