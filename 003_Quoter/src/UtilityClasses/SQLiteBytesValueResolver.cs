/*
 * Runs a stored SQL query on the shared SQLite cache connection and returns the first column of
 * the first row as a byte array, or null when there is no row. The parameter function is called
 * again on every resolve, so each query uses the parameter values current at that time.
 */
using Quoter.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading.Tasks;

namespace Quoter.UtilityClasses
{
    /// <summary>
    /// Fetch a byte array value from the SQLite cache
    /// </summary>
    public class SQLiteBytesValueResolver : ValueResolver<byte[]>
    {
        private string _Query;
        /// <summary>
        /// Called on each resolve to build a fresh parameter set.
        /// </summary>
        private Func<IEnumerable<System.Data.SQLite.SQLiteParameter>> _GetParameters;

        
        public SQLiteBytesValueResolver(string query, Func<IEnumerable<System.Data.SQLite.SQLiteParameter>> loadParametersFunction) 
        {            
            _Query = query;
            _GetParameters = loadParametersFunction;
        }

        internal override byte[] ResolveValue()
        {
            // Blocks the calling thread until the asynchronous query finishes.
            return ResolveValueAsync().ConfigureAwait(false).GetAwaiter().GetResult();
        }

        internal override async Task<byte[]> ResolveValueAsync()
        {
            using (System.Data.SQLite.SQLiteCommand cmd = Global.IntegrationManager.SQLiteDBCache.Connection.CreateCommand())
            {
                cmd.CommandText = _Query;
                cmd.Parameters.AddRange(_GetParameters?.Invoke()?.ToArray());
                using (var reader = await cmd.ExecuteReaderAsync().ConfigureAwait(false))
                {
                    if (reader.HasRows)
                    {
                        reader.Read();
                        // Only the first row is read; a value that is not a byte array, such as
                        // DBNull, becomes null through the as cast.
                        return reader[0] as byte[];
                    }

                    return null;
                }
            }
        }
    }
}
