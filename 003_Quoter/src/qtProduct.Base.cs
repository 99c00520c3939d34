/*
 * Holds one product of a package or quote option as a tree. Each product owns its accessory
 * children, custom properties, attached images, custom fields and calculation messages, and most
 * setters go through the private Set so changes are reported or deferred in one place. Prices flow
 * from a price list entry into the price fields (CurrentPriceListChanged, EnsurePriceListPrice,
 * RecursiveCopyPrice), and NewCalcPrice then derives unit sales prices and rolled-up totals
 * bottom-up, children first. The Children collection's change events keep every child's Parent
 * pointing here and forward each child's property changes upward. Copies are made by the copy
 * constructor and CopyAsType, the caller then takes over prices, and SetNewProductId turns a copy
 * into a new record.
 */
using SytaBex.Models.CalculationMessages;
using Newtonsoft.Json;
using Quoter.AdvancedCalculation;
using Quoter.AdvancedCalculation.Configurators;
using Quoter.Extensions;
using Quoter.Integration.Pastel;
using Quoter.Integration.ServerSync;
using Quoter.LiveQuoteCalc;
using Quoter.QuoteView.CalcMessagesView;
using Quoter.UtilityClasses;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml.Serialization;

namespace Quoter
{
    /// <summary>
    /// A product of the package, and a line of a quote option (a copy of the package product).
    /// Children are its accessories (check, radio, combo, label and custom products), priced and
    /// selected under it. Serialized as "Product" in the quote XML (Children/Product nest the
    /// accessories); the server columns are the DataMembers.
    /// </summary>
    [XmlType("Product")]
    [DataContract]
    [XmlInclude(typeof(qtProductCheck))]
    [XmlInclude(typeof(qtProductRadio))]
    [XmlInclude(typeof(qtProductCombo))]
    [XmlInclude(typeof(qtProductLabel))]
    [XmlInclude(typeof(qtProductCustom))]
    public class qtProduct : NotifyingSyncedRecord<qtProduct>, IDisposable, ICalculationMessageContainer, ITransferIDRecord
    {
        /// <summary>
        /// A new GUID for every instance, copies included, since the initializer runs for each
        /// constructor. ApplySavedTransferIds uses it as the key into the map of saved ids.
        /// </summary>
        public string TransferId { get; set; } = Guid.NewGuid().ToString();

        //-------------------------------------------------------------------------------
        public qtProduct() : base("products")
        {
            // The collection and its change handler are set up before anything else, because
            // AddChild in the copy constructor relies on that handler to set each child's Parent
            // and subscribe to its changes.
            m_Children = new qtProducts();
            m_Children.CollectionChanged += Children_CollectionChanged;
            m_ProductImage = new ProductImageValueResolver(this);
            m_ProductImageThumbnail = new ProductImageValueResolver(this, 64);
            // Each new product gets its own ImageID and UniqueID. The copy constructor then
            // overwrites ImageID with the source's value but keeps the new UniqueID.
            ImageID = Guid.NewGuid().ToString();
            UniqueID = Guid.NewGuid();
            // Assigned through Set, so a constructed product starts as a plain Product. The copy
            // constructor and CopyAsType replace this afterwards.
            Type = ProductType.Product;
        }
        //-------------------------------------------------------------------------------
        public qtProduct(string sName, string sDescription, double dBasePrice) : this()
        {
            // These values are written straight to the fields, so they raise no PropertyChanged.
            // m_Quantity already defaults to 1.
            m_ProductName = sName;
            m_Description = sDescription;
            m_BasePrice = dBasePrice;
            m_Quantity = 1;
        }
        //-------------------------------------------------------------------------------
        /// <summary>
        /// Deep copy: values, custom properties, attached images and every child (each child keeps
        /// its own subtype). The copy gets its own UniqueID, so calculation workbook files are not
        /// shared (see CopyCalculationWorkbookFilesFrom); prices are taken over by the caller
        /// (CurrentPriceListChanged, CopyCurrentPriceValuesFrom or RecursiveCopyPrice).
        /// </summary>
        public qtProduct(qtProduct source) : this()
        {
            // The server id is copied, so the copy still refers to the source's record until
            // SetNewProductId clears it. CloneAsNewType relies on this to let the copy stand in
            // for the original.
            ID = source.ID;
            Type = source.Type;
            m_ProductName = source.m_ProductName;
            m_Description = source.m_Description;
            m_PartNumber = source.m_PartNumber;
            m_ItemCode = source.m_ItemCode;
            m_Category = source.m_Category;
            m_TreeCategory = source.m_TreeCategory;
            m_CustomSortString = source.m_CustomSortString;
            m_Tags = source.m_Tags;
            m_Warehouse = source.m_Warehouse;
            m_FromSubscription = source.m_FromSubscription;
            m_Sort = source.m_Sort;
            m_Quantity = source.m_Quantity;
            m_Selected = source.m_Selected;
            m_Mandatory = source.m_Mandatory;
            m_ShowOnQuote = source.m_ShowOnQuote;
            m_NoModifyUnits = source.m_NoModifyUnits;
            m_EditableDetails = source.m_EditableDetails;
            m_EditablePrices = source.m_EditablePrices;
            m_IsWarehouseItem = source.m_IsWarehouseItem;
            m_IntegrationProductID = source.m_IntegrationProductID;
            m_DatabaseID = source.m_DatabaseID;
            m_ProductStyle = source.m_ProductStyle;
            m_fidProductStyle = source.m_fidProductStyle;
            m_ImageID = source.m_ImageID;
            m_StockLevelMessage = source.m_StockLevelMessage;
            m_StockLevelColour = source.m_StockLevelColour;
            // The stock notification is rebuilt as a new model, so later edits to the copy's
            // notification don't show on the source. A null notification on the source leaves the
            // copy's null.
            if (source.m_StockNotification != null)
            {
                m_StockNotification = new ProductStockNotificationModel
                {
                    Message = source.m_StockNotification.Message,
                    BaseColour = source.m_StockNotification.BaseColour,
                    StockLevel = source.m_StockNotification.StockLevel,
                    DetailedMessage = source.m_StockNotification.DetailedMessage
                };
            }

            // Prices, markups and discounts are copied as values. The price list entries
            // (PriceListPrice, PriceToEdit) are not copied, so the copy has no entry until a
            // caller prices it.
            m_BasePrice = source.m_BasePrice;
            m_Monthly = source.m_Monthly;
            m_OnceOff = source.m_OnceOff;
            m_SourceCost = source.m_SourceCost;
            m_RetailPrice = source.m_RetailPrice;
            m_MonthlyCost = source.m_MonthlyCost;
            m_MonthlyRetail = source.m_MonthlyRetail;
            m_OnceOffCost = source.m_OnceOffCost;
            m_OnceOffRetail = source.m_OnceOffRetail;
            m_PriceDisabled = source.m_PriceDisabled;
            m_DiscountType = source.m_DiscountType;
            m_LineDiscountPercent = source.m_LineDiscountPercent;
            m_LineDiscountValue = source.m_LineDiscountValue;
            m_MarkupType = source.m_MarkupType;
            m_MarkupPercent = source.m_MarkupPercent;
            m_MarkupValue = source.m_MarkupValue;

            // The order matters here. m_CalcCollection is cleared, then CalculationString is read
            // from the source, whose getter serializes its live collection when it has one, so
            // unsaved calculation edits carry over. The setter then recomputes m_IsCalculated from
            // that string, which overrides the value copied just above.
            m_IsCalculated = source.m_IsCalculated;
            m_CalcCollection = null;
            CalculationString = source.CalculationString;
            // Workbook ids and workbook objects are shared by reference, not copied. Giving the
            // copy its own configured workbook file is left to CopyCalculationWorkbookFilesFrom.
            m_CalcWorkbook = source.m_CalcWorkbook;
            m_CalculationWorkbook = source.m_CalculationWorkbook;
            m_fidConfigurationWorkbook = source.m_fidConfigurationWorkbook;
            m_ConfigurationWorkbook = source.m_ConfigurationWorkbook;
            m_ConfigSheet = source.m_ConfigSheet;
            m_ConfigPartColumn = source.m_ConfigPartColumn;
            m_ConfigQuantityColumn = source.m_ConfigQuantityColumn;
            m_ConfigNameColumn = source.m_ConfigNameColumn;
            m_ConfigDescriptionColumn = source.m_ConfigDescriptionColumn;
            m_ConfigPriceColumn = source.m_ConfigPriceColumn;
            m_ConfigMarkupPercentColumn = source.m_ConfigMarkupPercentColumn;
            m_ConfigMarkupValueColumn = source.m_ConfigMarkupValueColumn;
            m_ConfigDiscountPercentColumn = source.m_ConfigDiscountPercentColumn;
            m_ConfigDiscountValueColumn = source.m_ConfigDiscountValueColumn;
            m_ConfigMonthlyColumn = source.m_ConfigMonthlyColumn;
            m_ConfigOnceOffColumn = source.m_ConfigOnceOffColumn;
            m_ConfigRowStart = source.m_ConfigRowStart;
            m_ConfigOnlyUpdate = source.m_ConfigOnlyUpdate;
            m_ConfigUpdatePrices = source.m_ConfigUpdatePrices;

            // Only an image that is already resolved is copied. An unresolved source image is not
            // read here.
            if (source.m_ProductImage != null && source.m_ProductImage.Resolved)
                m_ProductImage.SetValue(source.m_ProductImage.Value);

            // Custom properties and images go through AddCustomProperty and AddAttachedImage, so
            // each one points back at the copy as its Parent and the copy is marked dirty.
            foreach (qtCustomProductProperty cpp in source.CustomProperties)
                AddCustomProperty(new qtCustomProductProperty(cpp));

            foreach (qtProductImage img in source.AttachedImages)
            {
                // Each attached image becomes a new record with the source's key and image id. Its
                // picture is copied only when it is already resolved.
                var copy = new qtProductImage { Key = img.Key, ImageID = img.ImageID };
                if (img.Image != null && img.Image.Resolved) copy.Image.SetValue(img.Image.Value);
                AddAttachedImage(copy);
            }

            foreach (var cf in source.CustomFields)
            {
                // These are new view models carrying the source's text and numeric values.
                // Subscribing to their changes is left to AttachCustomFields.
                CustomFields.Add(new CustomFieldViewModel(cf) { Value = cf.Value, NumericValue = cf.NumericValue });
            }

            // Passing the child's own Type to CopyAsType keeps each accessory's subclass (check,
            // radio, combo, label or custom). Because that copy runs this constructor again, the
            // whole subtree is copied.
            foreach (qtProduct child in source.Children)
            {
                AddChild(CopyAsType(child, child.Type));
            }
        }

