/*
 * Supplies the SQLiteImageStream base with a command that reads the Image column of the resources
 * row whose Name equals the given resource name.
 */
using System.Data.SQLite;

namespace Quoter.UtilityClasses
{
	internal class SQLiteResourceImageStream : SQLiteImageStream
	{
		internal string ResourceName;

		private SQLiteResourceImageStream(SQLiteConnection connection)
			: base(connection)
		{
		}

		public SQLiteResourceImageStream(SQLiteConnection connection, string resourceName)
			: base(connection)
		{
			this.ResourceName = resourceName;
		}

		internal override SQLiteCommand ProvideCommand(SQLiteConnection con)
		{
			var command = con.CreateCommand();
			command.CommandText = "select Image from resources where Name = @name";
			// AddWithValue binds the name as a parameter, so its text is compared as a value and
			// never becomes part of the SQL.
			command.Parameters.AddWithValue("name", this.ResourceName);
			return command;
		}
	}
}
