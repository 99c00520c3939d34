/*
 * Moves values between quote products and their calculation workbooks, and supplies spreadsheet
 * functions used while those workbooks compute. InputProduct walks a product tree depth-first and
 * writes each calculated product's input fields into named worksheet cells. OutputProduct walks
 * the same tree and reads output cells back into product properties, so the workbook must
 * recalculate between the two calls for outputs to reflect inputs. Both load a product's workbook
 * on first use. The IFERROR and VLOOKUP classes reduce their arguments with the VlookupHelpers
 * extensions, which turn an expression or array into one constant or error.
 */
using Quoter.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using TB.ComponentModel;
using Telerik.Documents.Spreadsheet.Expressions;
using Telerik.Documents.Spreadsheet.Expressions.Functions;
using Telerik.Documents.Spreadsheet.Formatting;
using Telerik.Documents.Spreadsheet.Model;
using Telerik.Documents.Spreadsheet.Utilities;

namespace Quoter.AdvancedCalculation
{
	internal class Calculator
	{
		internal Calculator(){}

		/// <summary>
		/// Set during input when any input field name contains WithChildren; nothing in this class
		/// ever clears it.
		/// </summary>
		internal bool NeedsRecalc { get; set; }

		internal void InputProduct(qtProduct product)
		{
			InputCells(product);
		}

		internal void OutputProduct(qtProduct product)
		{
			OutputCells(product);
		}

		private void InputCells(qtProduct product)
		{
			// Products that are not calculated or have no workbook are skipped, but their children
			// are still visited below.
			if (product.IsCalculated && product.CalculationWorkbook != null)
			{
				var calcBook = product.CalculationWorkbook;
				// The package's workbooks are read when first needed.
				if (calcBook.Workbook == null) calcBook.LoadWorkbook().GetAwaiter().GetResult();
				// Only input fields with a sheet name are written, since without one there is no
				// target sheet to look up.
				foreach (CalcField field in product.CalcCollection.CalculationFields.Where(f => f.Direction == CalcFieldDirection.Input).Where(f => !string.IsNullOrEmpty(f.Sheet)))
				{
					var sheet = calcBook.Workbook.Worksheets.GetByName(field.Sheet);
					if (sheet != null)
					{
						object value = null;
						// BasePrice is not read from its property: it takes the price list entry's
						// cost price, or 0 when the product has no price list entry.
						if (field.FieldInfo.Name != "BasePrice")
							value = field.FieldInfo.GetValue(product);
						else
						{
							if(product.PriceListPrice != null)
								value = product.PriceListPrice.CostPrice;
							else
								value = 0;
						}

						if(field.FieldInfo.Name.Contains("WithChildren"))
							NeedsRecalc = true;
						// Products not selected together with their parents still get their cells
						// written, as a blank for string fields or 0 for the rest, so the cell's
						// previous content is overwritten.
						if (field.FieldInfo.PropertyType == typeof(string))
						{
							if(!product.IsSelectedWithParents())
								SetCellValue(sheet, field.Cell, string.Empty);
							else
								SetCellValue(sheet, field.Cell, value.To<string>());
						}
						else
						{							
							if (!product.IsSelectedWithParents())
								SetCellValue(sheet, field.Cell, 0);
							else
								SetCellValue(sheet, field.Cell, value.As<double>().OrDefault());
						}
					}
				}
			}
			// Recursion covers the whole tree, so a calculated child under an uncalculated parent
			// is still written.
			foreach (qtProduct child in product.Children)
			{
				InputCells(child);
			}
		}

		private void OutputCells(qtProduct product)
		{
			if (product.IsCalculated && product.CalculationWorkbook != null)
			{
				var calcBook = product.CalculationWorkbook;
				// The package's workbooks are read when first needed.
				if (calcBook.Workbook == null) calcBook.LoadWorkbook().GetAwaiter().GetResult();
				// Unlike input, output fields are not filtered by sheet name; a field whose sheet
				// is not found is skipped by the null check.
				foreach (CalcField field in product.CalcCollection.CalculationFields.Where(f => f.Direction == CalcFieldDirection.Output))
				{
					var sheet = calcBook.Workbook.Worksheets.GetByName(field.Sheet);
					if (sheet != null)
					{
						// The cell result is read as a string and converted to the property's
						// type; an unreadable address gives an empty string to convert.
						var result = GetCellValue(sheet, field.Cell);
						field.FieldInfo.SetValue(product, result.SafeCultureConvertToType(field.FieldInfo.PropertyType));

						// Writing a line discount also records its kind, so a fixed-value output
						// switches the product to a fixed discount and a percent output to a
						// percent discount.
						if (field.FieldInfo.Name == "LineDiscountValue")
							product.DiscountType = LineDiscountType.Fixed;
						else if (field.FieldInfo.Name == "LineDiscountPercent")
							product.DiscountType = LineDiscountType.Percent;
					}
				}
			}
			foreach (qtProduct child in product.Children)
			{
				OutputCells(child);
			}
		}

