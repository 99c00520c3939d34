/*
 * Works out a selling price for one product, optionally for a customer and warehouse, from cached
 * price lists, volume discount rules, the discount matrix and tax rates. EvolutionPriceCalc resets
 * every result field, picks the price list and warehouse, and computes the exclusive base price.
 * It then finds the volume rule and level that fit the quantity, reads the customer auto-discount
 * and matrix discount, and looks up tax. Finally it applies the volume discount or volume price.
 * Results are left in the instance's fields, and false is returned only when no product is given
 * or no price list can be found.
 */
using System;
using System.Data;
using System.Linq;
using Quoter.Extensions;

namespace Quoter.Integration.Pastel
{
    class PriceCalc
    {
        /// <summary>
        /// Result fields, all zeroed at the start of each call. dTaxRate and dVolDiscount hold
        /// whole percents, for example 15 for 15%.
        /// </summary>
        internal double dSalesPriceExcl = 0;
        internal double dTaxRate = 0;
        internal double dSalesPriceIncl = 0;
        internal double dMatrixDiscount = 0;
        internal double dCustomerAutoDiscount = 0;
        internal double dBasePrice = 0;
        internal double dVolDiscount = 0;
        internal double dVolPriceExcl = 0;
        internal double dVolPriceIncl = 0;

