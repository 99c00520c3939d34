/*
 * Fetches target-achievement report rows on a background task and parses each JSON row twice: into
 * a typed TargetAchievementItem and into a DynamicRow for the grid. On the UI dispatcher it then
 * fills Targets and Rows and derives the totals, grouped summaries, chart filter options and
 * per-period tier stacks from Targets. The call chain is SetReportData, then RecalculateSummaries,
 * then the schedule options, the owner options, and finally RecalculatePeriodTargets. Both chart
 * selection setters also re-run RecalculatePeriodTargets, so changing a chart filter re-filters
 * the Targets already loaded without fetching again.
 */
using CommonExtensions;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;



namespace Quoter.Report.RadReports.TargetReport
{
    public class ViewModel : ReportBase
    {
        /// <summary>
        /// Typed copy of every fetched row; each summary, option list and period collection is
        /// rebuilt from this collection alone.
        /// </summary>
        public ObservableCollection<TargetAchievementItem> Targets { get; } = new ObservableCollection<TargetAchievementItem>();
        private Task m_RefreshTask;
        /// <summary>
        /// Replaced with a new view on every load or clear rather than mutated, so the setter's
        /// reference check always raises the change.
        /// </summary>
        private QueryableCollectionView m_Rows;
        public QueryableCollectionView Rows
        {
            get => m_Rows;
            set
            {
                if (m_Rows != value)
                {
                    m_Rows = value;
                    OnPropertyChanged(nameof(Rows));
                }
            }
        }
        /// <summary>
        /// Each summary collection holds one item per group key, sorted by TargetPercent descending
        /// and then by name.
        /// </summary>
        public ObservableCollection<TargetSummaryItem> OwnerSummaries { get; } = new ObservableCollection<TargetSummaryItem>();
        public ObservableCollection<TargetSummaryItem> BasedOnSummaries { get; } = new ObservableCollection<TargetSummaryItem>();
        public ObservableCollection<TargetSummaryItem> TierSummaries { get; } = new ObservableCollection<TargetSummaryItem>();
        /// <summary>
        /// One stacked-tier item per distinct period date range among the targets that pass the
        /// current chart filters.
        /// </summary>
        public ObservableCollection<PeriodTargetItem> PeriodTargets { get; } = new ObservableCollection<PeriodTargetItem>();
        public ObservableCollection<ChartOwnerOption> ChartOwnerOptions { get; } = new ObservableCollection<ChartOwnerOption>();
        public ObservableCollection<ChartScheduleOption> ChartScheduleOptions { get; } = new ObservableCollection<ChartScheduleOption>();

        private ChartOwnerOption m_SelectedChartOwner;
        /// <summary>
        /// Setting a different option re-filters PeriodTargets immediately; null is treated like
        /// the "all" option.
        /// </summary>
        public ChartOwnerOption SelectedChartOwner
        {
            get => m_SelectedChartOwner;
            set
            {
                if (m_SelectedChartOwner != value)
                {
                    m_SelectedChartOwner = value;
                    OnPropertyChanged(nameof(SelectedChartOwner));
                    RecalculatePeriodTargets();
                }
            }
        }

        private ChartScheduleOption m_SelectedChartSchedule;
        public ChartScheduleOption SelectedChartSchedule
        {
            get => m_SelectedChartSchedule;
            set
            {
                if (m_SelectedChartSchedule != value)
                {
                    m_SelectedChartSchedule = value;
                    OnPropertyChanged(nameof(SelectedChartSchedule));
                    RecalculatePeriodTargets();
                }
            }
        }

        private double m_TotalTargetGoal;
        public double TotalTargetGoal
        {
            get => m_TotalTargetGoal;
            set => SetValue(ref m_TotalTargetGoal, value);
        }

        private double m_TotalTargetValue;
        public double TotalTargetValue
        {
            get => m_TotalTargetValue;
            set => SetValue(ref m_TotalTargetValue, value);
        }

        private double m_OverallTargetPercent;
        /// <summary>
        /// Percentage of total value against total goal, rounded to two decimals; 0 when the total
        /// goal is not positive.
        /// </summary>
        public double OverallTargetPercent
        {
            get => m_OverallTargetPercent;
            set => SetValue(ref m_OverallTargetPercent, value);
        }

