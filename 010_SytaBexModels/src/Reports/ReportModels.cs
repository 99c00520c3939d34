/*
 * Defines the shapes used to pass reports around. There is a listing definition with parameter
 * metadata, an editable definition that includes query text, and requests to execute, create or
 * update a report by name, description and query.
 */
using System.Collections.Generic;

namespace SytaBex.Models.Reports
{
    public class ReportDefinition
    {
        /// <summary>
        /// Id is nullable here, while ReportEditDefinition.Id is a plain int.
        /// </summary>
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsBuiltIn { get; set; }
        public IReadOnlyList<ReportParameterDefinition> Parameters { get; set; }
    }

    public class ReportParameterDefinition
    {
        public string Name { get; set; }
        /// <summary>
        /// Marks whether a value for this parameter must be supplied.
        /// </summary>
        public bool Required { get; set; }
    }

    public class ReportEditDefinition
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Query { get; set; }
    }

    public class ReportExecutionRequest
    {
        public string Name { get; set; }
        /// <summary>
        /// Parameters starts as an empty dictionary, so callers can add entries right away unless
        /// it is replaced with null.
        /// </summary>
        public IDictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();
    }

    public class ReportCreateRequest
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Query { get; set; }
    }

    public class ReportUpdateRequest
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Query { get; set; }
    }
}
