/*
 * Holds the package-level records a quote package carries: resources (images, files, fonts and
 * XSLT quote templates), areas, mandatory-field flags and visibility settings, each a
 * NotifyingSyncedRecord with DataContract members and change notification. Resource bytes move
 * through RawImageData. For File and Font resources it reads or writes files on disk; for other
 * types it converts the in-memory Image. Setting Text on a QuoteTemplate resource writes it to an
 * .xslt file under Global.TemplateFolder. qtPackageMandatoryFields keeps flags in a dictionary
 * keyed "class.field", seeded from MandatoryAttribute on three types and then overlaid from, or
 * saved to, the SQLite MandatoryFields table. qtPackageVisibilitySettingCollection keeps at most
 * one setting per item name and treats unknown items as visible.
 */
using SytaBex.Models;
using Newtonsoft.Json;
using Quoter.Extensions;
using Quoter.Integration.ServerSync;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;

namespace Quoter
{
    /// <summary>
    /// A resource whose payload depends on Type: File and Font content lives in a file at FilePath,
    /// QuoteTemplate content is mirrored to an .xslt file, and other types carry a BitmapImage.
    /// </summary>
    [DataContract]
    public class qtPackageResource : NotifyingSyncedRecord<qtPackageResource>
    {
        /// <summary>
        /// Only File, Font and QuoteTemplate get special handling in this class; the member names
        /// are what JSON carries for Type, so renaming one changes the serialized form.
        /// </summary>
        public enum PackageResouceType
        {
            System,
            Custom,
            QuoteTemplate,
            Any,
            File,
            Font
        };


        private string m_Name = string.Empty;
        private PackageResouceType m_Type;
        private string m_Text = string.Empty;
        private string m_FilePath = string.Empty;
        /// <summary>
        /// Kept only in memory; serializers see it as bytes through RawImageData, which is exported
        /// under the name "Image".
        /// </summary>
        private BitmapImage m_Image;
        private string m_Description;
        private string _Category;
        private int? _Sort;
        private string _HelpText;
        private string _TeamsAccess;
        private string _UsersAccess;


        private bool _selected = false;


        public qtPackageResource()
            : base("resources")
        {

        }

        public qtPackageResource(PackageResouceType t)
            : this()
        {
            Type = t;
        }

        public qtPackageResource(PackageResouceType t, string sName)
            : this()
        {
            Type = t;
            Name = sName;
        }

        /// <summary>
        /// Aliases the base ID; unlike idArea this setter raises no change notification.
        /// </summary>
        [DataMember]
        public int idResource
        {
            get
            {
                return ID;
            }
            set
            {
                ID = value;
            }
        }

