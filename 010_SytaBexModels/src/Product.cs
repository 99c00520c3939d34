/*
 * Base product record shared by ProductMain and ProductChild: identity, company, optional parent,
 * naming, sort, quantity, selection, unique id and one attached price.
 */
using System;

namespace SytaBex.Models
{
    public class Product
    {
        public int idProduct { get; set; }
        public int fidCompany { get; set; }     
        public int? ParentID { get; set; }     
        public string ProductName { get; set; }        
        public string UIType { get; set; }
        public string PartNumber { get; set; }        
        public string ItemCode { get; set; }        
        public string Description { get; set; }        
        public short? Sort { get; set; }        
        public decimal? Quantity { get; set; }        
        /// <summary>
        /// An sbyte rather than a bool, so the selection is held as a number.
        /// </summary>
        public sbyte? Selected { get; set; }        
        public Guid? UniqueID { get; set; }       
        public string FromSubscription { get; set; }

        /// <summary>
        /// Null until assigned; holds one PriceListPrice.
        /// </summary>
        public PriceListPrice Price { get; set; }
    }
}
