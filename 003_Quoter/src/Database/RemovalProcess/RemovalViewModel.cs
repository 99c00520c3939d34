/*
 * Runs a two-stage upgrade that moves the local package and its products to the server through an
 * OnlineSync object, and reports progress through bindable properties. PrepareUpgrade loads the
 * current package and products from the local database, sizes the progress bar and builds a
 * default price list. PerformUpgrade then saves the package, each product and the price lists, and
 * archives the numbered package files. The two must run in that order, because PerformUpgrade
 * works on the package that PrepareUpgrade kept. Each stage ends by raising UpgradePrepared or
 * UpgradeDone, or by storing the exception in LastException and raising UpgradeFailed.
 */
using System;
using System.Linq.Expressions;
using System.IO;
using Quoter.Extensions;

namespace Quoter.Database.RemovalProcess
{
    public class RemovalViewModel : Telerik.Windows.Controls.ViewModelBase
    {
        private int m_ProgressBarMax;
        /// <summary>
        /// PropertyChanged is raised only when the value really changes, and the position and text
        /// properties below follow the same pattern.
        /// </summary>
        public int ProgressBarMax
        {
            get { return m_ProgressBarMax; }
            set
            {
                if (!(m_ProgressBarMax == value))
                {
                    m_ProgressBarMax = value;
                    this.OnPropertyChanged("ProgressBarMax");
                }
            }
        }

        private int m_ProgressBarPosition;
        public int ProgressBarPosition
        {
            get { return m_ProgressBarPosition; }
            set
            {
                if (!(m_ProgressBarPosition == value))
                {
                    m_ProgressBarPosition = value;
                    this.OnPropertyChanged("ProgressBarPosition");
                }
            }
        }

        private string m_ProgressText;
        public string ProgressText
        {
            get { return m_ProgressText; }
            set
            {
                if (m_ProgressText != value)
                {
                    this.m_ProgressText = value;
                    this.OnPropertyChanged("ProgressText");
                }
            }
        }

        /// <summary>
        /// This is set just before UpgradeFailed is raised, so handlers of that event can read the
        /// cause here.
        /// </summary>
        internal Exception LastException { get; set; }

        internal event EventHandler UpgradePrepared;
        internal event EventHandler UpgradeDone;
        internal event EventHandler UpgradeFailed;

        /// <summary>
        /// Moves each package file in Global.PackagePath whose name without its extension is an
        /// integer into the Archive subfolder; for example 42.s3db is moved while Products.s3db
        /// stays where it is.
        /// </summary>
        internal static void CleanUpPackageFiles()
        {
            string sQuoterRoamingDataFolder = Global.PackagePath;


            string sArchivePath = Path.Combine(sQuoterRoamingDataFolder, "Archive");

            Directory.CreateDirectory(sArchivePath);    // if it exists it does nothing

            var pkgFiles = Directory.EnumerateFiles(sQuoterRoamingDataFolder, "*.s3db");

            foreach (var theFile in pkgFiles)
            {
                string sFile = Path.GetFileNameWithoutExtension(theFile);
                int iVal = 0;
                if (int.TryParse(sFile, out iVal))
                {
                    string sArchiveFile = Path.Combine(sArchivePath, Path.GetFileName(theFile));
                    // File.Move throws when the target already exists, so an older archived copy
                    // with the same name is deleted first.
                    if (File.Exists(sArchiveFile))
                        File.Delete(sArchiveFile);
                    File.Move(theFile, sArchiveFile);
                }
            }
        }

        /// <summary>
        /// PrepareUpgrade fills this and PerformUpgrade reads it; if PerformUpgrade runs first it
        /// is null, so the save throws and UpgradeFailed is raised.
        /// </summary>
        private qtPackage thePackage;

        internal void PrepareUpgrade()
        {
            try
            {
                ProgressText = "Loading current package...";
                thePackage = new qtPackage();
                Global.ProductsDatabase.Reopen();
                Global.ProductList = new qtProductList();
                Global.ProductsDatabase.LoadPackage(ref thePackage);
                ProgressText = "Loading current products...";

                qtProductList theProductsList = Global.ProductList;
                Global.ProductsDatabase.LoadProducts(ref theProductsList);
                // Every loaded product is flagged dirty before PerformUpgrade saves each one
                // through the sync object.
                foreach (var p in theProductsList)
                    p.IsDirty = true;

                // There is one step per product plus two more; for 10 products the maximum is 12,
                // with the package save at 1, the products at 2 to 11 and the price lists at 12.
                int iMaxPosition = Global.ProductList.Count;

                //  two more steps uploading package and price lists
                iMaxPosition += 2;

                ProgressBarPosition = 0;
                ProgressBarMax = iMaxPosition;

                // Free the file.
                Global.ProductsDatabase.CloseConnection();

                // Prepare the default price list.
                ProgressText = "Preparing prices...";
                // The default list is valid from one month before now until twelve months after
                // it, and it gets an entry for each product in dctLoadedProducts, whose idProduct
                // is reset to 0 first.
                qtPriceList defList = new qtPriceList() { Name = "Default", ValidFrom = DateTime.Now.AddMonths(-1), ValidTo = DateTime.Now.AddMonths(12) };
                foreach (var p in Global.ProductsDatabase.dctLoadedProducts)
                {
                    p.Value.idProduct = 0;
                    defList.PriceForProduct(p.Value, true);
                }
                thePackage.PriceLists.Add(defList);

                // This is raised through the RaiseOnUIThread extension because the method runs on
                // a worker task that the window started; the window answers by starting
                // PerformUpgrade.
                UpgradePrepared.RaiseOnUIThread(this, null);
                
                ProgressText = "Upgrade prepared.";
            }
            catch (Exception ex)
            {
                LastException = ex;
                UpgradeFailed.RaiseOnUIThread(this, null);
            }
        }

        internal void PerformUpgrade()
        {
            try
            {
                // One sync object is shared by every product and price list save in this run.
                Quoter.Integration.ServerSync.OnlineSync theSync = new Quoter.Integration.ServerSync.OnlineSync();


                ProgressText = "Uploading new package resources...";
                thePackage.Save(typeof(Quoter.Integration.ServerSync.OnlineSync), false, false);
                ProgressBarPosition++;

                ProgressText = "Saving products...";
                int iCurProduct = 1;
                int iProductCount = Global.ProductList.Count;
                foreach (var p in Global.ProductList)
                {
                    this.ProgressText = string.Format("Saving products ({0} of {1})...", iCurProduct, iProductCount);
                    p.Save(theSync);
                    ProgressBarPosition++;
                    iCurProduct++;
                }

                ProgressText = "Saving price list...";
                // Each list is saved before its prices, and the bar moves on once for all lists
                // together, which matches the single step set aside in PrepareUpgrade.
                foreach (var pl in thePackage.PriceLists)
                {
                    pl.Save(theSync);
                    theSync.SaveRecords(pl.Prices);
                }

                ProgressBarPosition++;

                ProgressText = "Cleaning up...";

                // Archiving runs only after every save has returned without an exception.
                CleanUpPackageFiles();



                UpgradeDone.RaiseOnUIThread(this, null);
            }
            catch (Exception ex)
            {
                LastException = ex;
                UpgradeFailed.RaiseOnUIThread(this, null);
            }
        }

    }
}