        private int m_AchievedPeriods;
        /// <summary>
        /// Counts rows whose value reached a positive goal; TotalPeriods counts all rows, goal or
        /// not.
        /// </summary>
        public int AchievedPeriods
        {
            get => m_AchievedPeriods;
            set => SetValue(ref m_AchievedPeriods, value);
        }

        private int m_TotalPeriods;
        public int TotalPeriods
        {
            get => m_TotalPeriods;
            set => SetValue(ref m_TotalPeriods, value);
        }

        private string m_BestPerformer;
        public string BestPerformer
        {
            get => m_BestPerformer;
            set => SetValue(ref m_BestPerformer, value);
        }

        public ViewModel()
        {
            // Starts with an empty view so bindings never see a null Rows before the first load.
            Rows = new QueryableCollectionView(new object[0]);
        }

        public override void Refresh()
        {
            // A fetch starts only when none is running and data is stale. Otherwise listeners get
            // ReportDataRefreshed at once, and during a running fetch they get it again when that
            // fetch ends.
            if (!IsBusy && NeedsRefresh)
            {
                IsBusy = true;
                m_RefreshTask = Task.Run(Task_FetchData);
            }
            else
            {
                ReportDataRefreshed?.Invoke(this, null);
            }
        }

        internal override event EventHandler ReportDataRefreshed;

        public override void Export(ReportBase.ExportType type, ReportBase.ExportViewType viewType)
        {
            // CurrentView exports the view with its grid filtering and sorting applied; any other
            // choice exports the unfiltered source rows.
            IEnumerable rows = viewType == ExportViewType.CurrentView ? Rows : Rows.SourceCollection;
            ExportRows(rows.Cast<object>(), type);
        }

        private async Task Task_FetchData()
        {
            try
            {
                Status = "Downloading target data...";

                // The result is enumerated as JSON strings, one per report row.
                var eReturn = await Global.Session.RunReportAsync(this.Definition, GetAvailableExecutionParameters());
                if (eReturn != null)
                {
                    Status = "Formatting target data...";

                    // An empty or null result clears the display but leaves NeedsRefresh as it
                    // was, so a stale report fetches again on the next Refresh.
                    if (eReturn.Count == 0)
                    {
                        // Bound collections must change on the UI thread, so clearing is
                        // marshalled through the dispatcher while parsing stays on the worker.
                        Application.Current.Dispatcher.Invoke(() => ClearReportData());
                        Status = "No data retrieved.";
                        ReportDataRefreshed?.Invoke(this, null);
                    }
                    else
                    {
                        m_RawData = eReturn.ToArray<object>();
                        var targets = eReturn.Select(ParseTargetAchievement).ToList();
                        var rows = eReturn.Select(jsonrow => new DynamicRow(jsonrow)).ToList();

                        // Invoke blocks until the UI thread has applied the data, so
                        // ReportDataRefreshed fires only after every collection is populated.
                        Application.Current.Dispatcher.Invoke(() => SetReportData(targets, rows));
                        ReportDataRefreshed?.Invoke(this, null);
                        NotifyReportDataRefreshed();
                        // Only a successful non-empty load marks the data fresh; the catch block
                        // sets NeedsRefresh so an error is retried.
                        NeedsRefresh = false;
                    }
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() => ClearReportData());
                    Status = "No data retrieved.";
                    ReportDataRefreshed?.Invoke(this, null);
                }
            }
            catch (Exception e)
            {
                NeedsRefresh = true;
                Status = "There was an error generating the report. " + e.Message;
                ReportDataRefreshed?.Invoke(this, null);
            }
            finally
            {
                // Runs on every path, so a failed fetch never leaves the report stuck busy.
                IsBusy = false;
            }
        }

        private void SetReportData(IEnumerable<TargetAchievementItem> targets, IEnumerable<DynamicRow> rows)
        {
            Targets.Clear();
            foreach (var target in targets)
            {
                Targets.Add(target);
            }
            Rows = new QueryableCollectionView(rows);
            // Targets must be filled before this call, because every derived value reads it.
            RecalculateSummaries();
        }

