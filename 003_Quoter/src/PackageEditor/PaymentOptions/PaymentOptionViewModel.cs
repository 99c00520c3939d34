/*
 * Wraps a PaymentOption for editing. Factor values are copied into Levels and bracket values into
 * Brackets, and SaveLevels writes them back into the option's FactorLookup as bracket/factor
 * pairs. Test rebuilds that lookup, resolves a sample value against it and publishes factor times
 * value in TestResult. Team choices live on the PaymentOptionTeamLink objects: ApplyTeamSelection
 * marks them from TeamIdList, SaveTeams copies the checked IDs back, and link handlers keep
 * DisplayText current until Dispose detaches them.
 */
using DataObjects;
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel;

namespace Quoter.PackageEditor.PaymentOptions
{
    public class PaymentOptionViewModel : ViewModel, IDisposable
    {
        private PaymentOption _paymentOption;
        public PaymentOption PaymentOption { get => _paymentOption; }
        private FactorLevels _levels;
        public FactorLevels Levels { get => _levels; }
        private FactorLevels _brackets;
        public FactorLevels Brackets { get => _brackets; }
        private double m_TestResult;
        public PaymentOptionViewModel()
            : base()
        {
            _paymentOption = new PaymentOption();
            _levels = new FactorLevels();
            _brackets = new FactorLevels();
        }

        public PaymentOptionViewModel(PaymentOption payoption)
            : this()
        {
            _paymentOption = payoption;
            // Copies no more factors than Levels holds, so extra factors are dropped and unfilled
            // levels keep their defaults.
            var factors = _paymentOption.FactorLookup.FactorValues.ToArray();
            for (int i = 0; i < factors.Length && i < _levels.Levels.Count; i++)
            {
                _levels[i] = factors[i];
            }

            var brackets = payoption.FactorLookup.FactorBrackets.ToArray();
            for (int i = 0; i < brackets.Length; i++)
            {
                _brackets[i] = brackets[i];
            }
        }

        internal void Test(FactorLevelsRow levelRow, double testValue)
        {
            // RunTest resolves against the lookup that SaveLevels has just rebuilt, so a test
            // reflects unsaved edits.
            SaveLevels(levelRow);
            RunTest(testValue);
        }

        internal void SaveLevels(FactorLevelsRow levelRow)
        {
            // The lookup is cleared first, so a null row leaves the option with no factors.
            _paymentOption.FactorLookup.Clear();
            if (levelRow != null)
            {
                for (int i = 0; i < levelRow.Levels.Levels.Count; i++)
                {
                    // Pairs the row's value at index i, used as the bracket, with the factor in
                    // Levels at that same index.
                    _paymentOption.FactorLookup.SetFactor(levelRow.Levels[i], _levels[i]);
                    _brackets[i] = levelRow.Levels[i];
                }
            }
        }

        internal void ApplyTeamSelection()
        {
            // This only turns selection on: links that are already selected stay selected, and a
            // null TeamIdList selects none.
            foreach (var item in AvailableTeamLinks.Where(p => _paymentOption.TeamIdList?.Contains(p.TeamID) ?? false))
            {
                item.IsSelected = true;
            }
        }

        internal void SaveTeams()
        {
            if (AvailableTeamLinks != null)
            {
                _paymentOption.TeamIdList = AvailableTeamLinks.Where(t => t.IsSelected).Select(t => t.TeamID).ToList();
            }
            else
            {
                // With no links loaded, the saved list is emptied rather than replaced, and a null
                // list stays null.
                _paymentOption.TeamIdList?.Clear();
            }
        }

        private void RunTest(double testValue)
        {
            double result = 0.0;
            try
            {
                // If resolving fails, the result stays at 0 and the test shows 0 instead of
                // throwing. For example, a factor of 0.5 for a value of 200 gives a TestResult of
                // 100.
                result = _paymentOption.FactorLookup.ResolveFactor(testValue, false);
            }
            catch (Exception) { }
            _levels.SetSelected(result);
            TestResult = result * testValue;
        }

        public double TestResult
        {
            get
            {
                return m_TestResult;
            }
            set
            {
                if (m_TestResult != value)
                {
                    m_TestResult = value;
                    OnPropertyChanged("TestResult");
                }
            }
        }
        
        private double GetFactor(int level)
        {
            // Treats level as one-based: with four values, level 2 returns the second value. Level
            // 4 or higher returns 0, because the count must exceed level.
            if (_paymentOption.FactorLookup.FactorValues.Count() > level)
                return _paymentOption.FactorLookup.FactorValues.ToList()[level - 1];
            else
                return 0;
        }

        private PaymentOptionTeamLink m_SelectedTeam;
        public PaymentOptionTeamLink SelectedTeam
        {
            get
            {
                return m_SelectedTeam;
            }
            set
            {
                if (m_SelectedTeam != value)
                {
                    m_SelectedTeam = value;
                    OnPropertyChanged("SelectedTeam");

                }
            }
        }
        private IList<PaymentOptionTeamLink> _teamLinks;
        public IList<PaymentOptionTeamLink> AvailableTeamLinks
        {
            get
            {
                return _teamLinks;
            }
            set
            {
                // Detaches the handlers from the old links first, so links that have been replaced
                // stop refreshing this text.
                UnsubscribeFromPropertyChanged();

                _teamLinks = value;

                foreach (var team in value)
                {
                    team.PropertyChanged += OnTeamSelected;
                }


                RaisePropertyChanged("AvailableTeamLinks");

                UpdateDisplayText();
            }
        }

        /// <summary>
        /// Runs on any property change of a link, not only on IsSelected.
        /// </summary>
        private void OnTeamSelected(object sender, PropertyChangedEventArgs e)
        {
            UpdateDisplayText();
        }
        private void UpdateDisplayText()
        {
            // Queued on the UI dispatcher, so the text updates later and reads whatever _teamLinks
            // holds at that moment. With no team selected it shows "All"; otherwise it joins the
            // selected names, for example "North, South".
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_teamLinks == null)
                {
                    DisplayText = "All";
                }
                else
                {
                    //Check that at least one team is selected
                    var result = "All";
                    if (_teamLinks.Any(tl => tl.IsSelected))
                    {
                        result = string.Join(", ", _teamLinks.Where(tl => tl.IsSelected).Select(tl => tl.TeamName));

                    }
                    DisplayText = result;
                }
            }));
        }
        private void UnsubscribeFromPropertyChanged()
        {
            if (_teamLinks != null)
            {
                foreach (var item in _teamLinks)
                {
                    item.PropertyChanged -= OnTeamSelected;
                }
            }
        }


        private string _DisplayText;
        public string DisplayText
        {
            get => _DisplayText;
            set
            {
                _DisplayText = value;
                RaisePropertyChanged("DisplayText");
            }
        }

        /// <summary>
        /// Returns null when no links are set, and builds a new list on each get.
        /// </summary>
        public IList<PaymentOptionTeamLink> SelectedTeams => _teamLinks?.Where(t=>t.IsSelected).ToList();

        public void Dispose()
        {
            UnsubscribeFromPropertyChanged();
        }
    }
}
