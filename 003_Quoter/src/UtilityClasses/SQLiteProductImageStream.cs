/*
 * Builds the parameterized SQLite command that reads one product's Image column by its idProduct,
 * for the SQLiteImageStream base to run on the connection passed in.
 */
using System.Data.SQLite;

namespace Quoter.UtilityClasses
{
	internal class SQLiteProductImageStream : SQLiteImageStream
	{
		internal int ProductId;

		private SQLiteProductImageStream(SQLiteConnection connection)
			: base(connection)
		{
		}

		public SQLiteProductImageStream(SQLiteConnection connection, int productId)
			: base(connection)
		{
			this.ProductId = productId;
		}

		internal override SQLiteCommand ProvideCommand(SQLiteConnection con)
		{
			var command = con.CreateCommand();
			command.CommandText = "select Image from products where idProduct = @id";
			var param = command.CreateParameter();
			param.ParameterName = "id";
			// The id is bound as a parameter and not written into the SQL text.
			param.Value = this.ProductId;
			command.Parameters.Add(param);
			return command;
		}
	}
}