		/// <summary>
		/// Converts an A1-style address to zero-based indexes (B3 gives row 2, column 1) and writes
		/// a number; a bad address or failed write is swallowed and leaves the cell unchanged.
		/// </summary>
		private void SetCellValue(Worksheet sheet, string cellAddress, double value)
		{
			try
			{
				NameConverter.ConvertCellNameToIndex(cellAddress, out int rowIndex, out int columnIndex);
				var cell = sheet.Cells[rowIndex, columnIndex];
				cell.SetValue(value);
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Same as the numeric overload, but stores text.
		/// </summary>
		private void SetCellValue(Worksheet sheet, string cellAddress, string text)
		{
			try
			{
				NameConverter.ConvertCellNameToIndex(cellAddress, out int rowIndex, out int columnIndex);
				var cell = sheet.Cells[rowIndex, columnIndex];
				cell.SetValue(text);
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Returns the cell's result value without the cell's display format, or an empty string
		/// when the address cannot be read.
		/// </summary>
		internal static string GetCellValue(Worksheet sheet, string cellAddress)
		{
			string result;
			try
			{
				NameConverter.ConvertCellNameToIndex(cellAddress, out int rowIndex, out int columnIndex);
				var cell = sheet.Cells[rowIndex, columnIndex];
				result = cell.GetValue().Value.GetResultValueAsString(new CellValueFormat(""));
			}
			catch (Exception) { return string.Empty; }
			return result;
		}
	}

	// Need to override any RadSpreadsheet functions that return a result when they do not have all the arguments.
	public class TelerikSpreadsheetIfError : FunctionWithArguments
	{
		/// <summary>
		/// The name and function info are built once in the static constructor and returned by the
		/// Name and FunctionInfo overrides.
		/// </summary>
		public static readonly string FunctionName;

		private static readonly FunctionInfo Info;

		static TelerikSpreadsheetIfError()
		{
			FunctionName = "IFERROR";
			string description = "Excel compatible function. Returns value_if_error if the expression is an error and the value of the expression itself otherwise.";

			IEnumerable<ArgumentInfo> arguments = new ArgumentInfo[]
			{
				new ArgumentInfo("value", "Any value or expression or reference", ArgumentType.Any, true),
				new ArgumentInfo("value_if_error", "The value to use if the first argument is an error.", ArgumentType.Any, true)
			};

			Info = new FunctionInfo(
				FunctionName,
				FunctionCategory.Logical,
				description,
				arguments);
		}

		public override string Name
		{
			get
			{
				return FunctionName;
			}
		}

		public override FunctionInfo FunctionInfo
		{
			get
			{
				return Info;
			}
		}

		/// <summary>
		/// Returns the second argument when the first reduces to an error expression, otherwise the
		/// first argument itself rather than its reduced constant; an argument that is not a
		/// RadExpression comes back as null, and any exception becomes the null error.
		/// </summary>
		protected override RadExpression EvaluateOverride(FunctionEvaluationContext<object> context)
		{
			try
			{
				var value = context.Arguments[0];
				var valueIfError = context.Arguments[1];

				// With the flag false, an array argument is judged by its top-left element only,
				// not by errors elsewhere in it.
				ConstantExpression firstArgumentExpression = ((RadExpression)context.Arguments[0]).GetValueAsNonArrayConstantExpression(false);
				if (firstArgumentExpression is ErrorExpression)
				{
					return valueIfError as RadExpression;
				}

				return value as RadExpression;
			}
			catch(Exception)
			{
				return ErrorExpressions.NullError;
			}
		}
	}

	public static class VlookupHelpers
	{
		/// <summary>
		/// A constant is returned as is, and other non-array expressions are evaluated and reduced
		/// again. An array yields its first contained error when popupArrayErrors is set, otherwise
		/// its reduced top-left element, so for an array {1, error} the result is 1 with the flag
		/// false and the error with it true.
		/// </summary>
		internal static ConstantExpression GetValueAsNonArrayConstantExpression(this RadExpression expression, bool popupArrayErrors)
		{
			ArrayExpression array = expression as ArrayExpression;
			if (array == null)
			{
				ConstantExpression constant = expression as ConstantExpression;
				if (constant != null)
				{
					return constant;
				}

				return expression.GetValue().GetValueAsNonArrayConstantExpression(popupArrayErrors);
			}

			if (popupArrayErrors)
			{
				var errorExpression = array.GetContainingError();
				if (errorExpression != null)
				{
					return errorExpression;
				}
			}

			return array[0, 0].GetValueAsNonArrayConstantExpression(false);
		}

		/// <summary>
		/// Depth-first search: each element is checked for being an error, then, if it evaluates to
		/// an array, that array is searched before the next element; returns null when no error is
		/// found.
		/// </summary>
		internal static ErrorExpression GetContainingError(this ArrayExpression arrayExpression)
		{
			foreach (var expression in arrayExpression)
			{
				ErrorExpression errorExpression = expression as ErrorExpression;
				if (errorExpression != null)
				{
					return errorExpression;
				}

				ArrayExpression innerArrayExpression = expression.GetValueAsConstant() as ArrayExpression;
				if (innerArrayExpression != null)
				{
					var e = innerArrayExpression.GetContainingError();
					if (e != null)
					{
						return e;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Evaluates repeatedly until a constant appears; unlike the method above, an array counts
		/// as a constant and is returned whole.
		/// </summary>
		internal static ConstantExpression GetValueAsConstant(this RadExpression expression)
		{
			ConstantExpression value = expression as ConstantExpression;
			if (value != null)
			{
				return value;
			}

			return expression.GetValue().GetValueAsConstant();
		}
	}

	public class TelerikSpreadsheetVLookup : FunctionWithArguments
	{
		public static readonly string FunctionName;

		private static readonly FunctionInfo Info;

		static TelerikSpreadsheetVLookup()
		{
			FunctionName = "VLOOKUP";
			string description = "Excel compatible function. Looks for a value in the leftmost column of a table, and then returns a value from the same row in the column you specify.";

			IEnumerable<ArgumentInfo> arguments = new ArgumentInfo[]
			{
				new ArgumentInfo("lookup_value", "The value to find in the first column of the table array", ArgumentType.Any, true),
				new ArgumentInfo("table_array", "The table (vector) in which to lookup values.", ArgumentType.Reference, true),
				new ArgumentInfo("col_index_num", "The column index from which to return the result.", ArgumentType.Number, true)
			};

			IEnumerable<ArgumentInfo> optionalArguments = new ArgumentInfo[]
			{
				new ArgumentInfo("range_lookup", "TRUE = Approximate match, FALSE = Exact match.", ArgumentType.Logical, true),
			};

			Info = new FunctionInfo(
				FunctionName,
				FunctionCategory.LookupReference,
				description,
				arguments,
				optionalArguments,
				1);
		}

		public override string Name
		{
			get
			{
				return FunctionName;
			}
		}
		
		public override FunctionInfo FunctionInfo
		{
			get
			{
				return Info;
			}
		}

		/// <summary>
		/// Finds the first row of the table's first range whose first-column result text equals the
		/// lookup value's text, and returns the cell col_index_num columns across, a number as a
		/// number and anything else as text. No match returns an empty result, an unparsable
		/// reference the reference error, and any exception the null error.
		/// </summary>
		protected override RadExpression EvaluateOverride(FunctionEvaluationContext<object> context)
		{
			try
			{
				ConstantExpression lookup_value = ((RadExpression)context.Arguments[0]).GetValueAsNonArrayConstantExpression(false);
				// The table argument is taken as its reference text and parsed again below,
				// relative to the formula's own sheet, row and column.
				string tableArrayReference = context.Arguments[1].ToString();

				int index_number = 1;
				// col_index_num may arrive as an expression or as a plain value; either way it
				// ends up as an integer.
				if (context.Arguments[2] is RadExpression)
				{
					ConstantExpression expression = ((RadExpression)context.Arguments[2]).GetValueAsNonArrayConstantExpression(false);
					index_number = expression.IntegerValue();
				}
				else
				{
					index_number = Convert.ToInt32(context.Arguments[2]);
				}

				// One-based column number to zero-based offset: col_index_num 3 on a table
				// starting at column B (index 1) reads column index 3, which is D.
				index_number--;
				string value = lookup_value.GetValueAsString();
				CellReferenceRange range = null;
				CellReferenceRangeExpression tableArrayExpression;
				if (NameConverter.TryConvertNamesToCellReferenceRangeExpression(tableArrayReference, context.Worksheet, context.RowIndex, context.ColumnIndex, out tableArrayExpression))
				{
					// Only the first range is searched; if there is none, range stays null and the
					// loop throws, which the catch turns into the null error.
					range = tableArrayExpression.CellReferenceRanges.FirstOrDefault();
				}
				else
				{
					return ErrorExpressions.ReferenceError;
				}

				// Rows run from the range's first row for RowsCount rows: a range starting at row
				// index 4 with 10 rows checks indexes 4 to 13.
				for (int r = range.FromCellReference.ActualRowIndex; r < range.RowsCount + range.FromCellReference.ActualRowIndex; r++)
				{
					CellSelection lookupCell = range.Worksheet.Cells[r, range.FromCellReference.ActualColumnIndex];
					RangePropertyValue<ICellValue> lookupCellValue = lookupCell.GetValue();
					var cvalue = lookupCellValue.Value.GetResultValueAsString(new CellValueFormat(""));

					// Ordinal string comparison, so letter case matters and the first matching row
					// wins.
					if (string.Equals(cvalue, value))
					{
						CellSelection resultCell = range.Worksheet.Cells[r, range.FromCellReference.ActualColumnIndex + index_number];
						RangePropertyValue<ICellValue> resultCellValue = resultCell.GetValue();
						CellValueType type = resultCellValue.Value.ResultValueType;
						// A numeric result is parsed back from its text into a double.
						if (type == CellValueType.Number)
							return new NumberExpression(double.Parse(resultCellValue.Value.GetResultValueAsString(new CellValueFormat(""))));

						return new StringExpression(resultCellValue.Value.GetResultValueAsString(new CellValueFormat("")));
					}
				}
			}
			catch (Exception)
			{
				return ErrorExpressions.NullError;
			}
			return EmptyExpression.Empty;
		}

	}
}
