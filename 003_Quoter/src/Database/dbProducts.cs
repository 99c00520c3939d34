/*
 * Keeps one SQLite connection to a package database file and maps its rows into the in-memory
 * product tree and the package settings: resources, payment options, currencies, areas, custom
 * fields, mandatory fields and visibility settings. OpenConnection must run first. It may build a
 * new file from a SQL script held in the resources, and it records the connection string that
 * Reopen falls back on. ReloadPackage runs the full sequence in order: choose the latest package
 * file, reopen, apply version updates, load the package (which fills the product styles), then
 * load the product tree, whose products look up their styles in that package. Every product loaded
 * or saved is cached in dctLoadedProducts by database ID. Saving a product deletes its stored
 * subtree and writes it again inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Data.SQLite;
using System.Windows.Media.Imaging;

using CommonExtensions;
using Quoter.ExceptionViewer;

namespace Quoter.Database
{
    /// <summary>
    /// Most members work through the shared sl_connection. LoadProducts, LoadPackage and the
    /// lookup-by-name methods check it for null first. LoadProduct, the save helpers and the
    /// transaction functions expect it to be open already.
    /// </summary>
    internal class dbProducts
    {
        /// <summary>
        /// Set by OpenConnection from its bEncryption argument. It decides whether a Password
        /// setting is appended to the connection string.
        /// </summary>
        public bool EncryptionOn = true;
        /// <summary>
        /// Null until OpenConnection succeeds. It is set back to null by CloseConnection and by any
        /// failed open, so callers can test it to see whether a database is available.
        /// </summary>
        public SQLiteConnection sl_connection = null;
        /// <summary>
        /// Holds the file path that OpenConnection last tried to open, after any swap to the
        /// package folder. The parameterless validity overloads read this path.
        /// </summary>
        public string FilePath = string.Empty;
        /// <summary>
        /// Appended to insert commands so that a single ExecuteScalar both runs the statement and
        /// returns the ID SQLite assigned to the new row.
        /// </summary>
        string sSelectID = "; SELECT last_insert_rowid() as [ID];";
        /// <summary>
        /// Recorded only after Open succeeds. If reopening the latest package file fails, Reopen
        /// retries with this string, so the connection can end up on the last database that opened.
        /// </summary>
        string sLastConnectionString = string.Empty;

        /// <summary>
        /// Cache of every product built by LoadProduct or written by AddProductToDatabase, keyed by
        /// DatabaseID. A later product with the same ID replaces the earlier one, so the map always
        /// holds the most recent object for each ID.
        /// </summary>
        internal Dictionary<int, qtProduct> dctLoadedProducts = new();

        /// <summary>
        /// Nothing is set up here. The connection only exists once OpenConnection has been called.
        /// </summary>
        public dbProducts()
        {
            
        }

        /// <summary>
        /// Returns true only when the connection opens. If the file is missing and bCanCreateNew is
        /// set, the path is switched to 0.s3db in the package folder, and that file is built from
        /// the DefaultDatabase resource script and upgraded before the normal open is attempted.
        /// Errors while building are logged, and the method still goes on to try the open.
        /// </summary>
        public bool OpenConnection(string sFile, bool bEncryption, bool bCanCreateNew)
        {
            // Built after the optional creation step, because creation can change sFile.
            string sConnection;
            
            // Both operands of the single & are evaluated. The branch runs only when the file is
            // absent and the caller allows a new one to be created.
            if(!System.IO.File.Exists(sFile) & bCanCreateNew)
            {
                // SQLite cannot create a file in a folder that does not exist, so the package
                // folder is made first.
                Global.EnsureDirectory(Global.PackagePath);
                // The caller's path is discarded here. For example, a missing file named a.s3db
                // somewhere else becomes <PackagePath>\0.s3db, and FilePath below records that new
                // path.
                sFile = System.IO.Path.Combine(Global.PackagePath, "0.s3db");
                //  Load Default database
                string sCreateDB = Quoter.Properties.Resources.ResourceManager.GetString("DefaultDatabase");
                // If the resource is absent or empty, no file is created. The open below then
                // fails because of FailIfMissing, and the method returns false.
                if (sCreateDB != null && sCreateDB.Length > 0)
                {
                    // This string omits FailIfMissing, so SQLite creates the file on Open. It also
                    // carries no Password, so the script runs against a file opened without one.
                    string sConn = "Data Source=" + sFile + ";Compression=True;";
                    try
                    {
                        // The using block closes this connection before CheckUpdates opens the
                        // same file through its own connection.
                        using (SQLiteConnection conn = new(sConn))
                        {
                            conn.Open();
                            using (SQLiteCommand cmd = conn.CreateCommand())
                            {
                                cmd.CommandText = sCreateDB;
                                cmd.ExecuteNonQuery();
                            }
                        }
                        // Applies schema version updates to the newly built file, so it matches
                        // what the load methods read.
                        CheckUpdates(sFile);
                    }
                    catch (Exception ex)
                    {
                        ExceptionViewManager.AddException(ex);
                    }
                }
            }

            // Both fields are assigned before the open is attempted, so they reflect the latest
            // attempt even when it fails.
            EncryptionOn = bEncryption;
            FilePath = sFile;
            // FailIfMissing makes Open throw for an absent file instead of silently creating an
            // empty database with no tables.
            sConnection = "Data Source=" + sFile + ";FailIfMissing=True;Compression=True;";
            // When encryption is requested, a fixed Password setting is appended, and the file is
            // opened with that key.
            if (EncryptionOn) sConnection += "Password=DB_PASSWORD_PLACEHOLDER;"; 
            
            try
            {
                // The previous value of sl_connection is overwritten here without being closed.
                // Reopen calls CloseConnection before it calls this method.
                sl_connection = new SQLiteConnection(sConnection);
                sl_connection.Open();
                // Only a string that actually opened is stored, so Reopen's fallback never retries
                // one that failed.
                sLastConnectionString = sConnection;
            }
            catch (Exception)
            {
                // Clearing the field on failure lets every null check elsewhere treat the database
                // as unavailable.
                sl_connection = null;
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Can be called repeatedly: the null check skips the work once the connection is gone, and
        /// any error during close or dispose is discarded.
        /// </summary>
        public void CloseConnection()
        {
            try
            {
                if (sl_connection != null)
                {
                    sl_connection.Close();
                    sl_connection.Dispose();
                    // Nulling the field after disposal stops later calls from using a disposed
                    // connection object.
                    sl_connection = null;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closes the connection, then opens Global.LatestPackageFile without encryption and
        /// without permission to create a file. If that leaves no open connection, it reopens the
        /// last connection string that worked. It returns false only when that fallback open
        /// throws, and the field is then null.
        /// </summary>
        public bool Reopen()
        {
            try
            {
                CloseConnection();
                OpenConnection(Global.LatestPackageFile, false, false);
                // The check covers a failed open, which leaves the field null, and a connection
                // object that exists but never reached an open state.
                if (sl_connection == null || (sl_connection != null && sl_connection.State == System.Data.ConnectionState.Closed))
                {
                    sl_connection = new SQLiteConnection(sLastConnectionString);
                    sl_connection.Open();
                }
            }
            catch (Exception)
            {
                sl_connection = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The updater is disposed on leaving the method because of the using declaration. The
        /// result is false when the updater cannot open the file; otherwise it is whatever
        /// DoUpdates reports.
        /// </summary>
        internal bool CheckUpdates(string sFile)
        {
            using dbVersionUpdates updatages = new(false);
            if (updatages.OpenConnection(sFile))
            {
                return updatages.DoUpdates();
            }
            return false;
        }

        /// <summary>
        /// Returns true whether or not Reopen succeeded. When Reopen fails, no updates run and the
        /// package and product list keep their previous contents.
        /// </summary>
        internal bool ReloadPackage()
        {
            // The latest file is chosen first, because Reopen opens whatever
            // Global.LatestPackageFile names at that moment.
            Global.LatestPackageFile = Global.GetLatestPackageFile();
            if (Reopen())
            {
                //  Do version updates after closing and re-opening connection
                CheckUpdates(Global.LatestPackageFile);
                // The package has to load before the products. LoadProduct resolves each product's
                // style from Global.Package.ProductStyles, which this call clears and refills.
                LoadPackage(ref Global.Package);
                // The list is passed through a local. LoadProducts clears and refills the object
                // it receives without replacing it, so the products land in the list that
                // Global.ProductList refers to.
                qtProductList p = Global.ProductList;
                LoadProducts(ref p);
            }
            return true;
        }

        #region "Helper Functions"
        /// <summary>
        /// Turns a column into a double, giving 0.0 for anything that does not parse. For example,
        /// "12.5" gives 12.5, while an empty or NULL column gives 0.0. The parse follows the
        /// current thread culture.
        /// </summary>
        double DoubleVal(ref SQLiteDataReader reader, string sFieldName)
        {
            double dVal = 0.0;
            double.TryParse(reader[sFieldName].ToString(), out dVal);
            return dVal;
        }
        #endregion

        #region "Validity"
        /// <summary>
        /// Reads the validity period of the file most recently passed to OpenConnection.
        /// </summary>
        public bool GetValidityPeriod(ref DateTime dtFrom, ref DateTime dtTo)
        {
            return GetValidityPeriod(FilePath, ref dtFrom, ref dtTo);
        }

        /// <summary>
        /// Uses its own short-lived connection with no Password, independent of sl_connection. Only
        /// the first row is read. The result is false when the table is empty or the read fails for
        /// any reason, for example when the file or the Validity table is missing. The ref
        /// arguments change only when the result is true.
        /// </summary>
        public bool GetValidityPeriod(string sFile, ref DateTime dtFrom, ref DateTime dtTo)
        {
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + sFile + ";FailIfMissing=True;Compression=True;"))
                {
                    conn.Open();
                    using (var command = conn.CreateCommand())
                    {
                        command.CommandText = "select * from Validity";
                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // The columns are looked up by name, so the column order of the
                                // Validity table does not matter.
                                dtFrom = reader.GetDateTime(reader.GetOrdinal("ValidFrom"));
                                dtTo = reader.GetDateTime(reader.GetOrdinal("ValidTo"));
                                reader.Close();
                                return true;
                            }

                            return false;
                        }
                    }
                }
            }

            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the period into the file most recently passed to OpenConnection.
        /// </summary>
        public bool SetValidityPeriod(DateTime dtFrom, DateTime dtTo)
        {
            return SetValidityPeriod(FilePath, dtFrom, dtTo);
        }

        /// <summary>
        /// Replaces the Validity table each time, so after a successful call it holds exactly one
        /// row. The three statements run as a single command with shared parameters. The result is
        /// false if the file is missing or any statement fails.
        /// </summary>
        public bool SetValidityPeriod(string sFile, DateTime dtFrom, DateTime dtTo)
        {
            try
            {
                using (SQLiteConnection conn = new("Data Source=" + sFile + ";FailIfMissing=True;Compression=True;"))
                {
                    conn.Open();
                    using (var command = conn.CreateCommand())
                    {
                        // Dropping the table instead of deleting its rows means an older table
                        // with a different layout is also replaced.
                        command.CommandText = "DROP TABLE IF EXISTS Validity;";
                        command.CommandText += "CREATE TABLE Validity (ValidFrom DATE, ValidTo DATE);";
                        command.CommandText += "INSERT INTO Validity VALUES (@from, @to);";
                        command.Parameters.AddWithValue("@from", dtFrom);
                        command.Parameters.AddWithValue("@to", dtTo);

                        command.ExecuteNonQuery();
                        return true;
                    }

                }
            }

            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region "Products"
        /// <summary>
        /// Loads each top-level product (ParentID 0) in ascending price order and builds its full
        /// subtree through LoadProduct. Rows for which LoadProduct returns null are skipped. If the
        /// connection is null, the list is left untouched and its existing count is returned. An
        /// error partway through is logged, and the products added so far stay in the list.
        /// </summary>
        public int LoadProducts(ref qtProductList productlist)
        {
            SQLiteDataReader reader;
            SQLiteCommand command = null;

            if (sl_connection != null)
            {
                try
                {
                    // The list is cleared only once a connection exists, so a failed reload does
                    // not wipe the products already shown.
                    productlist.Clear();
                    command = sl_connection.CreateCommand();

                    command.CommandText = "select * from Products where ParentID = 0 order by Price";
                    reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        // Column 0 of select * is taken as the product ID, which relies on
                        // ProductID being the first column of the Products table.
                        int productid = reader[0].SafeToInt32();
                        qtProduct product = LoadProduct(productid);
                        if (product != null)
                        {
                            productlist.Add(product);
                        }
                    }
                    reader.Close();
                }
                catch (Exception ex)
                {
                    ExceptionViewManager.AddException(ex);
                }
            }

            return productlist.Count;
        }
        
        /// <summary>
        /// Builds one product of the subclass named by its UIType column and fills its fields. It
        /// then loads its custom properties, its child products (each through this same method,
        /// recursively), its attached images and at most one stock notification, and finally caches
        /// it. It returns null when no row matches or any step throws, and the error is logged.
        /// </summary>
        internal qtProduct LoadProduct(int iProductID)
        {
            try
            {
                SQLiteCommand command = sl_connection.CreateCommand();
                // The ID is an int, so concatenating it into the SQL text cannot add anything
                // beyond digits and a sign.
                command.CommandText = "select * from Products where ProductID = " + iProductID.ToString();
                using SQLiteDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    // Enum.Parse throws for an empty or unknown UIType. The outer handler then
                    // logs the error and returns null, so the product and its whole subtree are
                    // left out of the result.
                    ProductType productType = (ProductType)Enum.Parse(typeof(ProductType), reader["UIType"].ToString());
                    qtProduct newProduct = null;
                    switch (productType)
                    {
                        case ProductType.Product:
                            newProduct = new qtProduct();
                            break;
                        case ProductType.Check:
                            newProduct = new qtProductCheck();
                            break;
                        case ProductType.Combo:
                            newProduct = new qtProductCombo();
                            break;
                        case ProductType.Label:
                            newProduct = new qtProductLabel();
                            break;
                        case ProductType.Radio:
                            newProduct = new qtProductRadio();
                            break;
                        // Catches enum values without a case of their own, giving them the plain
                        // product class.
                        default:
                            newProduct = new qtProduct();
                            break;
                    }
                    newProduct.DatabaseID = iProductID;
                    newProduct.ProductName = reader["Name"].ToString();
                    newProduct.Description = reader["Description"].ToString();
                    newProduct.PartNumber = reader["PartNumber"].ToString();
                    newProduct.BasePrice = reader["Price"].SafeToDouble();
                    newProduct.ShowOnQuote = reader["ShowOnQuote"].SafeToBool(true);
                    newProduct.NoModifyUnits = reader["NoModifyUnits"].SafeToBool(true);
                    // Plain products always allow the unit count to be changed, whatever the
                    // stored flag says.
                    if (productType == ProductType.Product) newProduct.NoModifyUnits = false;
                    newProduct.Selected = reader["Selected"].SafeToBool();
                    newProduct.Category = reader["Category"].ToString();
                    //  Assign TreeCategory to the Category if it is NULL, or an empty string
                    newProduct.TreeCategory = reader["TreeCategory"].ToString();
                    // A NULL column converts to an empty string through ToString, so it falls back
                    // too. For example, TreeCategory NULL with Category "Printers" gives
                    // TreeCategory "Printers".
                    if (string.IsNullOrEmpty(newProduct.TreeCategory)) newProduct.TreeCategory = newProduct.Category;
                    newProduct.Warehouse = reader["Warehouse"].ToString();
                    newProduct.Tags = reader["Tags"].ToString();
                    newProduct.Mandatory = reader["Mandatory"].SafeToBool();
                    // Requires LoadPackage to have filled Global.Package.ProductStyles already,
                    // because the style is looked up there by its stored ID.
                    newProduct.ProductStyle = Global.Package.ProductStyles.GetStyleByID(reader["StyleID"].SafeToInt32());
                    newProduct.Quantity = reader["Quantity"].SafeToFloat();
                    // A stored quantity of 0 or below is treated as 1. For example, 0 becomes 1.0
                    // and -3 becomes 1.0, while 2.5 stays 2.5.
                    if (newProduct.Quantity <= 0) newProduct.Quantity = 1.0;
                    newProduct.IntegrationProductID = reader["IntegrationProductID"].SafeToInt32();
                    // GetOrdinal throws if the Image column is missing. The outer handler then
                    // discards the whole product.
                    if (!reader.IsDBNull(reader.GetOrdinal("Image")))
                    {
                        byte[] raw = (byte[])reader["Image"];
                        newProduct.ProductImageData = raw;
                    }

                    //  Get Custom Properties
                    SQLiteCommand custCommand = sl_connection.CreateCommand();
                    // Each row becomes one custom property, and they are added in the order the
                    // query returns them.
                    custCommand.CommandText = "select * from CustomProperties where ProductID = " + reader["ProductID"].ToString();
                    using SQLiteDataReader custReader = custCommand.ExecuteReader();
                    while (custReader.Read())
                    {
                        qtCustomProductProperty prop = new qtCustomProductProperty(custReader["Name"].SafeToString(), custReader["FriendlyName"].SafeToString(), custReader["Value"]);
                        newProduct.AddCustomProperty(prop);
                    }

                    SQLiteCommand childCommand = sl_connection.CreateCommand();
                    // Only the direct children are fetched here. Each child is loaded through this
                    // same method, so it arrives complete with its own children, properties and
                    // images before it is attached.
                    childCommand.CommandText = "select ProductID from Products where ParentID = " + newProduct.DatabaseID.ToString(); // S3-330 - added where clause so only children are loaded
                    using SQLiteDataReader childReader = childCommand.ExecuteReader();
                    while (childReader.Read())
                    {
                        // If a child ID does not parse as an integer, this throws. The outer
                        // handler then returns null for this parent as well, and a top-level
                        // caller skips it.
                        int ProductID = int.Parse(childReader[0].SafeToString());
                        qtProduct newChildProduct = LoadProduct(ProductID);
                        if (newChildProduct != null)
                        {
                            newChildProduct.DatabaseID = ProductID;
                            newProduct.AddChild(newChildProduct);
                        }
                    }

                    // Each attached image row is decoded into a bitmap and stored under its Key
                    // column.
                    using (SQLiteCommand imagesCommand = sl_connection.CreateCommand())
                    {
                        imagesCommand.CommandText = "select * from ProductImages where ProductID = " + reader["ProductID"].ToString();
                        using SQLiteDataReader imagesReader = imagesCommand.ExecuteReader();
                        while (imagesReader.Read())
                        {
                            qtProductImage productImage = new();
                            byte[] raw = (byte[])imagesReader["Image"];
                            productImage.Key = imagesReader["Key"].SafeToString();
                            productImage.Image.SetValue(HelperFunctions.ImageFromBytes(raw));
                            newProduct.AddAttachedImage(productImage);
                        }
                    }
                    using (SQLiteCommand imagesCommand = sl_connection.CreateCommand())
                    {
                        // Only the first stock notification row for the product is used. A product
                        // with no row gets no notification.
                        imagesCommand.CommandText = "select * from ProductStockNotification where ProductID = " + reader["ProductID"].ToString();
                        using (SQLiteDataReader imagesReader = imagesCommand.ExecuteReader())
                        {
                            if (imagesReader.Read())
                            {
                                var stockItem = newProduct.AddStockNotification();
                                stockItem.Message = imagesReader["Message"].SafeToString();
                                try
                                {
                                    // The stored colour text goes back through WPF's
                                    // ColorConverter, which is the reverse of how
                                    // AddStockNotificationToDatabase writes it. Text that does not
                                    // parse falls back to the fixed default colour below.
                                    stockItem.BaseColour = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(imagesReader["BaseColour"].SafeToString());
                                }
                                catch (Exception)
                                {
                                    stockItem.BaseColour = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#02b101");
                                }
                            }
                        }
                    }

                    // Caching happens only after the whole subtree has loaded, and the children
                    // are cached inside their own calls first.
                    AddProductToDictionary(newProduct);
                    // The flag is cleared last, after every assignment and AddChild call, so the
                    // freshly loaded product starts out clean whatever those calls did to it.
                    newProduct.IsDirty = false;
                    return newProduct;
                }
            }
            catch (Exception ex)
            {
                ExceptionViewManager.AddException(ex);
            }
            return null;
        }
        /// <summary>
        /// Adds the product, or replaces the cached entry for the same ID. Products that are never
        /// saved keep whatever ID they were created with, so several of them may share a key, with
        /// the last one winning.
        /// </summary>
        private void AddProductToDictionary(qtProduct product)
        {
            if (!dctLoadedProducts.ContainsKey(product.DatabaseID))
                dctLoadedProducts.Add(product.DatabaseID, product);
            else
                dctLoadedProducts[product.DatabaseID] = product;
        }
        /// <summary>
        /// Returns null when no product with that ID has been loaded or saved through this
        /// instance.
        /// </summary>
        internal qtProduct GetProductFromDictionary(int iProductID)
        {
            qtProduct product = null;
            dctLoadedProducts.TryGetValue(iProductID, out product);
            return product;
        }

        /// <summary>
        /// Saves through the shared connection, with the same transaction handling as the overload
        /// below.
        /// </summary>
        public bool AddProductToDatabase(qtProduct product)
        {
            return AddProductToDatabase(product, sl_connection);
        }

        #region Help Functions

        /// <summary>
        /// Deletes the stored subtree for the product's current ID, then rewrites the product and
        /// all its children inside one transaction. On success it commits and clears IsDirty; on
        /// failure it rolls back, so the old rows return. SQLite runs every command on the
        /// connection inside the open transaction, so the helpers do not set it on their own
        /// commands.
        /// </summary>
        public bool AddProductToDatabase(qtProduct product, SQLiteConnection con)
        {
            var transaction = con.BeginTransaction();
            // Runs before the insert, so the existence check in the recursive overload finds no
            // row, and the product and its children are always inserted afresh. A product whose ID
            // is 0 skips the delete.
            RecurseRemoveFromDatabase(product.DatabaseID, con);
            // The root product has no previous sibling, so it is given 0.
            bool success = AddProductToDatabase(product, con, 0);
            if (success)
            {
                transaction.Commit();
                product.IsDirty = false;
            }
            else
            {
                transaction.Rollback();
            }

            return success;
        }

        /// <summary>
        /// Writes one product, then its children, passing each child the ID of the child saved
        /// before it. After that it writes the product's custom properties and images, and caches
        /// it. The result is false on any exception, with the partial writes left for the caller to
        /// roll back.
        /// </summary>
        public bool AddProductToDatabase(qtProduct product, SQLiteConnection con, int previousSibling)
        {
            try
            {
                SQLiteCommand command = con.CreateCommand();
                bool add = false;

                command.CommandText = "select ProductID from Products where ProductID = " + product.DatabaseID.ToString();
                // A missing row yields 0 here, which selects the insert branch below.
                int lProductID = command.ExecuteScalar().SafeToInt32();
                if (lProductID != 0)
                {
                    command.CommandText = "update Products SET Name = @Name, ParentID = @ParentID, PreviousSiblingID = @PreviousSiblingID, Description = @Description, Price = @Price, PartNumber = @PartNumber, Quantity = @Quantity, Selected = @Selected, UIType = @UIType, Mandatory = @Mandatory, Image = @Image, Category = @Category, TreeCategory = @TreeCategory, NoModifyUnits = @NoModifyUnits, ShowOnQuote = @ShowOnQuote, Tags = @Tags, Warehouse = @Warehouse, IntegrationProductID = @IntegrationProductID, StyleID = @StyleID where ProductID = " + lProductID.ToString();
                }
                else
                {
                    add = true;
                    command.CommandText = "insert into Products (ProductID, Name, ParentID, PreviousSiblingID, Description, Price, PartNumber, Quantity, Selected, UIType, Mandatory, Image, NoModifyUnits, ShowOnQuote, Category, TreeCategory, Tags, StyleID, Warehouse, IntegrationProductID) VALUES (@ProductID, @Name, @ParentID, @PreviousSiblingID, @Description, @Price, @PartNumber, @Quantity, @Selected, @UIType, @Mandatory, @Image, @NoModifyUnits, @ShowOnQuote, @Category, @TreeCategory, @Tags, @StyleID, @Warehouse, @IntegrationProductID)";
                }

                // The update text never refers to @ProductID. It is used only when inserting,
                // where it supplies the row's key.
                command.Parameters.Add(new SQLiteParameter("@ProductID", product.idProduct));
                command.Parameters.Add(new SQLiteParameter("@Name", product.ProductName));
                // Children are written after their parent has its new ID, so Parent.DatabaseID is
                // already current when this reads it. A root product gets 0, which is what
                // LoadProducts selects as top-level.
                command.Parameters.Add(new SQLiteParameter("@ParentID", product.Parent == null ? 0 : product.Parent.DatabaseID));
                command.Parameters.Add(new SQLiteParameter("@PreviousSiblingID", previousSibling));
                command.Parameters.Add(new SQLiteParameter("@Description", product.Description));
                command.Parameters.Add(new SQLiteParameter("@Price", product.BasePrice));
                command.Parameters.Add(new SQLiteParameter("@PartNumber", product.PartNumber));
                command.Parameters.Add(new SQLiteParameter("@Quantity", product.Quantity));
                command.Parameters.Add(new SQLiteParameter("@Selected", product.Selected));
                // The type is stored by name, and LoadProduct reads it back with Enum.Parse.
                command.Parameters.Add(new SQLiteParameter("@UIType", product.Type.ToString()));
                command.Parameters.Add(new SQLiteParameter("@Mandatory", product.Mandatory));
                command.Parameters.Add(new SQLiteParameter("@NoModifyUnits", product.NoModifyUnits));
                command.Parameters.Add(new SQLiteParameter("@ShowOnQuote", product.ShowOnQuote));
                command.Parameters.Add(new SQLiteParameter("@Category", product.Category));
                command.Parameters.Add(new SQLiteParameter("@TreeCategory", product.TreeCategory));
                command.Parameters.Add(new SQLiteParameter("@Tags", product.Tags));
                // The main image is converted to bytes for the blob column.
                command.Parameters.Add(new SQLiteParameter("@Image", HelperFunctions.BytesFromImage(product.ProductImage.Value)));
                command.Parameters.Add(new SQLiteParameter("@StyleID", product.ProductStyle == null ? 0 : product.ProductStyle.idProductStyle));
                command.Parameters.Add(new SQLiteParameter("@Warehouse", product.Warehouse));
                command.Parameters.Add(new SQLiteParameter("@IntegrationProductID", product.IntegrationProductID));
                command.CommandText += sSelectID;
                lProductID = command.ExecuteScalar().SafeToInt32();
                // Only a newly inserted product takes on the returned row ID. An updated product
                // keeps the ID it already had.
                if (add)
                {
                    product.DatabaseID = lProductID;
                }

                // Each child records the ID of the child saved before it. For example, children A,
                // B and C saved as 10, 11 and 12 get PreviousSiblingID 0, 10 and 11.
                int iPrevious = 0;
                foreach (qtProduct childProduct in product.Children)
                {
                    // Stops at the first child that fails, leaving the rows written so far for the
                    // caller's rollback.
                    if (!AddProductToDatabase(childProduct, con, iPrevious)) return false;
                    iPrevious = childProduct.DatabaseID;
                }

                // Properties and images are keyed by the ID that came back from the write just
                // above.
                AddCustomPropertiesToDatabase(product, lProductID, con);
                AddAttachedImagesToDatabase(product, lProductID, con);
                AddProductToDictionary(product);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces the product's stock notification: the old row is always deleted, and a new row
        /// is written only when stockNotification is not null, so passing null clears it. The
        /// colour is stored as the text form produced by WPF's ColorConverter, which LoadProduct
        /// parses back.
        /// </summary>
        private void AddStockNotificationToDatabase(ProductStockNotificationModel stockNotification, long productID)
        {
            {
                var deleteCommand = sl_connection.CreateCommand();
                deleteCommand.CommandText = "delete from ProductStockNotification where ProductID = " + productID.ToString();
                deleteCommand.ExecuteNonQuery();
                if (stockNotification != null)
                {
                    using (var command = sl_connection.CreateCommand())
                    {
                        command.CommandText = "insert into ProductStockNotification (ProductID, Message, BaseColour) values (@ProductID, @Message, @BaseColour)";
                        command.Parameters.AddWithValue("@ProductID", productID);
                        command.Parameters.AddWithValue("@Message", stockNotification.Message);
                        command.Parameters.AddWithValue("@BaseColour", new System.Windows.Media.ColorConverter().ConvertTo(stockNotification.BaseColour, typeof(string)));
                        command.ExecuteNonQuery();
                    }
                }
            }
        }
        /// <summary>
        /// Deletes any stored row with the style's ID, then inserts the style again, writing the
        /// final row ID back into idProductStyle. A null style is ignored.
        /// </summary>
        private void AddProductStyleToDatabase(qtProductStyle productstyle)
        {
            if (productstyle != null)
            {
                using (var command = sl_connection.CreateCommand())
                {
                    command.CommandText = "delete from ProductStyles where StyleID = " + productstyle.idProductStyle.ToString();
                    command.ExecuteNonQuery();
                    command.CommandText = "insert into ProductStyles (StyleID, Name, BaseType, UnitLabel, XLabel, YLabel, ZLabel) values (@StyleID, @Name, @BaseType, @UnitLabel, @XLabel, @YLabel, @ZLabel)";
                    // A style with ID 0 has its StyleID column removed, so SQLite assigns a fresh
                    // one. "@StyleID," is removed before "StyleID," because the second text also
                    // matches inside the first; in the other order a bare "@" would remain in the
                    // values list. For example, the values list then starts "(@Name," and
                    // last_insert_rowid supplies the new ID.
                    if (productstyle.idProductStyle == 0)
                    {
                        command.CommandText = command.CommandText.Replace("@StyleID,", "");
                        command.CommandText = command.CommandText.Replace("StyleID,", "");
                    }
                    command.CommandText += sSelectID;
                    command.Parameters.AddWithValue("@StyleID", productstyle.idProductStyle);
                    command.Parameters.AddWithValue("@Name", productstyle.Name);
                    command.Parameters.AddWithValue("@BaseType", productstyle.BaseStyle.ToString());
                    command.Parameters.AddWithValue("@UnitLabel", productstyle.UnitLabel);
                    command.Parameters.AddWithValue("@XLabel", productstyle.XLabel);
                    command.Parameters.AddWithValue("@YLabel", productstyle.YLabel);
                    command.Parameters.AddWithValue("@ZLabel", productstyle.ZLabel);
                    productstyle.idProductStyle = command.ExecuteScalar().SafeToInt32();
                }
            }
        }

        /// <summary>
        /// Deletes the product and its whole stored subtree without a transaction, so an error
        /// partway through leaves the rows already deleted gone.
        /// </summary>
        public bool RemoveProductFromDatabase(qtProduct product)
        {
            return RecurseRemoveFromDatabase(product.DatabaseID, sl_connection);
        }

        /// <summary>
        /// Depth-first removal: every child ID is read and removed first, then this product's rows
        /// in Products, ProductImages and CustomProperties. An ID of 0 marks a product that was
        /// never saved, so nothing is deleted. Errors on a single child are discarded; errors in
        /// the deletes propagate to the caller.
        /// </summary>
        private bool RecurseRemoveFromDatabase(long lID, SQLiteConnection con)
        {
            if (lID == 0) return true;
            SQLiteCommand command = con.CreateCommand();
            command.CommandText = "select ProductID from Products where ParentID = " + lID.ToString();
            // This reader stays open while the recursion opens readers for the children on the
            // same connection, one per level of the tree.
            SQLiteDataReader _reader = command.ExecuteReader();

            while (_reader.Read())
            {
                try
                {
                    long lChildID = _reader.GetInt64(0);
                    RecurseRemoveFromDatabase(lChildID, con);
                }
                catch (Exception)
                {
                }
            }
            // The reader is closed before the command is reused for the delete statements.
            _reader.Close();

            // The product row is deleted after the children, so a failure while walking the
            // children leaves this product in place.
            command.CommandText = "delete from Products where ProductID = " + lID.ToString();
            command.ExecuteNonQuery();
            command.CommandText = "delete from ProductImages where ProductID = " + lID.ToString();
            command.ExecuteNonQuery();
            command.CommandText = "delete from CustomProperties where ProductID = " + lID.ToString();
            command.ExecuteNonQuery();

            return true;
        }

        /// <summary>
        /// Inserts one CustomProperties row per property, reusing one command and changing only the
        /// parameter values. It always returns true, and errors propagate. It adds rows without
        /// deleting any, so the caller must clear the old ones first, as the transactional save
        /// does.
        /// </summary>
        private bool AddCustomPropertiesToDatabase(qtProduct product, long lProductID, SQLiteConnection con)
        {
            SQLiteCommand command = con.CreateCommand();
            command.CommandText = "insert into CustomProperties (ProductID, Name, FriendlyName, Value) VALUES (" + lProductID.ToString() + ", @Name, @FriendlyName, @Value)";
            command.Parameters.Add(new SQLiteParameter("@Name"));
            command.Parameters.Add(new SQLiteParameter("@FriendlyName"));
            command.Parameters.Add(new SQLiteParameter("@Value"));
            foreach (qtCustomProductProperty prop in product.CustomProperties)
            {
                command.Parameters["@Name"].Value = prop.Name;
                command.Parameters["@FriendlyName"].Value = prop.FriendlyName;
                command.Parameters["@Value"].Value = prop.Value;

                command.ExecuteNonQuery();
            }

            return true;
        }

        /// <summary>
        /// Inserts one ProductImages row per attached image, reusing one command in the same way. A
        /// null Image is passed to BytesFromImage as null through the ?. operator.
        /// </summary>
        private bool AddAttachedImagesToDatabase(qtProduct product, long lProductID, SQLiteConnection con)
        {
            SQLiteCommand command = con.CreateCommand();
            command.CommandText = "insert into ProductImages (ProductID, Key, Image) VALUES (" + lProductID.ToString() + ", @Key, @Image)";
            command.Parameters.Add(new SQLiteParameter("@Key"));
            command.Parameters.Add(new SQLiteParameter("@Image"));
            foreach (qtProductImage img in product.AttachedImages)
            {
                command.Parameters["@Key"].Value = img.Key;
                command.Parameters["@Image"].Value = HelperFunctions.BytesFromImage(img.Image?.Value);

                command.ExecuteNonQuery();
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Asks for a target file and returns false only if the dialog is cancelled. It writes
        /// every product in Global.ProductList, each followed by its children, as quoted CSV. It
        /// then opens the file in the default application and writes an audit entry. Errors are
        /// shown to the user and logged remotely, and true is still returned.
        /// </summary>
        public bool ExportToCSV()
        {
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.DefaultExt = ".csv";
            saveFileDialog.Filter = "Comma Separated Values (CSV)|*.csv";
            if (saveFileDialog.ShowDialog() != true) return false;

            string filename = saveFileDialog.FileName;
            // The user's culture is saved so that the finally block can restore it whether the
            // export succeeds or fails.
            var cltr = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // With the invariant culture, numbers always use a dot, so 1234.5 is written as
                // "1234.5" even for users whose culture writes "1234,5".
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Create);
                System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
                // This first line tells spreadsheet programs such as Excel to split columns on
                // commas.
                sw.WriteLine("sep=,");
                // The header names the fifteen columns in the order WriteProductToCSV writes them.
                sw.WriteLine("ProductNumber,Level,Name,PartNumber,BasePrice,OnceOff,Monthly,Description,Type,Selected,Mandatory,Quantity,FixedUnitCount,Category,ShowOnQuote");
                sw.Flush();
                // Only top-level products are listed here. WriteProductToCSV follows each one with
                // its descendants, giving a depth-first order.
                foreach (qtProduct product in Global.ProductList)
                {
                    WriteProductToCSV(sw, product);
                }
                sw.Close();
                fs.Close();
                filename.OpenFileInDefaultApp();
                Global.Session.WriteAudit(new SytaBex.Models.AuditLog() { ActionType = SytaBex.Models.AuditLog.AuditActionType.ExportProducts, Description = "Exported products to CSV" });
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred exporting to CSV: " + ex.Message);
                Global.Session.RemoteLogTrace(ex);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = cltr;
            }
            return true;
        }

        /// <summary>
        /// Writes one line for the product, then recurses into each child. The level is worked out
        /// by counting parents and adding 1. For example, a top-level product is level 1, its child
        /// level 2, and a grandchild level 3.
        /// </summary>
        private void WriteProductToCSV(System.IO.StreamWriter sw, qtProduct product)
        {
            int iLvl = 0;
            qtProduct p = product.Parent;
            while (p != null)
            {
                iLvl++;
                p = p.Parent;
            }

            sw.Write(CSVValue(product.DatabaseID));
            sw.Write(",");
            sw.Write(CSVValue(iLvl + 1));
            sw.Write(",");
            sw.Write(CSVValue(product.ProductName));
            sw.Write(",");
            sw.Write(CSVValue(product.PartNumber));
            sw.Write(",");
            // The BasePrice column is filled from PriceToEdit.CostPrice, not from BasePrice.
            sw.Write(CSVValue(product.PriceToEdit.CostPrice));
            sw.Write(",");
            sw.Write(CSVValue(product.PriceToEdit.OnceOff));
            sw.Write(",");
            sw.Write(CSVValue(product.PriceToEdit.Monthly));
            sw.Write(",");
            sw.Write(CSVValue(product.Description));
            sw.Write(",");
            sw.Write(CSVValue(product.Type));
            sw.Write(",");
            sw.Write(CSVValue(product.Selected));
            sw.Write(",");
            sw.Write(CSVValue(product.Mandatory));
            sw.Write(",");
            sw.Write(CSVValue(product.Quantity));
            sw.Write(",");
            sw.Write(CSVValue(product.NoModifyUnits));
            sw.Write(",");
            sw.Write(CSVValue(product.Category));
            sw.Write(",");
            sw.Write(CSVValue(product.ShowOnQuote));
            sw.WriteLine();
            sw.Flush();
            // Children are written straight after their parent, so each subtree forms a contiguous
            // block of lines.
            foreach (qtProduct child in product.Children)
            {
                WriteProductToCSV(sw, child);
            }
        }

        /// <summary>
        /// Quotes every value and doubles any quote inside it, so commas and quotes cannot break
        /// the columns. For example, 12" Pipe becomes "12"" Pipe".
        /// </summary>
        private string CSVValue(object s)
        {
            return String.Format("\"{0}\"", s.SafeToString().Replace("\"", "\"\""));
        }
        #endregion

        #region "Package Management"

        #region "Load"
        /// <summary>
        /// Follows the same section order as LoadPackage, but each reader is closed by hand instead
        /// of through using. Payment options read here go into Global.Package.PaymentOptions, not
        /// into the package passed in. It returns package.Count, or leaves the package untouched
        /// when there is no connection.
        /// </summary>
        public int LoadPackage_Old(ref qtPackage package)
        {
            SQLiteDataReader reader;
            SQLiteCommand command = null;

            if (sl_connection != null)
            {
                try
                {
                    package.Clear();

                    //  Set up the fixed product styles
                    package.ProductStyles.Add(new qtProductStyle() { BaseStyle = ProductStyleEnum.Units, Name = "Default", UnitLabel = String.Empty, DefaultStyle = true });

                    //  Load Product Styles
                    command = sl_connection.CreateCommand();
                    // Stored styles are added after the fixed default style, so the default is
                    // always first in the collection.
                    command.CommandText = "select * from ProductStyles";
                    reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        qtProductStyle stylex = new();

                        stylex.idProductStyle = reader["StyleID"].SafeToInt32();
                        stylex.BaseStyle = reader["BaseType"].ToEnum<ProductStyleEnum>();
                        stylex.DefaultStyle = false;
                        stylex.Name = reader["Name"].SafeToString();
                        stylex.UnitLabel = reader["UnitLabel"].SafeToString();
                        stylex.XLabel = reader["XLabel"].SafeToString();
                        stylex.YLabel = reader["YLabel"].SafeToString();
                        stylex.ZLabel = reader["ZLabel"].SafeToString();

                        package.ProductStyles.Add(stylex);
                    }
                    reader.Close();


                    //  Load Templates
                    command = sl_connection.CreateCommand();
                    command.CommandText = "select * from Package";
                    reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        try
                        {
                            qtPackageResource package_resource = new();
                            package_resource.Name = reader["Resource"].ToString();
                            package_resource.Type = reader["Type"].ToEnum<qtPackageResource.PackageResouceType>();
                            package_resource.Text = reader["Text"].ToString();
                            if (!reader.IsDBNull(reader.GetOrdinal("Image")))
                            {
                                byte[] raw = (byte[])reader["Image"];
                                if (package_resource.Type == qtPackageResource.PackageResouceType.File || package_resource.Type == qtPackageResource.PackageResouceType.Font)
                                {
                                    try
                                    {
                                        string sPath = String.Empty;
                                        var g = Guid.NewGuid().ToString();
                                        var rx = g + package_resource.Text;
                                        // Keeps only the last 64 characters of the GUID plus the
                                        // resource text, so the end of the name, including any
                                        // extension, survives the cut.
                                        if (rx.Length > 64)
                                            rx = rx.Substring(rx.Length - 64);
                                        if (package_resource.Type == qtPackageResource.PackageResouceType.File)
                                            sPath = System.IO.Path.GetTempPath() + rx;
                                        else if (package_resource.Type == qtPackageResource.PackageResouceType.Font)
                                            sPath = System.IO.Path.Combine(Global.TemplateFolder, package_resource.Name + ".ttf");
                                        //  We stagger our writes, since the fonts might not be loaded properly when we run this function on load
                                        System.IO.FileStream fs = new System.IO.FileStream(sPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                                        fs.Write(raw, 0, raw.Length);
                                        fs.Flush();
                                        fs.Close();

                                        package_resource.FilePath = sPath;
                                    }
                                    catch (Exception)
                                    {
                                        // Writing the file failed, so this resource is not added
                                        // to the package.
                                        package_resource = null;
                                    }
                                }
                                else
                                {
                                    package_resource.Image = HelperFunctions.ImageFromBytes(raw);
                                }
                            }
                            if (package_resource != null) package.AddResource(package_resource);
                            // Template text is written to the template folder on every load,
                            // overwriting any earlier copy.
                            if (package_resource.Type == qtPackageResource.PackageResouceType.QuoteTemplate)
                            {
                                string sFile = System.IO.Path.Combine(Global.TemplateFolder, package_resource.Name + ".xslt");
                                package_resource.FilePath = sFile;
                                System.IO.FileStream fsStream = new System.IO.FileStream(package_resource.FilePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                                System.IO.StreamWriter writer = new System.IO.StreamWriter(fsStream);
                                writer.Write(package_resource.Text);
                                writer.Flush();
                                writer.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionViewManager.AddException(ex);
                        }
                    }
                    reader.Close();

                    //  Load Payment Options
                    command = sl_connection.CreateCommand();
                    command.CommandText = "select * from PaymentOptions";
                    reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        try
                        {
                            PaymentOption option = new PaymentOption();
                            option.Name = reader["Name"].ToString();
                            option.Periods = reader["Periods"].SafeToInt32();
                            option.UseExcel = reader["UseExcel"].SafeToBool();
                            option.Frequency = reader["Frequency"].ToEnum<PaymentPeriod>(PaymentPeriod.Month);
                            option.InstallmentFactor = reader["InstallmentFactor"].SafeToDouble();
                            option.InterestRate = reader["InterestRatePercent"].SafeToDouble();
                            option.TotalPaymentFactor = reader["TotalPaymentFactor"].SafeToDouble();
                            option.BalloonPercent = reader["BalloonPercent"].SafeToDouble();
                            option.DepositPercent = reader["DepositPercent"].SafeToDouble();
                            option.ExcelInputSheet = reader["ExcelInputSheet"].SafeToString();
                            option.ExcelInputSales = reader["ExcelInputSales"].SafeToString();
                            option.ExcelInputSalesWithTax = reader["ExcelInputSalesTax"].SafeToString();
                            option.ExcelInputGP = reader["ExcelInputGP"].SafeToString();
                            option.ExcelInputBase = reader["ExcelInputBase"].SafeToString();
                            option.TotalPaymentExcel.Sheet = reader["TotalPaymentExcelSheet"].SafeToString();
                            option.TotalPaymentExcel.ExcelOut = reader["TotalPaymentExcelCell"].SafeToString();
                            option.InstallmentExcel.Sheet = reader["InstallmentExcelSheet"].SafeToString();
                            option.InstallmentExcel.ExcelOut = reader["InstallmentExcelCell"].SafeToString();
                            option.DepositExcel.Sheet = reader["DepositExcelSheet"].SafeToString();
                            option.DepositExcel.ExcelOut = reader["DepositExcelCell"].SafeToString();
                            option.BalloonExcel.Sheet = reader["BalloonExcelSheet"].SafeToString();
                            option.BalloonExcel.ExcelOut = reader["BalloonExcelCell"].SafeToString();
                            option.InterestRateExcel.Sheet = reader["InterestRateExcelSheet"].SafeToString();
                            option.InterestRateExcel.ExcelOut = reader["InterestRateExcelCell"].SafeToString();
                            option.QuoteDescription = reader["QuoteDescription"].SafeToString();
                            Global.Package.PaymentOptions.Add(option);
                        }
                        catch (Exception ex)
                        {
                            ExceptionViewManager.AddException(ex);
                        }
                    }
                    reader.Close();

                    // The currency rows are appended to the package's own collection, and the
                    // first-base rule below then applies.
                    qtCurrencyCollection currencies = package.Currencies;
                    //  Load Currency
                    command = sl_connection.CreateCommand();
                    command.CommandText = "select * from Currency";
                    reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        qtCurrency currency = new qtCurrency();
                        currency.IsBase = reader["IsBase"].SafeToBool();
                        currency.Code = reader["Code"].SafeToString();
                        currency.Symbol = reader["Symbol"].SafeToString();
                        currency.Rate = reader["Rate"].SafeToDouble();

                        currencies.Add(currency);
                    }

                    //  Here we make sure we only have one base currency
                    qtCurrency baseCurrency = null;
                    // Keeps the first currency flagged as base, makes the first currency the base
                    // when none is flagged, and clears the flag on every other currency.
                    foreach (qtCurrency cx in currencies)
                    {
                        if (cx.IsBase && baseCurrency == null)
                        {
                            baseCurrency = cx;
                            break;
                        }
                    }
                    if (baseCurrency == null && currencies.Count > 0)
                    {
                        currencies[0].IsBase = true;
                        baseCurrency = currencies[0];
                    }
                    foreach (qtCurrency cx in currencies)
                    {
                        if (cx.IsBase && cx != baseCurrency)
                            cx.IsBase = false;
                    }



                    //  Load Areas
                    command = sl_connection.CreateCommand();
                    command.CommandText = "select * from Areas";
                    reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        qtPackageArea area = new();
                        area.AreaName = reader["Name"].SafeToString();
                        area.AreaType = reader["Type"].ToEnum<PackageAreaType>();

                        package.Areas.Add(area);
                    }
                    reader.Close();

                    //  Load Custom Fields
                    command = sl_connection.CreateCommand();
                    // Custom fields are added in Sort order, so the package holds them in the
                    // order they were saved.
                    command.CommandText = "select * from customfields order by Sort";
                    reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        CustomField cf = new();
                        cf.Name = reader["Name"].SafeToString();
                        cf.Default = reader["DefaultValue"].SafeToString();
                        cf.ComboItems = reader["ComboItems"].SafeToString();
                        cf.AppliesTo = reader["AppliesTo"].ToEnum<CustomFieldAppliesToEnum>(CustomFieldAppliesToEnum.Quote);
                        cf.FieldType = reader["Type"].ToEnum<CustomFieldTypeEnum>(CustomFieldTypeEnum.Text);
                        cf.Sort = reader["Sort"].SafeToInt32();
                        package.AddCustomField(cf);
                    }
                    reader.Close();

                    //  Load Mandatory Fields
                    package.MandatoryFields.LoadFromFile(sl_connection);

                    //  Load Visibility Settings
                    package.VisibilitySettings.LoadDefaulSettings();
                    // The defaults are loaded first, so any item without a stored row keeps its
                    // default visibility.
                    SQLiteCommand visibilityCommand = sl_connection.CreateCommand();
                    visibilityCommand.CommandText = "select * from visibilitysettings";
                    reader = visibilityCommand.ExecuteReader();
                    while (reader.Read())
                    {
                        package.VisibilitySettings.SetVisibility(reader["Item"].SafeToString(), reader["Visibility"].SafeToBool(true));
                    }
                    reader.Close();
                }
                catch (Exception ex)
                {
                    ExceptionViewManager.AddException(ex);
                }
            }

            return package.Count;
        }

        /// <summary>
        /// Clears the package, adds the fixed default style, then reads the sections in this order:
        /// product styles, resources, payment options, currencies, areas, custom fields, mandatory
        /// fields and visibility settings. A bad row in resources or payment options is logged and
        /// skipped. Any other error is logged and stops the remaining sections. It returns
        /// package.Count, and leaves the package untouched when there is no connection.
        /// </summary>
        public int LoadPackage(ref qtPackage package)
        {
            if (sl_connection != null)
            {
                try
                {
                    package.Clear();

                    //  Set up the fixed product styles
                    package.ProductStyles.Add(new qtProductStyle() { BaseStyle = ProductStyleEnum.Units, Name = "Default", UnitLabel = String.Empty, DefaultStyle = true });

                    //  Load Product Styles
                    using (var command = sl_connection.CreateCommand())
                    {
                        command.CommandText = "select * from ProductStyles";
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                qtProductStyle stylex = new();

                                // Stored styles keep their database IDs, which LoadProduct's style
                                // lookup relies on.
                                stylex.idProductStyle = reader["StyleID"].SafeToInt32();
                                stylex.BaseStyle = reader["BaseType"].ToEnum<ProductStyleEnum>();
                                stylex.DefaultStyle = false;
                                stylex.Name = reader["Name"].SafeToString();
                                stylex.UnitLabel = reader["UnitLabel"].SafeToString();
                                stylex.XLabel = reader["XLabel"].SafeToString();
                                stylex.YLabel = reader["YLabel"].SafeToString();
                                stylex.ZLabel = reader["ZLabel"].SafeToString();

                                package.ProductStyles.Add(stylex);
                            }
                            reader.Close();
                        }
                    }

                    //  Load Templates
                    using (var command = sl_connection.CreateCommand())
                    {
                        command.CommandText = "select * from Package";
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Errors are caught per row, so one unreadable resource is logged
                                // and the rest still load.
                                try
                                {
                                    qtPackageResource package_resource = new();
                                    package_resource.Name = reader["Resource"].ToString();
                                    package_resource.Type = reader["Type"].ToEnum<qtPackageResource.PackageResouceType>();
                                    package_resource.Text = reader["Text"].ToString();
                                    if (!reader.IsDBNull(reader.GetOrdinal("Image")))
                                    {
                                        byte[] raw = (byte[])reader["Image"];
                                        // File and Font resources that carry a blob are written to
                                        // disk and referenced by FilePath. A blob on any other
                                        // type is decoded into an image.
                                        if (package_resource.Type == qtPackageResource.PackageResouceType.File || package_resource.Type == qtPackageResource.PackageResouceType.Font)
                                        {
                                            try
                                            {
                                                string sPath = String.Empty;
                                                // Each load picks a new GUID, so temporary copies of
                                                // file resources never collide with copies from
                                                // earlier loads.
                                                var g = Guid.NewGuid().ToString();
                                                var rx = g + package_resource.Text;
                                                // For example, the 36-character GUID plus Text
                                                // "report.pdf" gives 46 characters and is kept
                                                // whole, while 40 characters of Text give 76, so the
                                                // first 12 characters of the GUID are dropped.
                                                if (rx.Length > 64)
                                                    rx = rx.Substring(rx.Length - 64);
                                                // File resources go to the temp folder under the
                                                // generated name. Fonts go to the template folder as
                                                // Resource name plus ".ttf", and are overwritten on
                                                // each load because of FileMode.Create.
                                                if (package_resource.Type == qtPackageResource.PackageResouceType.File)
                                                    sPath = System.IO.Path.GetTempPath() + rx;
                                                else if (package_resource.Type == qtPackageResource.PackageResouceType.Font)
                                                    sPath = System.IO.Path.Combine(Global.TemplateFolder, package_resource.Name + ".ttf");
                                                //  We stagger our writes, since the fonts might not be loaded properly when we run this function on load
                                                FileStream fs = new FileStream(sPath, FileMode.Create, FileAccess.ReadWrite);
                                                fs.Write(raw, 0, raw.Length);
                                                fs.Flush();
                                                fs.Close();

                                                package_resource.FilePath = sPath;
                                            }
                                            catch (Exception)
                                            {
                                                // A write failure drops this resource, and it is not
                                                // added to the package.
                                                package_resource = null;
                                            }
                                        }
                                        else
                                        {
                                            package_resource.Image = HelperFunctions.ImageFromBytes(raw);
                                            // Freezing a WPF bitmap makes it read-only, so it can
                                            // be shared across threads after loading.
                                            package_resource.Image.Freeze();
                                        }
                                    }
                                    if (package_resource != null) package.AddResource(package_resource);
                                    // Quote templates are written to the template folder as
                                    // Resource name plus ".xslt", with FilePath pointing at that
                                    // copy. Every load replaces the copy with the stored text.
                                    if (package_resource.Type == qtPackageResource.PackageResouceType.QuoteTemplate)
                                    {
                                        string sFile = System.IO.Path.Combine(Global.TemplateFolder, package_resource.Name + ".xslt");
                                        package_resource.FilePath = sFile;
                                        FileStream fsStream = new FileStream(package_resource.FilePath, FileMode.Create, FileAccess.ReadWrite);
                                        StreamWriter writer = new StreamWriter(fsStream);
                                        writer.Write(package_resource.Text);
                                        writer.Flush();
                                        writer.Close();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ExceptionViewManager.AddException(ex);
                                }
                            }
                            reader.Close();
                        }
                    }

                    //  Load Payment Options
                    using (var command = sl_connection.CreateCommand())
                    {
                        command.CommandText = "select * from PaymentOptions";
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                try
                                {
                                    // Errors are caught per row, so a payment option that cannot
                                    // be read is logged and skipped.
                                    PaymentOption option = new PaymentOption();
                                    option.Name = reader["Name"].ToString();
                                    option.Periods = reader["Periods"].SafeToInt32();
                                    option.UseExcel = reader["UseExcel"].SafeToBool();
                                    // If the Frequency text cannot be read, PaymentPeriod.Month is
                                    // passed as the fallback.
                                    option.Frequency = reader["Frequency"].ToEnum<PaymentPeriod>(PaymentPeriod.Month);
                                    option.InstallmentFactor = reader["InstallmentFactor"].SafeToDouble();
                                    option.InterestRate = reader["InterestRatePercent"].SafeToDouble();
                                    option.TotalPaymentFactor = reader["TotalPaymentFactor"].SafeToDouble();
                                    option.BalloonPercent = reader["BalloonPercent"].SafeToDouble();
                                    option.DepositPercent = reader["DepositPercent"].SafeToDouble();
                                    option.ExcelInputSheet = reader["ExcelInputSheet"].SafeToString();
                                    option.ExcelInputSales = reader["ExcelInputSales"].SafeToString();
                                    option.ExcelInputSalesWithTax = reader["ExcelInputSalesTax"].SafeToString();
                                    option.ExcelInputGP = reader["ExcelInputGP"].SafeToString();
                                    option.ExcelInputBase = reader["ExcelInputBase"].SafeToString();
                                    option.TotalPaymentExcel.Sheet = reader["TotalPaymentExcelSheet"].SafeToString();
                                    option.TotalPaymentExcel.ExcelOut = reader["TotalPaymentExcelCell"].SafeToString();
                                    option.InstallmentExcel.Sheet = reader["InstallmentExcelSheet"].SafeToString();
                                    option.InstallmentExcel.ExcelOut = reader["InstallmentExcelCell"].SafeToString();
                                    option.DepositExcel.Sheet = reader["DepositExcelSheet"].SafeToString();
                                    option.DepositExcel.ExcelOut = reader["DepositExcelCell"].SafeToString();
                                    option.BalloonExcel.Sheet = reader["BalloonExcelSheet"].SafeToString();
                                    option.BalloonExcel.ExcelOut = reader["BalloonExcelCell"].SafeToString();
                                    option.InterestRateExcel.Sheet = reader["InterestRateExcelSheet"].SafeToString();
                                    option.InterestRateExcel.ExcelOut = reader["InterestRateExcelCell"].SafeToString();
                                    option.QuoteDescription = reader["QuoteDescription"].SafeToString();
                                    package.PaymentOptions.Add(option);
                                }
                                catch (Exception ex)
                                {
                                    ExceptionViewManager.AddException(ex);
                                }
                            }
                            reader.Close();
                        }
                    }

                    // The currency rows are appended to the package's own collection, which
                    // package.Clear above is expected to have emptied.
                    qtCurrencyCollection currencies = package.Currencies;
                    //  Load Currency
                    using (var command = sl_connection.CreateCommand())
                    {
                        command.CommandText = "select * from Currency";
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                qtCurrency currency = new qtCurrency();
                                currency.IsBase = reader["IsBase"].SafeToBool();
                                currency.Code = reader["Code"].SafeToString();
                                currency.Symbol = reader["Symbol"].SafeToString();
                                currency.Rate = reader["Rate"].SafeToDouble();

                                currencies.Add(currency);
                            }
                        }
                    }

                    //  Here we make sure we only have one base currency
                    qtCurrency baseCurrency = null;
                    // Ensures exactly one base currency whenever any exist. For example, rows
                    // USD(base), EUR(base) and GBP leave only USD as base. Rows with no base flag
                    // make the first row the base. An empty table changes nothing.
                    foreach (qtCurrency cx in currencies)
                    {
                        if (cx.IsBase && baseCurrency == null)
                        {
                            baseCurrency = cx;
                            break;
                        }
                    }
                    // Reached only when no row was flagged as base, so the first loaded currency
                    // is promoted.
                    if (baseCurrency == null && currencies.Count > 0)
                    {
                        currencies[0].IsBase = true;
                        baseCurrency = currencies[0];
                    }
                    // Clears every other base flag, so only the currency chosen above keeps one.
                    foreach (qtCurrency cx in currencies)
                    {
                        if (cx.IsBase && cx != baseCurrency)
                            cx.IsBase = false;
                    }

                    //  Load Areas
                    using (var command = sl_connection.CreateCommand())
                    {
                        command.CommandText = "select * from Areas";
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                qtPackageArea area = new();
                                area.AreaName = reader["Name"].SafeToString();
                                area.AreaType = reader["Type"].ToEnum<PackageAreaType>();

                                package.Areas.Add(area);
                            }
                            reader.Close();
                        }
                    }

                    //  Load Custom Fields
                    using (var command = sl_connection.CreateCommand())
                    {
                        // Fields are added in Sort order. The obsolete save renumbers Sort from 1
                        // in collection order, so load and save keep the same sequence.
                        command.CommandText = "select * from customfields order by Sort";
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                CustomField cf = new();
                                cf.Name = reader["Name"].SafeToString();
                                cf.Default = reader["DefaultValue"].SafeToString();
                                cf.ComboItems = reader["ComboItems"].SafeToString();
                                cf.AppliesTo = reader["AppliesTo"].ToEnum<CustomFieldAppliesToEnum>(CustomFieldAppliesToEnum.Quote);
                                cf.FieldType = reader["Type"].ToEnum<CustomFieldTypeEnum>(CustomFieldTypeEnum.Text);
                                cf.Sort = reader["Sort"].SafeToInt32();
                                package.AddCustomField(cf);
                            }
                            reader.Close();
                        }
                    }

                    //  Load Mandatory Fields
                    package.MandatoryFields.LoadFromFile(sl_connection);

                    //  Load Visibility Settings
                    package.VisibilitySettings.LoadDefaulSettings();
                    using (var command = sl_connection.CreateCommand())
                    {
                        command.CommandText = "select * from visibilitysettings";
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                package.VisibilitySettings.SetVisibility(reader["Item"].SafeToString(), reader["Visibility"].SafeToBool(true));
                            }
                            reader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionViewManager.AddException(ex);
                }
            }

            return package.Count;
        }
        #endregion

        #region "Save"

        //  Now replaced with the qtPacksage.Save() method
        [Obsolete("No longer using this version of SavePackage. Call the Package's .Save() method instead.")]
        public bool SavePackage(SQLiteConnection saveConnection, ref qtPackage package)
        {
            // Rewrites every package table inside one transaction: each table is emptied, then
            // filled from the package. Resources, payment options, areas, product styles (except
            // the default style), custom fields, currencies, mandatory fields and visibility
            // settings are covered, and then package.Save runs. Any exception rolls the
            // transaction back, shows its message and returns false; a null connection returns
            // false at once.
            if (saveConnection != null)
            {
                var transaction = saveConnection.BeginTransaction();

                try
                {
                    //  Save Resources
                    SQLiteCommand command = saveConnection.CreateCommand();
                    command.Transaction = transaction;
                    // Deleting all rows first makes the table mirror the package exactly,
                    // including the removal of resources that are no longer there.
                    command.CommandText = "delete from Package";
                    command.ExecuteNonQuery();
                    command.CommandText = "insert into Package (Resource, Text, Image, Type) VALUES (@Resource, @Text, @Image, @Type)";
                    command.Parameters.Add(new SQLiteParameter("Resource"));
                    command.Parameters.Add(new SQLiteParameter("Text"));
                    command.Parameters.Add(new SQLiteParameter("Image"));
                    command.Parameters.Add(new SQLiteParameter("Type"));
                    for (int j = 0; j < package.Count; j++)
                    {
                        qtPackageResource templ = package.GetAt(j);
                        if (templ != null)
                        {
                            command.Parameters["Resource"].Value = templ.Name;
                            command.Parameters["Text"].Value = templ.Text;
                            command.Parameters["Image"].Value = templ.RawImageData;
                            command.Parameters["Type"].Value = templ.Type.ToString();
                            command.ExecuteNonQuery();
                        }
                    }

                    //  Save Payment Options

                    command = saveConnection.CreateCommand();
                    command.Transaction = transaction;
                    command.CommandText = "delete from PaymentOptions";
                    command.ExecuteNonQuery();
                    // The parameter names define the insert. The loops below strip the "@" for the
                    // column list and keep it for the values list. For example, just @Name and
                    // @Periods would give "insert into PaymentOptions (Name, Periods) values
                    // (@Name, @Periods)".
                    command.Parameters.AddWithValue("@Name", null);
                    command.Parameters.AddWithValue("@Periods", null);
                    command.Parameters.AddWithValue("@Frequency", null);
                    command.Parameters.AddWithValue("@InstallmentFactor", null);
                    command.Parameters.AddWithValue("@TotalPaymentFactor", null);
                    command.Parameters.AddWithValue("@DepositPercent", null);
                    command.Parameters.AddWithValue("@BalloonPercent", null);
                    command.Parameters.AddWithValue("@InterestRatePercent", null);
                    command.Parameters.AddWithValue("@ExcelFileID", null);
                    command.Parameters.AddWithValue("@UseExcel", null);
                    command.Parameters.AddWithValue("@ExcelInputSheet", null);
                    command.Parameters.AddWithValue("@ExcelInputSales", null);
                    command.Parameters.AddWithValue("@ExcelInputSalesWithTax", null);
                    command.Parameters.AddWithValue("@ExcelInputBase", null);
                    command.Parameters.AddWithValue("@ExcelInputGP", null);
                    command.Parameters.AddWithValue("@InstallmentExcelSheet", null);
                    command.Parameters.AddWithValue("@InstallmentExcelCell", null);
                    command.Parameters.AddWithValue("@DepositExcelSheet", null);
                    command.Parameters.AddWithValue("@DepositExcelCell", null);
                    command.Parameters.AddWithValue("@TotalPaymentExcelSheet", null);
                    command.Parameters.AddWithValue("@TotalPaymentExcelCell", null);
                    command.Parameters.AddWithValue("@BalloonExcelSheet", null);
                    command.Parameters.AddWithValue("@BalloonExcelCell", null);
                    command.Parameters.AddWithValue("@QuoteDescription", null);
                    StringBuilder sb = new StringBuilder();
                    sb.Append("insert into PaymentOptions (");
                    foreach (SQLiteParameter param in command.Parameters)
                    {
                        sb.Append(param.ParameterName.Substring(1));
                        sb.Append(", ");
                    }
                    // Removes the trailing ", " left by the last parameter in each list.
                    sb.Remove(sb.Length - 2, 2);
                    sb.Append(") values (");
                    foreach (SQLiteParameter param in command.Parameters)
                    {
                        sb.Append(param.ParameterName);
                        sb.Append(", ");
                    }
                    sb.Remove(sb.Length - 2, 2);
                    sb.Append(")");
                    command.CommandText = sb.ToString();
                    foreach (PaymentOption opt in package.PaymentOptions)
                    {
                        command.Parameters["@Name"].Value = opt.Name;
                        command.Parameters["@Periods"].Value = opt.Periods;
                        command.Parameters["@Frequency"].Value = opt.Frequency.ToString();
                        command.Parameters["@InstallmentFactor"].Value = opt.InstallmentFactor;
                        command.Parameters["@TotalPaymentFactor"].Value = opt.TotalPaymentFactor;
                        command.Parameters["@DepositPercent"].Value = opt.DepositPercent;
                        command.Parameters["@BalloonPercent"].Value = opt.BalloonPercent;
                        command.Parameters["@InterestRatePercent"].Value = opt.InterestRate;
                        // ExcelFileID is written as 0 for every option.
                        command.Parameters["@ExcelFileID"].Value = 0;
                        command.Parameters["@UseExcel"].Value = opt.UseExcel;
                        command.Parameters["@ExcelInputSheet"].Value = opt.ExcelInputSheet;
                        command.Parameters["@ExcelInputSales"].Value = opt.ExcelInputSales;
                        command.Parameters["@ExcelInputSalesWithTax"].Value = opt.ExcelInputSalesWithTax;
                        command.Parameters["@ExcelInputBase"].Value = opt.ExcelInputBase;
                        command.Parameters["@ExcelInputGP"].Value = opt.ExcelInputGP;
                        command.Parameters["@InstallmentExcelSheet"].Value = opt.InstallmentExcel.Sheet;
                        command.Parameters["@InstallmentExcelCell"].Value = opt.InstallmentExcel.ExcelOut;
                        command.Parameters["@DepositExcelSheet"].Value = opt.DepositExcel.Sheet;
                        command.Parameters["@DepositExcelCell"].Value = opt.DepositExcel.ExcelOut;
                        command.Parameters["@TotalPaymentExcelSheet"].Value = opt.TotalPaymentExcel.Sheet;
                        command.Parameters["@TotalPaymentExcelCell"].Value = opt.TotalPaymentExcel.ExcelOut;
                        command.Parameters["@BalloonExcelSheet"].Value = opt.BalloonExcel.Sheet;
                        command.Parameters["@BalloonExcelCell"].Value = opt.BalloonExcel.ExcelOut;
                        command.Parameters["@QuoteDescription"].Value = opt.QuoteDescription;
                        command.ExecuteNonQuery();
                    }

                    //  Save Areas
                    command = saveConnection.CreateCommand();
                    command.Transaction = transaction;
                    command.CommandText = "delete from Areas";
                    command.ExecuteNonQuery();
                    command.CommandText = "insert into Areas (Name, Type) values (@Name, @Type)";
                    command.Parameters.Add(new SQLiteParameter("@Name"));
                    command.Parameters.Add(new SQLiteParameter("@Type"));
                    foreach (qtPackageArea area in package.Areas)
                    {
                        command.Parameters["@Name"].Value = area.AreaName;
                        command.Parameters["@Type"].Value = area.AreaType.ToString();
                        command.ExecuteNonQuery();
                    }

                    command = saveConnection.CreateCommand();
                    command.CommandText = "delete from ProductStyles";
                    command.ExecuteNonQuery();
                    foreach (var pstyle in package.ProductStyles)
                    {
                        // The default style is built in code on every load, so only stored styles
                        // are written. Each one keeps its ID, or receives a new one when its ID is
                        // 0.
                        if (!pstyle.DefaultStyle) AddProductStyleToDatabase(pstyle);
                    }

                    //  Save Custom Fields
                    command = saveConnection.CreateCommand();
                    command.Transaction = transaction;
                    command.CommandText = "delete from CustomFields";
                    command.ExecuteNonQuery();
                    SQLiteCommand innerCommand = sl_connection.CreateCommand();
                    innerCommand.Transaction = transaction;
                    innerCommand.CommandText = "insert into CustomFields (Name, Type, DefaultValue, Min, Max, ComboItems, Sort, AppliesTo) VALUES (@Name, @Type, @DefaultValue, @Min, @Max, @ComboItems, @Sort, @AppliesTo)";
                    innerCommand.Parameters.AddWithValue("@Name", null);
                    innerCommand.Parameters.AddWithValue("@Type", null);
                    innerCommand.Parameters.AddWithValue("@DefaultValue", null);
                    innerCommand.Parameters.AddWithValue("@Min", null);
                    innerCommand.Parameters.AddWithValue("@Max", null);
                    innerCommand.Parameters.AddWithValue("@ComboItems", null);
                    innerCommand.Parameters.AddWithValue("@Sort", null);
                    innerCommand.Parameters.AddWithValue("@AppliesTo", null);
                    // Sort is renumbered from 1 in collection order and written back into each
                    // field. For example, three fields get 1, 2 and 3 whatever values they held
                    // before.
                    int i = 0;
                    foreach (CustomField cf in package.CustomFields)
                    {
                        i++;
                        cf.Sort = i;
                        innerCommand.Parameters["@Name"].Value = cf.Name;
                        innerCommand.Parameters["@Type"].Value = cf.FieldType;
                        innerCommand.Parameters["@DefaultValue"].Value = cf.Default;
                        innerCommand.Parameters["@Min"].Value = null;
                        innerCommand.Parameters["@Max"].Value = null;
                        innerCommand.Parameters["@ComboItems"].Value = cf.ComboItems;
                        innerCommand.Parameters["@Sort"].Value = cf.Sort;
                        innerCommand.Parameters["@AppliesTo"].Value = cf.AppliesTo;
                        innerCommand.ExecuteNonQuery();
                    }

                    //  Save Currency
                    command = saveConnection.CreateCommand();
                    command.Transaction = transaction;
                    command.CommandText = "delete from Currency";
                    command.ExecuteNonQuery();
                    SQLiteCommand currencyCommand = sl_connection.CreateCommand();
                    currencyCommand.Transaction = transaction;
                    currencyCommand.CommandText = "insert into Currency (Code, Symbol, Rate, IsBase) values (@Code, @Symbol, @Rate, @IsBase)";
                    currencyCommand.Parameters.AddWithValue("@Code", null);
                    currencyCommand.Parameters.AddWithValue("@Symbol", null);
                    currencyCommand.Parameters.AddWithValue("@Rate", null);
                    currencyCommand.Parameters.AddWithValue("@IsBase", null);
                    foreach (qtCurrency currency in package.Currencies)
                    {
                        currencyCommand.Parameters["@Code"].Value = currency.Code;
                        currencyCommand.Parameters["@Symbol"].Value = currency.Symbol;
                        currencyCommand.Parameters["@Rate"].Value = currency.Rate;
                        currencyCommand.Parameters["@IsBase"].Value = currency.IsBase;
                        currencyCommand.ExecuteNonQuery();
                    }

                    //  Save Mandatory Fields
                    package.MandatoryFields.SaveToFile(sl_connection, transaction);

                    //  Save Visibility Settings
                    SQLiteCommand saveVisibilityCommand = saveConnection.CreateCommand();
                    saveVisibilityCommand.CommandText = "delete from VisibilitySettings";
                    saveVisibilityCommand.ExecuteNonQuery();
                    saveVisibilityCommand.CommandText = "insert into VisibilitySettings(Item, Visibility) values (@item, @visibility)";
                    saveVisibilityCommand.Parameters.AddWithValue("@item", null);
                    saveVisibilityCommand.Parameters.AddWithValue("@visibility", null);
                    foreach (qtPackageVisibilitySetting setting in package.VisibilitySettings)
                    {
                        saveVisibilityCommand.Parameters["@item"].Value = setting.Item;
                        saveVisibilityCommand.Parameters["@visibility"].Value = setting.Visibility;
                        saveVisibilityCommand.ExecuteNonQuery();
                    }

                    package.Save(null, true, true);

                    // The transaction is committed only after every section and package.Save have
                    // finished without an error.
                    transaction.Commit();

                    return true;
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    MessageBox.Show(ex.Message);
                    return false;
                }
            }
            else return false;
        }

        /// <summary>
        /// Passing true to Obsolete makes any call to this overload a compile-time error instead of
        /// a warning.
        /// </summary>
        [Obsolete("No longer using this version of SavePackage. Call the Package's .Save() method instead.", true)]
        public bool SavePackage(ref qtPackage package)
        {
            return SavePackage(sl_connection, ref package);
        }
        #endregion
        #endregion

        /// <summary>
        /// Returns the ID of the first product row with this exact name. The result is 0 when there
        /// is no match, no connection or an error. With duplicate names, SQLite decides which
        /// matching row comes first.
        /// </summary>
        internal int GetCurrentProductID(string sProductName)
        {
            try
            {
                if (sl_connection != null)
                {
                    // The name is passed as a parameter, so any text in it is matched literally.
                    SQLiteCommand command = new SQLiteCommand("select ProductID from Products where Name = @Name", sl_connection);
                    command.Parameters.AddWithValue("@Name", sProductName);
                    SQLiteDataReader reader = command.ExecuteReader();
                    if (reader.HasRows)
                    {
                        if (reader.Read())
                        {
                            return reader[0].SafeToInt32();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Looks up a product by exact name and returns its main image decoded into a bitmap. The
        /// result is null when there is no match, the image is NULL, there is no connection or an
        /// error occurs.
        /// </summary>
        public BitmapImage LoadProductImage(string sProductName)
        {
            try
            {
                if (sl_connection != null)
                {
                    SQLiteCommand command = new SQLiteCommand("select Image from Products where Name = @Name", sl_connection);
                    command.Parameters.AddWithValue("@Name", sProductName);
                    SQLiteDataReader reader = command.ExecuteReader();
                    if (reader.HasRows)
                    {
                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                            {
                                byte[] raw = (byte[])reader[0];
                                return HelperFunctions.ImageFromBytes(raw);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }


        #region "Create Sample Data for Pacakge"
        /// <summary>
        /// Fills Global.Package with starter settings, two quote templates taken from embedded
        /// resources, two payment options and four areas. It saves the package through SavePackage,
        /// then builds two sample products with child options and images and saves each with its
        /// subtree in its own transaction. Any embedded resource that cannot be read is skipped
        /// without a message.
        /// </summary>
        private void CreateSampleData(SQLiteConnection saveconnection)
        {
             // These system resources give the new package its starting title, background options,
             // terms, company placeholders and default tax percentage.
             Global.Package.SetResourceText("Title", qtPackageResource.PackageResouceType.System, "Sales Wizard");
             Global.Package.SetResourceText("AppName", qtPackageResource.PackageResouceType.System, "Sales Wizard");
             Global.Package.SetResourceText("BackgroundOpacity", qtPackageResource.PackageResouceType.System, "0.5");
             Global.Package.SetResourceText("StretchBackground", qtPackageResource.PackageResouceType.System, "1");
             Global.Package.SetResourceText("TermsAndConditions", qtPackageResource.PackageResouceType.System, Quoter.Properties.Resources.ResourceManager.GetString("StandardTermsandConditions"));
             Global.Package.SetResourceText("CompanyName", qtPackageResource.PackageResouceType.System, "Your Company Name");
             Global.Package.SetResourceText("CompanyAddress", qtPackageResource.PackageResouceType.System, "Your Company Address\r\nGoes here...");
             Global.Package.SetResourceText("DefaultTaxPercent", qtPackageResource.PackageResouceType.System, "15");
                

                string sDefTempName = Quoter.Properties.Resources.ResourceManager.GetString("Template1Name");
                //  Load Template From Resource
                try
                {
                    // GetManifestResourceStream returns null for a missing resource name. The
                    // StreamReader constructor then throws, and the catch skips this template.
                    System.IO.Stream s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Quoter.xslt.Default Template - Professional Version.xslt");
                    System.IO.StreamReader sr = new System.IO.StreamReader(s);
                    string sText = sr.ReadToEnd();
                    qtPackageResource templatex = new qtPackageResource(qtPackageResource.PackageResouceType.QuoteTemplate, sDefTempName);
                    // The template is written to the template folder as well as kept in the
                    // package text, the same way LoadPackage writes quote templates.
                    templatex.FilePath = System.IO.Path.Combine(Global.TemplateFolder, templatex.Name + ".xslt");
                    templatex.Text = sText;
                    System.IO.FileStream fsStream = new System.IO.FileStream(templatex.FilePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                    System.IO.StreamWriter writer = new System.IO.StreamWriter(fsStream);
                    writer.Write(sText);
                    writer.Flush();
                    writer.Close();
                    Global.Package.AddResource(templatex);
                }
                catch (Exception)
                {
                }

                //  Load Template From Resource
                string sDefTemp2Name = Quoter.Properties.Resources.ResourceManager.GetString("Template2Name");
                try
                {
                    System.IO.Stream s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Quoter.xslt.Default Template - Email Version.xslt");
                    System.IO.StreamReader sr = new System.IO.StreamReader(s);
                    string sText = sr.ReadToEnd();
                    qtPackageResource templatex = new qtPackageResource(qtPackageResource.PackageResouceType.QuoteTemplate, sDefTemp2Name);
                    templatex.FilePath = System.IO.Path.Combine(Global.TemplateFolder, templatex.Name + ".xslt");
                    templatex.Text = sText;
                    System.IO.FileStream fsStream = new System.IO.FileStream(templatex.FilePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                    System.IO.StreamWriter writer = new System.IO.StreamWriter(fsStream);
                    writer.Write(sText);
                    writer.Flush();
                    writer.Close();
                    Global.Package.AddResource(templatex);
                }
                catch (Exception)
                {
                }

                //  Add 2 Default Payment Options - 12 Month and Cash
                PaymentOption option = new PaymentOption("12 Months");
                // A monthly option over 12 periods, with fixed installment and total-payment
                // factors and an interest rate of 12.5.
                option.Frequency = PaymentPeriod.Month;
                option.InstallmentFactor = 0.0825;
                option.TotalPaymentFactor = 1.125;
                option.InterestRate = 12.5;
                option.Periods = 12;
                Global.Package.PaymentOptions.Add(option);

                PaymentOption cashOption = new PaymentOption("Cash");
                // A single period with both factors at 1.0.
                cashOption.Periods = 1;
                cashOption.Frequency = PaymentPeriod.Month;
                cashOption.InstallmentFactor = 1.0;
                cashOption.TotalPaymentFactor = 1.0;
                Global.Package.PaymentOptions.Add(cashOption);

                // One sample entry is added for each of the four area types.
                Global.Package.Areas.Add(new qtPackageArea("Area1", PackageAreaType.Area));
                Global.Package.Areas.Add(new qtPackageArea("Region1", PackageAreaType.Region));
                Global.Package.Areas.Add(new qtPackageArea("Country1", PackageAreaType.Country));
                Global.Package.Areas.Add(new qtPackageArea("Sector1", PackageAreaType.Sector));

                // The package settings are saved before the products. Products go through
                // AddProductToDatabase, which writes only to the product tables.
                SavePackage(saveconnection, ref Global.Package);

                //  Load Two Products
                qtProduct product1 = new qtProduct("Sample Vehicle", "4 door sedan", 330000);
                product1.Category = "Vehicles";
                product1.Quantity = 1;
                // Check options can be ticked independently, while the three radio children form
                // the engine choice, with the first one preselected at no extra price.
                product1.AddChild(new qtProductCheck("MP3 Player", "", 3500) { Quantity = 1 });
                product1.AddChild(new qtProductCheck("Chrome Finish", "", 5590) { Quantity = 1 });
                product1.AddChild(new qtProductRadio("1.8T", "", 0) { Quantity = 1, Selected = true });
                product1.AddChild(new qtProductRadio("2.0T", "", 14500) { Quantity = 1 });
                product1.AddChild(new qtProductRadio("2.5T", "", 33000) { Quantity = 1 });

                try
                {
                    System.IO.Stream s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Quoter.img.sample_audiA4.jpg");
                    System.IO.BinaryReader r = new System.IO.BinaryReader(s);
                    // The length is cast to int because ReadBytes takes an int count.
                    product1.ProductImage.Value = HelperFunctions.ImageFromBytes(r.ReadBytes((int)s.Length));
                    s.Close();
                }
                catch (Exception)
                { }
                // The new product still has ID 0, so the transactional save skips the delete and
                // inserts the product and its five children together.
                AddProductToDatabase(product1, saveconnection);

                qtProduct product2 = new qtProduct("Sample Printer", "Standard low-use family printer", 4595);
                product2.Category = "Printers";
                product2.Quantity = 1;
                product2.AddChild(new qtProductCheck("Extra Toner Cartridge", "", 490) { Quantity = 1, Selected = true });
                product2.AddChild(new qtProductCheck("Extended Warranty", "", 390) { Quantity = 1 });
                try
                {
                    System.IO.Stream s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Quoter.img.sample_printer.jpg");
                    System.IO.BinaryReader r = new System.IO.BinaryReader(s);
                    product2.ProductImage.Value = HelperFunctions.ImageFromBytes(r.ReadBytes((int)s.Length));
                    r.Close();
                }
                catch (Exception)
                { }
                // Saved in its own transaction, separate from the first product, so a failure here
                // does not undo the first sample.
                AddProductToDatabase(product2, saveconnection);
        }
        #endregion

        #region "Transaction Functions"
        /// <summary>
        /// Returns the transaction as a plain object. Callers must pass that same object back to
        /// AbortTransaction or CommitTransaction, which cast it to SQLiteTransaction; anything else
        /// throws InvalidCastException.
        /// </summary>
        internal object StartTransaction()
        {
            return sl_connection.BeginTransaction();
        }

        /// <summary>
        /// Rolls back every command run on the connection since StartTransaction.
        /// </summary>
        internal void AbortTransaction(object oTransObject)
        {
            ((SQLiteTransaction)oTransObject).Rollback();
        }

        /// <summary>
        /// Makes every command run on the connection since StartTransaction permanent.
        /// </summary>
        internal void CommitTransaction(object oTransObject)
        {
            ((SQLiteTransaction)oTransObject).Commit();
        }
        #endregion

    }
}
