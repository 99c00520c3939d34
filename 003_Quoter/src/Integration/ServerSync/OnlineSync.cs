/*
 * Sends records to the server through Global.Session and controls when product image bytes are
 * included. ProductSaveSerialization is a Json.NET contract resolver that OnlineSync passes to
 * each Session save call. For product and product image records, it decides per record whether the
 * image property is written, and when it is, it stages the bytes and their SHA-256 fingerprint.
 * When a save succeeds outside a transaction, or when a transaction commits, the staged
 * fingerprints become each record's new baseline. On failure or abort, every record in the saving
 * set is marked dirty again and the staged data is dropped.
 */
using SytaBex.Models;
using DataObjects.Web;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quoter.Integration.ServerSync
{
    /// <summary>
    /// Holds one record's image baseline: either a reader still waiting to be run, or a resolved
    /// fingerprint, or nothing known.
    /// </summary>
    sealed class ProductImageSyncState
    {
        Func<Byte[]> _readBaseline;
        string       _baselineFingerprint;
        bool         _baselineKnown;

        internal static string Fingerprint(Byte[] bytes)
        {
            // A Base64 SHA-256 hash is 44 characters long, so the "null" marker can never equal a
            // real fingerprint.
            if (bytes == null) return "null";
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
                return Convert.ToBase64String(sha256.ComputeHash(bytes));
        }

        /// <summary>
        /// The baseline is not read here; reading waits until an upload decision needs it.
        /// </summary>
        internal void InitializeSynced(Func<Byte[]> readBaseline)
        {
            _readBaseline = readBaseline;
            _baselineKnown = false;
        }

        internal void ResetForNewRecord()
        {
            _readBaseline = null;
            _baselineFingerprint = null;
            _baselineKnown = false;
        }

        /// <summary>
        /// Reads the baseline at most once and then drops the reader. If the reader throws, the
        /// state is left unchanged.
        /// </summary>
        internal void EnsureBaseline()
        {
            if (_readBaseline == null) return;
            _baselineFingerprint = Fingerprint(_readBaseline());
            _baselineKnown = true;
            _readBaseline = null;
        }

        /// <summary>
        /// A new record always sends its image and starts with no baseline. For an existing record,
        /// an unresolved image with a known or pending baseline is skipped without being loaded.
        /// Otherwise both images are read and the bytes are sent when no baseline exists or the
        /// fingerprints differ; for example, an unchanged image hashes the same and returns false.
        /// </summary>
        internal bool PrepareUpload(bool isNew, bool imageResolved, Func<Byte[]> readImage, out Byte[] bytes)
        {
            bytes = null;
            if (isNew)
            {
                ResetForNewRecord();
                bytes = readImage();
                return true;
            }

            if (!imageResolved && (_baselineKnown || _readBaseline != null))
                return false;

            EnsureBaseline();
            bytes = readImage();
            return !_baselineKnown || Fingerprint(bytes) != _baselineFingerprint;
        }

        /// <summary>
        /// After a committed save, the uploaded fingerprint becomes the baseline and any pending
        /// reader is dropped.
        /// </summary>
        internal void UploadCommitted(string uploadedFingerprint)
        {
            _readBaseline = null;
            _baselineFingerprint = uploadedFingerprint;
            _baselineKnown = true;
        }

        internal ProductImageSyncState Copy()
        {
            // The copy shares the same reader delegate, so whichever copy resolves it first does
            // not affect the other.
            return new ProductImageSyncState { _readBaseline = _readBaseline,
                _baselineFingerprint = _baselineFingerprint, _baselineKnown = _baselineKnown };
        }
    }

    sealed class ProductSaveSerialization : Newtonsoft.Json.Serialization.DefaultContractResolver
    {
        /// <summary>
        /// Staged bytes are cleared after every Serialize call. Fingerprints are kept until
        /// CommitImages or Clear, so a commit can come later, at the end of a transaction.
        /// </summary>
        readonly Dictionary<SyncedRecord, Byte[]> _images = new Dictionary<SyncedRecord, Byte[]>();
        readonly Dictionary<SyncedRecord, String> _uploadedFingerprints = new Dictionary<SyncedRecord, String>();

        internal String Serialize(SyncedRecord record)
        {
            try
            {
                // Json.NET calls CreateProperty once per type for this resolver, so the per-record
                // work happens in the ShouldSerialize and value-provider hooks it installs.
                // Reference loops are skipped rather than raising an error.
                return Newtonsoft.Json.JsonConvert.SerializeObject(record, new Newtonsoft.Json.JsonSerializerSettings
                {
                    ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore,
                    ContractResolver = this
                });
            }
            finally { _images.Clear(); }
        }

        /// <summary>
        /// Returns null for any record that is neither a product nor a product image.
        /// </summary>
        internal static ProductImageSyncState ImageState(SyncedRecord record) =>
            record is Quoter.qtProduct product ? product.ImageSyncState : (record as Quoter.qtProductImage)?.ImageSyncState;

        internal static Byte[] ReadImage(SyncedRecord record)
        {
            // The cast throws for any other record type, so this must only be called for image
            // records.
            var source = record is Quoter.qtProduct product
                ? product.ProductImage.Value
                : ((Quoter.qtProductImage)record).Image.Value;
            var bytes = HelperFunctions.BytesFromImage(source);
            var failed = (record as Quoter.qtProduct)?.ProductImage.Failed
                ?? ((Quoter.qtProductImage)record).Image.Failed;
            // Throws when the loader reports a failure or when a non-null image cannot be turned
            // into bytes; a null image gives null bytes without error.
            if (failed || source != null && bytes == null)
                throw new InvalidOperationException("Unable to read product image bytes for saving.");
            return bytes;
        }

        protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(
            System.Reflection.MemberInfo member, Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);

            // Matches by declaring type and member name: ProductImageData on qtProduct or a
            // subclass, and ImageData on qtProductImage or a subclass.
            bool isProductImage = typeof(Quoter.qtProduct).IsAssignableFrom(member.DeclaringType)
                && member.Name == "ProductImageData";
            bool isProductImageItem = typeof(Quoter.qtProductImage).IsAssignableFrom(member.DeclaringType)
                && member.Name == "ImageData";
            if (isProductImage || isProductImageItem)
            {
                var previousCondition = property.ShouldSerialize;
                // Any existing condition is kept, and PrepareImage runs only when that condition
                // allows; PrepareImage also stages the bytes as a side effect.
                property.ShouldSerialize = value => (previousCondition?.Invoke(value) ?? true) && PrepareImage((SyncedRecord)value);
                // Reads return the staged bytes rather than the property's own value, while writes
                // still go through the original provider.
                property.ValueProvider = new ImageValueProvider(this, property.ValueProvider);
                // A null image is written out explicitly as null instead of being left out.
                property.NullValueHandling = Newtonsoft.Json.NullValueHandling.Include;
            }

            return property;
        }

        bool PrepareImage(SyncedRecord record)
        {
            bool imageResolved = record is Quoter.qtProduct product
                ? product.ProductImage.Resolved : ((Quoter.qtProductImage)record).Image.Resolved;
            // A record with ID 0 is treated as new, so its image is always sent.
            bool write = ImageState(record).PrepareUpload(
                record.ID == 0, imageResolved, () => ReadImage(record), out var bytes);
            if (write)
            {
                // Bytes are staged only when the image will be written, and only then does the
                // value provider look them up.
                _images[record] = bytes;
                _uploadedFingerprints[record] = ProductImageSyncState.Fingerprint(bytes);
            }
            return write;
        }

        /// <summary>Call only after the save and its serialized image references succeed.</summary>
        internal void CommitImages()
        {
            // Only records whose image was staged since the last Clear receive a new baseline.
            foreach (var pair in _uploadedFingerprints)
                ImageState(pair.Key).UploadCommitted(pair.Value);
            Clear();
        }

        /// <summary>
        /// Counts the items in the record's enumeration that have image state.
        /// </summary>
        internal static int CountImageRecords(SyncedRecord record) =>
            record.EnumerateRecords().Count(rec => ImageState(rec) != null);
        internal void Clear() { _images.Clear(); _uploadedFingerprints.Clear(); }
        sealed class ImageValueProvider : Newtonsoft.Json.Serialization.IValueProvider
        {
            readonly ProductSaveSerialization _serialization;
            readonly Newtonsoft.Json.Serialization.IValueProvider _original;
            internal ImageValueProvider(ProductSaveSerialization serialization, Newtonsoft.Json.Serialization.IValueProvider original)
            {
                _serialization = serialization;
                _original = original;
            }
            /// <summary>
            /// Throws if nothing was staged for the target, so it relies on ShouldSerialize having
            /// run first in the same Serialize call.
            /// </summary>
            public object GetValue(object target) => _serialization._images[(SyncedRecord)target];
            public void SetValue(object target, object value) => _original.SetValue(target, value);
        }
    }

    class OnlineSync : IServerSync
    {
        public event EventHandler<ServerSyncSaveProgressEventArgs> SaveRecordsProgress;
        public object Context { get; set; }
        internal Guid? TransactionID { get; set; }

        public List<SyncSaveResult> SaveRecord(SyncedRecord record)
        {
            try
            {
                // The record is remembered so that a failure can mark it dirty again.
                m_savingRecords.Add(record);
                var results = Global.Session.SaveRecord(record, TransactionID, m_imageSerialization);
                // Outside a transaction, a successful save commits the image baselines at once;
                // inside one, this waits for CommitTransaction.
                if (!TransactionID.HasValue) CommitImages();
                return results;
            }
            catch (Exception ex)
            {
                // The failure is wrapped in a ServerSyncException carrying the record, with the
                // original exception kept as the inner exception.
                RestoreDirtyRecords();
                throw new ServerSyncException(record, ex.Message, ex);
            }
        }

        public List<SyncSaveResult> SaveRecords(IEnumerable<SyncedRecord> records)
        {
            var list = records.ToList();
            // Records build up across calls until a commit or restore clears the set, so a failed
            // transaction restores all of them.
            m_savingRecords.UnionWith(list);
            try
            {
                foreach (var record in list) record.PrepareForSave(this, false);
                var results = Global.Session.SaveRecords(list, TransactionID, m_imageSerialization, ReportProgress);

                // Do the post synced post save logic on each record so things like
                // syncedImages and 'saved at' prices can be set.
                foreach (var result in results)
                {
                    foreach (var record in list)
                    {
                        // Each result is matched to the first record whose tree holds an item with
                        // that transport ID, and that item is then marked persisted.
                        var syncedRecord = record.GetSavingItemFromDictionary(result.TransportID);
                        if (syncedRecord != null)
                        {
                            syncedRecord.PersistedWith(result.ID, result.Hash);
                            break;
                        }
                    }
                }
                if (!TransactionID.HasValue) CommitImages();
                return results;
            }
            catch
            {
                RestoreDirtyRecords();
                throw;
            }
        }

        /// <summary>
        /// Every record gathered since the last commit is marked dirty again, and the staged
        /// fingerprints are dropped so the baselines stay unchanged.
        /// </summary>
        void RestoreDirtyRecords()
        {
            foreach (var record in m_savingRecords)
            {
                foreach (var item in record.EnumerateRecords())
                {
                    item.IsDirty = true;
                    item.Persisted = false;
                }
            }
            m_savingRecords.Clear();
            m_imageSerialization.Clear();
        }

        public bool DeleteRecord(SyncedRecord record)
        {
            return Global.Session.DeleteRecord(record, TransactionID);
        }

        public bool DeleteRecords(IEnumerable<SyncedRecord> records)
        {
            return Global.Session.DeleteRecord(records, TransactionID);
        }

        private void ReportProgress(ServerSyncSaveProgressEventArgs args)
        {
            // Forwards Session progress callbacks as SaveRecordsProgress events, with this
            // instance as the sender.
            if (SaveRecordsProgress != null)
                SaveRecordsProgress(this, args);
        }

        public bool StartTransaction(Guid transactionId)
        {
            TransactionID = transactionId;
            // TransactionID stays set even if the server returns false.
            return Global.Session.HandleTransaction(transactionId, "Start");
        }

        public bool CommitTransaction(Guid transactionId)
        {
            // Only on server success are TransactionID cleared and the image baselines committed;
            // on failure both stay as they are.
            if (Global.Session.HandleTransaction(transactionId, "Commit"))
            {
                TransactionID = null;
                CommitImages();
                return true;
            }
            return false;
        }

        public bool AbortTransaction(Guid transactionId)
        {
            // Records are marked dirty before the server abort is requested, so they stay dirty
            // whether or not the abort succeeds.
            RestoreDirtyRecords();
            if (Global.Session.HandleTransaction(transactionId, "Abort"))
            {
                TransactionID = null;
                return true;
            }
            return false;
        }

        void CommitImages()
        {
            m_imageSerialization.CommitImages();
            // Clears the saving set so that a later failure does not mark these committed records
            // dirty again.
            m_savingRecords.Clear();
        }

        readonly ProductSaveSerialization m_imageSerialization = new ProductSaveSerialization();
        readonly HashSet<SyncedRecord> m_savingRecords = new HashSet<SyncedRecord>();
    }
}
