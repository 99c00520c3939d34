using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

using DataObjects.Web;

namespace Quoter.Integration.ServerSync
{
	[DataContract]
	public class SyncedRecord
	{
		[DataMember]
		public int ID
		{
			get;
			set;
		}
		internal bool IsDirty;
		internal bool Persisted;
		internal bool MarkedForDeletion;

		[DataMember]
		[XmlIgnore]
		public string Hash
		{
			get;
			set;
		}

		[XmlIgnore]
		public Guid TransportID
		{
			get;
			set;
		}

		internal readonly string ServerTableName;
		private Dictionary<string, SyncedRecord> m_dictionaryOfSavingRecords;

		internal SyncedRecord(string serverTableName)
		{
			this.ServerTableName = serverTableName;
			this.TransportID = Guid.NewGuid();
			this.Persisted = false;
			this.MarkedForDeletion = false;
		}

		/// <summary>
		/// Save the current record
		/// </summary>
		/// <param name="serverSync">Service instance</param>
		internal virtual List<SyncSaveResult> Save(IServerSync serverSync)
		{
			this.PrepareForSave(serverSync);
			try
			{
				List<SyncSaveResult> results = serverSync.SaveRecord(this);

				foreach (SyncSaveResult result in results)
				{
					// Results whose transport id matches no registered record and not this one
					// give null and are skipped.
					SyncedRecord record = FindByTransportId(result.TransportID);
					if (record != null)
					{
						record.PersistedWith(result.ID, result.Hash);
					}
				}

				if (m_dictionaryOfSavingRecords != null)
				{
					m_dictionaryOfSavingRecords.Clear();
					m_dictionaryOfSavingRecords = null;
				}
				return results;
			}
			catch (Exception ex)
			{
				throw new ServerSyncException(this, ex.Message, ex);
			}
		}

		/// <summary>
		/// Sets record as deleted
		/// </summary>
		/// <param name="delete">true to mark the record for deletion</param>
		internal void SetDeletion(bool delete)
		{
			this.MarkedForDeletion = delete;
		}

		/// <summary>
		/// Deletes current record
		/// </summary>
		/// <param name="serverSync">Service instance</param>
		internal bool Delete(IServerSync serverSync)
		{
			try
			{
				return serverSync.DeleteRecord(this);
			}
			catch (Exception ex)
			{
				throw new ServerSyncException(this, ex.Message, ex);
			}
		}

		/// <summary>
		/// Handler for persisted records
		/// </summary>
		/// <param name="id">id field</param>
		/// <param name="hash">serverside hash</param>
		internal virtual void PersistedWith(int id, string hash)
		{
			// Only the first result of a save applies: once the transport id placeholder in Hash
			// has been replaced, later calls leave ID and Hash as they are.
			if (!this.Persisted || this.Hash == this.TransportID.ToString())
			{
				this.ID = id;
				this.Hash = hash;
				this.Persisted = true;
				this.IsDirty = false;
			}
		}

		/// <summary>
		/// Prepares the record for save: the hash is set to the transport id
		/// and the record is registered as a saving item.
		/// </summary>
		/// <param name="syncProvider">Service instance</param>
		/// <param name="ignoreSavingItem">Set to true to skip registering the record as a saving item</param>
		internal virtual void PrepareForSave(IServerSync syncProvider, bool ignoreSavingItem = false)
		{
			// The transport id stands in as the hash while saving, so each result the server
			// returns can be matched back to its record through FindByTransportId.
			this.Hash = this.TransportID.ToString();
			if (!ignoreSavingItem)
				this.AddSavingItem(this);
		}

		internal virtual SyncedRecord FindByTransportId(string transportId)
		{
			// Registered saving items are checked first; this record itself is matched only as a
			// fallback.
			SyncedRecord record = this.GetSavingItemFromDictionary(transportId);
			if (record == null)
			{
				if (this.TransportID.ToString() == transportId)
					return this;
				else
					return null;
			}
			else
			{
				return record;
			}
		}

		/// <summary>
		/// Enumerates all records acceptable for server sync
		/// </summary>
		internal virtual IEnumerable<SyncedRecord> EnumerateRecords()
		{
			yield return this;
		}

		internal void AddSavingItem(SyncedRecord record)
		{
			if (m_dictionaryOfSavingRecords == null)
				m_dictionaryOfSavingRecords = new Dictionary<string, SyncedRecord>();
			// Keyed by the transport id string, so registering the same record twice overwrites
			// the entry.
			m_dictionaryOfSavingRecords[record.TransportID.ToString()] = record;
		}

		internal SyncedRecord GetSavingItemFromDictionary(string transportID)
		{
			if (m_dictionaryOfSavingRecords != null)
			{
				SyncedRecord record;
				if (m_dictionaryOfSavingRecords.TryGetValue(transportID, out record))
					return record;
			}
			return null;
		}

		/// <summary>
		/// Refresh hash field based on properties subject to sync
		/// </summary>
		internal void HashRecord()
		{
			var dataMemberProperties =
				GetType().GetProperties().Where(p => Attribute.IsDefined(p, typeof(DataMemberAttribute)));

			// serializing current state of the record to a memory stream
			MemoryStream ostrm = new MemoryStream();
			StreamWriter strmWrtr = new StreamWriter(ostrm);
			foreach (PropertyInfo propertyInfo in dataMemberProperties)
			{
				// hash doesn't hash lists, enumerables and child records
				if (!(propertyInfo.PropertyType.IsValueType ||
				      (propertyInfo.PropertyType == typeof(string))) ||
				    ((propertyInfo.PropertyType != typeof(string)) &&
				     (propertyInfo.PropertyType.GetInterface(typeof(System.Collections.IEnumerable).Name) != null)))
				{
					continue;
				}

				// hash doesn't hash the hash itself, it will be computed based on the rest of the data
				if (propertyInfo.Name.Equals(nameof(Hash), StringComparison.OrdinalIgnoreCase))
					continue;

				// Values are written back to back with no separator, so the string values "ab" and
				// "c" give the same bytes as "a" and "bc".
				strmWrtr.Write(propertyInfo.GetValue(this, null));
			}
			// Closing flushes the writer's buffer into the stream, and ToArray still works on a
			// closed MemoryStream.
			strmWrtr.Close();

			// hashing
			string hash = null;
			MD5 md5 = new MD5CryptoServiceProvider();
			try
			{
				var byteArray = md5.ComputeHash(ostrm.ToArray());

				// hex string of the hash bytes
				var sBuilder = new StringBuilder();
				for (int i = 0; i < byteArray.Length; i++)
				{
					// Each byte becomes two uppercase hex digits, so the 16-byte MD5 gives 32
					// characters, and 0x0A becomes "0A".
					sBuilder.Append(byteArray[i].ToString("X2"));
				}

				hash = sBuilder.ToString();
			}
			catch
			{
				// If hashing throws, Hash is left null.
				hash = null;
			}
			this.Hash = hash;
		}
	}
}