        #region Identity
        /// <summary>
        /// Maps the server column idProduct onto the base record's ID. A change is raised only when
        /// the value actually differs.
        /// </summary>
        [DataMember]
        public int idProduct
        {
            get { return ID; }
            set { if (ID != value) { ID = value; OnPropertyChanged(nameof(idProduct)); } }
        }

        /// <summary>
        /// Key of the product in the local products database (dbProducts); 0 until saved there.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public int DatabaseID { get => m_DatabaseID; set => Set(ref m_DatabaseID, value); }

        /// <summary>
        /// The saved quote line (server id), assigned through ApplySavedTransferIds after a save.
        /// </summary>
        public int idQuoteProduct { get => m_idQuoteProduct; set => Set(ref m_idQuoteProduct, value); }

        /// <summary>
        /// The default constructor gives every instance a new value. CloneAsNewType puts the
        /// original's value back, and SetNewProductId replaces it.
        /// </summary>
        [DataMember]
        public Guid? UniqueID { get => m_UniqueID; set => Set(ref m_UniqueID, value); }

        /// <summary>
        /// A live parent's id wins. The stored m_ParentID is used only while the product is
        /// detached, for example after deserializing and before ResetParent runs. Setting it raises
        /// no PropertyChanged.
        /// </summary>
        [DataMember]
        public int ParentID
        {
            get { return m_Parent != null ? m_Parent.idProduct : m_ParentID; }
            set { m_ParentID = value; }
        }