        /// <summary>
        /// A null customer skips customer-specific rules and counts as taxable, and a null
        /// warehouse means warehouse 0. A value of -1 for either override means no override, so any
        /// other value, 0 included, replaces the computed base price or the matrix discount.
        /// </summary>
        internal bool EvolutionPriceCalc(DataRow customer, DataRow product, DataRow warehouse, double dQuantity, double dOverrideBase=-1, double dOverrideDiscount=-1)
        {
            dSalesPriceExcl = 0;
            dTaxRate = 0;
            dSalesPriceIncl = 0;
            dMatrixDiscount = 0;
            dCustomerAutoDiscount = 0;
            dBasePrice = 0;
            dVolDiscount = 0;
            dVolPriceExcl = 0;
            dVolPriceIncl = 0;
            // Without a product nothing can be priced, so the fields stay zero and false is
            // returned.
            if (product == null) return false;
            string sQuery = "";
            int iWarehouse = warehouse == null ? 0 : Convert.ToInt32(warehouse["iWarehouse"]);
            int iIsWarehouseItem = Convert.ToInt32(product["bWarehouseItem"]);
            // Warehouse-specific prices apply only to warehouse items. Non-warehouse items, and
            // warehouse items whose product_warehouses row for this warehouse has bUseItemDefaults
            // = 1, use the prices stored under warehouse 0.
            if (Convert.ToInt32(product["bWarehouseItem"]) == 1)
            {
                if (iWarehouse != 0)
                {
                    sQuery = "iItemId = '" + product["iItemId"].ToString() + "' AND iWarehouse = '" + iWarehouse.ToString() + "'";
                    DataRow[] ProdWhRows = Global.IntegrationManager.SQLiteDBCache.GetRowsMatching("product_warehouses", sQuery);
                    if (ProdWhRows != null && ProdWhRows.Length > 0)
                    {
                        if (Convert.ToInt32(ProdWhRows[0]["bUseItemDefaults"]) == 1)
                        {
                            iWarehouse = 0;
                        }
                    }
                }
            }
            else
            {
                iWarehouse = 0;
            }
            // The customer's iPriceList is used. Only when that value is null, which is always the
            // case without a customer, is the price list flagged bDefault = 1 taken instead.
            object currencyscheme = customer == null ? null : customer["iPriceList"];
            if(currencyscheme == null)
            {
                DataRow defaultscheme = Global.IntegrationManager.SQLiteDBCache.GetSingleRowMatching("pricelists", "bDefault = 1");
                if (defaultscheme != null) currencyscheme = defaultscheme["iPriceList"];
            }
            // With neither a customer price list nor a default one, the method returns false with
            // all fields still zero.
            if (currencyscheme == null) return false;
            sQuery = "iPriceList = '" + currencyscheme?.ToString() + "' AND iItemId = '" + product["iItemId"].ToString() + "'AND iWarehouse = '" + iWarehouse.ToString() + "'";
            DataRow[] PriceListRow = Global.IntegrationManager.SQLiteDBCache.GetRowsMatching("pricelistprices", sQuery);
            // When no price list row exists for this item and warehouse, dSalesPriceExcl stays 0
            // unless an override base is given.
            if (PriceListRow != null && PriceListRow.Length > 0)
            {
                // With bMarkup set, the price is a cost plus a percentage markup, and
                // iMarkupMethod picks which cost column is used. For example, CostLatest 80 with
                // dMarkupPercent 25 gives 80 + 20 = 100. A method value outside 0 to 4 leaves the
                // price at 0. Without bMarkup, the list's fixed exclusive price is used.
                if (Convert.ToInt32(PriceListRow[0]["bMarkup"]) == 1)
                {
                    double dMarkupPercent = Convert.ToDouble(PriceListRow[0]["dMarkupPercent"]);
                    int iMarkupMethod = Convert.ToInt32(PriceListRow[0]["iMarkupMethod"]);
                    switch (iMarkupMethod)
                    {
                        case 0:
                            dSalesPriceExcl = Convert.ToDouble(product["CostAverage"]) + ((Convert.ToDouble(product["CostAverage"]) * dMarkupPercent) / 100);
                            break;
                        case 1:
                            dSalesPriceExcl = Convert.ToDouble(product["CostLatest"]) + ((Convert.ToDouble(product["CostLatest"]) * dMarkupPercent) / 100);
                            break;
                        case 2:
                            dSalesPriceExcl = Convert.ToDouble(product["CostLowest"]) + ((Convert.ToDouble(product["CostLowest"]) * dMarkupPercent) / 100);
                            break;
                        case 3:
                            dSalesPriceExcl = Convert.ToDouble(product["CostHigest"]) + ((Convert.ToDouble(product["CostHigest"]) * dMarkupPercent) / 100);
                            break;
                        case 4:
                            dSalesPriceExcl = Convert.ToDouble(product["CostStandard"]) + ((Convert.ToDouble(product["CostStandard"]) * dMarkupPercent) / 100);
                            break;
                    }
                }
                else
                {
                    dSalesPriceExcl = Convert.ToDouble(PriceListRow[0]["dExclPrice"]);
                }
            }
            // An override base replaces whatever price the list gave, before any volume
            // adjustment.
            if (dOverrideBase != -1) dSalesPriceExcl = dOverrideBase;
            // dBasePrice keeps the exclusive price before volume adjustments, including any
            // override.
            dBasePrice = dSalesPriceExcl;
            //==================================
            // VOLUME DISCOUNT STARTS HERE
            //==================================
            int iVolDiscount = 0;
            // The volume rule comes from the most specific match. A rule for this customer is
            // tried first, then one for the customer's sector when the sector is non-zero, then
            // the all-customers rule with sector and customer both 0. iVolDiscount 0 means no rule
            // was found.
            if (customer != null)
            {
                //First check for debtor specific volume discount
                sQuery = "iCustNo = '" + customer["iCustNo"].ToString() + "'";
                DataRow[] VolDiscountRows = Global.IntegrationManager.SQLiteDBCache.GetRowsMatching("volumediscounts", sQuery);
                if (VolDiscountRows != null && VolDiscountRows.Length > 0)
                {
                    iVolDiscount = Convert.ToInt32(VolDiscountRows[0]["iVD"]);
                }
                else
                {//Still did not find Volume discount, next check the sector
                    if (Convert.ToInt32(customer["iSector"]) != 0)
                    {
                        sQuery = "iSector = '" + customer["iSector"].ToString() + "'";
                        VolDiscountRows = Global.IntegrationManager.SQLiteDBCache.GetRowsMatching("volumediscounts", sQuery);
                        if (VolDiscountRows != null && VolDiscountRows.Length > 0)
                        {
                            iVolDiscount = Convert.ToInt32(VolDiscountRows[0]["iVD"]);
                        }
                    }
                }
            }
            //Finally check the "All Customer" template, which is fixed, so no filter
            if (iVolDiscount == 0)
            {
                sQuery = "iSector = '0' AND iCustNo = '0'";
                DataRow[] VolDiscountRows = Global.IntegrationManager.SQLiteDBCache.GetRowsMatching("volumediscounts", sQuery);
                if (VolDiscountRows != null && VolDiscountRows.Length > 0)
                {
                    // The all-customers row only counts when its bAllCustomers flag is 1.
                    if (Convert.ToInt32(VolDiscountRows[0]["bAllCustomers"]) == 1)
                    {
                        iVolDiscount = Convert.ToInt32(VolDiscountRows[0]["iVD"]);
                    }
                }
            }
            // In the above we checked which Volume Rule to use to calculate the volume price
            // NOW we will work out the SO Detail Vol Prc
            if (iVolDiscount != 0)
            {
                // Within the rule, the line for this exact item is looked up first. Next comes a
                // line for the item's product group, then the line covering all items, with both
                // item and group set to 0.
                sQuery = "iVD = '" + iVolDiscount.ToString() + "' AND iItem = '" + product["iItemId"].ToString() + "'";
                DataRow[] VolDiscountLineRows = Global.IntegrationManager.SQLiteDBCache.GetRowsMatching("volumediscountline", sQuery);
                if (VolDiscountLineRows == null || VolDiscountLineRows.Length == 0)
                {//Item is not mentioned in the rule, check if it's product group is mentioned in the rule
                    if (!string.IsNullOrEmpty(product["ItemGroup"].ToString()))
                    {
                        sQuery = "Code = '" + product["ItemGroup"].ToString().Replace("'", "''") + "'";
                        DataRow GrpRow = Global.IntegrationManager.SQLiteDBCache.GetSingleRowMatching("productgroup", sQuery);
                        if (GrpRow != null)
                        {
                            sQuery = "iVD = '" + iVolDiscount.ToString() + "' AND iItemGroup = " + GrpRow["iItemGroup"].ToString();
                            VolDiscountLineRows = Global.IntegrationManager.SQLiteDBCache.GetRowsMatching("VolumeDiscountLine", sQuery);
                        }
                    }
                    if (VolDiscountLineRows == null || VolDiscountLineRows.Length == 0)
                    {//Neither found, then just find the rules that effect all the items
                        sQuery = "iVD = '" + iVolDiscount.ToString() + "' AND iItemGroup = '0' AND iItem = '0'";
                        VolDiscountLineRows = Global.IntegrationManager.SQLiteDBCache.GetRowsMatching("VolumeDiscountLine", sQuery);
                    }
                }
                // Lines are tried in order, and a line counts only when the current time lies
                // between its dtFrom and dtTo. Once a line has matched a quantity level, blnFound
                // skips the remaining lines. A date-valid line that matches no level leaves the
                // volume results at zero, and the search moves on to the next line.
                if (VolDiscountLineRows != null && VolDiscountLineRows.Length > 0)
                {
                    Boolean blnFound = false;
                    foreach (DataRow VolDiscountLine in VolDiscountLineRows)
                    {
                        if (blnFound) break;
                        if (DateTime.Now >= Convert.ToDateTime(VolDiscountLine["dtFrom"]) && DateTime.Now <= Convert.ToDateTime(VolDiscountLine["dtTo"]))
                        {
                            //This rule only applies if from/to dates are within the current date and time
                            dVolPriceIncl = dVolPriceExcl = dVolDiscount = 0;
                            sQuery = "iVDLn = '" + VolDiscountLine["iVDLn"].ToString() + "'";
                            // Reassigning the variable here does not change the outer foreach,
                            // which keeps enumerating the array it started with. Levels are
                            // requested by iLevel, and the loop below expects their fQuantity
                            // thresholds to rise with the level.
                            VolDiscountLineRows = Global.IntegrationManager.SQLiteDBCache.GetRowsMatching("VolumeDiscountLineLevel", sQuery, "iLevel");
                            if (VolDiscountLineRows != null)
                            {//dQuantity is the total quantity for that same Stock Item on the Sales Order! 
                                //Volume discounts work like this: if you buy less then 100 items you get no discount, 
                                //when you buy between 100 and 200, you get let's say 5% discount,
                                //when you buy between 201 and 400 your discount is 10% and above 400 your discount is 20%.
                                foreach (DataRow VolDiscountLine2 in VolDiscountLineRows)
                                {
                                    // Each level whose threshold the quantity reaches overwrites
                                    // the previous one, and the first threshold above the quantity
                                    // ends the scan, so the highest level reached wins. Example
                                    // with thresholds 100, 200 and 400 and dQuantity 250: the 100
                                    // and 200 levels apply, 400 stops the loop, and the 200
                                    // level's dValue is kept.
                                    if (dQuantity < Convert.ToDouble(VolDiscountLine2["fQuantity"])) break;
                                    if (dQuantity >= Convert.ToDouble(VolDiscountLine2["fQuantity"]))
                                    {
                                        blnFound = true;
                                        // With bUseStockPrc 0, the level value is a discount
                                        // percent. Otherwise it is a fixed volume price: exclusive
                                        // when cEnterInclExcl is "E", inclusive for any other
                                        // value.
                                        if (Convert.ToInt32(VolDiscountLine["bUseStockPrc"]) == 0)
                                        {
                                            dVolDiscount = Convert.ToDouble(VolDiscountLine2["dValue"]);
                                        }
                                        else
                                        {
                                            if (VolDiscountLine["cEnterInclExcl"].ToString() == "E")
                                            {
                                                dVolPriceExcl = Convert.ToDouble(VolDiscountLine2["dValue"]);
                                            }
                                            else
                                            {
                                                dVolPriceIncl = Convert.ToDouble(VolDiscountLine2["dValue"]);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            //Check for Product Defaults
            sQuery = "iItemId = '1'";
            // The customer's Discount goes into dCustomerAutoDiscount only when the
            // product_defaults row with iItemId 1 has InvAutoDisc "Y" and a customer is given. It
            // is not applied to the prices in this method.
            DataRow[] ProdDefRows = Global.IntegrationManager.SQLiteDBCache.GetRowsMatching("product_defaults", sQuery);
            if (ProdDefRows != null && ProdDefRows.Length > 0)
            {
                if (ProdDefRows[0]["InvAutoDisc"].ToString() == "Y" && customer != null)
                {
                    dCustomerAutoDiscount = Convert.ToDouble(customer["Discount"]);
                }
            }
            // Now check if discount matrices are used.
            // The terminology to understand this matrix is as follow
            // Xpos = Down the left hand side of the discount matrix maintenance screen, the rows
            // YPos = Across the top of the discount matrix maintenance screen, the columns
            //MATRIX FORMULA BEGINS
            int iDiscMatX = 0;
            int iDiscMatY = 0;
            // The matrix row is the customer's DiscMtrxRow, or the customer's sector's row when
            // that is 0 and the sector is non-zero. The column is the product's DiscMtrxCol, or
            // its product group's non-zero DiscMtrxCol when the product's is 0.
            if (customer != null)
            {
                iDiscMatX = Convert.ToInt32(customer["DiscMtrxRow"]);
                iDiscMatY = Convert.ToInt32(customer["iSector"]);
            }
            // This branch is reached only with a customer, since iDiscMatY stays 0 otherwise.
            if (iDiscMatX == 0 && iDiscMatY != 0)
            {
                sQuery = "iSector = '" + customer["iSector"]?.ToString() + "'";
                DataRow[] SectorRow = Global.IntegrationManager.SQLiteDBCache.GetRowsMatching("sectors", sQuery);
                if (SectorRow != null && SectorRow.Length > 0)
                {
                    iDiscMatX = Convert.ToInt32(SectorRow[0]["DiscMtrxRow"]);
                }
            }
            int iDiscMatY1 = Convert.ToInt32(product["DiscMtrxCol"]);
            string sItemGroup = product["ItemGroup"].ToString();
            if (iDiscMatY1 == 0 && sItemGroup != "")
            {
                sQuery = "Code = '" + product["ItemGroup"]?.ToString().Replace("'", "''") + "'";
                DataRow[] ItemGroupRow = Global.IntegrationManager.SQLiteDBCache.GetRowsMatching("productgroup", sQuery);
                if (ItemGroupRow != null && ItemGroupRow.Length > 0)
                {
                    if (Convert.ToInt32(ItemGroupRow[0]["DiscMtrxCol"]) != 0)
                    {
                        iDiscMatY1 = Convert.ToInt32(ItemGroupRow[0]["DiscMtrxCol"]);
                    }
                }
            }
            // A discount percent is read only when both row and column are non-zero.
            // dMatrixDiscount is left for the caller and is not subtracted from the prices here.
            if (iDiscMatX != 0)
            {
                if (iDiscMatY1 != 0)
                {
                    sQuery = "iXpos = '" + iDiscMatX.ToString() + "' AND iYpos = '" + iDiscMatY1.ToString() + "'";
                    DataRow[] DiscMatXYRow = Global.IntegrationManager.SQLiteDBCache.GetRowsMatching("discountmatrix", sQuery);
                    if (DiscMatXYRow != null && DiscMatXYRow.Length > 0)
                    {
                        dMatrixDiscount = Convert.ToDouble(DiscMatXYRow[0]["dPercent"]);
                    }
                }
            }
            //MATRIX FORMULA ENDS
            if (dOverrideDiscount != -1) dMatrixDiscount = dOverrideDiscount; 
            // A null customer is treated as taxable. A customer whose bTaxable is anything other
            // than "1" is tax exempt: the tax rate is 0 and the inclusive price starts equal to
            // the exclusive one.
            if (customer == null || customer["bTaxable"].ToString() == "1")
            {
                //If a debtor is not tax exempt, we will calculate the tax here!
                sQuery = "iTaxRate = '" + product["iTaxRate"]?.ToString() + "'";
                DataRow[] TaxRows = Global.IntegrationManager.SQLiteDBCache.GetRowsMatching("taxrate", sQuery);
                if (TaxRows != null && TaxRows.Length > 0)
                {
                    dTaxRate = Convert.ToDouble(TaxRows[0]["TaxRate"]);
                }
            }
            else
            {//Debtor is tax exempt
                dTaxRate = 0;
                dSalesPriceIncl = dSalesPriceExcl;
            }
            // Volume adjustments apply in priority order: a discount percent, else a fixed
            // exclusive price, else a fixed inclusive price. For example, 200 exclusive with 5%
            // gives 200 - 10.00 = 190, and an inclusive volume price of 115 at 15% tax gives 115 /
            // 1.15 = 100 exclusive. Only the discount amount is rounded, to 2 decimals.
            if (dVolDiscount != 0)
            {
                dSalesPriceExcl = dSalesPriceExcl - Math.Round((dSalesPriceExcl * dVolDiscount / 100), 2);
            }
            else
            {
                if (dVolPriceExcl != 0)
                {
                    dSalesPriceExcl = dVolPriceExcl;
                }
                else
                {
                    if (dVolPriceIncl != 0)
                    {
                        dSalesPriceIncl = dVolPriceIncl;
                        if (dTaxRate != 0)
                        {
                            dSalesPriceExcl = dSalesPriceIncl / ((100 + dTaxRate) / 100);
                        }
                        else
                        {
                            dSalesPriceExcl = dSalesPriceIncl;
                        }
                    }
                }
            }
            // For tax-exempt customers, the inclusive price is set again to the final exclusive
            // price after the volume adjustments.
            if (customer != null && customer["bTaxable"].ToString() != "1") dSalesPriceIncl = dSalesPriceExcl;
            return true;
        }
    }
}