        private void ClearReportData()
        {
            Targets.Clear();
            OwnerSummaries.Clear();
            BasedOnSummaries.Clear();
            TierSummaries.Clear();
            PeriodTargets.Clear();
            ChartOwnerOptions.Clear();
            ChartScheduleOptions.Clear();
            SelectedChartOwner = null;
            SelectedChartSchedule = null;
            Rows = new QueryableCollectionView(new object[0]);
            TotalTargetGoal = 0;
            TotalTargetValue = 0;
            OverallTargetPercent = 0;
            AchievedPeriods = 0;
            TotalPeriods = 0;
            BestPerformer = string.Empty;
        }

        private void RecalculateSummaries()
        {
            TotalTargetGoal = Targets.Sum(t => t.TargetGoal);
            TotalTargetValue = Targets.Sum(t => t.TargetValue);
            // For example, a total goal of 200 and a total value of 150 gives 75.0; the guard
            // avoids dividing by a zero goal.
            OverallTargetPercent = TotalTargetGoal > 0 ? Math.Round((TotalTargetValue / TotalTargetGoal) * 100.0, 2) : 0;
            AchievedPeriods = Targets.Count(t => t.TargetGoal > 0 && t.TargetValue >= t.TargetGoal);
            TotalPeriods = Targets.Count;

            RefreshSummary(OwnerSummaries, Targets.GroupBy(t => t.TargetOwner));
            RefreshSummary(BasedOnSummaries, Targets.GroupBy(t => t.BasedOn));
            // Rows with a blank tier are grouped under "Below Bronze" instead of an empty key.
            RefreshSummary(TierSummaries, Targets.GroupBy(t => string.IsNullOrWhiteSpace(t.TierReached) ? "Below Bronze" : t.TierReached));

            // OwnerSummaries is already sorted by TargetPercent descending and then by name, so
            // ties go to the alphabetically first owner.
            BestPerformer = OwnerSummaries.OrderByDescending(s => s.TargetPercent).FirstOrDefault()?.Name ?? string.Empty;

            // The schedule options are rebuilt before the owner options. Each selection assignment
            // triggers a period recalculation, and the final call makes sure the chart reflects
            // both new selections.
            RebuildChartScheduleOptions();
            RebuildChartOwnerOptions();
            RecalculatePeriodTargets();
        }

        private void RebuildChartScheduleOptions()
        {
            // The previous selection is captured before Clear, because the rebuilt options are new
            // objects and can only be matched by ID and name.
            var previousScheduleID = SelectedChartSchedule?.TargetScheduleID ?? 0;
            var previousTargetName = SelectedChartSchedule?.TargetName;
            var hadNoSelection = SelectedChartSchedule == null;
            var previousWasAll = SelectedChartSchedule?.IsAll == true;

            ChartScheduleOptions.Clear();
            var all = new ChartScheduleOption { DisplayName = "All target schedules", IsAll = true };
            ChartScheduleOptions.Add(all);

            foreach (var option in Targets
                .GroupBy(t => new { t.TargetScheduleID, t.TargetName })
                .OrderBy(g => g.Key.TargetName)
                .Select(g => new ChartScheduleOption
                {
                    TargetScheduleID = g.Key.TargetScheduleID,
                    TargetName = g.Key.TargetName,
                    DisplayName = g.Key.TargetName
                }))
            {
                ChartScheduleOptions.Add(option);
            }

            // With no prior selection, the alphabetically first real schedule is chosen, or "all"
            // if there are none. A prior "all" stays "all". Otherwise the same schedule is
            // reselected, falling back to "all" if it no longer exists.
            SelectedChartSchedule = hadNoSelection
                ? (ChartScheduleOptions.FirstOrDefault(o => !o.IsAll) ?? all)
                : previousWasAll
                    ? all
                    : ChartScheduleOptions.FirstOrDefault(o => o.TargetScheduleID == previousScheduleID && o.TargetName == previousTargetName) ?? all;
        }