        /// <summary>
        /// Serialized under the name UIType, and written to JSON as the enum member's name rather
        /// than its number.
        /// </summary>
        [DataMember(Name = "UIType")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ProductType Type { get => m_Type; set => Set(ref m_Type, value); }

        /// <summary>
        /// Set when the product belongs to the package product list (not a quote line), so its
        /// price list entries count as package changes.
        /// </summary>
        internal bool m_ProductOfPackage;

        /// <summary>
        /// Looks up this line's TransferId in the map of saved ids; a missing key leaves
        /// idQuoteProduct as it was. Custom fields and every child, at every level, take their ids
        /// from the same map.
        /// </summary>
        public void ApplySavedTransferIds(Dictionary<string, int> savedTransferIds)
        {
            if (savedTransferIds.TryGetValue(TransferId, out var id))
            {
                idQuoteProduct = id;
            }
            foreach (var cf in CustomFields)
                cf.ApplySavedTransferIds(savedTransferIds);
            foreach (var child in Children)
                child.ApplySavedTransferIds(savedTransferIds);
        }

        /// <summary>
        /// Makes this product (and its children) a new record: no server id, a new UniqueID and
        /// transport id, so saving creates it rather than overwriting the source.
        /// </summary>
        internal void SetNewProductId()
        {
            // Works recursively over the whole subtree. Custom properties and attached images are
            // reset to id 0, dirty and not persisted in the same way, so none of the copy's
            // records keeps a server id of the source.
            idProduct = 0;
            UniqueID = Guid.NewGuid();
            TransportID = Guid.NewGuid();
            Persisted = false;
            IsDirty = true;
            foreach (var cpp in CustomProperties) { cpp.ID = 0; cpp.IsDirty = true; cpp.Persisted = false; }
            foreach (var img in AttachedImages) { img.ID = 0; img.IsDirty = true; img.Persisted = false; }
            foreach (var child in Children)
                child.SetNewProductId();
        }
        #endregion

        #region Details
        [DataMember]
        public string ProductName { get => m_ProductName; set => Set(ref m_ProductName, value); }
        [DataMember]
        public string Description { get => m_Description; set => Set(ref m_Description, value); }
        [DataMember]
        public string PartNumber { get => m_PartNumber; set => Set(ref m_PartNumber, value); }
        [DataMember]
        public string ItemCode { get => m_ItemCode; set => Set(ref m_ItemCode, value); }
        [DataMember]
        public string Category { get => m_Category; set => Set(ref m_Category, value); }
        [DataMember]
        public string TreeCategory { get => m_TreeCategory; set => Set(ref m_TreeCategory, value); }
        [DataMember]
        public string CustomSortString { get => m_CustomSortString; set => Set(ref m_CustomSortString, value); }
        [DataMember]
        public string Tags { get => m_Tags; set => Set(ref m_Tags, value); }
        [DataMember]
        public string Warehouse { get => m_Warehouse; set => Set(ref m_Warehouse, value); }
        [DataMember]
        public string FromSubscription { get => m_FromSubscription; set => Set(ref m_FromSubscription, value); }
        [DataMember]
        public int Sort { get => m_Sort; set => Set(ref m_Sort, value); }
        [DataMember]
        public int IntegrationProductID { get => m_IntegrationProductID; set => Set(ref m_IntegrationProductID, value); }
        [DataMember]
        public bool IsWarehouseItem { get => m_IsWarehouseItem; set => Set(ref m_IsWarehouseItem, value); }
        [DataMember]
        public double Quantity { get => m_Quantity; set => Set(ref m_Quantity, value); }
        [DataMember]
        public bool Selected { get => m_Selected; set => Set(ref m_Selected, value); }
        [DataMember]
        public bool Mandatory { get => m_Mandatory; set => Set(ref m_Mandatory, value); }
        [DataMember]
        public bool ShowOnQuote { get => m_ShowOnQuote; set => Set(ref m_ShowOnQuote, value); }
        /// <summary>Fixed unit count: the quantity can't be changed on the quote.</summary>
        [DataMember]
        public bool NoModifyUnits { get => m_NoModifyUnits; set => Set(ref m_NoModifyUnits, value); }
        [DataMember]
        public bool EditableDetails { get => m_EditableDetails; set => Set(ref m_EditableDetails, value); }
        [DataMember]
        public bool EditablePrices { get => m_EditablePrices; set => Set(ref m_EditablePrices, value); }

        public string ImageID { get => m_ImageID; set => Set(ref m_ImageID, value); }

        [JsonIgnore]
        public qtProductStyle ProductStyle
        {
            get => m_ProductStyle;
            set
            {
                // The foreign key is updated before Set raises the change, so a listener reading
                // fidProductStyle already sees the new style's id. A null style gives 0.
                m_fidProductStyle = value?.idProductStyle ?? 0;
                Set(ref m_ProductStyle, value);
            }
        }

        [DataMember]
        [XmlIgnore]
        public int fidProductStyle
        {
            // The style object's id wins over the stored number. The setter looks the id up in the
            // package's styles and, when one is found, sets the object and raises ProductStyle
            // rather than fidProductStyle.
            get => m_ProductStyle?.idProductStyle ?? m_fidProductStyle;
            set
            {
                m_fidProductStyle = value;
                var style = Global.Package?.ProductStyles?.GetStyleByID(value);
                if (style != null) Set(ref m_ProductStyle, style, nameof(ProductStyle));
            }
        }
        #endregion

        #region Stock
        [DataMember]
        public string StockLevelMessage { get => m_StockLevelMessage; set => Set(ref m_StockLevelMessage, value); }
        [DataMember]
        public string StockLevelColour { get => m_StockLevelColour; set => Set(ref m_StockLevelColour, value); }
        [DataMember]
        public ProductStockNotificationModel StockNotification { get => m_StockNotification; set => Set(ref m_StockNotification, value); }

        internal ProductStockNotificationModel AddStockNotification()
        {
            // Replaces any existing notification with an empty one and returns it, so the caller
            // can fill it in.
            StockNotification = new ProductStockNotificationModel();
            return StockNotification;
        }

        [XmlIgnore]
        [JsonIgnore]
        public LineItemDetails LineItemDetails => m_LineItemDetails ??= new LineItemDetails();
        #endregion

        #region Prices
        /// <summary>Unit cost (the price list's cost price).</summary>
        public double BasePrice { get => m_BasePrice; set => Set(ref m_BasePrice, value); }
        public double Monthly { get => m_Monthly; set => Set(ref m_Monthly, value); }
        public double OnceOff { get => m_OnceOff; set => Set(ref m_OnceOff, value); }
        public double SourceCost { get => m_SourceCost; set => Set(ref m_SourceCost, value); }
        public double RetailPrice { get => m_RetailPrice; set => Set(ref m_RetailPrice, value); }
        public double MonthlyCost { get => m_MonthlyCost; set => Set(ref m_MonthlyCost, value); }
        public double MonthlyRetail { get => m_MonthlyRetail; set => Set(ref m_MonthlyRetail, value); }
        public double OnceOffCost { get => m_OnceOffCost; set => Set(ref m_OnceOffCost, value); }
        public double OnceOffRetail { get => m_OnceOffRetail; set => Set(ref m_OnceOffRetail, value); }
        /// <summary>Discontinued in the current price list.</summary>
        public bool PriceDisabled { get => m_PriceDisabled; set => Set(ref m_PriceDisabled, value); }

        public LineDiscountType DiscountType { get => m_DiscountType; set => Set(ref m_DiscountType, value); }
        public double LineDiscountPercent { get => m_LineDiscountPercent; set => Set(ref m_LineDiscountPercent, value); }
        /// <summary>Discount per unit, already taken off SalesPrice.</summary>
        public double LineDiscountValue { get => m_LineDiscountValue; set => Set(ref m_LineDiscountValue, value); }
        /// <summary>None uses the option's markup; Percent and Fixed override it for this line.</summary>
        public LineDiscountType MarkupType { get => m_MarkupType; set => Set(ref m_MarkupType, value); }
        public double? MarkupPercent { get => m_MarkupPercent; set => Set(ref m_MarkupPercent, value); }
        public double? MarkupValue { get => m_MarkupValue; set => Set(ref m_MarkupValue, value); }

        // Calculated by NewCalcPrice and the option; they don't make the record dirty.
        [ChangeTrackingIgnore] public double SalesPrice { get => m_SalesPrice; set => Set(ref m_SalesPrice, value); }
        [ChangeTrackingIgnore] public double NetSalesPrice { get => m_NetSalesPrice; set => Set(ref m_NetSalesPrice, value); }
        [ChangeTrackingIgnore] public double EffectiveSalesPrice { get => m_EffectiveSalesPrice; set => Set(ref m_EffectiveSalesPrice, value); }
        [ChangeTrackingIgnore] public double EffectiveSalesPriceWithChildren { get => m_EffectiveSalesPriceWithChildren; set => Set(ref m_EffectiveSalesPriceWithChildren, value); }
        [ChangeTrackingIgnore] public double BasePriceWithChildren { get => m_BasePriceWithChildren; set => Set(ref m_BasePriceWithChildren, value); }
        [ChangeTrackingIgnore] public double SalesPriceWithChildren { get => m_SalesPriceWithChildren; set => Set(ref m_SalesPriceWithChildren, value); }
        [ChangeTrackingIgnore] public double MonthlyWithChildren { get => m_MonthlyWithChildren; set => Set(ref m_MonthlyWithChildren, value); }
        [ChangeTrackingIgnore] public double OnceOffWithChildren { get => m_OnceOffWithChildren; set => Set(ref m_OnceOffWithChildren, value); }
        [ChangeTrackingIgnore] public double RetailPriceWithChildren { get => m_RetailPriceWithChildren; set => Set(ref m_RetailPriceWithChildren, value); }
        [ChangeTrackingIgnore] public double SourceCostWithChildren { get => m_SourceCostWithChildren; set => Set(ref m_SourceCostWithChildren, value); }
        [ChangeTrackingIgnore] public double MonthlyCostWithChildren { get => m_MonthlyCostWithChildren; set => Set(ref m_MonthlyCostWithChildren, value); }
        [ChangeTrackingIgnore] public double MonthlyRetailWithChildren { get => m_MonthlyRetailWithChildren; set => Set(ref m_MonthlyRetailWithChildren, value); }
        [ChangeTrackingIgnore] public double OnceOffCostWithChildren { get => m_OnceOffCostWithChildren; set => Set(ref m_OnceOffCostWithChildren, value); }
        [ChangeTrackingIgnore] public double OnceOffRetailWithChildren { get => m_OnceOffRetailWithChildren; set => Set(ref m_OnceOffRetailWithChildren, value); }
        [ChangeTrackingIgnore] public double TotalQuantity { get => m_TotalQuantity; set => Set(ref m_TotalQuantity, value); }
        [ChangeTrackingIgnore] public bool IncludeInQuote { get => m_IncludeInQuote; set => Set(ref m_IncludeInQuote, value); }
        [ChangeTrackingIgnore] public bool ControlEnabled { get => m_ControlEnabled; set => Set(ref m_ControlEnabled, value); }

        /// <summary>The price list entry this line is priced from.</summary>
        [XmlIgnore]
        [JsonIgnore]
        public qtPriceListPrice PriceListPrice { get => m_PriceListPrice; set => Set(ref m_PriceListPrice, value); }

        /// <summary>The entry of the price list being edited (package editing).</summary>
        [XmlIgnore]
        [JsonIgnore]
        public qtPriceListPrice PriceToEdit { get => m_PriceToEdit; set => Set(ref m_PriceToEdit, value); }

        // Prices carried in a transfer file (.qtf); when not read from a file they are the
        // current price list entry's values.
        [DataMember] [XmlIgnore] public double? ExportPrice { get => m_ExportPrice ?? PriceListPrice?.CostPrice; set => m_ExportPrice = value; }
        [DataMember] [XmlIgnore] public double? ExportMonthly { get => m_ExportMonthly ?? PriceListPrice?.Monthly; set => m_ExportMonthly = value; }
        [DataMember] [XmlIgnore] public double? ExportOnceOff { get => m_ExportOnceOff ?? PriceListPrice?.OnceOff; set => m_ExportOnceOff = value; }
        [DataMember] [XmlIgnore] public double? ExportRetailPrice { get => m_ExportRetailPrice ?? PriceListPrice?.RetailPrice; set => m_ExportRetailPrice = value; }
        [DataMember] [XmlIgnore] public double? ExportSourceCost { get => m_ExportSourceCost ?? PriceListPrice?.SourceCost; set => m_ExportSourceCost = value; }
        [DataMember] [XmlIgnore] public double? ExportMonthlyCost { get => m_ExportMonthlyCost ?? PriceListPrice?.MonthlyCost; set => m_ExportMonthlyCost = value; }
        [DataMember] [XmlIgnore] public double? ExportMonthlyRetail { get => m_ExportMonthlyRetail ?? PriceListPrice?.MonthlyRetail; set => m_ExportMonthlyRetail = value; }
        [DataMember] [XmlIgnore] public double? ExportOnceOffCost { get => m_ExportOnceOffCost ?? PriceListPrice?.OnceOffCost; set => m_ExportOnceOffCost = value; }
        [DataMember] [XmlIgnore] public double? ExportOnceOffRetail { get => m_ExportOnceOffRetail ?? PriceListPrice?.OnceOffRetail; set => m_ExportOnceOffRetail = value; }

        /// <summary>
        /// Prices this product and its children from the given list. A package product takes (or
        /// creates) its entry in the list; a quote line takes the entry of the package product
        /// (by object, then by id), and keeps its own prices as a once-off entry when the list has
        /// none (custom products).
        /// </summary>
        internal void CurrentPriceListChanged(qtPriceList priceList)
        {
            // A null list leaves this product's prices and entry untouched, but the loop at the
            // end still visits the children, which skip in the same way.
            if (priceList != null)
            {
                qtPriceListPrice price;
                // A package product uses its own entry in the list. A quote line is matched to the
                // package product's entry first by the object itself, then by server id when it
                // has one. An unsaved line (id 0) is matched by object only.
                if (m_ProductOfPackage)
                    price = priceList.PriceForProduct(this, false);
                else
                {
                    price = priceList.PriceForProductByProductObject(this);
                    if (price == null && idProduct != 0)
                        price = priceList.PriceForProductByProductId(idProduct);
                }

                if (price != null)
                {
                    // A quote line gets its own copy, so changing its prices leaves the package's
                    // price list as it is.
                    PriceListPrice = m_ProductOfPackage ? price : price.CloneForNewProduct(this);
                    // Only the nine price values and the disabled flag are taken over. The line's
                    // markups and discounts are left as they are.
                    CopyPricesFrom(price);
                }
                else
                {
                    // With no entry, the line keeps its current prices as a once-off entry. That
                    // call also gives every child a once-off entry, which the loop below replaces
                    // for each child the list does have an entry for.
                    CreateOnceOffPriceListItems();
                }
            }
            foreach (var child in Children)
                child.CurrentPriceListChanged(priceList);
        }

        private void CopyPricesFrom(qtPriceListPrice price)
        {
            BasePrice = price.CostPrice;
            Monthly = price.Monthly;
            OnceOff = price.OnceOff;
            SourceCost = price.SourceCost;
            RetailPrice = price.RetailPrice;
            MonthlyCost = price.MonthlyCost;
            MonthlyRetail = price.MonthlyRetail;
            OnceOffCost = price.OnceOffCost;
            OnceOffRetail = price.OnceOffRetail;
            PriceDisabled = price.Disabled;
        }

        /// <summary>
        /// Gives this product and its children a price entry of their own (in no price list),
        /// holding their current prices, so they keep those prices.
        /// </summary>
        internal void CreateOnceOffPriceListItems()
        {
            // The entry is built from the product's current values and added to no price list, so
            // only this product refers to it.
            PriceListPrice = new qtPriceListPrice
            {
                CostPrice = BasePrice,
                Monthly = Monthly,
                OnceOff = OnceOff,
                SourceCost = SourceCost,
                RetailPrice = RetailPrice,
                MonthlyCost = MonthlyCost,
                MonthlyRetail = MonthlyRetail,
                OnceOffCost = OnceOffCost,
                OnceOffRetail = OnceOffRetail,
                Disabled = PriceDisabled
            };
            foreach (var child in Children)
                child.CreateOnceOffPriceListItems();
        }

        /// <summary>
        /// Takes over the source's current prices, markups and discounts (and its children's, by
        /// position).
        /// </summary>
        internal void CopyCurrentPriceValuesFrom(qtProduct source)
        {
            // Unlike CopyPricesFrom, this also takes over markups and discounts, but not the
            // source's price list entries.
            BasePrice = source.BasePrice;
            Monthly = source.Monthly;
            OnceOff = source.OnceOff;
            SourceCost = source.SourceCost;
            RetailPrice = source.RetailPrice;
            MonthlyCost = source.MonthlyCost;
            MonthlyRetail = source.MonthlyRetail;
            OnceOffCost = source.OnceOffCost;
            OnceOffRetail = source.OnceOffRetail;
            PriceDisabled = source.PriceDisabled;
            DiscountType = source.DiscountType;
            LineDiscountPercent = source.LineDiscountPercent;
            LineDiscountValue = source.LineDiscountValue;
            MarkupType = source.MarkupType;
            MarkupPercent = source.MarkupPercent;
            MarkupValue = source.MarkupValue;
            // Children are matched by index. With 3 children here and 2 in the source, the third
            // child keeps its values and the source's missing child adds nothing; extra source
            // children are ignored.
            for (int i = 0; i < Children.Count && i < source.Children.Count; i++)
                Children[i].CopyCurrentPriceValuesFrom(source.Children[i]);
        }

        /// <summary>
        /// Gives a copied package product (and its children, by position) an entry in the price
        /// list being edited, holding the source's prices.
        /// </summary>
        internal void RecursiveCopyPrice(qtProduct source)
        {
            // The source's entry being edited wins over its current entry, so unsaved price edits
            // made in the package editor carry over to the copy.
            var sourcePrice = source.PriceToEdit ?? source.PriceListPrice;
            var priceList = Global.EditPriceList;
            if (priceList != null)
            {
                // This is the copy's entry in the list being edited. When the source has no entry,
                // the entry keeps the values the list gave it, and the product then takes those
                // values.
                var price = priceList.PriceForProduct(this, true);
                if (sourcePrice != null)
                {
                    price.CostPrice = sourcePrice.CostPrice;
                    price.Monthly = sourcePrice.Monthly;
                    price.OnceOff = sourcePrice.OnceOff;
                    price.SourceCost = sourcePrice.SourceCost;
                    price.RetailPrice = sourcePrice.RetailPrice;
                    price.MonthlyCost = sourcePrice.MonthlyCost;
                    price.MonthlyRetail = sourcePrice.MonthlyRetail;
                    price.OnceOffCost = sourcePrice.OnceOffCost;
                    price.OnceOffRetail = sourcePrice.OnceOffRetail;
                    price.Disabled = sourcePrice.Disabled;
                }
                // Both references point at the same entry, so edits made through PriceToEdit show
                // in PriceListPrice too.
                PriceListPrice = price;
                PriceToEdit = price;
                CopyPricesFrom(price);
            }
            else
            {
                // Outside the price list editor there is no list to write to, so the source's
                // current values, markups and discounts are copied instead.
                CopyCurrentPriceValuesFrom(source);
            }
            for (int i = 0; i < Children.Count && i < source.Children.Count; i++)
                Children[i].RecursiveCopyPrice(source.Children[i]);
        }

        /// <summary>
        /// Makes sure the product has an entry in the price list being edited (or the current
        /// one), as a product newly added or re-typed in the package editor needs.
        /// </summary>
        internal void EnsurePriceListPrice()
        {
            // Only a product with no entry looks one up: in the list being edited first, then in
            // the package's latest or current list. With neither list, the product and its
            // children get once-off entries.
            if (PriceListPrice == null)
            {
                var priceList = Global.EditPriceList ?? Global.Package?.PriceLists?.LatestOrCurrent();
                if (priceList != null)
                    PriceListPrice = priceList.PriceForProduct(this, false);
                else
                    CreateOnceOffPriceListItems();
            }
            // PriceToEdit defaults to the current entry, so the editor always has an entry to
            // change.
            if (PriceToEdit == null)
                PriceToEdit = PriceListPrice;
            foreach (var child in Children)
                child.EnsurePriceListPrice();
        }

        /// <summary>
        /// Prices this line and its children for the option: unit sales price is the base price
        /// marked up (the line's own markup, else the option's), less the line discount; the
        /// "WithChildren" values add the included children (selected ones and labels) and are
        /// multiplied by the quantity at each level.
        /// </summary>
        internal void NewCalcPrice()
        {
            // Children are priced first, so their WithChildren totals are current when they are
            // added below.
            foreach (var child in Children)
                child.NewCalcPrice();

            double markup;
            // With BasePrice 100, Percent with MarkupPercent 25 gives 25, Fixed with MarkupValue
            // 15 gives 15, and None with an option markup of 20 gives 20. A missing percent, value
            // or option counts as 0.
            switch (MarkupType)
            {
                case LineDiscountType.Percent:
                    markup = BasePrice * (MarkupPercent ?? 0) / 100;
                    break;
                case LineDiscountType.Fixed:
                    markup = MarkupValue ?? 0;
                    break;
                default:
                    markup = BasePrice * (Option?.Markup ?? 0) / 100;
                    break;
            }
            double unitSales = BasePrice + markup;

            // Percent recomputes the discount from the marked-up unit price, None clears it, and
            // any other type (Fixed) keeps the LineDiscountValue already set. A unit price of 120
            // with 10 percent gives 12, so SalesPrice is 108.
            switch (DiscountType)
            {
                case LineDiscountType.Percent:
                    LineDiscountValue = unitSales * LineDiscountPercent / 100;
                    break;
                case LineDiscountType.None:
                    LineDiscountValue = 0;
                    break;
            }
            SalesPrice = unitSales - LineDiscountValue;

            // The accumulators start from this line's unit values. Each included child's totals
            // already include that child's own quantity.
            double basePrice = BasePrice, salesPrice = SalesPrice, monthly = Monthly, onceOff = OnceOff;
            double retail = RetailPrice, sourceCost = SourceCost, monthlyCost = MonthlyCost, monthlyRetail = MonthlyRetail;
            double onceOffCost = OnceOffCost, onceOffRetail = OnceOffRetail;
            // Unselected accessories add nothing, while labels always count. Continuing the
            // example, SalesPrice 108 plus a selected child whose SalesPriceWithChildren is 30
            // gives 138.
            foreach (var child in Children.Where(c => c.Selected || c.Type == ProductType.Label))
            {
                basePrice += child.BasePriceWithChildren;
                salesPrice += child.SalesPriceWithChildren;
                monthly += child.MonthlyWithChildren;
                onceOff += child.OnceOffWithChildren;
                retail += child.RetailPriceWithChildren;
                sourceCost += child.SourceCostWithChildren;
                monthlyCost += child.MonthlyCostWithChildren;
                monthlyRetail += child.MonthlyRetailWithChildren;
                onceOffCost += child.OnceOffCostWithChildren;
                onceOffRetail += child.OnceOffRetailWithChildren;
            }
            // This line's quantity is applied last, so quantities compound down the tree: with
            // Quantity 2 the example gives a SalesPriceWithChildren of 276. The values go through
            // Set, so while notifications are suppressed each one is raised once on resume.
            BasePriceWithChildren = basePrice * Quantity;
            SalesPriceWithChildren = salesPrice * Quantity;
            MonthlyWithChildren = monthly * Quantity;
            OnceOffWithChildren = onceOff * Quantity;
            RetailPriceWithChildren = retail * Quantity;
            SourceCostWithChildren = sourceCost * Quantity;
            MonthlyCostWithChildren = monthlyCost * Quantity;
            MonthlyRetailWithChildren = monthlyRetail * Quantity;
            OnceOffCostWithChildren = onceOffCost * Quantity;
            OnceOffRetailWithChildren = onceOffRetail * Quantity;
        }

        /// <summary>Quantity of the given product times the quantities of all its parents.</summary>
        internal double CalcTotalQuantity(qtProduct product)
        {
            // Uses the given product, not this one. A quantity of 2 under a parent of 3, under a
            // top-level line of 1, gives 6.
            double total = product.Quantity;
            for (var p = product.Parent; p != null; p = p.Parent)
                total *= p.Quantity;
            return total;
        }

        /// <summary>
        /// True when this product and every parent are in the quote: a top-level line always is,
        /// an accessory when it is selected (labels count as selected).
        /// </summary>
        internal bool IsSelectedWithParents()
        {
            // A top-level line counts whatever its Selected value. A selected accessory under an
            // unselected check accessory gives false.
            if (Parent == null) return true;
            return (Selected || Type == ProductType.Label) && Parent.IsSelectedWithParents();
        }

        /// <summary>
        /// A mandatory accessory can't be unselected, and an accessory whose parent is not in the
        /// quote can't be changed.
        /// </summary>
        internal bool ShouldControlBeEnabled()
        {
            // Mandatory is checked first, so a mandatory accessory stays disabled even when its
            // parent is in the quote. A top-level line is enabled unless it is mandatory.
            if (Mandatory) return false;
            return Parent == null || Parent.IsSelectedWithParents();
        }

        /// <summary>Selecting a radio accessory unselects the other radios under the same parent.</summary>
        internal void UnselectSiblingRadios()
        {
            // A top-level product has no siblings to clear. Only children typed Radio are touched,
            // and those that are qtProductRadio also have Checked cleared; check and combo
            // siblings keep their selection.
            if (Parent == null) return;
            foreach (var sibling in Parent.Children.Where(c => c != this && c.Type == ProductType.Radio))
            {
                sibling.Selected = false;
                if (sibling is qtProductRadio radio) radio.Checked = false;
            }
        }
        #endregion

        #region Children
        [DataMember]
        public qtProducts Children
        {
            get => m_Children;
            set
            {
                // The handler moves from the old collection to the new one, and a null value
                // becomes an empty collection, so Children is never null. Every incoming child
                // gets this product as its Parent and has its changes forwarded.
                if (m_Children != null) m_Children.CollectionChanged -= Children_CollectionChanged;
                m_Children = value ?? new qtProducts();
                m_Children.CollectionChanged += Children_CollectionChanged;
                foreach (var child in m_Children) AttachChild(child);
                OnPropertyChanged(nameof(Children));
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public qtProduct Parent { get => m_Parent; internal set => m_Parent = value; }

        /// <summary>Number of parents above this product (0 for a top-level product).</summary>
        [XmlIgnore]
        [JsonIgnore]
        public int ParentCount
        {
            get
            {
                // Counts the levels by walking up the chain: an accessory of an accessory of a
                // top-level line gives 2.
                int count = 0;
                for (var p = Parent; p != null; p = p.Parent) count++;
                return count;
            }
        }

        /// <summary>The option this line belongs to (null for package products).</summary>
        [XmlIgnore]
        [JsonIgnore]
        public qtOption Option
        {
            // Only a top-level line needs m_Option, because accessories inherit it through the
            // parent chain. A product with no option anywhere up the chain gives null.
            get => m_Option ?? Parent?.Option;
            set => m_Option = value;
        }

        /// <summary>Every descendant, depth first.</summary>
        [XmlIgnore]
        [JsonIgnore]
        public IEnumerable<qtProduct> FlattenedChildren
        {
            get
            {
                // Lazy and recursive, in pre-order: for A with children B (which holds C) and D,
                // it yields B, C, D. A itself is not included.
                foreach (var child in Children)
                {
                    yield return child;
                    foreach (var grandChild in child.FlattenedChildren)
                        yield return grandChild;
                }
            }
        }

        internal void AddChild(qtProduct child)
        {
            // Parent and the change subscription are set by Children_CollectionChanged, not here.
            Children.Add(child);
            IsDirty = true;
        }

        internal void RemoveChild(qtProduct child)
        {
            Children.Remove(child);
            // The collection handler only unsubscribes, so Parent is cleared here explicitly.
            child.Parent = null;
            IsDirty = true;
        }

        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A move keeps the same items, so there is nothing to attach or detach. For add,
            // remove and replace, the old items lose the forwarding handler and the new items get
            // their Parent and the handler.
            if (e.Action == NotifyCollectionChangedAction.Move) return;
            if (e.OldItems != null)
                foreach (qtProduct child in e.OldItems)
                    child.PropertyChanged -= Child_PropertyChanged;
            if (e.NewItems != null)
                foreach (qtProduct child in e.NewItems)
                    AttachChild(child);
            // Raised on every change other than a move, since adding the first child or removing
            // the last one switches the accessories row.
            RaisePropertyChanged(nameof(AccessoriesRowVisibility));
        }

        private void AttachChild(qtProduct child)
        {
            child.Parent = this;
            // Unsubscribing first means a child attached twice, once by the collection event and
            // again by ResetParent, still raises each change here only once.
            child.PropertyChanged -= Child_PropertyChanged;
            child.PropertyChanged += Child_PropertyChanged;
        }

        // A change below is reported on this product too, so the option that listens to its
        // lines recalculates, and marks it changed, so the package saves it with its accessories.
        private void Child_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The child's property name is raised unchanged on this product. While this product is
            // suppressed, the name is not added to m_SuppressedChanges, so it is not raised again
            // on resume.
            HandlePropertyChanged(this, e);
            if (!m_SuppressPropertyChange)
                RaisePropertyChanged(e.PropertyName);
        }

        /// <summary>Points every child (at every level) back at its parent, e.g. after deserializing.</summary>
        internal void ResetParent()
        {
            // Walks the whole tree so the children at every level point at their parent and are
            // subscribed exactly once, which AttachChild guarantees.
            foreach (var child in Children)
            {
                AttachChild(child);
                child.ResetParent();
            }
        }

        internal bool ContainsEventualChild(qtProduct product)
        {
            // Searches descendants only, so a product is not counted as its own eventual child.
            return FlattenedChildren.Contains(product);
        }

        internal qtProduct FindChildByPart(string partNumber)
        {
            // The first match in pre-order wins, using an exact, case-sensitive string comparison.
            // Returns null when no descendant matches.
            return FlattenedChildren.FirstOrDefault(c => c.PartNumber == partNumber);
        }

        /// <summary>Marks this product and all its parents as changed.</summary>
        internal void SetEventualParentDirty(qtProduct child)
        {
            // Walks up to the top-level line, marking each level dirty and not persisted.
            IsDirty = true;
            Persisted = false;
            Parent?.SetEventualParentDirty(this);
        }

        /// <summary>Puts the replacement in this product's place (under its parent, option or the package list).</summary>
        internal void ReplaceInParentWith(qtProduct replacement)
        {
            if (Parent != null)
            {
                // The index and parent are captured before the swap. Assigning into the slot
                // raises a replace change, whose handler attaches the replacement (setting its
                // Parent) and detaches this product's handler. Only then is this product's Parent
                // cleared.
                int index = Parent.Children.IndexOf(this);
                var parent = Parent;
                parent.Children[index] = replacement;
                Parent = null;
                parent.IsDirty = true;
            }
            else if (m_Option != null && m_Option.Products.Contains(this))
            {
                // A top-level option line has no Parent, so the replacement is given the option
                // explicitly.
                m_Option.Products[m_Option.Products.IndexOf(this)] = replacement;
                replacement.Option = m_Option;
            }
            else if (Global.ProductList != null && Global.ProductList.Contains(this))
            {
                // When none of the three places holds this product, nothing changes.
                Global.ProductList[Global.ProductList.IndexOf(this)] = replacement;
            }
        }

        /// <summary>
        /// A copy of this product (with its children) as the given product type, to stand in its
        /// place: it keeps the product's id and UniqueID.
        /// </summary>
        internal qtProduct CloneAsNewType(ProductType type)
        {
            // The copy constructor gives the clone a new UniqueID, so the original's UniqueID is
            // put back here. The server id is already copied.
            qtProduct clone = CopyAsType(this, type);
            clone.UniqueID = UniqueID;
            return clone;
        }

        private static qtProduct CopyAsType(qtProduct source, ProductType type)
        {
            switch (type)
            {
                case ProductType.Check: return new qtProductCheck(source);
                case ProductType.Radio: return new qtProductRadio(source);
                case ProductType.Combo: return new qtProductCombo(source);
                case ProductType.Label: return new qtProductLabel(source);
                case ProductType.Custom: return new qtProductCustom(source);
                default:
                    // The copy constructor takes over the source's Type, so a plain copy of an
                    // accessory is reset to Product here.
                    var copy = new qtProduct(source);
                    copy.Type = ProductType.Product;
                    return copy;
            }
        }

        /// <summary>Removes the product, its children and their properties and images from the package.</summary>
        internal void DeleteProductAndChildren()
        {
            // Records with id 0 were never saved and are simply dropped. The rest (this product,
            // its properties, its images and every descendant's records) are queued for deletion.
            // Removal from a parent happens only when there is a parent.
            Global.Package.AddRecordsForDeletion(EnumerateRecords().Where(r => r.ID != 0).ToList());
            Parent?.RemoveChild(this);
        }

        /// <summary>Sets each child's Sort to its position.</summary>
        internal void SetChildSort()
        {
            // Children X, Y and Z get Sort 0, 1 and 2, and each child's own children are numbered
            // from 0 again.
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i].Sort != i) Children[i].Sort = i;
                Children[i].SetChildSort();
            }
        }

        /// <summary>Orders the children (at every level) by their Sort value.</summary>
        internal void ReorderChildrenBySortField()
        {
            // OrderBy is stable, so equal Sort values keep their current order. For Sort values
            // A=2, B=0, C=1 in the order A, B, C, the first pass moves B from 1 to 0 and the
            // second moves C from 2 to 1, giving B, C, A. Moves are ignored by the collection
            // handler.
            var sorted = Children.OrderBy(c => c.Sort).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                int from = Children.IndexOf(sorted[i]);
                if (from != i) Children.Move(from, i);
                sorted[i].ReorderChildrenBySortField();
            }
        }

        /// <summary>
        /// Yields in pre-order: this product, its custom properties, its attached images, then each
        /// child's records in turn. DeleteProductAndChildren filters these by id.
        /// </summary>
        internal override IEnumerable<SyncedRecord> EnumerateRecords()
        {
            yield return this;
            foreach (var cpp in CustomProperties)
                yield return cpp;
            foreach (var img in AttachedImages)
                yield return img;
            foreach (var child in Children)
                foreach (var record in child.EnumerateRecords())
                    yield return record;
        }
        #endregion

        #region Accessories view
        [XmlIgnore]
        [JsonIgnore]
        public bool ShowAccessories { get => m_ShowAccessories; set { Set(ref m_ShowAccessories, value); RaisePropertyChanged(nameof(AccessoriesRowVisibility)); } }

        [XmlIgnore]
        [JsonIgnore]
        public Visibility AccessoriesRowVisibility => ShowAccessories && Children.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>A line with many accessories starts with them folded away.</summary>
        internal void HideAccessoriesIfMany()
        {
            // Ten or fewer accessories are shown; eleven or more start folded.
            ShowAccessories = Children.Count <= 10;
        }

        [XmlIgnore]
        [JsonIgnore]
        public Visibility ShowCustomFields { get => m_ShowCustomFields; set => Set(ref m_ShowCustomFields, value); }

        [XmlIgnore]
        [JsonIgnore]
        public bool ShowCalculationNotes { get => m_ShowCalculationNotes; set => Set(ref m_ShowCalculationNotes, value); }
        #endregion

        #region Custom properties, custom fields, current vs proposed
        [DataMember]
        public ObservableCollection<qtCustomProductProperty> CustomProperties { get => m_CustomProperties; set => Set(ref m_CustomProperties, value); }

        internal void AddCustomProperty(qtCustomProductProperty property)
        {
            // Parent is set before the property is added, so handlers on the collection already
            // see its owner.
            property.Parent = this;
            CustomProperties.Add(property);
            IsDirty = true;
        }

        internal void RemoveCustomProperty(qtCustomProductProperty property)
        {
            CustomProperties.Remove(property);
            // Only a saved property (id not 0) is queued for deletion; an unsaved one just leaves
            // the list. RemoveAttachedImage follows the same rule for images.
            if (property.ID != 0) Global.Package.AddRecordForDeletion(property);
            IsDirty = true;
        }

        public ObservableCollection<CustomFieldViewModel> CustomFields { get => m_CustomFields; set => Set(ref m_CustomFields, value); }

        /// <summary>
        /// Same rules as the option's: the package's product custom fields are attached (by name),
        /// saved values are kept.
        /// </summary>
        internal void AttachCustomFields()
        {
            // Handlers are removed before they are added, so repeated calls don't subscribe twice.
            // The section is collapsed when there are no fields, and it is never made visible
            // here.
            CustomFieldViewModel.AttachPackageFields(CustomFields, CustomFieldAppliesToEnum.Product);
            foreach (var cf in CustomFields)
            {
                cf.PropertyChanged -= CustomField_PropertyChanged;
                cf.PropertyChanged += CustomField_PropertyChanged;
            }
            if (CustomFields.Count == 0) ShowCustomFields = Visibility.Collapsed;
        }

        private void CustomField_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property whose name contains Value (such as Value and NumericValue) re-raises
            // CustomFields on the product.
            if (e.PropertyName.Contains("Value"))
                RaisePropertyChanged(nameof(CustomFields));
        }

        public ObservableCollection<qtCurrentVsProposedRow> CurrentVsProposed { get => m_CurrentVsProposed; set => Set(ref m_CurrentVsProposed, value); }

        public int CurrentVsProposedCount { get => m_CurrentVsProposedCount; set => Set(ref m_CurrentVsProposedCount, value); }

        internal void CopyCurrentVsProposedFrom(qtProduct source)
        {
            // The rows are replaced with copies, so later edits don't affect the source, and the
            // count is kept in step. Children are matched by position.
            CurrentVsProposed.Clear();
            foreach (var row in source.CurrentVsProposed)
                CurrentVsProposed.Add(new qtCurrentVsProposedRow(row));
            CurrentVsProposedCount = CurrentVsProposed.Count;
            for (int i = 0; i < Children.Count && i < source.Children.Count; i++)
                Children[i].CopyCurrentVsProposedFrom(source.Children[i]);
        }
        #endregion

        #region Images
        [XmlIgnore]
        [JsonIgnore]
        public ProductImageValueResolver ProductImage { get => m_ProductImage; set => Set(ref m_ProductImage, value); }

        [XmlIgnore]
        [JsonIgnore]
        public ProductImageValueResolver ProductImageThumbnail { get => m_ProductImageThumbnail; set => Set(ref m_ProductImageThumbnail, value); }

        /// <summary>The product picture as bytes (server column Image; the image service reads it).</summary>
        [DataMember(Name = "Image")]
        [XmlIgnore]
        public byte[] ProductImageData
        {
            // The current image is converted to bytes on every read.
            get => HelperFunctions.BytesFromImage(m_ProductImage?.Value);
            set
            {
                // A missing resolver is created first. The thumbnail resolver is reset after the
                // picture changes, and ProductImage is raised, but the thumbnail is not.
                if (m_ProductImage == null) m_ProductImage = new ProductImageValueResolver(this);
                m_ProductImage.SetValue(HelperFunctions.ImageFromBytes(value));
                m_ProductImageThumbnail?.Reset();
                OnPropertyChanged(nameof(ProductImage));
            }
        }

        internal void SetProductImage(System.Windows.Media.Imaging.BitmapImage image)
        {
            if (m_ProductImage == null) m_ProductImage = new ProductImageValueResolver(this);
            m_ProductImage.SetValue(image);
            m_ProductImageThumbnail?.Reset();
            OnPropertyChanged(nameof(ProductImage));
            // Unlike the ProductImageData setter, this also raises the thumbnail change.
            RaisePropertyChanged(nameof(ProductImageThumbnail));
        }

        [DataMember]
        public ObservableCollection<qtProductImage> AttachedImages { get => m_AttachedImages; set => Set(ref m_AttachedImages, value); }

        internal void AddAttachedImage(qtProductImage image)
        {
            image.Parent = this;
            AttachedImages.Add(image);
            IsDirty = true;
        }

        internal void RemoveAttachedImage(qtProductImage image)
        {
            AttachedImages.Remove(image);
            if (image.ID != 0) Global.Package.AddRecordForDeletion(image);
            IsDirty = true;
        }

        /// <summary>
        /// Created on first use and kept afterwards.
        /// </summary>
        internal ProductImageSyncState ImageSyncState => m_imageSyncState ??= new ProductImageSyncState();
        #endregion

        #region Calculation and configuration workbooks
        [DataMember]
        public bool IsCalculated { get => m_IsCalculated; set => Set(ref m_IsCalculated, value); }

        [XmlIgnore]
        [JsonIgnore]
        public CalcCollection CalcCollection
        {
            get
            {
                // Parsed from the stored string on the first read. After that, the collection is
                // the source and CalculationString is produced from it.
                if (m_CalcCollection == null)
                {
                    m_CalcCollection = new CalcCollection();
                    if (!string.IsNullOrEmpty(m_CalculationString))
                        m_CalcCollection.FromString(m_CalculationString);
                }
                return m_CalcCollection;
            }
        }

        /// <summary>The calculation fields as stored (server column CalculationString).</summary>
        [DataMember]
        public string CalculationString
        {
            // Once CalcCollection has been read, the getter serializes the collection, so edits to
            // it are saved without ever setting this property.
            get => m_CalcCollection != null ? m_CalcCollection.ToString() : m_CalculationString;
            set
            {
                // Setting discards the parsed collection, so the next read of CalcCollection
                // parses the new string. Null, whitespace or "[]" leave the product not
                // calculated.
                m_CalculationString = value;
                m_CalcCollection = null;
                // Only fields with a direction are stored, so any stored field makes the product calculated.
                m_IsCalculated = !string.IsNullOrWhiteSpace(value) && value != "[]";
            }
        }

        /// <summary>
        /// The id of the calculation workbook (0 for none). A linked workbook is kept as an object,
        /// so one not saved yet gives its id when the product is saved after it.
        /// </summary>
        [DataMember(Name = "fidCalculationWorkbook")]
        public int CalcWorkbook { get => m_CalculationWorkbook?.ID ?? m_CalcWorkbook; set { m_CalculationWorkbook = null; Set(ref m_CalcWorkbook, value); RaisePropertyChanged(nameof(CalculationWorkbook)); } }

        [XmlIgnore]
        [JsonIgnore]
        public CalculationWorkbook CalculationWorkbook
        {
            // Prefers the linked object; otherwise the stored id is looked up in the package's
            // workbooks. Gives null for 0 or for an id that is not found.
            get => m_CalculationWorkbook ?? (m_CalcWorkbook == 0 ? null : Global.Package?.CalculationWorkbooks?.FirstOrDefault(w => w.ID == m_CalcWorkbook));
            set
            {
                // Compared with the resolved workbook, so setting the workbook the id already
                // points at raises nothing. Otherwise the object and the id change together.
                if (value == CalculationWorkbook) return;
                m_CalculationWorkbook = value;
                m_CalcWorkbook = value?.ID ?? 0;
                OnPropertyChanged(nameof(CalculationWorkbook));
            }
        }

        /// <summary>Same as CalcWorkbook, for the configuration workbook.</summary>
        [DataMember]
        public int fidConfigurationWorkbook { get => m_ConfigurationWorkbook?.ID ?? m_fidConfigurationWorkbook; set { m_ConfigurationWorkbook = null; Set(ref m_fidConfigurationWorkbook, value); RaisePropertyChanged(nameof(ConfigurationWorkbook)); } }

        [XmlIgnore]
        [JsonIgnore]
        public CalculationWorkbook ConfigurationWorkbook
        {
            get => m_ConfigurationWorkbook ?? (m_fidConfigurationWorkbook == 0 ? null : Global.Package?.CalculationWorkbooks?.FirstOrDefault(w => w.ID == m_fidConfigurationWorkbook));
            set
            {
                // Same rule as CalculationWorkbook: no change is raised for the workbook already
                // linked, and the object and id change together.
                if (value == ConfigurationWorkbook) return;
                m_ConfigurationWorkbook = value;
                m_fidConfigurationWorkbook = value?.ID ?? 0;
                OnPropertyChanged(nameof(ConfigurationWorkbook));
            }
        }

        [DataMember] public string ConfigSheet { get => m_ConfigSheet; set => Set(ref m_ConfigSheet, value); }
        [DataMember] public string ConfigPartColumn { get => m_ConfigPartColumn; set => Set(ref m_ConfigPartColumn, value); }
        [DataMember] public string ConfigQuantityColumn { get => m_ConfigQuantityColumn; set => Set(ref m_ConfigQuantityColumn, value); }
        [DataMember] public string ConfigNameColumn { get => m_ConfigNameColumn; set => Set(ref m_ConfigNameColumn, value); }
        [DataMember] public string ConfigDescriptionColumn { get => m_ConfigDescriptionColumn; set => Set(ref m_ConfigDescriptionColumn, value); }
        [DataMember] public string ConfigPriceColumn { get => m_ConfigPriceColumn; set => Set(ref m_ConfigPriceColumn, value); }
        [DataMember] public string ConfigMarkupPercentColumn { get => m_ConfigMarkupPercentColumn; set => Set(ref m_ConfigMarkupPercentColumn, value); }
        [DataMember] public string ConfigMarkupValueColumn { get => m_ConfigMarkupValueColumn; set => Set(ref m_ConfigMarkupValueColumn, value); }
        [DataMember] public string ConfigDiscountPercentColumn { get => m_ConfigDiscountPercentColumn; set => Set(ref m_ConfigDiscountPercentColumn, value); }
        [DataMember] public string ConfigDiscountValueColumn { get => m_ConfigDiscountValueColumn; set => Set(ref m_ConfigDiscountValueColumn, value); }
        [DataMember] public string ConfigMonthlyColumn { get => m_ConfigMonthlyColumn; set => Set(ref m_ConfigMonthlyColumn, value); }
        [DataMember] public string ConfigOnceOffColumn { get => m_ConfigOnceOffColumn; set => Set(ref m_ConfigOnceOffColumn, value); }
        [DataMember] public int ConfigRowStart { get => m_ConfigRowStart; set => Set(ref m_ConfigRowStart, value); }
        /// <summary>Configuring only updates existing accessories, it adds none.</summary>
        [DataMember] public bool ConfigOnlyUpdate { get => m_ConfigOnlyUpdate; set => Set(ref m_ConfigOnlyUpdate, value); }
        [DataMember] public bool ConfigUpdatePrices { get => m_ConfigUpdatePrices; set => Set(ref m_ConfigUpdatePrices, value); }

        /// <summary>File name (in the config workbook folder) of this line's configured workbook.</summary>
        public string ConfigExcelPath { get => m_ConfigExcelPath; set => Set(ref m_ConfigExcelPath, value); }

        [XmlIgnore]
        [JsonIgnore]
        public bool ConfigWorkbookOpenedThisSession { get; set; }

        /// <summary>The line is configured in an external spreadsheet (its own file, or a workbook opened externally).</summary>
        [XmlIgnore]
        [JsonIgnore]
        public bool UsesExternalConfig => !string.IsNullOrEmpty(ConfigExcelPath) || (ConfigurationWorkbook?.OpenExternal ?? false);

        /// <summary>
        /// Gives this copy its own copy of the source's configured workbook file (and its
        /// children's, by position).
        /// </summary>
        internal void CopyCalculationWorkbookFilesFrom(qtProduct source)
        {
            // Only a source that has a configured file copies one; otherwise only the children are
            // visited.
            if (ExternalExcelConfiguration.TempConfigFileExists(source))
            {
                var sourcePath = ExternalExcelConfiguration.GetTempConfigFilePath(source);
                // Cleared before this product's own file path is worked out.
                ConfigExcelPath = null;
                var path = ExternalExcelConfiguration.GetTempConfigFilePath(this);
                // The paths are compared case-insensitively, because copying a file onto itself
                // with File.Copy throws. Overwrite is true, so an existing file at the copy's path
                // is replaced.
                if (!string.Equals(sourcePath, path, StringComparison.OrdinalIgnoreCase))
                    File.Copy(sourcePath, path, true);
                // Only the file name is stored, not the full path.
                ConfigExcelPath = Path.GetFileName(path);
            }
            for (int i = 0; i < Children.Count && i < source.Children.Count; i++)
                Children[i].CopyCalculationWorkbookFilesFrom(source.Children[i]);
        }
        #endregion

        #region Calculation messages
        /// <summary>
        /// Reads the suspension counter through CalculationMessageSuspension. The message
        /// collection's change handler uses it to skip view model refreshes.
        /// </summary>
        private bool m_SuspendCalculationMessageUpdates { get => CalculationMessageSuspension.IsSuspended(ref m_SuspendCalculationMessageUpdateCount); }

        public void SuspendCalculationMessageUpdates(bool suspend)
        {
            // Suspension is counted. The collection's own notifications are suspended only when
            // Suspend returns true, and only if the collection is a BulkObservableCollection.
            if (suspend)
            {
                if (CalculationMessageSuspension.Suspend(ref m_SuspendCalculationMessageUpdateCount))
                    (CalculationMessages as BulkObservableCollection<CalculationMessage>)?.SuspendNotifications();
            }
            else
            {
                // When Resume returns true, notifications resume and the whole collection is
                // reported as changed. The view model is created when first needed and refreshed
                // from the messages once.
                if (CalculationMessageSuspension.Resume(ref m_SuspendCalculationMessageUpdateCount))
                {
                    (CalculationMessages as BulkObservableCollection<CalculationMessage>)?.ResumeNotifications();
                    RaisePropertyChanged(nameof(CalculationMessages));
                    if (_CalcMessagesVM == null)
                    {
                        _CalcMessagesVM = new CalcMessagesViewModel();
                        RaisePropertyChanged(nameof(CalcMessagesVM));
                    }
                    _CalcMessagesVM.OnSourceChanged(CalculationMessages);
                }
            }
        }

        public Collection<CalculationMessage> CalculationMessages
        {
            get
            {
                // Created lazily, with a handler that refreshes the view model on each change
                // unless updates are suspended. A collection assigned through the setter does not
                // get this handler.
                if (m_CalculationMessages == null)
                {
                    var messages = new BulkObservableCollection<CalculationMessage>();
                    messages.CollectionChanged += (a, b) =>
                    {
                        if (!m_SuspendCalculationMessageUpdates)
                            _CalcMessagesVM?.OnSourceChanged(CalculationMessages);
                    };
                    m_CalculationMessages = messages;
                }
                return m_CalculationMessages;
            }
            set { m_CalculationMessages = value; RaisePropertyChanged(); }
        }

        [System.Text.Json.Serialization.JsonIgnore]
        [JsonIgnore]
        [XmlIgnore]
        public CalcMessagesViewModel CalcMessagesVM => _CalcMessagesVM;
        #endregion

        #region Notification
        /// <summary>
        /// While suppressed (during the option's calculation) values still change and mark the
        /// record dirty, but no PropertyChanged is raised; the properties that changed are raised
        /// once when it resumes.
        /// </summary>
        internal void SuppressPropertyChange(bool suppress)
        {
            // The flag is set first, so while the saved names are raised, any new Set notifies at
            // once.
            m_SuppressPropertyChange = suppress;
            if (!suppress)
            {
                // The set is snapshotted and cleared before raising. Because it is a set, a
                // property changed three times while suppressed is raised only once.
                var changed = m_SuppressedChanges.ToList();
                m_SuppressedChanges.Clear();
                foreach (var name in changed)
                    RaisePropertyChanged(name);
            }
        }

        private void Set<T>(ref T member, T newValue, [CallerMemberName] string name = null)
        {
            // Compared with object.Equals, so an unchanged value returns before any notification.
            if (Equals(member, newValue)) return;
            member = newValue;
            // While suppressed, HandlePropertyChanged still runs and the name is queued for
            // SuppressPropertyChange(false); otherwise OnPropertyChanged raises it now.
            // CallerMemberName supplies the calling property's name, so fidProductStyle passes
            // ProductStyle explicitly when it sets that property's field.
            if (m_SuppressPropertyChange)
            {
                HandlePropertyChanged(this, new PropertyChangedEventArgs(name));
                m_SuppressedChanges.Add(name);
            }
            else
                OnPropertyChanged(name);
        }

        public void Dispose()
        {
            // Works recursively through the tree: each child is unsubscribed and disposed, custom
            // field handlers are removed, and the option link is cleared.
            foreach (var child in Children)
            {
                child.PropertyChanged -= Child_PropertyChanged;
                child.Dispose();
            }
            foreach (var cf in CustomFields)
                cf.PropertyChanged -= CustomField_PropertyChanged;
            m_Option = null;
        }

        public override string ToString()
        {
            return ProductName;
        }
        #endregion

        #region Fields
        private int m_DatabaseID;
        private int m_idQuoteProduct;
        private Guid? m_UniqueID;
        private int m_ParentID;
        private ProductType m_Type;
        private string m_ProductName;
        private string m_Description;
        private string m_PartNumber;
        private string m_ItemCode;
        private string m_Category;
        private string m_TreeCategory;
        private string m_CustomSortString;
        private string m_Tags;
        private string m_Warehouse;
        private string m_FromSubscription;
        private int m_Sort;
        private int m_IntegrationProductID;
        private bool m_IsWarehouseItem;
        /// <summary>
        /// New products default to one unit, shown on the quote, with a fixed unit count. The copy
        /// constructor overwrites all three.
        /// </summary>
        private double m_Quantity = 1;
        private bool m_Selected;
        private bool m_Mandatory;
        private bool m_ShowOnQuote = true;
        private bool m_NoModifyUnits = true;
        private bool m_EditableDetails;
        private bool m_EditablePrices;
        private string m_ImageID;
        private qtProductStyle m_ProductStyle;
        private int m_fidProductStyle;
        private string m_StockLevelMessage;
        private string m_StockLevelColour;
        private ProductStockNotificationModel m_StockNotification;
        private LineItemDetails m_LineItemDetails;

        private double m_BasePrice;
        private double m_Monthly;
        private double m_OnceOff;
        private double m_SourceCost;
        private double m_RetailPrice;
        private double m_MonthlyCost;
        private double m_MonthlyRetail;
        private double m_OnceOffCost;
        private double m_OnceOffRetail;
        private bool m_PriceDisabled;
        private LineDiscountType m_DiscountType;
        private double m_LineDiscountPercent;
        private double m_LineDiscountValue;
        private LineDiscountType m_MarkupType;
        private double? m_MarkupPercent;
        private double? m_MarkupValue;
        private double m_SalesPrice;
        private double m_NetSalesPrice;
        private double m_EffectiveSalesPrice;
        private double m_EffectiveSalesPriceWithChildren;
        private double m_BasePriceWithChildren;
        private double m_SalesPriceWithChildren;
        private double m_MonthlyWithChildren;
        private double m_OnceOffWithChildren;
        private double m_RetailPriceWithChildren;
        private double m_SourceCostWithChildren;
        private double m_MonthlyCostWithChildren;
        private double m_MonthlyRetailWithChildren;
        private double m_OnceOffCostWithChildren;
        private double m_OnceOffRetailWithChildren;
        private double m_TotalQuantity;
        private bool m_IncludeInQuote;
        private bool m_ControlEnabled = true;
        /// <summary>
        /// For a package product this is the price list's own entry. For a quote line it is a clone
        /// from CurrentPriceListChanged or a once-off entry.
        /// </summary>
        private qtPriceListPrice m_PriceListPrice;
        private qtPriceListPrice m_PriceToEdit;
        private double? m_ExportPrice;
        private double? m_ExportMonthly;
        private double? m_ExportOnceOff;
        private double? m_ExportRetailPrice;
        private double? m_ExportSourceCost;
        private double? m_ExportMonthlyCost;
        private double? m_ExportMonthlyRetail;
        private double? m_ExportOnceOffCost;
        private double? m_ExportOnceOffRetail;

        private qtProducts m_Children;
        private qtProduct m_Parent;
        /// <summary>
        /// Set only on top-level option lines; accessories reach the option through Parent.
        /// </summary>
        private qtOption m_Option;
        private bool m_ShowAccessories = true;
        private Visibility m_ShowCustomFields = Visibility.Collapsed;
        private bool m_ShowCalculationNotes;

        private ObservableCollection<qtCustomProductProperty> m_CustomProperties = new ObservableCollection<qtCustomProductProperty>();
        private ObservableCollection<CustomFieldViewModel> m_CustomFields = new ObservableCollection<CustomFieldViewModel>();
        private ObservableCollection<qtCurrentVsProposedRow> m_CurrentVsProposed = new ObservableCollection<qtCurrentVsProposedRow>();
        private int m_CurrentVsProposedCount;

        private ProductImageValueResolver m_ProductImage;
        private ProductImageValueResolver m_ProductImageThumbnail;
        private ObservableCollection<qtProductImage> m_AttachedImages = new ObservableCollection<qtProductImage>();
        private ProductImageSyncState m_imageSyncState;

        private bool m_IsCalculated;
        /// <summary>
        /// Null until CalcCollection is first read, and again after CalculationString is set.
        /// </summary>
        private CalcCollection m_CalcCollection;
        private string m_CalculationString;
        private int m_CalcWorkbook;
        private CalculationWorkbook m_CalculationWorkbook;
        private int m_fidConfigurationWorkbook;
        private CalculationWorkbook m_ConfigurationWorkbook;
        private string m_ConfigSheet;
        private string m_ConfigPartColumn;
        private string m_ConfigQuantityColumn;
        private string m_ConfigNameColumn;
        private string m_ConfigDescriptionColumn;
        private string m_ConfigPriceColumn;
        private string m_ConfigMarkupPercentColumn;
        private string m_ConfigMarkupValueColumn;
        private string m_ConfigDiscountPercentColumn;
        private string m_ConfigDiscountValueColumn;
        private string m_ConfigMonthlyColumn;
        private string m_ConfigOnceOffColumn;
        private int m_ConfigRowStart;
        private bool m_ConfigOnlyUpdate;
        private bool m_ConfigUpdatePrices;
        private string m_ConfigExcelPath;

        /// <summary>
        /// Depth of calculation message suspension, changed only by reference through
        /// CalculationMessageSuspension.
        /// </summary>
        private int m_SuspendCalculationMessageUpdateCount = 0;
        private Collection<CalculationMessage> m_CalculationMessages;
        private CalcMessagesViewModel _CalcMessagesVM;
        private bool m_SuppressPropertyChange;
        /// <summary>
        /// Names of the properties changed while notifications were suppressed; as a set, each name
        /// is raised once on resume.
        /// </summary>
        private readonly HashSet<string> m_SuppressedChanges = new HashSet<string>();
        #endregion
    }
}
