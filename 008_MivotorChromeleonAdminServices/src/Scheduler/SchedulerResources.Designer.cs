namespace Mivotor.Chromeleon.AdminServices.Scheduler {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class SchedulerResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal SchedulerResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.Chromeleon.AdminServices.Scheduler.SchedulerResources", typeof(SchedulerResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Task creation failed.
        /// </summary>
        internal static string AuditTrailErrorTaskCreationFailed {
            get {
                return ResourceManager.GetString("AuditTrailErrorTaskCreationFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Task removal failed.
        /// </summary>
        internal static string AuditTrailErrorTaskRemovalFailed {
            get {
                return ResourceManager.GetString("AuditTrailErrorTaskRemovalFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Task &#x27;{0}&#x27; created by {1}.
        /// </summary>
        internal static string AuditTrailMessageTaskCreatedBy {
            get {
                return ResourceManager.GetString("AuditTrailMessageTaskCreatedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Task &#x27;{0}&#x27; disabled by {1}.
        /// </summary>
        internal static string AuditTrailMessageTaskDisabledBy {
            get {
                return ResourceManager.GetString("AuditTrailMessageTaskDisabledBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Task &#x27;{0}&#x27; enabled by {1}.
        /// </summary>
        internal static string AuditTrailMessageTaskEnabledBy {
            get {
                return ResourceManager.GetString("AuditTrailMessageTaskEnabledBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Task &#x27;{0}&#x27; removed by {1}.
        /// </summary>
        internal static string AuditTrailMessageTaskRemovedBy {
            get {
                return ResourceManager.GetString("AuditTrailMessageTaskRemovedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Task &#x27;{0}&#x27; updated by {1}.
        /// </summary>
        internal static string AuditTrailMessageTaskUpdatedBy {
            get {
                return ResourceManager.GetString("AuditTrailMessageTaskUpdatedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to     {0}.
        /// </summary>
        internal static string CmSchedulerServiceHost_PrintBindingData_ {
            get {
                return ResourceManager.GetString("CmSchedulerServiceHost_PrintBindingData_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of base addresses: {0}.
        /// </summary>
        internal static string Number_of_base_addresses {
            get {
                return ResourceManager.GetString("Number_of_base_addresses", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}: opening the scheduler service host asynchronously.
        /// </summary>
        internal static string Open_asynchron {
            get {
                return ResourceManager.GetString("Open_asynchron", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}: opening the scheduler service host synchronously.
        /// </summary>
        internal static string Open_synchron {
            get {
                return ResourceManager.GetString("Open_synchron", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error on closing the scheduler WCF host..
        /// </summary>
        internal static string SchedulerErrorOnCLoseWcfHost {
            get {
                return ResourceManager.GetString("SchedulerErrorOnCLoseWcfHost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error on opening the scheduler WCF host..
        /// </summary>
        internal static string SchedulerErrorOnOpenWcfHost {
            get {
                return ResourceManager.GetString("SchedulerErrorOnOpenWcfHost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The scheduler service is faulted..
        /// </summary>
        internal static string SchedulerServiceFaultedMessage {
            get {
                return ResourceManager.GetString("SchedulerServiceFaultedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The scheduler service is stopped..
        /// </summary>
        internal static string SchedulerServiceStoppedMessage {
            get {
                return ResourceManager.GetString("SchedulerServiceStoppedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The scheduler service is listening..
        /// </summary>
        internal static string Service_is_listening {
            get {
                return ResourceManager.GetString("Service_is_listening", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The scheduler service is opening..
        /// </summary>
        internal static string Service_is_opening {
            get {
                return ResourceManager.GetString("Service_is_opening", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The service host has {0} channel dispatchers..
        /// </summary>
        internal static string Servicehost_has__0__ChannelDispatchers {
            get {
                return ResourceManager.GetString("Servicehost_has__0__ChannelDispatchers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {2}: binding name: {0}, URI: {1}.
        /// </summary>
        internal static string Start__2__Binding_name___0__Uri__1 {
            get {
                return ResourceManager.GetString("Start__2__Binding_name___0__Uri__1", resourceCulture);
            }
        }
    }
}
