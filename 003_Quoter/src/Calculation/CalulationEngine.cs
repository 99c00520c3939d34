/*
 * For each payment option of a quote option, this works out the installment, the ex-tax
 * installment, the total repayment and the bank factor by one of three routes: a factor table,
 * fixed factors, or the packaged Excel workbook through the shared CalcEngineCache. Any failure
 * marks the option as in error and puts the message in both its tooltip and its description. Only
 * after success are the amounts converted at the currency rate and the display text and used
 * factors set. Options are handled one after another, and the only await is the user lookup for a
 * factor override.
 */
using System;
using System.Threading.Tasks;

namespace Quoter.Calculation
{
    internal class CalulationEngine
    {
        internal CalulationEngine()
        {

        }

        internal async Task Calc(qtOption option)
        {
            foreach (PaymentOption po in option.PaymentOptions)
            {
                // Error state is reset on each pass so that a failure from an earlier calculation
                // does not linger on an option that now succeeds.
                po.ErrorTooltip = null;
                po.IsError = false;
                po.Currency = option.Parent.Currency;
                bool bCalcedOk = true;
                if (po.UseFactorTable)
                {
                    try
                    {
                        // A FactorLookupException raised here is caught below and marks the option
                        // as in error, and the code after it is skipped.
                        double factorToUse = po.FactorLookup.ResolveFactor(option.Summary.SalesPrice, true);
                        po.BankFactor = factorToUse;
                        // The original figures always use the looked-up factor, even when there is
                        // an override. For example, Total 1150, SalesPrice 1000 and factor 0.03
                        // give 34.5 and 30.
                        po.OriginalInstallment =(decimal) option.Summary.Total * (decimal)factorToUse;
                        po.OriginalInstallmentExTax = (decimal)option.Summary.SalesPrice * (decimal)factorToUse;

                        // An override takes precedence. For example, 0.032 gives an Installment of
                        // 36.8 while the original stays 34.5, and with 36 periods TotalRepayment
                        // is 1324.8.
                        decimal finalFactor = po.FactorOverride ?? (decimal)factorToUse;
                        po.Installment = (double)((decimal)option.Summary.Total * finalFactor);
                        po.InstallmentExTax = (double)((decimal)option.Summary.SalesPrice * finalFactor);
                        po.TotalRepayment = po.Installment * po.Periods;

                        
                        // FactorOverrideBy must hold a value whenever FactorOverride does, because
                        // .Value on an empty nullable throws, and that exception is not caught
                        // here.
                        if (po.FactorOverride != null)
                        {
                           SytaBex.Models.User u = await Global.APIClient.Users.Get(po.FactorOverrideBy.Value, SytaBex.ClientAPI.Caches.CacheOption.Cached);
                            po.ErrorTooltip = $"Factor override: {po.FactorOverride:n6} by {u.FirstName} {u.Surname}";
                        }
                       
                    }
                    catch (qtPaymentOptionFactors.FactorLookupException ex)
                    {
                        po.ErrorTooltip = ex.Message;
                        po.IsError = true;
                        po.DisplayDescription = po.ErrorTooltip;
                        bCalcedOk = false;
                    }


                }
                else
                {
                    if (!po.UseExcel)
                    {
                        // In the fixed-factor route, Total 1150 with InstallmentFactor 0.03 gives
                        // an Installment of 34.5, and BankFactor is the factor itself.
                        po.TotalRepayment = option.Summary.Total * po.TotalPaymentFactor;
                        po.Installment = option.Summary.Total * po.InstallmentFactor;        
                        po.InstallmentExTax = option.Summary.SalesPrice * po.InstallmentFactor;
                        po.BankFactor = po.InstallmentFactor;
                    }
                    else
                    {
                        // The lock on Global.Package keeps callers from interleaving their writes
                        // and reads on the one cached workbook.
                        lock (Global.Package)
                        {
                            try
                            {
                                // The error is set in advance, so a missing resource or a missing
                                // file leaves this message in place. It is cleared only after all
                                // outputs have been read.
                                bCalcedOk = false;
                                po.IsError = true;
                                po.ErrorTooltip = "Calc error: Excel file not found";
                                po.DisplayDescription = po.ErrorTooltip;
                                qtPackageResource rExcel = Global.Package.GetResource("Excel", qtPackageResource.PackageResouceType.File);
                                if (rExcel != null)
                                {
                                    if (System.IO.File.Exists(rExcel.FilePath))
                                    {
                                        // The path only matters on the first open. A workbook that
                                        // is already cached is reused until CalcEngineCache.Reset
                                        // is called.
                                        QuoterCalcExcel.TelerikExcelCalc exCalc = CalcEngineCache.OpenExcel(rExcel.FilePath);
                                        if (exCalc != null)
                                        {
                                            // The inputs must be written before any output is
                                            // read, because the output cells are calculated from
                                            // them.
                                            exCalc.SetValues(po.ExcelInputSheet, po.ExcelInputSales, po.ExcelInputBase,
                                               po.ExcelInputGP, po.ExcelInputSalesWithTax,
                                                option.Summary.SalesPrice, option.Summary.BasePrice, option.Summary.GrossProfit,
                                                    option.Summary.Total);

                                            po.Installment = exCalc.GetExcelValue(po.InstallmentExcel.Sheet, po.InstallmentExcel.ExcelOut);
                                            po.InterestRate = exCalc.GetExcelValue(po.InterestRateExcel.Sheet, po.InterestRateExcel.ExcelOut);
                                            po.DepositPercent = exCalc.GetExcelValue(po.DepositExcel.Sheet, po.DepositExcel.ExcelOut);
                                            po.BalloonPercent = exCalc.GetExcelValue(po.BalloonExcel.Sheet, po.BalloonExcel.ExcelOut);
                                            po.TotalRepayment = exCalc.GetExcelValue(po.TotalPaymentExcel.Sheet, po.TotalPaymentExcel.ExcelOut);
                                            // For example, Installment 34.5 with SalesPrice 1000
                                            // gives a BankFactor of 0.0345, and 34.5 × 1000 / 1150
                                            // gives an ex-tax installment of 30.
                                            po.BankFactor = po.Installment / option.Summary.SalesPrice;
                                            po.InstallmentExTax = po.Installment * option.Summary.SalesPrice / option.Summary.Total;
                                            bCalcedOk = true;
                                            po.IsError = false;
                                            po.ErrorTooltip = null;

                                        }
                                        else
                                        {
                                            // Open failure leaves the values untouched and
                                            // bCalcedOk false, so the currency rate is not
                                            // applied to the old figures below.
                                            po.ErrorTooltip = CalcEngineCache.ErrorMsg;
                                            po.DisplayDescription = po.ErrorTooltip;
                                        }
                                        exCalc = null;

                                    }

                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception in the Excel route becomes the description and the
                                // tooltip, so one bad option does not stop the loop.
                                po.DisplayDescription = $"Calc error: {ex.Message}";
                                po.IsError = true;
                                po.ErrorTooltip = po.DisplayDescription;
                                bCalcedOk = false;
                            }
                        }
                    }
                }

                if (bCalcedOk)
                {
                    // The rate is applied once to the base-currency results. For example, a rate
                    // of 1.5 turns 34.5 into 51.75.
                    po.TotalRepayment *= option.Parent.Currency.Rate;
                    po.Installment *= option.Parent.Currency.Rate;
                    po.InstallmentExTax *= option.Parent.Currency.Rate;
                    // The display text is built after conversion, so it shows the converted
                    // amounts next to the currency symbol.
                    po.DisplayDescription = po.ToString(option.Parent.Currency.Symbol);
                    // The converted installment is divided by the unconverted SalesPrice, so 51.75
                    // / 1000 gives 0.05175.
                    po.FactorUsed = po.Installment / option.Summary.SalesPrice;
                    po.FactorUsedExTax = po.InstallmentExTax / option.Summary.SalesPrice;
                    po.OriginalInstallment *= (decimal)option.Parent.Currency.Rate;
                    po.OriginalInstallmentExTax *= (decimal)option.Parent.Currency.Rate;

                }
            }
         
        }
    }
}
