/*
 * Exports payment option rows and factor level rows to a one-sheet Excel workbook and reads them
 * back with ClosedXML. Export writes a fixed 17-column header and then appends each row below the
 * last used row, so the header has to be written first. Import reads the first worksheet and skips
 * the header. It tells the two row kinds apart by the Periods column: factor level rows leave that
 * column blank on export, so they come back as factor level rows. Team selections are stored as
 * comma-separated text, and infinite factor levels are stored as blank cells; import decodes both.
 */
using ClosedXML.Excel;
using System.IO;

namespace Quoter.PackageEditor.PaymentOptions
{
    class ExcelExporter
    {
        /// <summary>
        /// Writes the container's rows in their order, one sheet row each, starting at sheet row 2,
        /// then sizes the columns to fit and saves to filePath.
        /// </summary>
        internal void Export( string filePath, PaymentOptionsContainerViewModel optionsContainer )
        {
            var xLWorkbook = new XLWorkbook();
            var xLWorksheet = xLWorkbook.Worksheets.Add( "Payment Options" );

            HeaderRow( xLWorksheet );

            foreach ( var row in optionsContainer.Rows )
            {
                WriteRow( xLWorksheet, row );
            }

            xLWorksheet.Columns().AdjustToContents();

            xLWorkbook.SaveAs( filePath );
            xLWorkbook.Dispose();
        }

        /// <summary>
        /// Returns FactorLevelsRow and PaymentOptionViewModel objects in sheet order as a list of
        /// object, the same mix that Export writes.
        /// </summary>
        internal async Task<List<object>> Import( string filePath, PaymentOptionsContainerViewModel optionsContainer )
        {
            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            var stream = System.IO.File.Open( filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite );
            var xLWorkbook = new XLWorkbook( stream );
            var xLWorksheet = xLWorkbook.Worksheet( 1 );
            stream.Dispose();

            // Teams are resolved once and shared by all payment option rows, and each row copies
            // them into its own links.
            var availableTeams = await optionsContainer.ResolveAvailableTeams();
            var rows = new List<object>();

            // Skip(1) drops the header row written by HeaderRow.
            foreach ( var row in xLWorksheet.RowsUsed().Skip( 1 ) )
            {
                if ( row.CellsUsed().All( c => c.IsEmpty() ) )
                    continue;

                // A blank Periods cell gives null. Exported factor level rows never fill column 2,
                // so they land in the first branch, while a row with Periods 12 is read as a
                // payment option.
                var periods = row.Cell( 2 ).GetValue<int?>();

                // Rows that have an empty Periods value are input as factor levels
                // Rows with a valid Periods value are payment options
                if ( periods == 0 || periods == null )
                {
                    var levelsRow = ReadFactorLevelsRow( row );
                    rows.Add( levelsRow );
                }
                else
                {
                    var paymentOption = ReadPaymentOption( row, availableTeams );
                    rows.Add( paymentOption );
                }
            }

            xLWorkbook.Dispose();

            return rows;
        }

        private void HeaderRow( IXLWorksheet xLWorksheet )
        {
            xLWorksheet.Cell( 1, 1 ).Value = "Name";
            xLWorksheet.Cell( 1, 2 ).Value = "Periods";
            xLWorksheet.Cell( 1, 3 ).Value = "Frequency";
            xLWorksheet.Cell( 1, 4 ).Value = "Escalation";
            xLWorksheet.Cell( 1, 5 ).Value = "Description";
            xLWorksheet.Cell( 1, 6 ).Value = "Group";
            xLWorksheet.Cell( 1, 7 ).Value = "Teams";
            xLWorksheet.Cell( 1, 8 ).Value = "Level1";
            xLWorksheet.Cell( 1, 9 ).Value = "Level2";
            xLWorksheet.Cell( 1, 10 ).Value = "Level3";
            xLWorksheet.Cell( 1, 11 ).Value = "Level4";
            xLWorksheet.Cell( 1, 12 ).Value = "Level5";
            xLWorksheet.Cell( 1, 13 ).Value = "Level6";
            xLWorksheet.Cell( 1, 14 ).Value = "Level7";
            xLWorksheet.Cell( 1, 15 ).Value = "Level8";
            xLWorksheet.Cell( 1, 16 ).Value = "Level9";
            xLWorksheet.Cell( 1, 17 ).Value = "Level10";
        }

