/*
 * Represents an image attached to a product, keyed by a string Key and given a GUID ImageID in the
 * constructor. The picture lives in a ProductAttachedImageValueResolver built around this record,
 * and ImageData converts between it and a byte array for the data contract. Changes notify through
 * the base RaisePropertyChanged and mark the parent product dirty when a parent is set.
 */
using Quoter.Extensions;
using Quoter.Integration.ServerSync;
using Quoter.UtilityClasses;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Quoter
{
#nullable enable

    [XmlType("ProductImage")]
    [DataContract]

    //=============================================================================
    public class qtProductImage : NotifyingSyncedRecord<qtProductImage>
    {
        internal qtProduct Parent;
        private ProductImageSyncState? m_imageSyncState;
        /// <summary>
        /// Created on first read and reused on every read after that.
        /// </summary>
        internal ProductImageSyncState ImageSyncState => m_imageSyncState ??= new ProductImageSyncState(); 

        private string m_Key;

        private ProductAttachedImageValueResolver m_Image;

        //---------------------------------------------------------------------------		
        public qtProductImage() : base("product_images")
        {
            this.ImageID = Guid.NewGuid().ToString();
            // The ImageData setter calls SetValue on this resolver, so the resolver is created at
            // construction.
            this.Image = new ProductAttachedImageValueResolver(this);
        }

        // Parent can still be null when an image record arrives from the server before the
        // product list has been set into the package, so check for null.
        protected void OnPropertyChanged([CallerMemberName] string? name = null)
        {
            base.RaisePropertyChanged(name);

            if (Parent != null)
            {
                Parent.IsDirty = true;
            }
        }

        public string ImageID { get; set; }
        [DataMember]
        public int idProductImage
        {
            get { return this.ID; }
            set { this.ID = value; }
        }

        [DataMember]
        [XmlIgnore]
        public int fidProduct
        {
            get
            {
                // Zero when Parent is null, which can be the case for server records not yet
                // attached. The setter ignores incoming values.
                return Parent?.idProduct ?? 0;
            }
            set { }
        }

        [DataMember]
        public string Key
        {
            // Notifies and marks the parent dirty on every set, even if the key is unchanged.
            get { return m_Key; }
            set {
                m_Key = value;
                OnPropertyChanged();
            }
        }

        [XmlIgnore]
        public ProductAttachedImageValueResolver Image
        {
            get { return m_Image; }
            set { 
                    m_Image = value;
                OnPropertyChanged();
            }
        }

        [XmlIgnore]
        [DataMember]
        public byte[]? ImageData
        {
            // Reading converts image to bytes through HelperFunctions. Writing converts bytes to
            // an image and hands it to the resolver, so ImageData holds no bytes of its own.
            get { return HelperFunctions.BytesFromImage(m_Image?.Value); }
            set { m_Image!.SetValue(HelperFunctions.ImageFromBytes(value)!); }
        }

    }
}
