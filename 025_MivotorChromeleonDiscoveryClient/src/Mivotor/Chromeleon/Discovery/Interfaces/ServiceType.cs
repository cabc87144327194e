namespace Mivotor.Chromeleon.Discovery.Interfaces
{
	/// <summary>
	/// The kinds of services published in discovery.
	/// </summary>
	public enum ServiceType
	{
		Null,
		All,
		Error,
		Discovery,
		DataServer,
		DataVault,
		InstrumentServer,
		Instrument,
		Client,
		UserExperiencePanel,
		UserExperiencePanelSet,
		Workstation,
		Subscriber,
		ExportedStateManager,
		LocalSiteSettings,
		ChromeleonServer,
		NamingService,
		Job,
		HPLCSystemSynchronizationService,
		Curves,
		Store,
		Solver,
		Log,
		ReservedForInternalTestPurposesOnly2,
		DataSourceHost,
		/// <summary>A Chromeleon 6 (legacy) data source served by a data vault server.</summary>
		DataV6Service,
		/// <summary>The software updater service of a computer.</summary>
		Updater,
		/// <summary>The print service of a computer.</summary>
		PrintServer,
		/// <summary>A printer that a print service offers.</summary>
		Printer
	}
}