        private void WriteRow( IXLWorksheet xLWorksheet, object row )
        {
            // The next free row is one below the last used row. This relies on HeaderRow having
            // filled row 1, so the first data row goes to row 2, the next to row 3, and so on.
            var lastRowPosition = xLWorksheet.LastRowUsed().RowNumber() + 1;

            if ( row is FactorLevelsRow levelsRow )
            {
                xLWorksheet.Cell( lastRowPosition, 1 ).Value = levelsRow.Category;

                for ( int i = 0; i < levelsRow.Levels.Levels.Count; i++ )
                {
                    double? value = levelsRow.Levels.Levels[i];
                    // Infinity and NaN are written as blank cells. ReadFactorLevelsRow turns
                    // blanks back into PositiveInfinity, so an infinite level round-trips as an
                    // empty cell.
                    if ( value.HasValue && (double.IsInfinity( value.Value ) || double.IsNaN( value.Value )) )
                        value = null;
                    xLWorksheet.Cell( lastRowPosition, 8 + i ).Value = value;
                }

                // Shades all 17 header columns so that factor level rows stand apart from payment
                // options.
                for ( int i = 1; i <= 17; i++ )
                {
                    xLWorksheet.Cell( lastRowPosition, i ).Style.Fill.BackgroundColor = XLColor.LightGray;
                }
            }
            else if ( row is PaymentOptionViewModel paymentOption )
            {
                xLWorksheet.Cell( lastRowPosition, 1 ).Value = paymentOption.PaymentOption.Name;
                xLWorksheet.Cell( lastRowPosition, 2 ).Value = paymentOption.PaymentOption.Periods;
                xLWorksheet.Cell( lastRowPosition, 3 ).Value = paymentOption.PaymentOption.Frequency.ToString();
                xLWorksheet.Cell( lastRowPosition, 4 ).Value = paymentOption.PaymentOption.Escalation;
                xLWorksheet.Cell( lastRowPosition, 5 ).Value = paymentOption.PaymentOption.QuoteDescription;
                xLWorksheet.Cell( lastRowPosition, 6 ).Value = paymentOption.PaymentOption.Category;
                // Team names are joined with commas, e.g. "North,South", and ReadPaymentOption
                // splits on the same character.
                xLWorksheet.Cell( lastRowPosition, 7 ).Value = string.Join( ',', paymentOption.SelectedTeams.Select( t => t.TeamName ) );
                // Level i goes to column 8 + i, so the ten levels fill Level1 to Level10 in
                // columns 8 to 17.
                for ( int i = 0; i < paymentOption.Levels.Levels.Count; i++ )
                {
                    var levelValue = paymentOption.Levels.Levels[i];
                    xLWorksheet.Cell( lastRowPosition, 8 + i ).Value = levelValue;
                }
            }
        }

        private FactorLevelsRow ReadFactorLevelsRow( IXLRow row )
        {
            var levelsRow = new FactorLevelsRow();

            levelsRow.Category = row.Cell( 1 ).GetString();
            // Exactly ten level cells are read, matching the ten slots a new FactorLevels
            // allocates.
            for ( int i = 0; i < 10; i++ )
            {
                var value = row.Cell( 8 + i ).GetValue<double?>();
                // Blank or NaN cells become PositiveInfinity, the inverse of the blanking in
                // WriteRow.
                if ( value == null || double.IsNaN( value.Value ) )
                    value = double.PositiveInfinity;
                levelsRow.Levels.Levels[i] = value.Value;
            }

            return levelsRow;
        }

        private PaymentOptionViewModel ReadPaymentOption( IXLRow row, IList<PaymentOptionTeamLink> availableTeams )
        {
            var paymentOption = new PaymentOptionViewModel();

            // The frequency text is matched against PaymentPeriod member names, which is the form
            // WriteRow writes with ToString.
            var frequency = row.Cell( 3 ).GetString();
            PaymentPeriod frequencyPeriod = PaymentPeriod.Month;
            Enum.TryParse( frequency, out frequencyPeriod );

            paymentOption.PaymentOption.Name = row.Cell( 1 ).GetString();
            paymentOption.PaymentOption.Periods = row.Cell( 2 ).GetValue<int>();
            paymentOption.PaymentOption.Frequency = frequencyPeriod;
            paymentOption.PaymentOption.Escalation = row.Cell( 4 ).GetValue<double>();
            paymentOption.PaymentOption.QuoteDescription = row.Cell( 5 ).GetString();
            paymentOption.PaymentOption.Category = row.Cell( 6 ).GetString();

            for ( int i = 0; i < 10; i++ )
            {
                var value = row.Cell( 8 + i ).GetValue<double>();
                paymentOption.Levels.Levels[i] = value;
            }

            // Each option gets its own new team link objects, so selecting teams on one option
            // does not mark them on another.
            paymentOption.AvailableTeamLinks = availableTeams.Select( t => new PaymentOptionTeamLink( t ) ).ToList();
            var teamNames = row.Cell( 7 ).GetString().Split( ',' );
            foreach ( var teamName in teamNames )
            {
                // Names are compared exactly. Names with no matching team are ignored, including
                // the single empty name that a blank cell splits into.
                var teamLink = paymentOption.AvailableTeamLinks.FirstOrDefault( t => t.TeamName == teamName );
                if ( teamLink != null )
                {
                    teamLink.IsSelected = true;
                }
            }
            return paymentOption;
        }
    }

}
