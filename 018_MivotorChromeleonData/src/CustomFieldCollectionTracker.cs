/*
 * Mirrors a collection of custom fields into the symbol manager's custom variables for one
 * property source, and keeps those variables current while sequence tracking is on. Turning
 * IsTrackingSequence on detaches and then re-attaches. Attaching registers weak handlers on the
 * collection's add and remove events, on the optional value collection, and on each field and its
 * type definition, then publishes every field as a variable. The event handlers later add, remove,
 * re-add or update single variables, and a short name change rebuilds everything. CustomFields and
 * SymbolManager are dereferenced by attach and detach, so they must be set before tracking is
 * switched.
 */
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using System;
using Mivotor.Common.Utilities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Mivotor.Chromeleon.Data {
  /*!
      \brief Helper class to track changes in lists of custom properties
  */
  internal class CustomFieldCollectionTracker {
    private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(typeof(CustomFieldCollectionTracker));
    private bool m_IsTrackingSequence;
    /// <summary>
    /// Registration handles are kept so DetachCustomFields can deregister them; each is null while
    /// not attached.
    /// </summary>
    private WeakEventHandler m_CustomFieldsAddedEventHandler;
    private WeakEventHandler m_CustomFieldsRemovedEventHandler;
    private WeakEventHandler m_CustomFieldValueChangedEventHandler;
    /// Used to track the CustomField.PropertyChanged event
    private List<WeakEventHandler> m_CustomFieldPropertyChangedEventHandlers;

    #region Construction

    public CustomFieldCollectionTracker(PropertySource propertySource) {
      PropertySource = propertySource;
      m_CustomFieldPropertyChangedEventHandlers = new List<WeakEventHandler>();
    }

    #endregion
    #region Properties

    public PropertySource PropertySource { get; private set; }

    public ICustomFieldCollection CustomFields { get; set; }

    public ICustomFieldValueCollection CustomFieldValues { get; set; }

    /// <summary>
    /// When a value collection is supplied, variable infos carry the current field values and value
    /// change events are followed.
    /// </summary>
    public bool TrackValues {
      get { return CustomFieldValues != null; }
    }

    public IXmlSymbolTable SymbolManager { get; set; }

    /// <summary>
    /// Must be set for methods if the tracker is running on the instrument server.
    /// </summary>
    public IMethod Method { get; set; }

    public bool IsTrackingSequence {
      get { return m_IsTrackingSequence; }
      set {
        // Setting the same value again does nothing, so handlers are not registered a second time.
        if (m_IsTrackingSequence != value) {
          m_IsTrackingSequence = value;

          // If CustomFields changed when we were
          // not tracking, then DetachCustomFields
          // or AttachCustomFields did not work the
          // first time. Let's do it for real this
          // time.
          if (m_IsTrackingSequence) {
            DetachCustomFields();
            AttachCustomFields();
          }
          else {
            DetachCustomFields();
          }
        }
      }
    }
    #endregion
    #region Private helper methods

    /// <summary>
    /// Called only after a detach, so the handler fields and the per-field list start empty.
    /// </summary>
    private void AttachCustomFields() {
      m_CustomFieldsAddedEventHandler = WeakEventHandler.Register<ICustomFieldCollection, CustomFieldCollectionTracker>(CustomFields,
          (s, eh) => s.CustomFieldAdded += eh,
          (s, eh) => s.CustomFieldAdded -= eh,
          this, (me, sender, args) => me.OnCustomFieldAdded(sender, args));

      m_CustomFieldsRemovedEventHandler = WeakEventHandler.Register<ICustomFieldCollection, CustomFieldCollectionTracker>(CustomFields,
          (s, eh) => s.CustomFieldRemoved += eh,
          (s, eh) => s.CustomFieldRemoved -= eh,
          this, (me, sender, args) => me.OnCustomFieldRemoved(sender, args));

      if (TrackValues) {
        m_CustomFieldValueChangedEventHandler =
          PropertyChangedWeakEventHandler.Register<ICustomFieldValueCollection, CustomFieldCollectionTracker>(CustomFieldValues,
              (s, eh) => s.CustomFieldValueChanged += eh,
              (s, eh) => s.CustomFieldValueChanged -= eh,
              this, (me, sender, args) => me.OnCustomFieldValueChanged(sender, args));
      }

      // OfType skips any collection entries that are not ICustomField, so they get no handlers.
      foreach (ICustomField customField in CustomFields.OfType<ICustomField>()) {
        AttachCustomField(customField);
      }

      // Publishes one info per field in a single call, using GetCustomVariableInfos.
      SymbolManager.CustomVariables.AddProperties(GetCustomVariableInfos());
    }

    private void DetachCustomFields() {
      // Removal is by property source, so every variable this tracker published goes at once,
      // whatever its name.
      SymbolManager.CustomVariables.RemoveProperties(PropertySource);

      if (m_CustomFieldsAddedEventHandler != null) {
        m_CustomFieldsAddedEventHandler.Deregister();
        m_CustomFieldsAddedEventHandler = null;
      }
      if (m_CustomFieldsRemovedEventHandler != null) {
        m_CustomFieldsRemovedEventHandler.Deregister();
        m_CustomFieldsRemovedEventHandler = null;
      }

      if (TrackValues) {
        if (m_CustomFieldValueChangedEventHandler != null) {
          m_CustomFieldValueChangedEventHandler.Deregister();
          m_CustomFieldValueChangedEventHandler = null;
        }
      }

      // The list holds two handles per field, one for the field and one for its type definition.
      foreach (var eh in m_CustomFieldPropertyChangedEventHandlers) {
        eh.Deregister();
      }

      m_CustomFieldPropertyChangedEventHandlers.Clear();
    }

    /// <summary>
    /// Watches both the field and its type definition, because either can change what the symbol
    /// manager must hold.
    /// </summary>
    private void AttachCustomField(ICustomField customField) {
      var eh = PropertyChangedWeakEventHandler.Register<ICustomField, CustomFieldCollectionTracker>(customField,
          (s, cb) => s.PropertyChanged += cb,
          (s, cb) => s.PropertyChanged -= cb,
          this, (me, sender, args) => me.OnCustomFieldPropertyChanged(sender, args));

      m_CustomFieldPropertyChangedEventHandlers.Add(eh);

      eh = PropertyChangedWeakEventHandler.Register<Mivotor.Chromeleon.Common.DataTypes.IType, CustomFieldCollectionTracker>(customField.TypeDefinition,
              (s, cb) => s.PropertyChanged += cb,
              (s, cb) => s.PropertyChanged -= cb,
              this, (me, sender, args) => me.OnTypePropertyChanged(sender, args));
      m_CustomFieldPropertyChangedEventHandlers.Add(eh);
    }

    private void OnCustomFieldAdded(object sender, EventArgs e) {
      if (IsTrackingSequence) {
        try {
          // Any exception here, including one from event args of another type, is logged and not
          // passed back to the object raising the event.
          var args = e as CustomFieldCollectionEventArgs;
          var customField = args.PropertyDescriptor.CustomField;
          var info = GetCustomVariableInfo(customField);

          // Only a valid info is published, and only then does the new field get its own change
          // handlers.
          if (info.IsValid) {
            SymbolManager.CustomVariables.AddProperties(info);
            AttachCustomField(customField);
          }
        }
        catch (Exception ex) {
          s_Log.Error(ex);
        }
      }
    }

    /// <summary>
    /// The removed field's own handlers stay registered until the next detach clears the whole
    /// list.
    /// </summary>
    private void OnCustomFieldRemoved(object sender, EventArgs e) {
      if (IsTrackingSequence) {
        try {
          var args = e as CustomFieldCollectionEventArgs;
          var customField = args.PropertyDescriptor.CustomField;
          var info = GetCustomVariableInfo(customField);

          if (info.IsValid) {
            SymbolManager.CustomVariables.RemoveProperties(info);
          }
        }
        catch (Exception ex) {
          s_Log.Error(ex);
        }
      }
    }

    private void OnTypePropertyChanged(object sender, PropertyChangedEventArgs e) {
      if (!IsTrackingSequence)
        return;

      try {
        // An empty property name means all properties changed, so it is treated like a DefaultUnit
        // change.
        if ((e.PropertyName == string.Empty) || e.PropertyName.Equals("DefaultUnit")) {
          // The TypeDefinition for a custom field has changed, so update the SymbolManager.

          // Every field using this type definition is refreshed, including fields that share
          // the same instance.
          foreach (ICustomField cf in CustomFields.OfType<ICustomField>().Where(cf_ => cf_.TypeDefinition == (sender as Chromeleon.Common.DataTypes.IType))) {
            HandleCustomFieldPropertyChanged(cf);
          }
        }
      }
      catch (Exception ex) {
        s_Log.Error(ex);
      }
    }

    private void OnCustomFieldPropertyChanged(object sender, PropertyChangedEventArgs e) {
      if (!IsTrackingSequence)
        return;

      try {
        // A new ShortName changes the variable's name, so the whole set is removed by source and
        // rebuilt rather than patched.
        if (e.PropertyName.Equals("ShortName", StringComparison.InvariantCulture)
            || e.PropertyName == string.Empty) {
          DetachCustomFields();
          AttachCustomFields();
        }

        // An empty name also matches here, so after a full rebuild the sender's entry is re-added
        // once more.
        if (e.PropertyName.Equals("TypeDefinition", StringComparison.InvariantCulture)
            || e.PropertyName == string.Empty) {
          HandleCustomFieldPropertyChanged(sender as ICustomField);
        }
      }
      catch (Exception ex) {
        s_Log.Error(ex);
      }
    }

    /// <summary>
    /// Value changes arrive only when a value collection was present at attach time.
    /// </summary>
    private void OnCustomFieldValueChanged(object sender, PropertyChangedEventArgs e) {
      ICustomFieldValue customFieldValue = sender as ICustomFieldValue;
      if ((customFieldValue != null) && m_IsTrackingSequence) {
        try {

          var info = GetCustomVariableInfo(customFieldValue.CustomField);
          if (info.IsValid) {
            // The sender's value replaces whatever GetCustomVariableInfo looked up, then only the
            // value is pushed to the symbol manager.
            info.Value = customFieldValue.Value;
            SymbolManager.CustomVariables.UpdatePropertyValues(info);
          }
        }
        catch (Exception ex) {
          s_Log.Error(ex);
        }
      }
    }

    private IEnumerable<CustomVariableInfo> GetCustomVariableInfos() {
      return CustomFields.OfType<ICustomField>().Select(cf => GetCustomVariableInfo(cf));
    }

    private CustomVariableInfo GetCustomVariableInfo(ICustomField customField) {

      // The info is keyed by the field's short name and this tracker's property source, and takes
      // the field's type definition.
      var info = new CustomVariableInfo(customField.ShortName, PropertySource, customField.TypeDefinition);

      // Get the values from the sequence entry and add them to the symbol manager, provided that the CustomFieldCollection was from a sequence entry.
      if (TrackValues) {
        // The value is matched by mapping name, not short name; if there is no value collection or
        // no entry for that mapping name, the info keeps its initial value.
        if (CustomFieldValues.ContainsMappingName(customField.MappingName)) {
          var cfv = CustomFieldValues.GetByMappingName(customField.MappingName);
          if (cfv != null) {
            info.Value = cfv.Value;
          }
        }
      }

      return info;
    }

    /// <summary>
    /// Shared by type and field change handlers to refresh one variable.
    /// </summary>
    private void HandleCustomFieldPropertyChanged(ICustomField customField) {
      var info = GetCustomVariableInfo(customField);

      if (info.IsValid) {
        // Removing and adding again replaces the stored entry with one built from the field's
        // current type definition and value.
        SymbolManager.CustomVariables.RemoveProperties(info);
        SymbolManager.CustomVariables.AddProperties(info);
      }
    }
    #endregion
  }
}
