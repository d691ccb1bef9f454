/*
 * Android application object that sets up the TinyIoC container, tracks activities and crashes,
 * and holds app-wide state such as the sync data cache, inspection list, templates and current
 * user. Both constructors run InitTinyIoC; OnCreate then registers lifecycle callbacks and two
 * global exception handlers. The Construct methods resolve services from the container and feed
 * each one its dependencies (context, serializer, compressor, REST URLs), and only two of them
 * keep the result in a field. On an unhandled managed exception the app logs it, starts Home as a
 * new task and finishes the stored activity. ItemListAdapter renders ItemForList rows with a
 * checkbox, truncated text, note and photo count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TinyIoC;
using TinyMessenger;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ModelsMobileCore;
using ModelsMFA;


namespace HorizonForAndroid
{
	[Android.Runtime.Preserve(AllMembers = true)]
    [Application (Name="horizonforandroid.HorizonForAndroidApp", Enabled =true)]
    public class HorizonForAndroidApp : Application, iHorizonMobileApp, Application.IActivityLifecycleCallbacks
    {
       /// <summary>
       /// Static, so the last circle size and colour chosen survive across activities for the life
       /// of the process; they start as Large and Red.
       /// </summary>
       public static CircleSize LastSelectedCircleSize = CircleSize.Large;
       public static CircleColor LastSelectedCircleColor = CircleColor.Red;
        public bool LoadTestingModeOn = false;
        Activity _currentActivity;
        
       /// <summary>
       /// Used by the Xamarin runtime when Android creates the application object from Java.
       /// </summary>
       public HorizonForAndroidApp(IntPtr handle, JniHandleOwnership transfer):base(handle, transfer)
        {
            InitTinyIoC();
        }

        /// <summary>
        /// Parameterless form used by the crash handler, which needs an instance only to build the
        /// restart intent; InitTinyIoC then returns early because the container is already filled.
        /// </summary>
        public HorizonForAndroidApp()
        {
            InitTinyIoC();
        }

        /// <summary>
        /// The handlers attached here stay attached for the life of the process; this method does
        /// not call base.OnCreate.
        /// </summary>
        public override void OnCreate()
        {
            RegisterActivityLifecycleCallbacks(this);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(currentDomain_UnhandledException);
            Android.Runtime.AndroidEnvironment.UnhandledExceptionRaiser += androidEnvironment_UnhandledExceptionRaiser;
        }

        /// <summary>
        /// Only the lifecycle callbacks are removed; the two exception handlers stay attached.
        /// </summary>
        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

       

        /// <summary>
        /// The Created, Started and Resumed callbacks each point the CurrentActivity plugin at the
        /// given activity, so it follows whichever activity last came forward; the empty callbacks
        /// exist because the interface requires them.
        /// </summary>
        public void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState)
        {
           Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }
        public void OnActivityDestroyed(Activity activity)
        {
        }
        public void OnActivityPaused(Activity activity)
        {
        }
        public void OnActivityResumed(Activity activity)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }
        public void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState)
        {
        }
        public void OnActivityStarted(Activity activity)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }
        public void OnActivityStopped(Activity activity)
        {
        }

       
        /// <summary>
        /// Returns only what was last passed to SetCurrentActivity; the lifecycle callbacks above
        /// update the plugin, not this field.
        /// </summary>
        public Activity GetCurrentActivity()
        {
            return this._currentActivity;
        }
        public void SetCurrentActivity(Activity currentActivity)
        {
            this._currentActivity = currentActivity;
        }

        
        /// <summary>
        /// Logs the Java-side exception's message and stack trace; any failure while logging is
        /// swallowed so the handler itself never throws, and e.Handled is left unset.
        /// </summary>
        private void androidEnvironment_UnhandledExceptionRaiser(object sender, Android.Runtime.RaiseThrowableEventArgs e)
        {
            try
            {
                var errorLogger = this.ConstructErrorLogger();
                errorLogger.LogException("global AndroidEnvironment_UndhandledExceptionRaiser", e.Exception.Message, e.Exception.StackTrace);
            }
            catch { }
        }

        /// <summary>
        /// Builds the logged text from the exception object's type name, adding ": message" when it
        /// is an Exception, e.g. "System.InvalidOperationException: bad state"; a non-Exception
        /// object logs its type name only, with an empty stack trace.
        /// </summary>
        private void currentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                var errorLogger = this.ConstructErrorLogger();
                var exStr =  e.ExceptionObject.GetType().ToString();
                var stackTrace = string.Empty;
                if (e.ExceptionObject is Exception)
                {
                    exStr = string.Format("{0}: {1}", exStr, (e.ExceptionObject as Exception).Message);
                    stackTrace = (e.ExceptionObject as Exception).StackTrace;
                }
                

                errorLogger.LogException("global currentDomain_UnhandledException",exStr, stackTrace );
            }
            catch { }

            // Runs after the try block, so it happens even when logging fails, but an error here
            // is not caught; Home is started from the application context, and the activity
            // finished is the one from GetCurrentActivity.
            var homeIntent = new HorizonForAndroidApp().ApplicationRestartedWithEmptyCachesHandler(this.GetCurrentActivity());
            StartActivity(homeIntent);
           this.GetCurrentActivity().Finish();
            
        }
        

		public CurrentRWContext RWContext { get; set; }

        public const long MINIMUM_KB_FOR_OPERATION = 10000;
		public Dictionary<int, List<int>> DDItemsByCategoryLookupCache { get; set; }
		public HorizonLearnerDataCache LearnerData { get; set; }
        ModelsMobileCoreProtobuf.JSONSyncPackage _dataCache;
        /// <summary>
        /// Created lazily as an empty package (no inspection data, empty Guid user), so the getter
        /// never returns null; assigning null just makes the next read build a fresh empty package.
        /// </summary>
        public ModelsMobileCoreProtobuf.JSONSyncPackage DataCache
        {
            get
            {
                if (this._dataCache == null)
                {
                    _dataCache = new ModelsMobileCoreProtobuf.JSONSyncPackage()
                    {
                        InspectionData = new List<ModelsMobileCoreProtobuf.JSONInspectionData>(),
                        UserID = default(Guid)
                    };
                }
                return this._dataCache;
            }
            set { this._dataCache = value; }
        }
		public List<JSONTemplate> Templates { get; set; }
        List<InspectionForList> _inspectionsForList;
        /// <summary>
        /// Same lazy rule as DataCache: never null on read, and setting null resets it to an empty
        /// list.
        /// </summary>
        public List<InspectionForList> Inspections
        {
            get
            {
                if (this._inspectionsForList == null)
                {
                    _inspectionsForList = new List<InspectionForList>();
                }
                return this._inspectionsForList;
            }
            set { this._inspectionsForList = value; }
        }
        /// <summary>
        /// Resolves the ProtoBuf-named writer and writes DataCache, which writes an empty package
        /// when nothing was loaded.
        /// </summary>
        public void WriteDataCacheToDisk()
        {
            var inspectionDataCacheWriterProto = this.ConstructInspectionDataCacheWriter();
            inspectionDataCacheWriterProto.WriteToDisk(this.DataCache);
            
        }
        public Guid CurrentUserID { get; set; }
        public string CurrentUsername { get; set; }
        public int LearnerPrivilege { get; set; }
        public List<JSONCategory> Categories { get; set; }
        public List<JSONTaskTimeLocCostListItem> TaskTimeLocCostItems { get; set; }
        public bool HideFirst9Tabs { get; set; }
        public List<SearchItemForList> AllItemsForRWSearch {get;set;}
        public bool ShowedGalleryHelpMessageOnce { get; set; }

        /// <summary>
        /// The event name is the enum member's name; the Username metric is whatever
        /// CurrentUsername holds, which may still be null before login.
        /// </summary>
        public void HorizonMobileLogEvent(AppLoggingConstants.HorizonMobileAppEvents logEvent)
        {
            var eventName = logEvent.ToString();
            var metrics = new Dictionary<string, string>();
            metrics.Add("Username", CurrentUsername);
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventName, metrics);
        }

		#region Constructors
		/// <summary>
		/// Called from both constructors, so it must tolerate running more than once per process.
		/// </summary>
		public void InitTinyIoC()
		{
            ModelsMobileCore.IHardwareInfoGetter hardwareInfoGetter;
            // If IHardwareInfoGetter already resolves, the container was filled by an earlier
            // instance, so returning here avoids registering everything a second time.
            if (TinyIoCContainer.Current.TryResolve<ModelsMobileCore.IHardwareInfoGetter>(new NamedParameterOverloads() { { "context", this}}, out hardwareInfoGetter))
            {
                return;

            }
            // These plain registrations use TinyIoC's default singleton lifetime, so every resolve
            // of these interfaces shares one instance.
            TinyIoCContainer.Current.Register<ModelsMobileCore.IHttpUtil, ModelsMobileCore.HttpUtil>();
            TinyIoCContainer.Current.Register<TinyMessenger.ITinyMessengerHub, TinyMessenger.TinyMessengerHub>();
            // Registers this application object itself, so services asking for
            // Android.App.Application get the first instance that filled the container.
            TinyIoCContainer.Current.Register<Android.App.Application>(this);
            TinyIoCContainer.Current.Register<IRESTUrls, RESTUrls>();
            TinyIoCContainer.Current.Register<ICompressable, CompressionToMemoryUtil>();
            //normally use TinyIoC out of box settings; however, since most platform clases extend from Activity; they need the same new platform hardware context object in each
            //  call to be able to pass correctly into constructors and enable escape path constructor calls, so I made them MultiInstance
            TinyIoCContainer.Current.Register<IAppConfigStringReaderWriter, PlatformAPIWrapperAndroid>().AsMultiInstance();
            TinyIoCContainer.Current.Register<IAppTextFileReaderWriter, PlatformAPIWrapperAndroid>().AsMultiInstance();
            TinyIoCContainer.Current.Register<IHardwareInfoGetter, PlatformAPIWrapperAndroid>().AsMultiInstance();
            TinyIoCContainer.Current.Register<IInternetConnectionChecker, PlatformAPIWrapperAndroid>().AsMultiInstance();
            TinyIoCContainer.Current.Register<ILoginService, HorizonLoginService>().AsMultiInstance();
            TinyIoCContainer.Current.Register<ILocalHorizonLoginSettingsReaderWriter, HorizonLoginService>().AsMultiInstance();
            // Named registrations let one interface have two implementations; the matching Resolve
            // calls must pass the same name ("JSON" or "ProtoBuf") to pick one.
            TinyIoCContainer.Current.Register(typeof(IHorizonSerializable), typeof(ModelsMobileCore.JSONHelper), "JSON").AsMultiInstance();
           
            TinyIoCContainer.Current.Register(typeof(IHorizonProtoBufferSerializable), typeof(ModelsMobileCore.ProtoBufHelper), "ProtoBuf").AsMultiInstance();
            // IInspectionDataCacheWriter is registered twice, as ProtoBuf and JSON;
            // ConstructInspectionDataCacheWriter and ConstructInspectionDataCacheWriterOld choose
            // between them by name.
            TinyIoCContainer.Current.Register(typeof(IInspectionDataCacheWriter), typeof(ModelsMobileCore.InspectionDataCacheWriter), "ProtoBuf").AsMultiInstance();
            TinyIoCContainer.Current.Register(typeof(IInspectionDataCacheWriter), typeof(ModelsMobileCore.JSONInspectionDataCacheWriter), "JSON").AsMultiInstance();

            TinyIoCContainer.Current.Register<ISystemStatusBarNotifier, PlatformAPIWrapperAndroid>().AsMultiInstance();
            TinyIoCContainer.Current.Register<IHorizonErrorLogger, ErrorLogUtil>().AsMultiInstance();
            TinyIoCContainer.Current.Register<IInspectionsForListCacheWriter, InspectionsForListCacheWriter>().AsMultiInstance();
            TinyIoCContainer.Current.Register<ISystemEmailer, PlatformAPIWrapperAndroid>().AsMultiInstance();

            TinyIoCContainer.Current.Register<IDiskInfo, PlatformAPIWrapperAndroid>().AsMultiInstance();
            TinyIoCContainer.Current.Register<IJSONSyncPackageService, JSONSyncPackageService>().AsMultiInstance();

            TinyIoCContainer.Current.Register<IMobileEntryHtmlLoggingService, MobileEntryHtmlLoggingService>().AsMultiInstance();
            TinyIoCContainer.Current.Register<iHtmlReportBuilder, HtmlReportBuilder>().AsMultiInstance(); 
            TinyIoCContainer.Current.Register<IHorizonMobileInspectionListService, HorizonMobileInspectionListService>().AsMultiInstance();
            TinyIoCContainer.Current.Register<IHideFirstNineTabsLogic, HideFirstNineTabsLogic>().AsMultiInstance();
            TinyIoCContainer.Current.Register<ISpeedWriteLogic, SpeedWriteLogic>().AsMultiInstance();
            TinyIoCContainer.Current.Register<IHorizonMobileInvoicePaymentService, HorizonMobileInvoicePaymentService>().AsMultiInstance();
            TinyIoCContainer.Current.Register<ITitlePagePhotoService, TitlePagePhotoService>().AsMultiInstance();
        }
        /// <summary>
        /// Static, so the count is shared across instances and persists for the process lifetime.
        /// </summary>
        static int _itemEntryCounter = 0;
        /// <summary>
        /// example: "LogItemCreateForBackgroundEntryBackupRoutine" - but any high user interaction repetitive mobile logging could benefit from this
        /// </summary>
        public void LogItemCreateForBackgroundEntryBackupRoutine()
        {
            //indicator mobile logging has been enabled by App.config setting
            var appConfigReadWriter = this.ConstructAppConfigStringReaderWriter();
            // Only the text "FALSE" in any case turns the routine off; any other value, including
            // an empty one, keeps it on.
            var autoBackupSetting = appConfigReadWriter.ReadConfigString("UseAutoHtmlMobileLogging");
            if (autoBackupSetting.ToUpper() == "FALSE")
            {
                return;
            }
            // Fires every tenth call: calls one to nine only count, the tenth resets the counter
            // to 0 and sends one upload, the twentieth sends the next, and so on.
            _itemEntryCounter++;
            if (_itemEntryCounter >= 10)
            {
                _itemEntryCounter = 0;
                // The inspection and its index are captured before the task starts, so a change of
                // the current inspection in between does not pair it with another's data.
                var inspection = this.RWContext.Inspection;
                // Looks up the position of the current inspection in DataCache.InspectionData so
                // the report pairs the inspection with its own entry data.
                var idx = this.DataCache.InspectionData.GetIndexForInspectionID(inspection.InspectionID);
                Task.Factory.StartNew(() =>
                {
                    var loggingService = this.ConstructMobileEntryLoggingService();
                    // Runs on a thread-pool thread and reads DataCache when it runs, so entries
                    // added or removed in between can shift what idx points to.
                    loggingService.LogMobileEntriesAsHtmlToRemoteServer(inspection.InspectionID, this.ConstructHtmlReportBuilder().GetReportDataAsHtml(this, true, inspection, this.DataCache.InspectionData[idx]));
                }).ContinueWith(tsk =>
                {
                    // The continuation runs only on fault, so tsk.Exception is set; returning true
                    // from Handle marks every inner exception handled, so nothing is rethrown and
                    // errors only go to the console.
                    AggregateException exception = tsk.Exception.Flatten();
                    exception.Handle(ex =>
                    {
                        Console.WriteLine("LogItemCreateForBackgroundEntryBackupRoutine error:" + ex.Message);
                        return true;
                    });
                }, TaskContinuationOptions.OnlyOnFaulted);
            }
        }

        /// <summary>
        /// One background task sends the inspections in order; an inspection with no matching entry
        /// in Inspections is skipped, and an exception stops the ones after it and is only written
        /// to the console.
        /// </summary>
        public void LogAllMobileEntriesAsHtmlToRemoteServer(List<ModelsMobileCoreProtobuf.JSONInspectionData> inspectionsForLogging)
        {

            Task.Factory.StartNew(() =>
            {
                var loggingService = this.ConstructMobileEntryLoggingService();

                for (int i = 0; i < inspectionsForLogging.Count; i++)
                {
                    // Matches the list entry by InspectionID; the first match is used if there are
                    // duplicates.
                    var inspectionForList = Inspections.Where(y => y.InspectionID == inspectionsForLogging[i].InspectionID).FirstOrDefault();
                    if (inspectionForList != null)
                    {
                        loggingService.LogMobileEntriesAsHtmlToRemoteServer(inspectionsForLogging[i].InspectionID, this.ConstructHtmlReportBuilder().GetReportDataAsHtml(this, true, inspectionForList, inspectionsForLogging[i]));
                    }
                }
            }).ContinueWith(tsk =>
                {
                    AggregateException exception = tsk.Exception.Flatten();
                    exception.Handle(ex =>
                    {
                        Console.WriteLine("Error:" + ex.Message);
                        return true;
                    });
                }, TaskContinuationOptions.OnlyOnFaulted);
        }

        #endregion Constructors
        #region accessors

        /// <summary>
        /// Builds a new logger on each call, because the logger and its file writer are
        /// multi-instance; the file writer receives this application as its context and the JSON
        /// serializer.
        /// </summary>
        public IHorizonErrorLogger ConstructErrorLogger()
        {
            return TinyIoCContainer.Current.Resolve<IHorizonErrorLogger>(new NamedParameterOverloads() { 
          { "fileWriter", TinyIoCContainer.Current.Resolve<IAppTextFileReaderWriter>(new NamedParameterOverloads() { { "context", this } }) },        
          { "serializer", this.ConstructSerializer() }});
        }
        /// <summary>
        /// Resolves the "JSON" serializer and hands it the shared singleton compressor.
        /// </summary>
        public ModelsMobileCore.IHorizonSerializable ConstructSerializer()
        {
            return TinyIoCContainer.Current.Resolve<ModelsMobileCore.IHorizonSerializable>("JSON", new NamedParameterOverloads() { { "compresser", this.ConstructCompressor() } });
        }
        /// <summary>
        /// Same as ConstructSerializer but picks the "ProtoBuf" registration.
        /// </summary>
        public ModelsMobileCore.IHorizonProtoBufferSerializable ConstructProtoBufSerializer()
        {
            return TinyIoCContainer.Current.Resolve<ModelsMobileCore.IHorizonProtoBufferSerializable>("ProtoBuf", new NamedParameterOverloads() { { "compresser", this.ConstructCompressor() } });
        }
        public ModelsMobileCore.ICompressable ConstructCompressor()
        {
            return TinyIoCContainer.Current.Resolve<ModelsMobileCore.ICompressable>();
        }
        public ModelsMobileCore.ISystemStatusBarNotifier ConstructSystemStatusBarNotifier()
        {
            // Some resolvers pass this application as "context" and others pass BaseContext, so
            // the platform wrapper sees different context objects depending on which method built
            // it.
            return TinyIoCContainer.Current.Resolve<ModelsMobileCore.ISystemStatusBarNotifier>(new NamedParameterOverloads() { { "context", this } });
        }
        public ModelsMobileCore.IRESTUrls ConstructRESTUrls()
        {
            return TinyIoCContainer.Current.Resolve<ModelsMobileCore.IRESTUrls>();
        }
        public ModelsMobileCore.IHardwareInfoGetter ConstructHardwareInfoGetter()
        {
            return TinyIoCContainer.Current.Resolve<ModelsMobileCore.IHardwareInfoGetter>(new NamedParameterOverloads() { { "context", this } });
        }
        public ModelsMobileCore.ISystemEmailer ConstructSystemEmailer()
        {
            // Uses BaseContext rather than the application object as the context.
            return TinyIoCContainer.Current.Resolve<ModelsMobileCore.ISystemEmailer>(new NamedParameterOverloads() { { "context", this.BaseContext } });
        }
        public ModelsMobileCore.IAppTextFileReaderWriter ConstructAppTextFileReaderWriter()
        {
            return TinyIoCContainer.Current.Resolve<ModelsMobileCore.IAppTextFileReaderWriter>(new NamedParameterOverloads() { { "context", this.BaseContext } });
        }
        public ModelsMobileCore.IInspectionsForListCacheWriter ConstructInspectionsForListCacheWriter()
        {
            return TinyIoCContainer.Current.Resolve<IInspectionsForListCacheWriter>(new NamedParameterOverloads() { { "fileWriter", this.ConstructAppTextFileReaderWriter() }, { "serializer", this.ConstructSerializer() } });
        }
        public ModelsMobileCore.IInspectionDataCacheWriter ConstructInspectionDataCacheWriter()
        {
            // The writer used by WriteDataCacheToDisk; each call also builds a fresh file writer,
            // ProtoBuf serializer and error logger.
            return TinyIoCContainer.Current.Resolve<ModelsMobileCore.IInspectionDataCacheWriter>("ProtoBuf", new NamedParameterOverloads() { { "fileWriter", this.ConstructAppTextFileReaderWriter() }, { "serializer", this.ConstructProtoBufSerializer() }, { "errorLogger", this.ConstructErrorLogger() } });
        }
        public ModelsMobileCore.IInspectionDataCacheWriter ConstructInspectionDataCacheWriterOld()
        {
            // The JSON-named variant, built from the JSON serializer instead of the ProtoBuf one.
            return TinyIoCContainer.Current.Resolve<ModelsMobileCore.IInspectionDataCacheWriter>("JSON", new NamedParameterOverloads() { { "fileWriter", this.ConstructAppTextFileReaderWriter() }, { "serializer", this.ConstructSerializer() }, { "errorLogger", this.ConstructErrorLogger() } });
        }
        public IAppConfigStringReaderWriter ConstructAppConfigStringReaderWriter()
        {
            return TinyIoCContainer.Current.Resolve<IAppConfigStringReaderWriter>(new NamedParameterOverloads() { { "context", this.BaseContext } });
        }
        public ModelsMobileCore.ILocalHorizonLoginSettingsReaderWriter ConstructLocalHorizonLoginSettingsReaderWriter()
        {

            // Built from the same five dependencies as ConstructLoginService, because
            // HorizonLoginService is registered for both interfaces.
            return TinyIoCContainer.Current.Resolve<ModelsMobileCore.ILocalHorizonLoginSettingsReaderWriter>(new NamedParameterOverloads(){
                {"messageHub",this.MessageHub},
                {"configReaderWriter", this.ConstructAppConfigStringReaderWriter()},
                {"restUrls", this.ConstructRESTUrls()},
                {"serializer", this.ConstructSerializer()},
                {"hardwareInfo", this.ConstructHardwareInfoGetter()}
            });
        }
        public ModelsMobileCore.IHttpUtil ConstructHttpUtil()
        {
            return TinyIoCContainer.Current.Resolve<ModelsMobileCore.IHttpUtil>();
        }
        
        public ILoginService ConstructLoginService()
        {

            return TinyIoCContainer.Current.Resolve<ILoginService>(new NamedParameterOverloads(){
             {"messageHub", this.MessageHub },
             {"configReaderWriter", this.ConstructAppConfigStringReaderWriter()},
             {"restUrls", this.ConstructRESTUrls()},
             {"serializer", this.ConstructSerializer()},
             {"hardwareInfo", this.ConstructHardwareInfoGetter()} });
        }

        public ModelsMobileCore.IInternetConnectionChecker ConstructInternetConnectionChecker()
        {
            return TinyIoCContainer.Current.Resolve<ModelsMobileCore.IInternetConnectionChecker>(new NamedParameterOverloads() { { "context", this } });
        }

        public ModelsMobileCore.IDiskInfo ConstructDiskInfo()
        {
            return TinyIoCContainer.Current.Resolve<ModelsMobileCore.IDiskInfo>(new NamedParameterOverloads() { { "context", this } });
        }

     
        IJSONSyncPackageService _jsonSyncPackageService;
        /// <summary>
        /// Resolved once and kept in a field, so later calls return the same service with the hub,
        /// URLs and serializer it got the first time.
        /// </summary>
        public ModelsMobileCore.IJSONSyncPackageService ConstructJSONSyncPackageService()
        {
            if (this._jsonSyncPackageService == null)
            {
                this._jsonSyncPackageService = TinyIoCContainer.Current.Resolve<IJSONSyncPackageService>(new NamedParameterOverloads() { { "messageHub", this.MessageHub }, { "restUrls", this.ConstructRESTUrls() }, { "serializer", this.ConstructSerializer() } });
            }
            return this._jsonSyncPackageService;
        }
        IMobileEntryHtmlLoggingService _mobileLoggingService;
        /// <summary>
        /// Also cached after the first call, so both background logging routines share one logging
        /// service.
        /// </summary>
        public IMobileEntryHtmlLoggingService ConstructMobileEntryLoggingService()
        {
            if (this._mobileLoggingService == null)
            {
                this._mobileLoggingService = TinyIoCContainer.Current.Resolve<IMobileEntryHtmlLoggingService>(new NamedParameterOverloads() { { "restUrls", this.ConstructRESTUrls() }, { "compresser", ConstructCompressor() }, { "inetConnChecker", this.ConstructInternetConnectionChecker() } });
            }
            return this._mobileLoggingService;

        }

        public iHtmlReportBuilder ConstructHtmlReportBuilder()
        {
            return TinyIoCContainer.Current.Resolve<iHtmlReportBuilder>();
        }
        public ModelsMobileCore.IHorizonMobileInspectionListService ConstructInspectionListService()
        {
            return TinyIoCContainer.Current.Resolve<ModelsMobileCore.IHorizonMobileInspectionListService>(new NamedParameterOverloads() { { "restUrls", this.ConstructRESTUrls() }, { "serializer", this.ConstructSerializer() } });

        }
        public ModelsMobileCore.IHideFirstNineTabsLogic ConstructHideFirstNineTabsLogic()
        {
            //no args needed; all settings gathered from other mobile settings
            return TinyIoCContainer.Current.Resolve<ModelsMobileCore.IHideFirstNineTabsLogic>();
        }
        public ModelsMobileCore.ISpeedWriteLogic ConstructSpeedWriteLogic()
        {
            //no args needed; all settings gathered from other mobile settings
            return TinyIoCContainer.Current.Resolve<ModelsMobileCore.ISpeedWriteLogic>();
        }

        public ModelsMobileCore.IHorizonMobileInvoicePaymentService ConstructInvoicePaymentService()
        {
            // Basic-auth values are copied when the service is built, so CurrentUsername and
            // CurrentUserID must be set before calling; the password field gets CurrentUserID's
            // string form.
            var result = TinyIoCContainer.Current.Resolve<ModelsMobileCore.IHorizonMobileInvoicePaymentService>(new NamedParameterOverloads() { { "restUrls", this.ConstructRESTUrls() }, { "serializer", this.ConstructSerializer() } });
            result.UsernameForBasicAuth = this.CurrentUsername;
            result.PasswordForBasicAuth = this.CurrentUserID.ToString();
            return result;
        }

        public ModelsMobileCore.ITitlePagePhotoService ConstructTitlePagePhotoService()
        {
            return TinyIoCContainer.Current.Resolve<ModelsMobileCore.ITitlePagePhotoService>(new NamedParameterOverloads() { { "restUrls", this.ConstructRESTUrls() }, { "serializer", this.ConstructSerializer() } });
        }
        

        /// <summary>
        /// Resolves the hub on every read; because it is registered as a singleton, each read
        /// returns the same hub.
        /// </summary>
        public ITinyMessengerHub MessageHub
        {
            get
            {
                return TinyIoCContainer.Current.Resolve<ITinyMessengerHub>();
            }
        }
        #endregion accessors
        #region Main

        /// <summary>
        /// Returns an empty string when the package info cannot be read.
        /// </summary>
        public string GetVersionName()
        {
            string version = "";
            try
            {
                version = this.PackageManager.GetPackageInfo(this.ApplicationInfo.PackageName, 0).VersionName;
            }
            catch (Exception)
            {
            }
            return version;
        }

        #endregion
        /// <summary>
        /// Home is started with NEW_TASK, since the crash handler starts it from the Application
        /// context, where Android requires that flag.
        /// </summary>
        public Intent ApplicationRestartedWithEmptyCachesHandler(Activity actForm)
        {
            // Home's intent carries only the NewTask flag, so other activities already on the
            // stack are not cleared.
            var homeIntent = new Intent(actForm, typeof(Home));

            homeIntent.SetFlags(ActivityFlags.NewTask);
            return homeIntent;
        }

    }

    #region Adapters
    /// <summary>
    /// Lists ItemForList entries in a ListView using the ListItemViewForItemRow layout; Items must
    /// be assigned before the adapter is used, since Count and GetView read it directly.
    /// </summary>
    public class ItemListAdapter : BaseAdapter
    {
        private Activity _context;

        public ItemListAdapter(Activity context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns the position itself, not the item; callers that need the item read
        /// Items[position].
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return Items.Count; }
        }

        /// <summary>
        /// The row ID is the item's own ID, not its position.
        /// </summary>
        public override long GetItemId(int position)
        {
            return Items[position].ID;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {


            var item = Items[position];

            // Reuses the recycled row view when Android supplies one and inflates a new row only
            // otherwise, so every view field set below must be set on both paths.
            var view = convertView ?? _context.LayoutInflater.Inflate(
                Resource.Layout.ListItemViewForItemRow,
                parent, false);

            var itemTextForDisplay = string.Format("{0}", item.DisplayText);
            var imgSelectedIndicator = view.FindViewById<ImageView>(Resource.Id.imgItemSelectedIndicator);
            if (item.Selected)
            {
                imgSelectedIndicator.SetImageResource(Android.Resource.Drawable.CheckboxOnBackground);
                // Selected rows get a checked box tinted green with alpha 100; unselected rows get
                // an unchecked box with a fully transparent white filter, which clears a tint left
                // on a recycled view.
                imgSelectedIndicator.SetColorFilter(new Android.Graphics.Color(10, 244, 10, 100));
            }
            else
            {

                imgSelectedIndicator.SetImageResource(Android.Resource.Drawable.CheckboxOffBackground);
                imgSelectedIndicator.SetColorFilter(new Android.Graphics.Color(255, 255, 255, 0));
            }
            // The using blocks dispose only the managed wrappers returned by FindViewById, not the
            // views in the row.
            using (var itemText = view.FindViewById<TextView>(Resource.Id.text1))
            {
                // Caps the displayed item text at 70 characters.
                itemText.SetText(itemTextForDisplay.GetMaxCharsFromString(70), TextView.BufferType.Normal);
            }
            using (var noteAndPhotoCountText = view.FindViewById<TextView>(Resource.Id.itemNoteAndPhotoCountDisplay))
            {
                var extraInformation = string.Empty;
                // A note is shown only for items with a positive ID and non-blank text, capped at
                // 32 characters, e.g. note "Leak" with 2 photos gives "[Leak] (2 photos)".
                if ((!string.IsNullOrEmpty(item.Note.Trim())) && (item.ID > 0))
                {
                    extraInformation = string.Format("[{0}] ", item.Note.GetMaxCharsFromString(32));
                }
                if (item.PhotoCount > 0)
                {
                    extraInformation += string.Format("({0} photos)", item.PhotoCount.ToString());
                }
                // Trim drops the trailing space left when a note is shown without photos, so
                // "[Leak] " becomes "[Leak]"; with neither note nor photos the text is empty.
                noteAndPhotoCountText.SetText(extraInformation.Trim(), TextView.BufferType.Normal);
            }
           
            return view;
        }

		#region accessors

		public List<ItemForList> Items { get; set; }

		#endregion
    }

    #endregion Adapters
}