        private void RebuildChartOwnerOptions()
        {
            var previousType = SelectedChartOwner?.TargetType;
            var previousOwner = SelectedChartOwner?.TargetOwner;
            var previousWasAllOrNone = SelectedChartOwner == null || SelectedChartOwner.IsAll;

            ChartOwnerOptions.Clear();
            var all = new ChartOwnerOption { DisplayName = "All users/teams", IsAll = true };
            ChartOwnerOptions.Add(all);

            // One option per distinct type and owner pair, sorted by type and then owner and shown
            // as "Type: Owner".
            foreach (var option in Targets
                .GroupBy(t => new { t.TargetType, t.TargetOwner })
                .OrderBy(g => g.Key.TargetType)
                .ThenBy(g => g.Key.TargetOwner)
                .Select(g => new ChartOwnerOption
                {
                    TargetType = g.Key.TargetType,
                    TargetOwner = g.Key.TargetOwner,
                    DisplayName = $"{g.Key.TargetType}: {g.Key.TargetOwner}"
                }))
            {
                ChartOwnerOptions.Add(option);
            }

            // Unlike schedules, the owner filter defaults to "all" when nothing was selected
            // before.
            SelectedChartOwner = previousWasAllOrNone
                ? all
                : ChartOwnerOptions.FirstOrDefault(o => o.TargetType == previousType && o.TargetOwner == previousOwner) ?? all;
        }

        private void RecalculatePeriodTargets()
        {
            // Returns early when there is no data, which is also the case while ClearReportData
            // resets the selections.
            if (Targets.Count == 0)
            {
                PeriodTargets.Clear();
                return;
            }

            var filtered = Targets.AsEnumerable();
            if (SelectedChartSchedule != null && !SelectedChartSchedule.IsAll)
            {
                // A schedule is identified by both its ID and its name, matching how the options
                // were grouped.
                filtered = filtered.Where(t => t.TargetScheduleID == SelectedChartSchedule.TargetScheduleID && t.TargetName == SelectedChartSchedule.TargetName);
            }

            if (SelectedChartOwner != null && !SelectedChartOwner.IsAll)
            {
                filtered = filtered.Where(t => t.TargetType == SelectedChartOwner.TargetType && t.TargetOwner == SelectedChartOwner.TargetOwner);
            }

            // Rows lacking either date are left out of the chart. Grouping uses the date part
            // only, so rows in the same range on different times of day share one item. The label
            // is a single date when start equals end, otherwise "start to end".
            var rows = filtered
                .Where(t => t.PeriodStartDate.HasValue && t.PeriodEndDate.HasValue)
                .GroupBy(t => new { Start = t.PeriodStartDate.Value.Date, End = t.PeriodEndDate.Value.Date })
                .OrderBy(g => g.Key.Start)
                .Select(g => new PeriodTargetItem
                {
                    PeriodLabel = g.Key.Start == g.Key.End
                        ? g.Key.Start.ToString("yyyy-MM-dd")
                        : $"{g.Key.Start:yyyy-MM-dd} to {g.Key.End:yyyy-MM-dd}",
                    BronzePortion = g.Sum(GetBronzePortion),
                    SilverPortion = g.Sum(GetSilverPortion),
                    GoldPortion = g.Sum(GetGoldPortion),
                    PlatinumPortion = g.Sum(GetPlatinumPortion),
                    ActualValue = g.Sum(t => t.TargetValue)
                })
                .ToList();

            PeriodTargets.Clear();
            foreach (var row in rows)
            {
                PeriodTargets.Add(row);
            }
        }

        /// <summary>
        /// The four portions stack into bands, each measured from the highest lower threshold. For
        /// example, Bronze 100, Silver 150, Gold 120 and Platinum 300 give 100, 50, 0 and 150,
        /// whose sum reaches the Platinum threshold of 300.
        /// </summary>
        private double GetBronzePortion(TargetAchievementItem target)
        {
            return Math.Max(target.Bronze, 0);
        }

        private double GetSilverPortion(TargetAchievementItem target)
        {
            return Math.Max(target.Silver - target.Bronze, 0);
        }

