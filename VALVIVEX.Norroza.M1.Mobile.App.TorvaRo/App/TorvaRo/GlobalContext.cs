/*
 * Holds app-wide session state for the UI: the selected patient and news item, the list date
 * range, and a dictionary that fragments use to pass data to each other. It also wraps Android
 * shared preferences with typed reads and writes, and persists patient file type settings in a
 * local SQLite file. A third job is building the default person and task bitmaps. CurrentContext
 * lazily creates the one instance, whose private constructor sets up the image disk cache. Public
 * PatientFileType values are converted to private PatientFileTypeSetting rows for storage and back
 * on read. Each database call opens its own connection under a static lock, and ClearSession
 * resets the shared session fields.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.App;
using Android.Util;
using Android.Graphics;
using Android.Preferences;

using SQLite;

using VALVIVEX.Norroza.M1.Mobile.Common;
using VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel.Rss;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
    /// <summary>
    /// Derives from ApplicationContext, overriding Now and ClearSession; instances come only from
    /// CurrentContext because the constructor is private.
    /// </summary>
    public sealed class GlobalContext : ApplicationContext
    {
        public const string EXTRA_PRE_SELECTED_WAITING_LIST = "EXTRA_PRE_SELECTED_WAITING_LIST";
        public const string EXTRA_PRE_SELECTED_RECALL_LIST = "EXTRA_PRE_SELECTED_RECALL_LIST";
        public const string DEFAULT_SERVER = "server.example";

        /// <summary>
        /// PATIENTSELECTED EVENT
        /// </summary>
        public event EventHandler<long> PatientSelected;
        /// <summary>
        /// REQUESTCODES
        /// </summary>
        public static int REQUEST_CODE_PATIENT_FILE_IMAGE = 1;
        public static int REQUEST_CODE_TEXT_MODULE = 2;

        public PatientDetailFragment PatientDetailFragment
        {
            get { return this._patientDetailFragment; }
            set { this._patientDetailFragment = value; }
        }

        /// <summary>
        /// FRAGMENT STORAGE
        /// </summary>
        private Dictionary<string, Object> _dataStorage = new Dictionary<string, object>();
        /// <summary>
        /// CONFIGURATION PER DATABASE
        /// </summary>
        private string configDatabaseName = "config.db3";
        /// <summary>
        /// A separate SQLite file from config.db3; GetDatabasePath resolves both file names under
        /// the documents folder.
        /// </summary>
        private string patientfileTypesDatabaseName = "patientfileTypes.db3";
        private object configAccessLock = new object();

        /// <summary>
        /// SINGLETON IMPLEMENTATION
        /// </summary>
        private static object padlock = new object();
        /// <summary>
        /// Static, so reads, writes and resets of patient file types are serialized across the
        /// process, since each opens its own connection to the same file.
        /// </summary>
        private static object patientFileTypeAccessLock = new object();
        /// <summary>
        /// Set once by CurrentContext and never replaced, so every caller shares the same session
        /// state.
        /// </summary>
        private static GlobalContext _currentContext;

        /// <summary>
        /// Both bounds start at today's date (midnight) when the singleton is built, so the default
        /// range covers a single day.
        /// </summary>
        private DateTime _listDateFrom = DateTime.Today;
        private DateTime _listDateTo = DateTime.Today;

        /// <summary>
        /// Null means no patient is selected; ClearSession returns it to null through the property
        /// setter.
        /// </summary>
        private long? _selectedPatientId;
        private DiskCache _patientImageCache;

        private IPatientData _currentPatient = new PatientData();
        private RssItem _selectedNews;
        /// <summary>
        /// Login timeout starts at 30 minutes unless a caller overrides it through
        /// DefaultLoginTimeoutMinutes.
        /// </summary>
        private int _defaultLoginTimeoutMinutes = 30;
        private PatientDetailFragment _patientDetailFragment;

        private GlobalContext()
        {
            // Preview images are on by default; callers can switch them off through the property.
            this.LoadPatientPreviewImages = true;
            // The cache lives in an "imagecache" folder beside the databases in the documents
            // directory.
            this.PatientImageCache = new DiskCache(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "imagecache"));
        }

        public static GlobalContext CurrentContext
        {
            get
            {
                // The null check and the creation run under padlock, so two threads making the
                // first call concurrently still create only one instance.
                lock (padlock)
                {
                    if (_currentContext == null) _currentContext = new GlobalContext();
                }
                return _currentContext;
            }
        }

        public DateTime ListDateFrom
        {
            get
            {
                return _listDateFrom;
            }
            set { _listDateFrom = value; }
        }

        public DateTime ListDateTo
        {
            get
            {
                return _listDateTo;
            }
            set { _listDateTo = value; }
        }

        public Typeface Symbols { get; set; }

        public bool LoadPatientPreviewImages { get; set; }

        public bool TextModulesEnabled { get; set; }

        /// <summary>
        /// Returns device local time rather than UTC.
        /// </summary>
        public override DateTime Now
        {
            get { return DateTime.Now; }
        }

        public RssItem SelectedNews
        {
            get { return this._selectedNews; }
            set { this._selectedNews = value; }
        }

        public DiskCache PatientImageCache
        {
            get
            {
                return _patientImageCache;
            }
            set { _patientImageCache = value; }
        }

        public long? SelectedPatientId
        {
            get
            {
                return this._selectedPatientId;
            }
            set
            {
                // Assigning the current value does nothing; for example, setting 5 twice raises
                // PatientSelected only once.
                if (_selectedPatientId != value)
                {
                    this._selectedPatientId = value;
                    // Copied to a local so that a handler removed between the null check and the
                    // call cannot cause a null invocation.
                    var ps = PatientSelected;
                    // Changing to null updates the field but raises no event, because handlers
                    // receive a non-nullable long.
                    if (ps != null && this._selectedPatientId.HasValue)
                    {
                        ps(this, this._selectedPatientId.Value);
                    }
                }
            }
        }

        public Type RecentFragmentType { get; set; }

        public int DefaultLoginTimeoutMinutes
        {
            get { return this._defaultLoginTimeoutMinutes; }
            set { this._defaultLoginTimeoutMinutes = value; }
        }

        /// <summary>
        /// Storage mechanism to communicate large amounts of data between fragments
        /// </summary>
        public Dictionary<string, object> DataStorage
        {
            // Returns the live dictionary, not a copy, so callers add and remove entries directly;
            // ClearSession empties it.
            get
            {
                return this._dataStorage;
            }
        }

        /// <summary>
        /// Clears the whole Session
        /// </summary>
        public override void ClearSession()
        {
            // The base session is cleared first, then local state; resetting SelectedPatientId to
            // null raises no PatientSelected event.
            base.ClearSession();
            this.DataStorage.Clear();
            this.SelectedNews = null;
            this.SelectedPatientId = null;
            this.RecentFragmentType = null;
        }

        /// <summary>
        /// Feeds are stored in the same documents folder as the databases and the image cache.
        /// </summary>
        public string GetFeedPath(string filename)
        {
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), filename);
        }

        private string GetDatabasePath(string databaseName)
        {
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), databaseName);
        }
        private SQLiteConnection GetConfigDatabaseConnection()
        {
            var connection = new SQLiteConnection(GetDatabasePath(this.configDatabaseName), true);

            connection.CreateTable<UserConfiguration>();

            return connection;
        }

        private SQLiteConnection GetPatientFileTypesDatabaseConnection()
        {
         
            // Each call opens a fresh connection, which callers dispose with using while holding
            // patientFileTypeAccessLock.
            var connection = new SQLiteConnection(GetDatabasePath(patientfileTypesDatabaseName), true);

            // CreateTable creates the table only if it is missing, so the table reappears empty
            // after ResetPatientFilesTypes drops it.
            connection.CreateTable<PatientFileTypeSetting>();

            connection.Commit();

            return connection;
        }

        /// <summary>
        /// Returns defaultValue when the key is absent. Otherwise it converts the stored value with
        /// Convert.ChangeType, so a stored string "30" read as int gives 30, while a value that
        /// cannot be converted throws instead of falling back to the default.
        /// </summary>
        public T GetPreference<T>(Context context, string key, T defaultValue, bool trim = true)
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(context);
            // check exists key
            if (preferences.Contains(key))
            {
                var result = (T)Convert.ChangeType(preferences.All[key], typeof(T));

                // Trimming applies only when T is string; other types are returned as converted.
                if (trim && typeof(T) == typeof(string))
                {
                    return (T)(object)result.ToString().Trim();
                }

                return result;
            }

            return defaultValue;
        }

        /// <summary>
        /// Booleans are stored with their native type, unlike the object overload, which stores
        /// text.
        /// </summary>
        public void SetPreference(Context context, string key, bool value)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutBoolean(key, value);
            editor.Commit();
        }

        /// <summary>
        /// Every other value, numbers included, is stored as its ToString text, which is why
        /// GetPreference converts on read; a null value throws at ToString before anything is
        /// written.
        /// </summary>
        public void SetPreference(Context context, string key, object value, bool trim = true)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();

            if (trim)
            {
                editor.PutString(key, value.ToString().Trim());
            }
            else
            {
                editor.PutString(key, value.ToString());
            }

            editor.Commit();
        }

        /// <summary>
        /// The reverse mapping drops the row Id, which is rebuilt from ConfigurationId and
        /// TypeInternal when saving.
        /// </summary>
        private PatientFileType ConvertFrom(PatientFileTypeSetting setting)
        {
            var type = new PatientFileType()
            {
                ConfigurationId = setting.ConfigurationId,
                OrderNr = setting.OrderNr,
                Type = setting.Type,
                TypeInternal = setting.TypeInternal,
                TypeName = setting.TypeName,
                Visible = setting.Visible
            };

            return type;
        }

        private PatientFileTypeSetting ConvertFrom(PatientFileType type)
        {
            var setting = new PatientFileTypeSetting()
            {
                Id = string.Format("{0}_{1}", type.ConfigurationId, type.TypeInternal),
                ConfigurationId = type.ConfigurationId,
                OrderNr = type.OrderNr,
                Type = type.Type,
                TypeInternal = type.TypeInternal,
                TypeName = type.TypeName,
                Visible = type.Visible
            };

            return setting;
        }

        private PatientFileType[] ConvertFrom(IEnumerable<PatientFileTypeSetting> settings)
        {
            // A null sequence throws; an empty one yields an empty array.
            if (settings == null) throw new ArgumentNullException("setting");

            var allTypes = new List<PatientFileType>();
            foreach (var setting in settings)
            {
                allTypes.Add(this.ConvertFrom(setting));
            }

            return allTypes.ToArray();
        }

        private PatientFileTypeSetting[] ConvertFrom(IEnumerable<PatientFileType> types)
        {
            if (types == null) throw new ArgumentNullException("types");

            var allTypes = new List<PatientFileTypeSetting>();

            foreach (var type in types)
            {
                allTypes.Add(this.ConvertFrom(type));
            }

            return allTypes.ToArray();
        }

        public PatientFileType[] GetPatientFilesTypes(long configurationId)
        {
            lock (patientFileTypeAccessLock)
            {
                using var connection = this.GetPatientFileTypesDatabaseConnection();

                // The query is fully copied into an array by ConvertFrom before the using scope
                // disposes the connection, so callers never hold a lazy query over a closed
                // connection.
                return this.ConvertFrom(connection.Table<PatientFileTypeSetting>().Where(x => x.ConfigurationId == configurationId));
            }
        }

        public void PersistPatientFilesTypes(IEnumerable<PatientFileType> types)
        {
            lock (patientFileTypeAccessLock)
            {
                // Converting before opening the connection means a null argument throws without
                // touching the database.
                var newTypes = this.ConvertFrom(types);
                using var connection = this.GetPatientFileTypesDatabaseConnection();

                foreach (var newType in newTypes)
                {
                    // Rows are upserted one by one by their composite Id; types absent from the
                    // input keep their existing rows.
                    connection.InsertOrReplace(newType);
                }

                connection.Commit();
            }
        }

        public void ResetPatientFilesTypes()
        {
            lock (patientFileTypeAccessLock)
            {
                using var connection = this.GetPatientFileTypesDatabaseConnection();
                // Dropping the table removes settings for every configuration, not just one; the
                // next connection recreates the table empty.
                connection.DropTable<PatientFileTypeSetting>();
                connection.Commit();
            }
        }

        private Bitmap CreateCircleShape(Activity context, Bitmap bmp)
        {
            // Converts 40 dp into pixels for the current screen density.
            var circleShapeRadius = DeviceHelper.GetDimension(context, ComplexUnitType.Dip, 40);
            var bmpCircle = GraphicsHelper.CreateCircleShape(bmp, circleShapeRadius, context.Resources.GetColor(Resource.Color.imageback_Color));

            return bmpCircle;
        }

        /// <summary>
        /// Loads the default person image and rescales it to the deliverd size
        /// </summary>
        /// <param name="context">The current context this method is called from</param>
        /// <param name="targetWidth">The target image width</param>
        /// <param name="targetHeight">The target image height</param>
        /// <returns>Bitmap image object</returns>
        public Bitmap GetDefaultPersonImage(Activity context, int targetWidth = 0, int targetHeight = 0)
        {
            var target = GraphicsHelper.DecodeResource(
                context.Resources,
                Resource.Drawable.otheruserpicture,
                targetWidth, targetHeight);

            return target;
        }

        public Bitmap GetDefaultSmallPersonImage (Activity context, bool circleShape)
        {
            // The same 40 dp value sets both the decoded size and, through CreateCircleShape, the
            // circle radius.
            var imageSize = DeviceHelper.GetDimension(context, ComplexUnitType.Dip, 40);
            var target = GraphicsHelper.DecodeResource(
                context.Resources,
                Resource.Drawable.otheruserpictureSmall,
                (int)imageSize, (int)imageSize);

            if (circleShape)
            {
                return this.CreateCircleShape(context, target);
            }
            else
            {
                return target;
            }
        }

        public Bitmap GetDefaultTaskImage(Activity context, bool circleShape)
        {
            // Decoded at the resource's native size through BitmapFactory, without the resizing
            // used for the small person image.
            var myBitmap = BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.taskuserpicture);

            if (circleShape)
            {
                return this.CreateCircleShape(context, myBitmap);
            }
            else
            {
                return myBitmap;
            }
        }

        /// <summary>
        /// The storage row for patientfileTypes.db3; it is private, so only the ConvertFrom
        /// overloads map it to and from PatientFileType.
        /// </summary>
        [Table("PatientFileTypeSetting")]
        private class PatientFileTypeSetting
        {
            /// <summary>
            /// Holds the "ConfigurationId_TypeInternal" key built when converting, which makes each
            /// pair unique.
            /// </summary>
            [PrimaryKey]
            public string Id
            { get; set; }
            
            public long ConfigurationId
            {
                get;
                set;
            }

            public string Type
            { get; set; }

            public string TypeInternal
            { get; set; }

            public string TypeName
            { get; set; }

            public long OrderNr
            { get; set; }

            public bool Visible
            { get; set; }
        }

        /// <summary>
        /// A key/value row for config.db3, with the table created by GetConfigDatabaseConnection.
        /// </summary>
        [Table("UserConfiguration")]
        private class UserConfiguration
        {
            [PrimaryKey]
            [Column("_key")]
            public string Key
            {
                get; set;
            }

            public string Value
            {
                get;set;
            }
        }
    }
}
