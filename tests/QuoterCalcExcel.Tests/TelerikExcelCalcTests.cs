/*
 * Builds a small workbook with ClosedXML for each test, where Output!B2 divides the difference of
 * Input!A1 and Input!B1 by three, then drives it through TelerikExcelCalc. Failures show up in
 * LastError rather than as exceptions.
 */
using ClosedXML.Excel;
using QuoterCalcExcel;

public class TelerikExcelCalcTests : IDisposable
{
    /// <summary>
    /// Each test instance gets a fresh GUID file name, so tests can run side by side, and Dispose
    /// removes the file.
    /// </summary>
    readonly string m_path = Path.Combine(Path.GetTempPath(), $"calc-{Guid.NewGuid():N}.xlsx");

    public TelerikExcelCalcTests()
    {
        using var book = new XLWorkbook();
        book.AddWorksheet("Input");
        book.AddWorksheet("Output").Cell("B2").FormulaA1 = "(Input!A1-Input!B1)/3";
        book.SaveAs(m_path);
    }

    public void Dispose() => File.Delete(m_path);

    [Fact]
    public void FormulaFollowsInputs()
    {
        var calc = new TelerikExcelCalc();
        Assert.True(calc.OpenWorkbook(m_path), calc.LastError);

        // Blank cell names are skipped, so only A1=100 and B1=60 are set, giving (100-60)/3. The
        // result is compared exactly against a value with six decimal places.
        calc.SetValues("Input", "A1", "B1", "", "", 100, 60, 0, 0);
        Assert.Equal(13.333333, calc.GetExcelValue("Output", "B2"));

        // B1 keeps 60 from the previous call, so the result is (130-60)/3 = 23.333333.
        calc.SetValues("Input", "A1", "", "", "", 130, 0, 0, 0);
        Assert.Equal(23.333333, calc.GetExcelValue("Output", "B2"));
        Assert.Equal("", calc.LastError);
    }

    [Fact]
    public void FailuresReportThroughLastError()
    {
        var calc = new TelerikExcelCalc();
        Assert.False(calc.OpenWorkbook(m_path + ".missing"));
        Assert.NotEmpty(calc.LastError);

        calc.SetValues("Input", "A1", "", "", "", 1, 0, 0, 0);
        Assert.NotEmpty(calc.LastError); // no workbook open

        Assert.True(calc.OpenWorkbook(m_path));
        Assert.Equal(0, calc.GetExcelValue("NoSuchSheet", "A1"));
        Assert.NotEmpty(calc.LastError);
        Assert.Equal(0, calc.GetExcelValue("Output", "B2C"));
        Assert.NotEmpty(calc.LastError);

        // a blank sheet or cell name reads 0 and leaves LastError as it was
        Assert.Equal(0, calc.GetExcelValue("", "B2"));
        Assert.NotEmpty(calc.LastError);
    }
}