        private double GetGoldPortion(TargetAchievementItem target)
        {
            // Clamped at zero, so a Gold threshold below Silver adds no band instead of a negative
            // one.
            return Math.Max(target.Gold - Math.Max(target.Silver, target.Bronze), 0);
        }

        private double GetPlatinumPortion(TargetAchievementItem target)
        {
            // Measures from the largest lower threshold, so out-of-order tier values never
            // double-count.
            var previousThreshold = Math.Max(target.Gold, Math.Max(target.Silver, target.Bronze));
            return Math.Max(target.Platinum - previousThreshold, 0);
        }

        private void RefreshSummary(ObservableCollection<TargetSummaryItem> targetCollection, IEnumerable<IGrouping<string, TargetAchievementItem>> groups)
        {
            targetCollection.Clear();
            // Items are built first and then sorted by percent descending, with name as the
            // tiebreak for a stable display order.
            foreach (var item in groups.Select(ToSummary).OrderByDescending(s => s.TargetPercent).ThenBy(s => s.Name))
            {
                targetCollection.Add(item);
            }
        }

        private TargetSummaryItem ToSummary(IGrouping<string, TargetAchievementItem> group)
        {
            // TargetPercent is not assigned here; the sort key comes from TargetSummaryItem
            // itself.
            return new TargetSummaryItem
            {
                Name = group.Key,
                TargetGoal = group.Sum(t => t.TargetGoal),
                TargetValue = group.Sum(t => t.TargetValue),
                AcceptedQuotes = group.Sum(t => t.AcceptedQuotes),
                NumberOfQuotes = group.Sum(t => t.NumberOfQuotes),
                Periods = group.Count()
            };
        }

        /// <summary>
        /// Every field is read through GetString, so a missing property becomes an empty string
        /// before numeric or date conversion. The schedule ID is read from the key
        /// idTargetSchedule.
        /// </summary>
        private TargetAchievementItem ParseTargetAchievement(string json)
        {
            var jsonobj = JObject.Parse(json);
            return new TargetAchievementItem
            {
                TargetType = GetString(jsonobj, "TargetType"),
                TargetOwner = GetString(jsonobj, "TargetOwner"),
                TargetScheduleID = GetInt(jsonobj, "idTargetSchedule"),
                TargetName = GetString(jsonobj, "TargetName"),
                BasedOn = GetString(jsonobj, "BasedOn"),
                PeriodStartDate = GetDate(jsonobj, "PeriodStartDate"),
                PeriodEndDate = GetDate(jsonobj, "PeriodEndDate"),
                Bronze = GetDouble(jsonobj, "Bronze"),
                Silver = GetDouble(jsonobj, "Silver"),
                Gold = GetDouble(jsonobj, "Gold"),
                Platinum = GetDouble(jsonobj, "Platinum"),
                TargetGoal = GetDouble(jsonobj, "TargetGoal"),
                TargetValue = GetDouble(jsonobj, "TargetValue"),
                TargetPercent = GetDouble(jsonobj, "TargetPercent"),
                TierReached = GetString(jsonobj, "TierReached"),
                AcceptedQuotes = GetInt(jsonobj, "AcceptedQuotes"),
                NumberOfQuotes = GetInt(jsonobj, "NumberOfQuotes")
            };
        }

        private string GetString(JObject jsonObject, string propertyName)
        {
            // Missing properties yield an empty string rather than null, so callers never have to
            // check for null.
            return jsonObject.Property(propertyName)?.Value?.ToString() ?? string.Empty;
        }

        private double GetDouble(JObject jsonObject, string propertyName)
        {
            return GetString(jsonObject, propertyName).SafeToDouble();
        }

        private int GetInt(JObject jsonObject, string propertyName)
        {
            return GetString(jsonObject, propertyName).SafeToInt32();
        }

        private DateTime? GetDate(JObject jsonObject, string propertyName)
        {
            var value = GetString(jsonObject, propertyName);
            // Parses with the invariant culture so results do not depend on the user's locale. An
            // empty or unparseable value gives null, which keeps that row out of the period chart.
            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateValue))
                return dateValue;

            return null;
        }
    }
}
