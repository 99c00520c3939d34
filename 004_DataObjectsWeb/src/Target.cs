/*
 * Target data kept in public fields: Target pairs four threshold values with a schedule, and
 * CurrentTargetValues gathers totals together with a per-member TeamMemberTarget list.
 */
using System;
using System.Collections.Generic;

namespace DataObjects.Web
{
    public class Target : DataObjectBase
    {
        public int idTargetUser;
		/// <summary>
		/// Both fidUser and fidTeam are nullable, and nothing here makes exactly one of them be
		/// set.
		/// </summary>
		public int? fidUser;
		public int? fidTeam;
        public double Bronze;
        public double Silver;
        public double Gold;
        public double Platinum;
        public int fidTargetSchedule;
        /// <summary>
        /// Schedule and fidTargetSchedule are separate fields, and setting one does not update the
        /// other.
        /// </summary>
        public TargetSchedule Schedule;
        public double? CurrentValue;
        public DateTime? AtDate;
    }

    public class TeamMemberTarget : DataObjectBase
    {
        public int idUser { get; set; }
        public string UserName { get; set; }
        public double Value { get; set; }
    }

    public class CurrentTargetValues : DataObjectBase
    {
		public int idTargetUser;
		public double Value;
		public int NumberOfQuotes;
		public int AcceptedQuotes;
		public DateTime AtDate;
		public DateTime StartDate;
        public List<TeamMemberTarget> Members;
    }
}
