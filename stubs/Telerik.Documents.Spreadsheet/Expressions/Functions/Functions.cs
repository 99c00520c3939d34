// Stand-in for Telerik Document Processing's spreadsheet function model (Telerik.Documents.Spreadsheet.Expressions.Functions):
// the base classes and descriptions the program's own functions (IFERROR, VLOOKUP) are written against, and the
// registry they are added to. Formulas are calculated by ClosedXML's own engine, which has its own IFERROR and
// VLOOKUP and does not call registered functions; registering only records them.
using Telerik.Documents.Spreadsheet.Model;

namespace Telerik.Documents.Spreadsheet.Expressions.Functions
{
    public enum FunctionCategory
    {
        Logical,
        LookupReference
    }

    public enum ArgumentType
    {
        Any,
        Number,
        Logical,
        Reference
    }

    public class ArgumentInfo
    {
        public ArgumentInfo(string name, string description, ArgumentType type, bool isRequired)
        {
        }
    }

    public class FunctionInfo
    {
        public FunctionInfo(string name, FunctionCategory category, string description, IEnumerable<ArgumentInfo> requiredArguments)
        {
        }

        public FunctionInfo(string name, FunctionCategory category, string description, IEnumerable<ArgumentInfo> requiredArguments,
            IEnumerable<ArgumentInfo> optionalArguments, int optionalArgumentsRepetitionCount)
        {
        }
    }

    /// <summary>
    /// What a function is called with: its arguments and the cell whose formula calls it.
    /// </summary>
    public class FunctionEvaluationContext<T>
    {
        public FunctionEvaluationContext(T[] arguments, Worksheet worksheet, int rowIndex, int columnIndex)
        {
            Arguments = arguments;
            Worksheet = worksheet;
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public T[] Arguments { get; }

        public Worksheet Worksheet { get; }

        public int RowIndex { get; }

        public int ColumnIndex { get; }
    }

    public abstract class FunctionBase
    {
        public abstract string Name { get; }

        public abstract FunctionInfo FunctionInfo { get; }
    }

    public abstract class FunctionWithArguments : FunctionBase
    {
        protected abstract RadExpression EvaluateOverride(FunctionEvaluationContext<object> context);
    }

    public static class FunctionManager
    {
        static readonly Dictionary<string, FunctionBase> Functions = new Dictionary<string, FunctionBase>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A function of the same name registered before is replaced.
        /// </summary>
        public static void RegisterFunction(FunctionBase function)
        {
            lock (Functions)
                Functions[function.Name] = function;
        }
    }
}
