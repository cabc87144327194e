namespace Mivotor.Chromeleon.Discovery.Client.Properties
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Mivotor.Chromeleon.Discovery.Client.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Looks up a localized string similar to Shared folder
        /// </summary>
        internal static string FileBased
        {
            get { return ResourceManager.GetString("FileBased", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Discovery server
        /// </summary>
        internal static string WcfBased
        {
            get { return ResourceManager.GetString("WcfBased", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to get the services from discovery.
        /// </summary>
        internal static string GetServicesFailed
        {
            get { return ResourceManager.GetString("GetServicesFailed", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The discovery location is not valid.
        /// </summary>
        internal static string InvalidDiscoveryLocation
        {
            get { return ResourceManager.GetString("InvalidDiscoveryLocation", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to publish the service in discovery.
        /// </summary>
        internal static string PublishFailed
        {
            get { return ResourceManager.GetString("PublishFailed", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to subscribe to discovery.
        /// </summary>
        internal static string SubscribeFailed
        {
            get { return ResourceManager.GetString("SubscribeFailed", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to unpublish the service from discovery.
        /// </summary>
        internal static string UnpublishFailed
        {
            get { return ResourceManager.GetString("UnpublishFailed", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to unsubscribe from discovery.
        /// </summary>
        internal static string UnsubscribeFailed
        {
            get { return ResourceManager.GetString("UnsubscribeFailed", resourceCulture); }
        }
    }
}