        [DataMember]

        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                if (value != m_Name)
                {
                    m_Name = value;
                    OnPropertyChanged("Name");
                }
            }

        }

        /// <summary>
        /// StringEnumConverter writes the member name, e.g. "Font", rather than its number 5.
        /// </summary>
        [DataMember]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [Newtonsoft.Json.JsonProperty("Type")]
        public PackageResouceType Type
        {
            get
            {
                return m_Type;
            }
            set
            {
                if (m_Type != value)
                {
                    m_Type = value;
                    OnPropertyChanged("Type");
                }
            }

        }


        /// <summary>
        /// Notification is raised only on change, but the template file below is rewritten on every
        /// assignment, even with the same value.
        /// </summary>
        [DataMember]
        public string Text
        {
            get
            {
                return m_Text;
            }
            set
            {
                if (m_Text != value)
                {
                    m_Text = value;
                    OnPropertyChanged("Text");
                }






                // Type and Name must already be set when Text is assigned: the file is written
                // only if Type is QuoteTemplate at that moment, and it is named after the current
                // Name, e.g. Name "Standard" gives Standard.xslt in Global.TemplateFolder.
                // CombineInFolder throws if Name would lead outside that folder.
                if (m_Type == PackageResouceType.QuoteTemplate)
                {
                    string sFolder = Global.TemplateFolder;
                    string sFile = CombineInFolder(sFolder, Name + ".xslt");



                    // FileMode.Create truncates an existing file, so the previous template text is
                    // replaced rather than appended to.
                    using (FileStream fs = File.Open(sFile, FileMode.Create, FileAccess.ReadWrite))
                    {
                        StreamWriter sw = new StreamWriter(fs);
                        sw.Write(value);
                        sw.Flush();
                    }


                    // Points FilePath at the written file so code reading FilePath finds the
                    // template.
                    FilePath = sFile;

                }

            }

        }



        /// <summary>
        /// Not a DataMember and ignored for change tracking, so the path stays local to this
        /// machine; it is set again when RawImageData or a QuoteTemplate Text is assigned.
        /// </summary>
        [ChangeTrackingIgnore]
        public string FilePath
        {
            get
            {
                return m_FilePath;
            }
            set
            {
                if (m_FilePath != value)
                {
                    m_FilePath = value;
                    OnPropertyChanged("FilePath");
                }
            }

        }


        public BitmapImage Image
        {
            get
            {
                return m_Image;
            }
            set
            {
                if (m_Image != value)
                {
                    m_Image = value;
                    OnPropertyChanged("Image");
                }
            }

        }

        [DataMember]
        public string Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                if (m_Description != value)
                {
                    m_Description = value;
                    OnPropertyChanged("Description");
                }
            }

        }

        [DataMember] public string Category { get => _Category; set => SetValueIfChanged(ref _Category, value); }
        [DataMember] public int? Sort { get => _Sort; set => SetValueIfChanged(ref _Sort, value); }
        [DataMember] public string HelpText { get => _HelpText; set => SetValueIfChanged(ref _HelpText, value); }
        [DataMember] public string TeamsAccess { get => _TeamsAccess; set => SetValueIfChanged(ref _TeamsAccess, value); }
        [DataMember] public string UsersAccess { get => _UsersAccess; set => SetValueIfChanged(ref _UsersAccess, value); }


        /// <summary>
        /// UI selection state only: left out of JSON and of change tracking.
        /// </summary>
        [JsonIgnore]
        [ChangeTrackingIgnore]
        public bool Selected { get => _selected; set => SetValueIfChanged(ref _selected, value); }


        /// <summary>
        /// The serialized payload named "Image". For File and Font it is the file content at
        /// FilePath; for every other Type it is Image encoded through HelperFunctions.
        /// </summary>
        [DataMember(Name = "Image")]
        public byte[] RawImageData
        {
            get
            {
                if (Type == PackageResouceType.File || Type == PackageResouceType.Font)
                {
                    try
                    {
                        byte[] buffer = null;

                        // A missing file, or an empty FilePath, gives null rather than an empty
                        // array; any I/O error is also turned into null by the catch.
                        if (File.Exists(FilePath))
                        {
                            using (FileStream fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                buffer = new byte[fs.Length];
                                fs.Read(buffer, 0, (int)fs.Length);
                                fs.Close();
                            }
                        }


                        return buffer;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                else
                {
                    return HelperFunctions.BytesFromImage(Image);
                }
            }
            set
            {
                // Bytes for File or Font are stored on disk and FilePath is repointed; for other
                // types they are decoded into Image.
                if (Type == PackageResouceType.File || Type == PackageResouceType.Font)
                {
                    string sFile = string.Empty;

                    string guid = Guid.NewGuid().ToString();

                    // The temp name is a new GUID followed by Text, cut to its last 64 characters.
                    // A GUID string is 36 characters, so a Text of up to 28 characters keeps the
                    // whole GUID; a 40-character Text gives 76 characters and the first 12 GUID
                    // characters are dropped. The new GUID means each assignment creates a new
                    // temp file instead of overwriting the last one.
                    string sTempFile = guid + Text;

                    if (sTempFile.Length > 64)
                        sTempFile = sTempFile.Substring(sTempFile.Length - 64);

                    // File content goes to the system temp folder; Font content goes to
                    // Global.TemplateFolder as Name plus .ttf, and FileMode.Create overwrites any
                    // font file of that name.
                    if (Type == PackageResouceType.File)
                        sFile = CombineInFolder(System.IO.Path.GetTempPath(), sTempFile);
                    else if (Type == PackageResouceType.Font)
                        sFile = CombineInFolder(Global.TemplateFolder, Name + ".ttf");

                    FileStream fs = new FileStream(sFile, FileMode.Create, FileAccess.ReadWrite);
                    fs.Write(value, 0, value.Length);
                    fs.Flush();
                    fs.Close();


                    FilePath = sFile;

                }
                else
                {
                    Image = HelperFunctions.ImageFromBytes(value, 0);
                }
            }
        }

        /// <summary>
        /// Returns Path.Combine(sFolder, sFileName) after checking that the name resolves inside
        /// the folder: both are made absolute, the folder gets a trailing separator, and the full
        /// combined path must start with it, ignoring case. For example folder C:\Templates with
        /// name ..\x.xslt resolves to C:\x.xslt, which does not start with C:\Templates\, so
        /// ArgumentException is thrown. A null or empty folder is checked against the current
        /// directory.
        /// </summary>
        private static string CombineInFolder(string sFolder, string sFileName)
        {
            string sCombined = Path.Combine(sFolder ?? string.Empty, sFileName ?? string.Empty);
            string sRoot = Path.GetFullPath(string.IsNullOrEmpty(sFolder) ? "." : sFolder);
            // The trailing separator stops a sibling such as C:\TemplatesOld from passing as
            // inside C:\Templates.
            if (!sRoot.EndsWith(Path.DirectorySeparatorChar.ToString()) && !sRoot.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                sRoot += Path.DirectorySeparatorChar;
            string sFull = Path.GetFullPath(Path.Combine(sRoot, sFileName ?? string.Empty));
            if (!sFull.StartsWith(sRoot, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Resource file name must stay inside its folder.", nameof(sFileName));
            // The unnormalized combined path is returned, so a name like sub\..\a.xslt passes the
            // check and is kept as written.
            return sCombined;
        }
    }


    /// <summary>
    /// An area record whose AreaType is serialized by enum name.
    /// </summary>
    [DataContract]
    public class qtPackageArea : NotifyingSyncedRecord<qtPackageArea>
    {
        private string m_AreaName;

        private PackageAreaType m_AreaType;

        private int m_ParentArea;

        public qtPackageArea()
            : base("areas")
        {

        }


        /// <summary>
        /// Assigns the backing fields directly, so no property-change notification is raised during
        /// construction.
        /// </summary>
        public qtPackageArea(string sName, PackageAreaType t)
            : this()
        {
            m_AreaName = sName;
            m_AreaType = t;
        }

        [DataMember]
        public int idArea
        {
            get
            {
                return ID;
            }
            set
            {
                if (this.ID != value)
                {
                    this.ID = value;
                    OnPropertyChanged("idArea");
                }
            }
        }

        /// <summary>
        /// Unlike most setters here, this one raises a notification even when the value is
        /// unchanged; AreaType behaves the same way.
        /// </summary>
        [DataMember]
        public string AreaName
        {
            get
            {
                return m_AreaName;
            }
            set
            {
                m_AreaName = value;
                OnPropertyChanged("AreaName");
            }

        }


        [DataMember]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PackageAreaType AreaType
        {
            get
            {
                return m_AreaType;
            }
            set
            {
                m_AreaType = value;
                OnPropertyChanged("AreaType");
            }
        }




        /// <summary>
        /// Plain int, so an unset parent reads as 0.
        /// </summary>
        [DataMember]
        public int ParentArea
        {
            get
            {
                return m_ParentArea;
            }
            set
            {
                if (m_ParentArea != value)
                {
                    m_ParentArea = value;
                    OnPropertyChanged("ParentArea");
                }
            }
        }
    }

    /// <summary>
    /// One persisted flag saying whether the field named by ClassName and FieldName is mandatory;
    /// those two names form the "class.field" key used by qtPackageMandatoryFields.
    /// </summary>
    [DataContract]
    public class qtPackageMandatoryField : NotifyingSyncedRecord<qtPackageMandatoryField>
    {
        private string m_ClassName;
        private string m_FieldName;
        private bool m_IsMandatory;






        public qtPackageMandatoryField() : base("mandatory_fields")
        {
        }

        [DataMember]
        public int idMandatoryField
        {
            get
            {
                return ID;
            }
            set
            {
                ID = value;
            }
        }

        [DataMember]
        public string ClassName
        {
            get
            {
                return m_ClassName;
            }
            set
            {
                if (m_ClassName != value)
                {
                    m_ClassName = value;
                    OnPropertyChanged("ClassName");

                }
            }
        }

        [DataMember]
        public string FieldName
        {
            get
            {
                return m_FieldName;
            }
            set
            {
                if (m_FieldName != value)
                {
                    m_FieldName = value;
                    OnPropertyChanged("FieldName");
                }
            }
        }




        [DataMember]
        public bool IsMandatory
        {
            get
            {
                return m_IsMandatory;
            }
            set
            {
                if (m_IsMandatory != value)
                {
                    m_IsMandatory = value;
                    OnPropertyChanged("IsMandatory");
                }
            }
        }

    }

    /// <summary>
    /// In-memory registry of mandatory flags, one entry per "class.field" key, where defaults come
    /// from attributes and stored rows override them.
    /// </summary>
    internal class qtPackageMandatoryFields
    {
        // internally this uses a  Dictonary with a key which represents "class.field" for lookups - converted from an IList<MandatoryField> - don't want to keep converting, this is simply for convenience and class field readability
        private Dictionary<string, qtPackageMandatoryField> m_classFieldsDict;
        /// <summary>
        /// Created on first use so code going through this property never sees null.
        /// </summary>
        internal Dictionary<string, qtPackageMandatoryField> ClassFieldsDict
        {
            get
            {
                if (m_classFieldsDict == null)
                    m_classFieldsDict = [];
                return m_classFieldsDict;
            }
        }

        /// <summary>
        /// Seeds the dictionary from attributes, so a new instance already holds the default flags
        /// before any LoadFromFile.
        /// </summary>
        internal qtPackageMandatoryFields()
        {
            this.ReloadBaseSettings();
        }

        /// <summary>
        /// The same three types are reflected on here and in Clear, which is how Clear restores
        /// defaults.
        /// </summary>
        private void ReloadBaseSettings()
        {
            LoadFromReflection(typeof(qtQuote));
            LoadFromReflection(typeof(qtClient));
            LoadFromReflection(typeof(Quoter.Leads.LeadItemViewModel));
        }

        /// <summary>
        /// The class part of each key is the type's name, or the AttributeName of the first
        /// class-level MandatoryAttribute that has a non-empty one; a type marked with
        /// AttributeName "Quote" stores its fields under "Quote.field". Only public properties are
        /// scanned, and attributes are looked up with inherit set to false.
        /// </summary>
        private void LoadFromReflection(Type typeToLoad)
        {
            var strClassName = typeToLoad.Name;

            var attributes = typeToLoad.GetCustomAttributes(typeof(MandatoryAttribute), false);

            if(attributes != null)
            {
                foreach(var attribute in attributes)
                {
                    if(attribute is MandatoryAttribute && !string.IsNullOrEmpty(((MandatoryAttribute)attribute).AttributeName))
                    {
                        strClassName = ((MandatoryAttribute)attribute).AttributeName;
                        break;
                    }
                }
            }

            var properties = typeToLoad.GetProperties();
            foreach(var property in properties)
            {
                var checkMandatoryAttributes = property.GetCustomAttributes(typeof(MandatoryAttribute), false);
                foreach(var attribute in checkMandatoryAttributes)
                {   
                    var mandatoryAttribute = attribute as MandatoryAttribute;
                    if(mandatoryAttribute != null)
                    {
                        // set class friendly name if specified
                        string strFieldName = mandatoryAttribute.AttributeName;
                        // A property without an AttributeName is keyed by its own name, e.g.
                        // ClientName on a type without a class-level name gives
                        // "qtQuote.ClientName".
                        if (string.IsNullOrEmpty(strFieldName))
                            strFieldName = property.Name;
                        
                        // The attribute's MandatoryByDefault becomes the starting flag; rows read
                        // later by LoadFromFile overwrite it.
                        SetMandatory(strClassName, strFieldName, mandatoryAttribute.MandatoryByDefault);
                    }
                }
            }
        }

        /// <summary>
        /// Drops every entry, including any loaded from the database, then restores the attribute
        /// defaults.
        /// </summary>
        internal void Clear()
        {
            this.ClassFieldsDict.Clear();
            this.ReloadBaseSettings();
        }

        /// <summary>
        /// Accepts a connection string, for which it opens and closes its own connection, or an
        /// existing SQLiteConnection, which is used as is and left open for the caller. Every row
        /// goes through SetMandatory, so stored flags override defaults and unknown class/field
        /// pairs are added. Returns the number of rows read; 0 also comes back after any failure,
        /// which is reported to ExceptionViewManager, and rows applied before the failure stay in
        /// the dictionary.
        /// </summary>
        internal int LoadFromFile(object sqlLiteConnection)
        {
            try
            {
                int iNumEntriesRead = 0;   // count of all entries - even if they're not used at this stage

                    SQLiteConnection osqlLightConnection;

                    if (sqlLiteConnection is string)
                    {
                        osqlLightConnection = new SQLiteConnection(sqlLiteConnection as string);
                        osqlLightConnection.Open();
                    }
                    else if (sqlLiteConnection is SQLiteConnection)
                    {
                        osqlLightConnection = sqlLiteConnection as SQLiteConnection;
                    }
                    else
                    {
                        throw new InvalidOperationException("sqlLiteConnection must either be a connection string or connection object.");
                    }

                    using (SQLiteCommand command = osqlLightConnection.CreateCommand())
                    {
                        command.CommandText = "select * from MandatoryFields";

                        using (SQLiteDataReader sqlQuotes = command.ExecuteReader())
                        {
                            while (sqlQuotes.Read())
                            {
                                // Duplicate class/field rows leave the last one read in effect.
                                SetMandatory(sqlQuotes["ClassName"].SafeTo<string>(), sqlQuotes["FieldName"].SafeTo<string>(), sqlQuotes["IsMandatory"].SafeTo<bool>());
                                iNumEntriesRead++;
                            }
                            sqlQuotes.Close();
                        }
                    }

                    if (sqlLiteConnection is string)
                    {
                        osqlLightConnection.Close();
                        osqlLightConnection = null;
                    }

                return iNumEntriesRead;
            }
            catch (Exception exc)
            {
                ExceptionViewer.ExceptionViewManager.AddException(exc);
                return 0;
            }
        }

        // returns true if success, false if fails
        internal bool SaveToFile(object sqlLiteConnection, SQLiteTransaction currentTransaction = null)
        {
            // A transaction passed in is used and left uncommitted for the caller; otherwise one
            // is started here and committed at the end. Any failure rolls back whichever
            // transaction is in use, the caller's included, and returns false.
            SQLiteTransaction transaction = null;

            try
            {
                SQLiteConnection osqlLightConnection;

                if (sqlLiteConnection is string)
                {
                    osqlLightConnection = new SQLiteConnection(sqlLiteConnection as string);
                    osqlLightConnection.Open();
                }
                else if (sqlLiteConnection is SQLiteConnection)
                {
                    osqlLightConnection = sqlLiteConnection as SQLiteConnection;
                }
                else
                {
                    throw new InvalidOperationException("sqlLiteConnection must either be a connection string or connection object.");
                }


                if (currentTransaction == null)
                    transaction = osqlLightConnection.BeginTransaction();
                else
                    transaction = currentTransaction;

                using (SQLiteCommand oCommand = osqlLightConnection.CreateCommand())
                {
                    // first clean out all old records, then reinsert all
                    oCommand.CommandText = "delete from MandatoryFields";
                    // The delete and every insert run on the same transaction, so after a rollback
                    // the old rows are still there.
                    oCommand.Transaction = transaction;
                    oCommand.ExecuteNonQuery();

                    oCommand.CommandText = "insert into MandatoryFields (ClassName, FieldName, IsMandatory) values (@ClassName, @FieldName, @IsMandatory);";

                    // The parameters are created once with null values, the command prepared, and
                    // only their values reassigned per row.
                    oCommand.Parameters.AddWithValue("@ClassName", null);
                    oCommand.Parameters.AddWithValue("@FieldName", null);
                    oCommand.Parameters.AddWithValue("@IsMandatory", null);


                    oCommand.Prepare();

                    // Every known field is written, mandatory or not, because ClassFields is
                    // called with bMandatoryOnly false.
                    foreach (var strmandatoryFieldClass in Classes())
                    {
                        oCommand.Parameters["@ClassName"].Value = strmandatoryFieldClass;
                        foreach (qtPackageMandatoryField mandatoryField in ClassFields(strmandatoryFieldClass, false))
                        {
                            oCommand.Parameters["@FieldName"].Value = mandatoryField.FieldName;
                            oCommand.Parameters["@IsMandatory"].Value = mandatoryField.IsMandatory;
                            oCommand.ExecuteNonQuery();
                        }
                    }
                }


                if (currentTransaction == null)
                    transaction.Commit();

                if (sqlLiteConnection is string)
                {
                    osqlLightConnection.Close();
                    osqlLightConnection = null;
                }

                return true;
            }
            catch (Exception)
            {
                if (transaction != null)
                    transaction.Rollback();
                return false;
            }
        }

        // need to determine if a given field is mandatory - check based on class name + field name - ieie. qtquote.clientname
        internal bool IsMandatory(string sClass, string sField)
        {
            // Keys are case-sensitive: IsMandatory("qtQuote", "ClientName") looks up
            // "qtQuote.ClientName", and a key with other casing or no entry gives false.
            string sKey = string.Format("{0}.{1}", sClass, sField);

            qtPackageMandatoryField mandatoryField;
            if (ClassFieldsDict.TryGetValue(sKey, out mandatoryField))
            {
                return mandatoryField.IsMandatory;
            }
            else
                return false;
        }


        /// <summary>
        /// Yields one name per distinct ClassName among the entries, reading the backing field
        /// rather than ClassFieldsDict.
        /// </summary>
        internal IEnumerable<string> Classes()
        {
            foreach (KeyValuePair<string, qtPackageMandatoryField> kvp in m_classFieldsDict.DistinctBy(f => f.Value.ClassName))
            {
                yield return kvp.Value.ClassName;
            }
        }

        /// <summary>
        /// Lazily filters entries by exact ClassName, keeping only IsMandatory ones when
        /// bMandatoryOnly is true.
        /// </summary>
        internal IEnumerable<qtPackageMandatoryField> ClassFields(string sClass, bool bMandatoryOnly = false)
        {
            foreach (qtPackageMandatoryField field in m_classFieldsDict.Values.Where(f => f.ClassName == sClass && (bMandatoryOnly == false || f.IsMandatory)))
            {
                yield return field;
            }
        }


        /// <summary>
        /// Returns the dictionary's live Values view, so later changes to the registry show through
        /// it.
        /// </summary>
        internal IEnumerable<qtPackageMandatoryField> AllFields()
        {
            return m_classFieldsDict.Values;
        }

        /// <summary>
        /// Replaces any entry with the same "class.field" key by this object rather than updating
        /// the old one; the key comes from the field's names at the time of the call.
        /// </summary>
        internal void AddField(qtPackageMandatoryField field)
        {
            string sKey = string.Format("{0}.{1}", field.ClassName, field.FieldName);
            if (this.ClassFieldsDict.ContainsKey(sKey))
                this.ClassFieldsDict.Remove(sKey);

            this.ClassFieldsDict.Add(sKey, field);

        }


        /// <summary>
        /// Creates a non-mandatory entry if the key is new and then sets the flag on the stored
        /// object, so an object earlier added with AddField is updated in place.
        /// </summary>
        internal void SetMandatory(string sClass, string sField, bool bMandatory)
        {
            string sKey = string.Format("{0}.{1}", sClass, sField);

            if (!ClassFieldsDict.ContainsKey(sKey))
                ClassFieldsDict[sKey] = new qtPackageMandatoryField { ClassName = sClass, FieldName = sField, IsMandatory = false };

            ClassFieldsDict[sKey].IsMandatory = bMandatory;
        }
    }

    /// <summary>
    /// A named item with a visibility flag; the collection below keeps one per Item.
    /// </summary>
    [DataContract]
    public class qtPackageVisibilitySetting : NotifyingSyncedRecord<qtPackageVisibilitySetting>
    {
        private string m_Item;
        private bool m_Visibility;



        public qtPackageVisibilitySetting() : base("visibility_settings")
        {

        }
        [DataMember]
        public int idVisibilitySetting
        {
            get
            {
                return ID;
            }
            set
            {
                if (this.ID != value)
                {
                    this.ID = value;
                    OnPropertyChanged("idVisibilitySetting");
                }
            }
        }






        [DataMember]
        public string Item
        {
            get
            {
                return m_Item;
            }
            set
            {
                if (m_Item != value)
                {
                    m_Item = value;
                    OnPropertyChanged("Item");
                }
            }
        }




        [DataMember]
        public bool Visibility
        {
            get
            {
                return m_Visibility;
            }
            set
            {
                if (m_Visibility != value)
                {
                    m_Visibility = value;
                    OnPropertyChanged("Visibility");
                }
            }
        }

    }

    /// <summary>
    /// Observable list of visibility settings in which each Item name appears at most once; lookups
    /// scan the list by Item.
    /// </summary>
    internal class qtPackageVisibilitySettingCollection : System.Collections.ObjectModel.ObservableCollection<qtPackageVisibilitySetting>
    {
        internal qtPackageVisibilitySettingCollection() : base()
        {
            this.LoadDefaulSettings();
        }


        /// <summary>
        /// Discards all current settings and rebuilds the nine defaults, each visible.
        /// </summary>
        internal void LoadDefaulSettings()
        {
            this.Clear();
            foreach (string sItem in DefaultSettings)
            {
                SetVisibility(sItem, true);

            }
        }

        // adding new settings can cause missing ones
        internal void EnsureAllDefaultSettings()
        {
            // Adds any default missing from the collection as visible and leaves existing ones
            // untouched, so a collection filled before a default existed gains it.
            foreach (string s in DefaultSettings)
            {
                if (this.FirstOrDefault(setting => setting.Item == s) == null)
                    this.SetVisibility(s, true);
            }
        }

        /// <summary>
        /// Updates the existing setting for the item, or adds a new one and then sets it to the
        /// requested value.
        /// </summary>
        internal void SetVisibility(string item, bool visible)
        {
            qtPackageVisibilitySetting oVisibility = this.FirstOrDefault(i => i.Item == item);

            if (oVisibility == null)
            {
                oVisibility = new qtPackageVisibilitySetting { Item = item };
                this.Add(oVisibility);
            }

            oVisibility.Visibility = visible;

        }

        /// <summary>
        /// An item with no setting counts as visible.
        /// </summary>
        internal bool GetVisibility(string item)
        {
            qtPackageVisibilitySetting oVisibility = this.FirstOrDefault(i => i.Item == item);

            if (oVisibility != null)
            {
                return oVisibility.Visibility;
            }

            //default to true if not overridden
            return true;
        }

        /// <summary>
        /// Insertions, including Add, come through here; an item whose name is already present is
        /// silently dropped and raises no CollectionChanged event.
        /// </summary>
        protected override void InsertItem(int index, qtPackageVisibilitySetting item)
        {
            if (!this.Any(vi => vi.Item == item.Item))
                base.InsertItem(index, item);
        }

        /// <summary>
        /// Static and shared by every collection; LoadDefaulSettings and EnsureAllDefaultSettings
        /// both read it.
        /// </summary>
        internal static string[] DefaultSettings = new string[] { "Discount", "Settlement", "Escalation", "Markup Percent", "Overheads", "Gifts", "Tax Percent", "Additional GP", "Fixed Sales Price" };

    }
}
