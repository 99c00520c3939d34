/*
 * Maps named product fields to cells in a spreadsheet and keeps that spreadsheet as a synced
 * record. CalcCollection starts with a fixed set of CalcField entries, and each entry is tied by
 * reflection to a qtProduct property. ToString writes out as JSON only the entries that have a
 * direction. FromString copies direction, sheet and cell back onto the entries with the same
 * ProductField. CalculationWorkbook keeps the workbook bytes behind a lazy SQLite resolver:
 * LoadWorkbook turns them into a Telerik Workbook, SaveWorkbookToXml turns the Workbook back into
 * XLSX bytes, and SaveToTempFile writes the bytes to disk.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Reflection;
using System;
using Newtonsoft.Json;

using Telerik.Windows.Controls; 

namespace Quoter.AdvancedCalculation
{
	public class CalcCollection : ViewModelBase
	{
		/// <summary>
		/// LoadDefault runs here, so a new collection already holds the entries that FromString
		/// matches against.
		/// </summary>
		public CalcCollection()
		{
			CalculationFields = new ObservableCollection<CalcField>();
			LoadDefault();
		}


		/// <summary>
		/// Entries are matched later by their display name, the first argument. The second argument
		/// has to name a public qtProduct property, or FieldInfo stays null.
		/// </summary>
		internal void LoadDefault()
		{
			CalculationFields.Add( new CalcField( "Original Base Price","BasePrice" ) );
			CalculationFields.Add( new CalcField( "Base Price With Children","BasePriceWithChildren") );
			CalculationFields.Add( new CalcField( "Quantity","Quantity" ) );
			CalculationFields.Add( new CalcField( "Name","ProductName" ) );
			CalculationFields.Add( new CalcField( "Description","Description" ) );
			CalculationFields.Add( new CalcField( "Discount Value","LineDiscountValue" ) );
			CalculationFields.Add( new CalcField( "Discount Percent","LineDiscountPercent" ) );
			CalculationFields.Add( new CalcField( "New Base Price","BasePrice" ) );
		}

		ObservableCollection<CalcField> m_CalculationFields;
		/// <summary>
		/// Collection of all available fields (Product and Category), setup, direction, Cell references
		/// </summary>
		public ObservableCollection<CalcField> CalculationFields
		{
			get
			{
				return m_CalculationFields;
			}
			set
			{
				if( m_CalculationFields == value )return;
					m_CalculationFields = value;
				OnPropertyChanged( "CalculationFields" );
			}
		}

		//prune any items not directional into new collection for serialization
		public override string ToString()
		{
			// Example: if only Quantity has a Direction, the output is a one-element JSON array
			// with that entry's public properties, such as ProductField, Cell, Sheet and
			// Direction. With no Direction set the output is "[]", which FromString treats as
			// empty.
			return JsonConvert.SerializeObject(CalculationFields.Where(cf => cf.Direction != CalcFieldDirection.None));
		}

		/// <summary>
		/// Returns true if any calculation fields will need to apply data to the Workbook 
		/// </summary>
		/// <param name="calcSting"></param>
		/// <returns></returns>
		public bool FromString( string calcSting )
		{
			bool hasCalcItems = false ;
			if (!string.IsNullOrWhiteSpace(calcSting) 
				&& calcSting != "[]")
			{
				var items = DataObjects.DataObjectBase.FromJson<CalcField[]>(calcSting);
				foreach (var  field in items)
				{
					// SingleOrDefault keys on ProductField, so names in the collection must be
					// unique, or it throws. Stored names with no match are skipped and leave the
					// result unchanged.
					var calcField = CalculationFields.SingleOrDefault(cf => cf.ProductField == field.ProductField) ;
					if( calcField!= null )
					{
						calcField.Direction = field.Direction;
						calcField.Cell = field.Cell;  
						hasCalcItems = true;
						calcField.Sheet = field.Sheet;  
					}
				}
			}
			// True only if at least one stored entry matched; null, whitespace and "[]" give
			// false.
			return hasCalcItems;
		}


	}

	public class CalcField : ViewModelBase
	{
		public CalcField()
		{}
		public CalcField( string name, string objectFieldName )
		{
			this.ProductField = name;
			// GetProperty returns null when qtProduct has no public property of that name.
			this.FieldInfo = typeof(qtProduct).GetProperty( objectFieldName );
		}

		internal PropertyInfo FieldInfo{ get; set;}  
	    string m_Cell ;
		public string CellName
		{
			// Example: Sheet "Prices" and Cell "B4" give "Prices!B4". An unset part interpolates
			// as empty, so an unset Sheet gives "!B4".
			get { return $"{Sheet}!{Cell}"; }
		}

		string m_ProductField;
		/// <summary>
		/// The name of the field from the product so we can map and find the corresponding property
		/// </summary>
		public string ProductField
		{
			get
			{
				return m_ProductField;
			}
			set
			{
                if( m_ProductField == value )return;
				m_ProductField = value;
				 OnPropertyChanged( "ProductField" );
								}
		}

		/// <summary>
		/// The cell address to map
		/// </summary>
		public string Cell
		{
			get
			{
				return m_Cell;
			}
			set
			{
                if( m_Cell == value )return;
				m_Cell = value;
				 OnPropertyChanged( "Cell" );
					// CellName is derived from Cell, so its change is raised as well; the Sheet
					// setter does the same.
					OnPropertyChanged("CellName");
			}
		}

		string m_Sheet;

		/// <summary>
		/// The workbook sheet name
		/// </summary>
		public string Sheet
		{
			get
			{
				return m_Sheet;
			}
			set
			{
                if( m_Sheet == value )return;
				m_Sheet = value;
				 OnPropertyChanged( "Sheet" );
				 OnPropertyChanged("CellName");
			}
		}

		CalcFieldDirection m_Direction;
		/// <summary>
		/// In this direction the information flows, no matter where you begin. 
		/// </summary>
		public CalcFieldDirection Direction
		{
			get
			{
				return m_Direction;
			}
			set
			{
                if( m_Direction == value )return;
				m_Direction = value;
				 OnPropertyChanged( "Direction" );
			}
		}
	}

    /// <summary>
    /// The DataMember properties are serialized; the resolver itself is JsonIgnore'd, and its bytes
    /// go out through WorkbookContentBytes.
    /// </summary>
    [DataContract()]
    public class CalculationWorkbook : Integration.ServerSync.NotifyingSyncedRecord<CalculationWorkbook>
    {
        public CalculationWorkbook() : base("calculation_workbooks" )
		{
		}

		~CalculationWorkbook()
		{
			// The finalizer deletes any temp copy recorded in TempBaseFile when the object is
			// collected.
			if (!string.IsNullOrWhiteSpace(TempBaseFile)) HelperFunctions.TryDeleteTempFile(TempBaseFile);
		}


        internal override void PrepareForSave(Integration.ServerSync.IServerSync? syncProvider, bool ignoreSavingItem = false)
        {
			base.PrepareForSave(syncProvider, ignoreSavingItem);

			// Unresolved or null content is read synchronously through the resolver and stored, so
			// the bytes are in memory when the record is saved.
			if(this.WorkbookContent.ValueIsNull() || !this.WorkbookContent.Resolved ) this.WorkbookContent.SetValue( this.WorkbookContent.ResolveValue());
        }

		[DataMember()]
		public int idCalculationWorkbook
		{
			get
			{
				// The base record's ID, exposed under the table's key column name.
				return ID;
			}
			set
			{
                if( this.ID == value)return;
					this.ID = value;
				 OnPropertyChanged( "idCalcWorkbook" );
			}
		}
		string m_Name;

		[DataMember()]
		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
                if( m_Name == value )return;
				m_Name = value;
				 OnPropertyChanged( "Name" );
			}
		}

		bool m_OpenExternal;
		[DataMember()]
		public bool OpenExternal
		{
			get
			{
				return m_OpenExternal;
			}
			set
			{
                if( m_OpenExternal == value )return;
				m_OpenExternal = value;      
				 OnPropertyChanged( "OpenExternal" );
			}
		}

		Quoter.UtilityClasses.SQLiteBytesValueResolver _WorkbookContent = null;
		[JsonIgnore]
		public Quoter.UtilityClasses.SQLiteBytesValueResolver WorkbookContent
		{
			get
			{
				// The resolver is created on first read. Its SQL parameter comes from a lambda, so
				// it takes idCalculationWorkbook when the resolver calls it, not when the resolver
				// is built.
				if (this._WorkbookContent == null) _WorkbookContent = new Quoter.UtilityClasses.SQLiteBytesValueResolver(
					"select workbookcontent from calculation_workbooks where idCalculationWorkbook = @idCalcWorkbook",
						() => new System.Data.SQLite.SQLiteParameter[1] { new System.Data.SQLite.SQLiteParameter("@idCalcWorkbook", idCalculationWorkbook  ) });
				return this._WorkbookContent;
			}
			set
			{
				if (_WorkbookContent == value) return;
				this._WorkbookContent = value;
				OnPropertyChanged("WorkbookContent");
			}
		}

		/// <summary>
		/// For herding byte arrays
		/// </summary>
		[DataMember(Name = "WorkbookContent")]
        public byte[]? WorkbookContentBytes
		{
			get	{
					// Serialized as "WorkbookContent". Reading it creates the resolver if needed
					// and returns the resolver's current Value.
					return this.WorkbookContent.Value;
				}
		}



		/// <summary>
		/// Path of a temp copy of the workbook, deleted by the finalizer.
		/// </summary>
		internal string? TempBaseFile{ get; set; }

		Telerik.Documents.Spreadsheet.Model.Workbook m_workbook;
		// The blank workbook LoadWorkbook puts in place when loading fails.
		Telerik.Documents.Spreadsheet.Model.Workbook m_loadFailedWorkbook;
		public Telerik.Documents.Spreadsheet.Model.Workbook Workbook
		{
			get { return m_workbook; }
			set { m_workbook = value; OnPropertyChanged("Workbook"); }
		}

		internal async System.Threading.Tasks.Task LoadWorkbook()
		{
			// IsDirty is captured so the finally block can restore it. Loading, including setting
			// Workbook, leaves the dirty state as it was on the early returns and on failure.
			bool currentlyDirty = IsDirty;
			try
			{
				// An already loaded workbook is kept, so repeated calls do not import again.
				if (this.Workbook != null) return;


				if( this.WorkbookContent.ValueIsNull() || this.WorkbookContent.Resolved == false)
				{
					byte[] byteArray = await this.WorkbookContent.ResolveValueAsync().ConfigureAwait(false);
					this.WorkbookContent.SetValue( byteArray );  
				}

				// Null content after a resolve means nothing is stored, so an empty workbook is
				// used.
				if (this.WorkbookContent.ValueIsNull() && this.WorkbookContent.Resolved )
				{
					// no workbook content, create a new  workbook
					this.Workbook = new Telerik.Documents.Spreadsheet.Model.Workbook();
					return;
				}
				else
				{
					Telerik.Documents.Spreadsheet.FormatProviders.IWorkbookFormatProvider provider = new Telerik.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx.XlsxFormatProvider();
					using (var memStream = new System.IO.MemoryStream())
					{
						var writer = new System.IO.BinaryWriter(memStream);
						writer.Write(this.WorkbookContent.Value);
						writer.Flush();
						// The stream is rewound so Import reads the bytes from the start; the
						// import is given 30 seconds.
						memStream.Seek(0, System.IO.SeekOrigin.Begin);
						this.Workbook = provider.Import(memStream, TimeSpan.FromSeconds(30));
					}

					return;
				}
			}

			catch (Exception ex)
			{
				// The failure is logged and a blank workbook stands in, so callers still have one;
				// SaveWorkbookToXml does not write it over the stored bytes.
				Global.Session.RemoteLogTrace(ex);
				this.Workbook = m_loadFailedWorkbook = new Telerik.Documents.Spreadsheet.Model.Workbook();
			}
			finally
			{
				IsDirty = currentlyDirty;
			}

        }


	

		internal void SaveWorkbookToXml()
		{
				// The stand-in for a workbook that failed to load would replace the stored bytes
				// with a blank workbook, so they are kept.
				if (m_loadFailedWorkbook != null && m_workbook == m_loadFailedWorkbook) return;
				using (var stream = new System.IO.MemoryStream())
				{
					try
					{
						Telerik.Documents.Spreadsheet.FormatProviders.IWorkbookFormatProvider provider = new Telerik.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx.XlsxFormatProvider();
						// The export is XLSX, and its bytes replace the resolver's Value.
						provider.Export(m_workbook, stream, null);
						stream.Seek(0, System.IO.SeekOrigin.Begin);
						this.WorkbookContent.Value = stream.ToArray() ;   
						stream.Close();
					}
					catch (Exception ex)
					{
						// On failure the resolver is dropped, so the next WorkbookContent read
						// builds a new one that queries the stored row again.
						this.WorkbookContent = null;
					}
			}
		}

		internal async System.Threading.Tasks.Task<string?> SaveToTempFile(string? specificPath = null)
		{
			// Any exception, like an empty Name or no stored content, gives null instead of a
			// path.
			try
			{


			if (!string.IsNullOrEmpty(this.Name))
			{
				if (this.WorkbookContent.ValueIsNull() || this.WorkbookContent.Resolved == false)
				{
					byte[] byteArray = await this.WorkbookContent.ResolveValueAsync();
					this.WorkbookContent.SetValue(byteArray);
				}

				if (this.WorkbookContent.ValueIsNull()) return null;


				string tempFile = string.Empty;
				if (specificPath != null) tempFile = specificPath;
				else
				{
					// GetTempFileName creates an empty file, which is deleted and its path reused
					// with Name appended. For example, Name "Quote.xlsx" gives a path ending in
					// ".tmp.Quote.xlsx".
					tempFile = System.IO.Path.GetTempFileName();
					HelperFunctions.TryDeleteTempFile(tempFile);


					tempFile = $"{tempFile}.{this.Name}";
				}

				// WriteAllBytes overwrites a file already at specificPath.
				System.IO.File.WriteAllBytes(tempFile, this.WorkbookContent.Value);
				return tempFile;

			}
			return null;
		}
			catch (Exception ex)
			{ return null; }
		}
	}
}
