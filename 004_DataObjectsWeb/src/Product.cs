/*
 * Product record that nests recursively through its Children array, so serializing one root
 * through DataObjectBase writes the whole subtree.
 */
namespace DataObjects.Web
{
    public class Product : DataObjectBase
    {
        public int idProduct { get; set; }
        public int fidCompany { get; set; }
        public int ParentID { get; set; }
        public string Name { get; set; }
        public string UIType { get; set; }
        public string PartNumber { get; set; }
        public string Description { get; set; }
        public int PreviousSiblingID { get; set; }
        public double Quantity { get; set; }
        public bool Mandatory { get; set; }
        public bool NoModifyUnits { get; set; }
        public string Category { get; set; }
        public string TreeCategory { get; set; }
        public string Warehouse { get; set; }
        public int IntegrationProductID { get; set; }
        public bool Selected { get; set; }
        /// <summary>
        /// Json.NET writes a byte[] as a base64 string and XmlSerializer writes it as base64Binary,
        /// so an image grows the text by about a third.
        /// </summary>
        public byte[] Image { get; set; }
        public Product[] Children { get; set; }
    }
}
