namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
   using System;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.Diagnostics.CodeAnalysis;
   using System.Linq;
   using System.Reflection;
   using Mivotor.Chromeleon.Data;
   using Mivotor.Chromeleon.Instruments.Client;
   using Mivotor.Chromeleon.UserInterface.InstrumentControls;
   using Mivotor.Common.Configuration;
   using Mivotor.Common.Serialization;
   using Mivotor.Common.Utilities;

   /// <summary>
   /// A binding list of <see cref="InstrumentStatusItem"/> objects with <see cref="System.ComponentModel.ITypedList"/>
   /// implementation for use in a <see cref="InstrumentStatusList"/> grid.
   /// </summary>
   public class InstrumentStatusCollection : BindingList<InstrumentStatusItem>, IConnectionDemandsProvider, INotifyPropertyChanged, ITypedList, IDisposable
   {
      private static readonly string m_InstrumentFilterSettingName = "InstrumentFilter";
      private static PropertyDescriptorCollection m_ItemProperties;
      private EventManager m_InitializedManager = new EventManager();
      private IInstrumentAccess m_InstrumentAccess;
      private IProcedure m_Procedure;
      private EnumSerializationAdapter<Mivotor.Common.Controls.FilterBarViewOption> m_FilterOption;
      private string m_FilterText;

      /// <summary>
      /// Initialization constructor.
      /// </summary>
      public InstrumentStatusCollection()
      {
         // This runs before the saved filter is read, so m_FilterOption may still be null if
         // initialization completes synchronously.
         this.InstrumentAccess = new InstrumentAccess();

         // Read the existing instrument filter from the user settings.
         if (!CmConfiguration.TryReadUserSetting(ProcedureConsoleView.eWorkflowConsolePreferencesSection, m_InstrumentFilterSettingName, out m_FilterOption))
         {
            // This default is used when no setting was saved or it could not be read.
            m_FilterOption = new EnumSerializationAdapter<Mivotor.Common.Controls.FilterBarViewOption>(Mivotor.Common.Controls.FilterBarViewOption.Local);
         }
      }

      /// <summary>
      /// Specifies an event that is raised when the initialization is complete.
      /// </summary>
      public event EventHandler Initialized
      {
         add
         {
            this.m_InitializedManager.Add(value);
         }

         remove
         {
            this.m_InitializedManager.Remove(value);
         }
      }

      /// <summary>
      /// Gets a collection of property descriptors that describe the properties provided by this list.
      /// </summary>
      /// <value>A collection of property descriptors that describe the properties provided by this list.</value>
      public static PropertyDescriptorCollection ItemProperties
      {
         get
         {
            // Create PropertyDescriptorCollection (only once) for the items managed by this list.
            if (m_ItemProperties == null)
            {
               Type type = typeof(InstrumentStatusItem);
               TypeConverter converter = TypeDescriptor.GetConverter(type);
               if (converter != null && converter.GetPropertiesSupported())
               {
                  // Attributes.BindableYes is very important to make the item properties bindable.
                  m_ItemProperties = converter.GetProperties(null, type, new Attribute[] { new BindableAttribute(true) });
               }
            }

            return m_ItemProperties;
         }
      }

      /// <summary>
      /// Gets a value indicating whether the list is initialized.
      /// </summary>
      /// <value>
      /// true if the list is initialized; otherwise, false.
      /// </value>
      public bool IsInitialized { get; private set; }

      /// <summary>
      /// Gets all the instruments in all of the scopes.
      /// </summary>
      public IList<IInstrument> AllInstruments
      {
         get
         {
            IList<IInstrument> allInstruments;
            // When the sequence definition lists associated instruments, only those are shown, and
            // never the full InstrumentAccess list, even if none of them can be resolved.
            if (this.Procedure != null && this.Procedure.SequenceDefinition != null && this.Procedure.SequenceDefinition.AssociatedInstruments.Count > 0)
            {
               // This report is checked out and has associated instruments.
               // For now, show only these associated instruments.
               allInstruments = this.AssociatedInstruments;
            }
            else
            {
               allInstruments = this.InstrumentAccess.Instruments;
            }

            return allInstruments;
         }
      }

      /// <summary>
      /// Gets a list of instruments to display, based on the instrument filter option and text value.
      /// </summary>
      private IList<IInstrument> FilteredInstruments
      {
         get
         {
            // Filtrer based on Instrument Type.
            IList<IInstrument> allInstruments = this.AllInstruments;
            IEnumerable<IInstrument> instruments;
            // Only these two options narrow by instrument type. Every other option shows all
            // instruments.
            switch (this.FilterOption)
            {
               case Mivotor.Common.Controls.FilterBarViewOption.Favorites:
                  instruments = InstrumentFavorites.FavoriteInstruments(allInstruments);
                  break;

               case Mivotor.Common.Controls.FilterBarViewOption.Local:
                  instruments = InstrumentFavorites.LocalInstruments(allInstruments);
                  break;

               default:
                  instruments = allInstruments;
                  break;
            }

            // Further filter based on the starting text entered in the instrument picker.
            if (string.IsNullOrEmpty(this.FilterText))
            {
               // A null or empty FilterText means no text filtering. Otherwise names must start
               // with the text, compared case-insensitively in the current culture.
               return instruments.ToList();
            }
            else
            {
               // A LINQ Where() clause is much more compact than a foreach loop.
               return instruments.Where(instrument => instrument.Name.StartsWith(this.FilterText, StringComparison.CurrentCultureIgnoreCase)).ToList();
            }
         }
      }

      /// <summary>
      /// Gets or sets the value of the instrument filter.
      /// </summary>
      public Mivotor.Common.Controls.FilterBarViewOption FilterOption
      {
         get
         {
            return this.m_FilterOption.Value;
         }

         set
         {
            // Filter changes take effect immediately when a procedure is set, but they are only
            // written to user settings on Dispose.
            if (value != this.m_FilterOption.Value)
            {
               this.m_FilterOption.Value = value;
               if (this.Procedure != null)
               {
                  this.PopulateList(this.Procedure, reset: false);
               }
            }
         }
      }

      /// <summary>
      ///  Gets or sets the text to filter the instruments displayed.
      /// </summary>
      public string FilterText
      {
         get
         {
            return this.m_FilterText;
         }

         set
         {
            // The comparison ignores case, so changing "abc" to "ABC" neither stores the new text
            // nor refilters.
            if (!string.Equals(value, this.m_FilterText, StringComparison.CurrentCultureIgnoreCase))
            {
               this.m_FilterText = value;
               if (this.Procedure != null)
               {
                  this.PopulateList(this.Procedure, reset: false);
               }
            }
         }
      }

      /// <summary>
      /// Gets or sets the procedure whose relevant instruments should be listed.
      /// </summary>
      public IProcedure Procedure
      {
         get
         {
            return this.m_Procedure;
         }

         set
         {
            if (value != this.m_Procedure)
            {
               // The Committed handler is not removed from a procedure that is already deleted.
               if (this.m_Procedure != null && !this.m_Procedure.Deleted && this.m_Procedure.SequenceDefinition != null)
               {
                  this.m_Procedure.SequenceDefinition.Committed -= new EventHandler<DataItemCommittedEventArgs>(this.OnSequenceDefinitionCommitted);
               }

               this.m_Procedure = value;
               if (this.m_Procedure != null)
               {
                  if (this.IsInitialized)
                  {
                     // A reset clears, disconnects and disposes every existing item before the
                     // list is rebuilt for the new procedure. Before initialization the list is
                     // left as it is.
                     this.PopulateList(this.m_Procedure, reset: true);
                  }

                  if (this.m_Procedure.SequenceDefinition != null)
                  {
                     // Commits to the sequence definition can change the associated instruments,
                     // so they trigger a repopulate.
                     this.m_Procedure.SequenceDefinition.Committed += new EventHandler<DataItemCommittedEventArgs>(this.OnSequenceDefinitionCommitted);
                  }
               }
            }
         }
      }

      /// <summary>
      /// Gets or sets the instrument access used to obtain instrument connections.
      /// </summary>
      public IInstrumentAccess InstrumentAccess
      {
         get
         {
            return this.m_InstrumentAccess;
         }

         set
         {
            if (value != this.m_InstrumentAccess)
            {
               if (this.m_InstrumentAccess != null)
               {
                  this.m_InstrumentAccess.InitializationComplete -= new EventHandler(this.OnInstrumentAccessInitializationComplete);
                  // Removing ListChanged is harmless when it was never added, which is the case if
                  // initialization had not completed.
                  this.m_InstrumentAccess.Instruments.ListChanged -= new ListChangedEventHandler(this.OnInstrumentsListChanged);
               }

               this.m_InstrumentAccess = value;
               if (this.m_InstrumentAccess != null)
               {
                  this.m_InstrumentAccess.InitializationComplete += new EventHandler(this.OnInstrumentAccessInitializationComplete);
                  // Every new InstrumentAccess is initialized on assignment, including the one
                  // created by the constructor.
                  this.m_InstrumentAccess.Initialize();
               }
            }
         }
      }

      /// <summary>
      /// Gets a list of Instruments associated with the checked out report
      /// </summary>
      private List<IInstrument> AssociatedInstruments
      {
         get
         {
            List<IInstrument> result = new List<IInstrument>();
            if (this.Procedure != null && this.Procedure.SequenceDefinition != null && this.Procedure.SequenceDefinition.AssociatedInstruments.Count > 0)
            {
               try
               {
                  var instruments = this.InstrumentAccess.Instruments.SafeToList();

                  foreach (var associatedInstrument in Procedure.SequenceDefinition.AssociatedInstruments)
                  {
                     // ReSharper disable HeapView.PossibleBoxingAllocation
                     var instrument = instruments.FirstOrDefault(item => InstrumentUri.IsUriMatch(item.ApplicationUri, associatedInstrument.Address));
                     // ReSharper restore HeapView.PossibleBoxingAllocation
                     if (instrument != null)
                     {
                        result.Add(instrument);
                     }
                  }
               }
               catch (InstrumentException)
               {
                  // Instrument Access is probably disconnected, no instruments available
               }
            }

            return result;
         }
      }

      /// <summary>
      /// Removes all items and disposes the removed instrument status items.
      /// </summary>
      protected override void ClearItems()
      {
         // The items are copied first because base.ClearItems empties this.Items, and the removed
         // items still have to be disposed afterwards.
         List<InstrumentStatusItem> removedItems = new List<InstrumentStatusItem>(this.Items);
         base.ClearItems();
         foreach (InstrumentStatusItem statusItem in removedItems)
         {
            this.DisposeInstrumentStatus(statusItem);
         }
      }

      /// <summary>
      /// Removes the item at the given index and disposes it.
      /// </summary>
      /// <param name="index">The index of the item to remove.</param>
      protected override void RemoveItem(int index)
      {
         // The item is read before removal because the index no longer refers to it once
         // base.RemoveItem has run.
         InstrumentStatusItem statusItem = this.Items[index];
         base.RemoveItem(index);
         if (statusItem != null)
         {
            this.DisposeInstrumentStatus(statusItem);
         }
      }

      /// <summary>
      /// Connects the instruments and their pumps.
      /// </summary>
      internal void ConnectInstruments()
      {
         // Before initialization this is a no-op, and the list holds no items anyway until
         // initialization completes and it is populated.
         if (IsInitialized)
         {
            foreach (InstrumentStatusItem instrumentStatusItem in this.Items)
            {
               // There is a known 5 minute delay before realizing an ungraceful disconnect.
               if (instrumentStatusItem.Instrument.Connection == Progress.Ready)
               {
                  instrumentStatusItem.Instrument.DisconnectAsync(this);
               }

               instrumentStatusItem.Instrument.ConnectAsync(this);
            }
         }
      }

      /// <summary>
      /// Disconnects the instruments and their pumps.
      /// </summary>
      internal void DisconnectInstruments()
      {
         if (IsInitialized)
         {
            foreach (InstrumentStatusItem instrumentStatusItem in this.Items)
            {
               instrumentStatusItem.Instrument.DisconnectAsync(this);
            }
         }
      }

      /// <summary>
      /// Handles the Initialization Completed event from the InstrumentAccess.
      /// </summary>
      /// <param name="sender">The object initiating the event.</param>
      /// <param name="e">The event arguments, which will be null.</param>
      private void OnInstrumentAccessInitializationComplete(object sender, EventArgs e)
      {
         // The handler unsubscribes itself, so it runs once per InstrumentAccess. ListChanged is
         // only hooked after initialization, so instrument changes before that point are ignored.
         this.InstrumentAccess.InitializationComplete -= new EventHandler(this.OnInstrumentAccessInitializationComplete);
         this.InstrumentAccess.Instruments.ListChanged += new ListChangedEventHandler(this.OnInstrumentsListChanged);

         // Initialized subscribers run once IsInitialized is true.
         this.IsInitialized = true;
         this.m_InitializedManager.RaiseEvent(this);
      }

      /// <summary>
      /// Handles the ListChanged event from the InstrumentAccess.
      /// </summary>
      /// <param name="sender">The object initiating the event.</param>
      /// <param name="e">The event arguments.</param>
      private void OnInstrumentsListChanged(object sender, ListChangedEventArgs e)
      {
         if (this.RaiseListChangedEvents && this.Procedure != null)
         {
            // Create a list of instrument pointers of the InstrumentAccess instruments list.
            List<IInstrument> filteredInstruments = InstrumentAccess.Instruments.SafeToList();

            switch (e.ListChangedType)
            {
               case ListChangedType.Reset:
               case ListChangedType.ItemAdded:
               case ListChangedType.ItemDeleted:
                  this.PopulateList(this.Procedure, reset: false);
                  break;
            }
         }
      }

      /// <summary>
      /// Handles any of the instrument status items' property changed events.
      /// </summary>
      /// <param name="sender">The object initiating the event.</param>
      /// <param name="e">The event arguments containing the property changed information.</param>
      private void OnInstrumentStatusPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (this.RaiseListChangedEvents)
         {
            InstrumentStatusItem instrumentStatus = sender as InstrumentStatusItem;
            if (instrumentStatus != null)
            {
               // Each change to an item is forwarded as ItemChanged at that item's position, so
               // the grid only redraws that row.
               this.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, this.IndexOf(instrumentStatus)));
            }
         }
      }

      /// <summary>
      /// Handles a Committed event from the procedure sequence definition.
      /// </summary>
      /// <param name="sender">The object initiating the event.</param>
      /// <param name="e">The event arguments containing the committed information.</param>
      private void OnSequenceDefinitionCommitted(object sender, DataItemCommittedEventArgs e)
      {
         this.PopulateList(this.Procedure, reset: false);
      }

      /// <summary>
      /// Creates a new instrument status item and hook to its events.
      /// </summary>
      /// <param name="instrument">The instrument to create the status item.</param>
      /// <returns>The newly created instrument status item.</returns>
      private InstrumentStatusItem CreateInstrumentStatusItem(IInstrument instrument)
      {
         InstrumentStatusItem instrumentStatus = new InstrumentStatusItem(instrument);
         instrumentStatus.PropertyChanged += new PropertyChangedEventHandler(this.OnInstrumentStatusPropertyChanged);

         return instrumentStatus;
      }

      /// <summary>
      /// Disconnects the instrument and hook to its events.
      /// </summary>
      /// <param name="instrumentStatus">The instrument status to disconnect and hook from events.</param>
      private void DisposeInstrumentStatus(InstrumentStatusItem instrumentStatus)
      {
         if (instrumentStatus.Instrument != null)
         {
            instrumentStatus.Instrument.DisconnectAsync(this);
         }

         // The handler is removed before disposal so the collection no longer reacts to this item.
         instrumentStatus.PropertyChanged -= new PropertyChangedEventHandler(this.OnInstrumentStatusPropertyChanged);
         instrumentStatus.Dispose();
      }

      /// <summary>
      /// Determines whether an instrument is an associated instrument.
      /// </summary>
      /// <param name="instrument">The instrument to check.</param>
      /// <returns>true if an instrument is associated with the visual component; otherwise false.</returns>
      private bool IsAssociatedInstrument(IInstrument instrument)
      {
         if ((this.Procedure != null) && (this.Procedure.SequenceDefinition != null))
         {
            if (this.Procedure.SequenceDefinition.AssociatedInstruments.Any(associatedInstrument => InstrumentUri.IsUriMatch(associatedInstrument.Address, instrument.ApplicationUri)))
            {
               return true;
            }
         }

         return false;
      }

      /// <summary>
      /// Populates the list and optionally resetting the list.
      /// </summary>
      /// <param name="procedure">The procedure to find the relevant instruments for.</param>
      /// <param name="reset">If true, resets the status list; otherwise, false.</param>
      private void PopulateList(IProcedure procedure, bool reset)
      {
         // Switching off list notifications makes every Add and Remove below silent, and makes
         // OnInstrumentsListChanged and OnInstrumentStatusPropertyChanged ignore events raised
         // while the list is rebuilt. Bound grids then get one Reset at the end instead of one
         // event per item.
         this.RaiseListChangedEvents = false;
         if (reset)
         {
            this.Clear();
         }

         IList<IInstrument> instruments = this.FilteredInstruments;

         // Remove instrument status items not available in the instrument access instruments collection, iterating over a copy to prevent collection-was-modified exception.
         foreach (InstrumentStatusItem statusItem in this.Items.SafeToList())
         {
            // Items whose instrument no longer passes the filter are removed through RemoveItem,
            // which also disconnects and disposes them.
            if (!instruments.Contains(statusItem.Instrument))
            {
               this.Remove(statusItem);
            }
         }

         // Add instruments in the instrument access which are not on the list yet.
         foreach (IInstrument instrument in instruments)
         {
            // Existing items are matched by instrument, so an instrument listed twice in the
            // filtered list still gets only one status item.
            if (!this.Items.Any(statusItem => statusItem.Instrument == instrument))
            {
               this.Add(this.CreateInstrumentStatusItem(instrument));
            }
         }

         // This must come before ResetBindings, because BindingList only raises the Reset when
         // RaiseListChangedEvents is true.
         this.RaiseListChangedEvents = true;
         this.ResetBindings();
      }

      /// <summary>
      /// Gets a collection of property descriptors that describe the properties provided by this list.
      /// </summary>
      /// <param name="listAccessors">The objects providing these properties.</param>
      /// <returns>The collection of properties.</returns>
      public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
      {
         return ItemProperties;
      }

      /// <summary>
      /// Gets the name of this kind of list.
      /// </summary>
      /// <param name="listAccessors">The objects providing the properties.</param>
      /// <returns>The displayable name of the property collection.</returns>
      public string GetListName(PropertyDescriptor[] listAccessors)
      {
         // The list name is the collection's full type name.
         return typeof(InstrumentStatusCollection).ToString();
      }

      /// <summary>
      /// Dispose this object's contents.
      /// </summary>
      /// <param name="disposing">One whether we are disposing (not finalizing).</param>
      protected virtual void Dispose(bool disposing)
      {
         if (disposing)
         {
            // The order matters. Notifications stop first, then Procedure is detached from its
            // sequence definition, then the items are disconnected and disposed, and only then is
            // InstrumentAccess detached.
            this.RaiseListChangedEvents = false;
            this.Procedure = null;
            this.Clear();
            this.InstrumentAccess = null;
            // This is the only place the filter option is persisted.
            CmConfiguration.TryWriteUserSetting(
                                                ProcedureConsoleView.eWorkflowConsolePreferencesSection,
                                                m_InstrumentFilterSettingName,
                                                m_FilterOption);
         }
      }

      #region IDisposable Members

      /// <summary>
      /// Clean up any resources being used.
      /// To clean up resources being used, call Dispose(true)
      /// It will encapsuate all the clean up of resources, so that it can be called again in the destructor and resource cleanup
      /// </summary>
      public void Dispose()
      {
         this.Dispose(true);

         GC.SuppressFinalize(this);
      }

      #endregion

      #region INotifyPropertyChanged Members

      /// <summary>
      /// One of the IConnectionDemandsProvider requirements View.
      /// </summary>
      public ConnectionDemands ConnectionDemands
      {
         get
         {
            // The demands are fixed whatever the list contains: the instruments' run and queue status is watched.
            return ConnectionDemands.Monitoring;
         }

         private set
         {
            this.PropertyChanged(this, new PropertyChangedEventArgs(ConnectionDemandsProviderPropertyNames.ConnectionDemands));
         }
      }

      public event PropertyChangedEventHandler PropertyChanged;

      #endregion
   }
}
