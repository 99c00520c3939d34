/*
 * Read-only stream over one blob read from SQLite, where a derived class supplies the query by
 * overriding ProvideCommand. The first Read or Length call runs the command and caches the bytes;
 * Read then copies from the current position forward. Any exception, an empty result, DBNull or a
 * non-byte value leaves the stream empty, and the query is tried again on the next call. Write,
 * Flush and SetLength do nothing.
 */
using Quoter.UtilityClasses;
using System;
using System.IO;
using System.Linq;

namespace Quoter.UtilityClasses
{
    internal abstract class SQLiteImageStream : Stream
    {
        internal System.Data.SQLite.SQLiteConnection _connection;
        internal System.Data.SQLite.SQLiteCommand _command;
        /// <summary>
        /// Cached blob; it stays null when a fetch yields nothing, which makes the next Read or
        /// Length query again.
        /// </summary>
        private byte[] _readBytes;
        private long _position;


        internal SQLiteImageStream(System.Data.SQLite.SQLiteConnection connection)
        {
            _connection = connection;
        }

        public override bool CanRead => true;

        public override bool CanWrite => false;

        public override bool CanTimeout => false;

        public override bool CanSeek => false;

        public override int Read(byte[] buffer, int offset, int count)
        {
            _readBytes = GetImageBytes() ;
            int actualCount = count;
            if (_readBytes != null)
            {
                // Example: with a 10-byte blob, position 8 and count 4, actualCount is min(4, 2) =
                // 2 and position becomes 10; the next Read returns 0, which marks end of stream.
                actualCount = Math.Min(count, _readBytes.Length - (int)_position);
                Array.Copy(_readBytes, _position, buffer, offset, actualCount);
                _position += actualCount;
            }
            else
            {
                // With no blob, returning 0 tells callers the stream is already at its end.
                actualCount = 0;
            }

            return actualCount;
        }


        public override long Length
        {
            get
            {
                // Asking for Length also fetches and caches the blob.
                _readBytes = GetImageBytes();
                return _readBytes?.Length ?? 0;
            }
        }

        public override long Position { 
            get {
                return _position;
            }
            set{
                // The setter does not check bounds; only Seek clamps the position.
                _position = value;
            }
        }

        public override void Flush()
        {            
        }
      
        public override void Write(byte[] buffer, int offset, int count)
        {         
        }

        public override void SetLength(long value)
        {            
        }

        public override long Seek(long offset, SeekOrigin origin)
        {       
            switch (origin)
            {
                case SeekOrigin.Begin:
                    Position = offset;
                    break;
                case SeekOrigin.Current:
                    Position = Position + offset;
                    break;
                case SeekOrigin.End:
                    // Offset counts back from the end, so an offset of 3 on a 10-byte blob gives
                    // position 7.
                    Position = Length - offset;
                    break;
                default:
                    break;
            }
            // Clamps the result to the range from 0 to Length.
            _position = Math.Max(0, _position);
            _position = Math.Min(_position, Length);

            return _position;
        }

        private System.Data.SQLite.SQLiteCommand OpenCommand()
        {
            if (_command == null) _command = this.ProvideCommand(_connection);
            return _command;
        }


        /// <summary>
        /// The base version throws, and GetImageBytes catches that, so a derived class that does
        /// not override this gets an empty stream.
        /// </summary>
        internal virtual System.Data.SQLite.SQLiteCommand ProvideCommand(System.Data.SQLite.SQLiteConnection con){
            throw new NotImplementedException("Implement in derived class");
        }

        private byte[] GetImageBytes()
        {
            try
            {
                if (_readBytes != null) return _readBytes;
                _command = this.OpenCommand();
                using (var r = _command.ExecuteReader())
                {
                    if (r.Read())
                    {
                        // Only column 0 of the first row is used.
                        var obj = r[0];
                        if (obj is DBNull) return null;
                        if (obj is byte[]) return (byte[])obj;
                        return null;
                    }
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // Clearing the command means each fetch asks ProvideCommand for a new one.
                _command = null;
            }            
        }


    }
}
