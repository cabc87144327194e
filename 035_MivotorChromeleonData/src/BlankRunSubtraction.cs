using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data;
using System;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Utilities;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Defines the superclass of a blank run subtraction.
    /// </summary>
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
    [CmDataContractAttribute]
    public class BlankRunSubtraction : IBlankRunSubtraction, INotifyPropertyChanged, ICmSerializable, ICmFormattedSerializable, ICmExtensibleDataObject
    {
        /// <summary>
        /// the name of the <see cref="FixedInjection"/> property.
        /// </summary>
        public const string PropertyFixedInjection = "FixedInjection";

        /// <summary>
        /// the name of the <see cref="SubtractionMode"/> property.
        /// </summary>
        public const string PropertySubtractionMode = "SubtractionMode";

        private IProcessingMethod m_ProcessingMethod;

        /// <summary>
        /// Defaults to SameVial, which matches an empty injection list. It is stored under the name
        /// SubtractionMode.
        /// </summary>
        [CmDataMemberAttribute(MemberName = "SubtractionMode")]
        private EnumSerializationAdapter<BlankRunSubtractionMode> m_SubtractionMode = new EnumSerializationAdapter<BlankRunSubtractionMode>(BlankRunSubtractionMode.SameVial);

        /// <summary>
        /// Initializes a new instance of the <see cref="BlankRunSubtraction"/> class.
        /// </summary>
        /// <param name="processingMethod">The parent processing method method containing this object.</param>
        /// <exception cref="ArgumentNullException"><paramref name="processingMethod"/> is null.</exception>
        public BlankRunSubtraction(IProcessingMethod processingMethod)
        {
            if (processingMethod == null)
            {
                throw new ArgumentNullException(nameof(processingMethod));
            }

            m_ProcessingMethod = processingMethod;

            // Must follow the field assignment, because HookUpEvents reads ProcessingMethod.
            HookUpEvents();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BlankRunSubtraction"/> class.
        /// </summary>
        /// <param name="other">The <see cref="BlankRunSubtraction"/> instance to copy.</param>
        /// <param name="method">The method where the new instance belongs. Gets the value of <see cref="ProcessingMethod"/></param>
        internal BlankRunSubtraction(BlankRunSubtraction other, IProcessingMethod method)
        {
            // Only the mode is copied. The fixed injection lives in the child list of the target
            // method, not in this object.
            m_SubtractionMode.Value = other.SubtractionMode;
            m_ProcessingMethod = method;

            HookUpEvents();
        }

        #region IBlankRunSubtraction Members

        /// <summary>
        /// Gets or sets the fixed blank run injection used for blank run subtraction for multiple samples.
        /// </summary>
        /// <remarks>
        /// Modifying the value of this property also updates the value of the <see cref="SubtractionMode"/> property.
        /// </remarks>
        /// <value>The <see cref="IInjection"/> or <b>null</b></value>
        [GlobalizedProperty(
            DisplayNameId = "BlankRunSubtraction_FixedInjection_DisplayName",
            ShortNameId = "BlankRunSubtraction_FixedInjection_ShortName",
            DescriptionId = "BlankRunSubtraction_FixedInjection_Description")]
        public IInjection FixedInjection
        {
            get
            {
                // The fixed injection is the first method-related injection child of the
                // processing method, not a field of this object. Children must be a
                // ChildCollection, or this dereferences null.
                IInjectionList list = (ProcessingMethod.Children as ChildCollection).GetList(typeof(IInjection), ParentChildRelationType.Method) as IInjectionList;
                if (list.Count > 0)
                {
                    return list[0];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Returns without raising PropertyChanged when the same instance, or null, is
                // already stored.
                if (value == null && FixedInjection == null || value == FixedInjection)
                {
                    return;
                }

                // The list changes below raise ListChanged, and
                // OnFixedBlankRunInjectionListChanged may switch SubtractionMode before this
                // setter finishes. The saved value lets the catch undo that if the list throws
                // part way.
                BlankRunSubtractionMode saveMode = SubtractionMode;
                try
                {
                    IInjectionList fixedBlankRunInjections = (ProcessingMethod.Children as ChildCollection).GetList(typeof(IInjection), ParentChildRelationType.Method) as IInjectionList;

                    if (value == null)
                    {
                        if (fixedBlankRunInjections.Count > 0)
                        {
                            fixedBlankRunInjections.Clear();
                        }
                        SubtractionMode = BlankRunSubtractionMode.SameVial;
                    }
                    else
                    {
                        if (fixedBlankRunInjections.Count > 0)
                        {
                            fixedBlankRunInjections[0] = value;
                        }
                        else
                        {
                            fixedBlankRunInjections.Add(value);
                        }
                        // The mode is set here as well as by the list handler, because that
                        // handler reacts only to ItemAdded and ItemDeleted. Replacing item 0 may
                        // be reported as a different change type.
                        SubtractionMode = BlankRunSubtractionMode.FixedInjection;
                    }
                }
                catch
                {
                    SubtractionMode = saveMode;
                    throw;
                }
                // Raised only after the list and mode were updated without an exception.
                NotifyPropertyChanged(PropertyFixedInjection);
            }
        }

        /// <summary>
        /// Gets or sets the value that indicates how the blank run subtraction shall be performed.
        /// </summary>
        /// <value>One of the <see cref="BlankRunSubtractionMode"/> values.</value>
        [GlobalizedProperty(
            DisplayNameId = "BlankRunSubtraction_SubtractionMode_DisplayName",
            ShortNameId = "BlankRunSubtraction_SubtractionMode_ShortName",
            DescriptionId = "BlankRunSubtraction_SubtractionMode_Description")]
        public BlankRunSubtractionMode SubtractionMode
        {
            get
            {
                return m_SubtractionMode.Value;
            }
            set
            {
                if (value != m_SubtractionMode.Value)
                {
                    m_SubtractionMode.Value = value;
                    NotifyPropertyChanged(PropertySubtractionMode);
                }
            }
        }
        #endregion

        /// <summary>
        /// Replaces/Initializes the <see cref="FixedInjection"/> with a copy of the specified <see cref="IInjection"/>.
        /// </summary>
        /// <param name="injection">The <see cref="IInjection"/> that is copied and becomes the <see cref="FixedInjection"/>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="injection"/> is <b>null</b>.</exception>
        public void AssignInjection(IInjection injection)
        {
            if (injection == null)
            {
                throw new ArgumentNullException(nameof(injection));
            }
            BlankRunSubtractionMode saveMode = SubtractionMode;
            try
            {
                // Mode is never set directly in this method. It changes only through the list
                // handler as the list is cleared and the clone is created. If the list is null,
                // nothing is copied, but PropertyChanged is still raised.
                IInjectionList currentFixedBlankRunInjections = (ProcessingMethod.Children as ChildCollection).GetList(typeof(IInjection), ParentChildRelationType.Method) as IInjectionList;
                if (currentFixedBlankRunInjections != null)
                {
                    // clean all
                    currentFixedBlankRunInjections.Clear();
                    // and clone a new one
                    new Injection(injection, injection.Name, ProcessingMethod, ParentChildRelationType.Method, CopyChild);
                }

            }
            catch
            {
                SubtractionMode = saveMode;
                throw;
            }
            NotifyPropertyChanged(PropertyFixedInjection);
        }
        /// <summary>
        /// Callback used to only clone injections and audit trail but not MS signals which are subject to on-the-fly change.
        /// </summary>
        /// <param name="dataItem"></param>
        /// <returns></returns>
        private bool CopyChild(IDataItem dataItem)
        {
            ISignal signal = dataItem as ISignal;
            if (signal != null)
            {
                // An MS signal is skipped only when all four metadata values are non-null. Other
                // signals are copied. Returning true means the item is cloned.
                if (signal.Metadata != null && signal.Metadata.MSSignalExtractionParameters != null && signal.Metadata.ComponentCopiedId != null && signal.Metadata.TraceId != null)
                    return false;
            }
            ISpectralField spectralField = dataItem as ISpectralField;
            // Spectral fields and audit trails are never cloned with the injection.
            if (spectralField != null) return false;
            IAuditTrail auditTrail = dataItem as IAuditTrail;
            if (auditTrail != null) return false;
            return true;
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion

        #region hook up events

        private void HookUpEvents()
        {
            // The copy constructor does not check the method for null, so hooking is skipped in
            // that case.
            if (ProcessingMethod != null)
            {
                ProcessingMethod.DataDisposing += new EventHandler<DisposeEventArgs>(OnProcessingMethodDataDisposing);
                ProcessingMethod.ChildrenDisposing += new EventHandler<DisposeEventArgs>(OnChildrenDisposing);
                ProcessingMethod.ChildrenDisposed += new EventHandler<DisposeEventArgs>(OnChildrenDisposed);

                // Without this subscription, adding or removing fixed injections from outside
                // would leave SubtractionMode stale.
                HookInjectionListEvents(ProcessingMethod);
            }
        }

        /// <summary>
        /// A new delegate for the same method and target compares equal, so these lines remove the
        /// handlers added in HookUpEvents.
        /// </summary>
        private void OnProcessingMethodDataDisposing(object sender, DisposeEventArgs e)
        {
            if (ProcessingMethod != null)
            {
                ProcessingMethod.DataDisposing -= new EventHandler<DisposeEventArgs>(OnProcessingMethodDataDisposing);
                ProcessingMethod.ChildrenDisposing -= new EventHandler<DisposeEventArgs>(OnChildrenDisposing);
                ProcessingMethod.ChildrenDisposed -= new EventHandler<DisposeEventArgs>(OnChildrenDisposed);

                UnHookInjectionListEvents(ProcessingMethod);
            }
        }

        private void HookInjectionListEvents(IProcessingMethod processingMethod)
        {
            if (processingMethod == null)
            {
                return;
            }

            ChildCollection children = processingMethod.Children as ChildCollection;
            if (children != null)
            {
                IInjectionList fixedBlankRunInjections = children.GetList(typeof(IInjection), ParentChildRelationType.Method) as IInjectionList;
                if (fixedBlankRunInjections != null)
                {
                    fixedBlankRunInjections.ListChanged += OnFixedBlankRunInjectionListChanged;
                }
            }
        }

        private void UnHookInjectionListEvents(IProcessingMethod processingMethod)
        {
            if (processingMethod == null)
            {
                return;
            }

            ChildCollection children = processingMethod.Children as ChildCollection;
            if (children != null)
            {
                IInjectionList fixedBlankRunInjections = children.GetList(typeof(IInjection), ParentChildRelationType.Method) as IInjectionList;
                if (fixedBlankRunInjections != null)
                {
                    fixedBlankRunInjections.ListChanged -= OnFixedBlankRunInjectionListChanged;
                }
            }
        }

        /// <summary>
        /// Unhooks before the children are disposed, while the old list can still be reached
        /// through the method.
        /// </summary>
        private void OnChildrenDisposing(object sender, DisposeEventArgs e)
        {
            IProcessingMethod pm = sender as IProcessingMethod;
            if (pm != null)
            {
                UnHookInjectionListEvents(pm);
            }
        }

        /// <summary>
        /// Subscribes again to whatever list GetList returns once the children are gone, so the
        /// handler follows a new list instance. For ReplaceAllInstances the list stays unhooked.
        /// </summary>
        private void OnChildrenDisposed(object sender, DisposeEventArgs e)
        {
            if (e.Reason != DisposeReason.ReplaceAllInstances)
            {
                IProcessingMethod pm = sender as IProcessingMethod;
                if (pm != null)
                {
                    HookInjectionListEvents(pm);
                }
            }
        }
        #endregion

        internal IProcessingMethod ProcessingMethod
        {
            get { return m_ProcessingMethod; }
        }

        private void OnFixedBlankRunInjectionListChanged(object sender, ListChangedEventArgs e)
        {
            IInjectionList injList = sender as IInjectionList;
            if (injList != null)
            {
                if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted)
                {
                    // Keeps the mode in step with edits made to the list by any code. An empty
                    // list means SameVial, and one or more items means FixedInjection. Other
                    // change types leave the mode unchanged.
                    SubtractionMode = injList.Count == 0 ? BlankRunSubtractionMode.SameVial : BlankRunSubtractionMode.FixedInjection;
                }
            }
        }
        #region ICmSerializable Members

        /// <summary>
        /// Reads the state of the instance from binary form.
        /// </summary>
        /// <param name="source">The <see cref="ICmSerializationSource">serialization source</see> with the object's state.</param>
        /// <exception cref="InvalidOperationException"><see cref="ProcessingMethod"/> is invalid.</exception>
        public void ReadFrom(ICmSerializationSource source)
        {
            // The fixed injection list is taken from the processing method, so reading without one
            // has nothing to check against.
            if (m_ProcessingMethod == null) throw new InvalidOperationException("invalid processing method");
            int fixedInjectionId = 0;

            source.ReadInteger(PropertyFixedInjection, out fixedInjectionId, true);
            Guid fixedInjectionGuid = new Guid();
            // The Guid takes precedence. When it is absent, it is derived from the relative id
            // read above, which is why the integer is read first.
            if (!source.ReadGuid("FixedInjectionGuid", ref fixedInjectionGuid, false))
                fixedInjectionGuid = CopiedIdConversions.RelativeId2CopiedId(fixedInjectionId);

            ChildCollection children = m_ProcessingMethod.Children as ChildCollection;
            ItemList itemList = children.GetList(typeof(IInjection), ParentChildRelationType.Method);
            IInjectionList fixedInjections = itemList as IInjectionList;
            // Validation happens only with exactly one stored injection. With none, or more than
            // one, the stored state is left as it is. A mismatching CopiedId throws.
            if (fixedInjections.Count == 1)
            {
                if (fixedInjections[0].CopiedId != fixedInjectionGuid)
                {
                    throw new InvalidOperationException("injections are different");
                }
                this.FixedInjection = fixedInjections[0];
            }
        }

        /// <summary>
        /// Writes the state of the instance to binary form.
        /// </summary>
        /// <param name="target">The <see cref="ICmSerializationTarget">serialization target</see> to which the object's state shall be written.</param>
        public void WriteTo(ICmSerializationTarget target)
        {
            // Both the Guid and the relative id are written, and ReadFrom falls back to the id
            // when the Guid is missing. With no fixed injection, placeholder values are written
            // for both.
            Guid fixedInjectionGuid = FixedInjection == null ? Guid.Empty : FixedInjection.CopiedId;
            target.WriteGuid("FixedInjectionGuid", fixedInjectionGuid);
            int fixedInjectionRelativeId = FixedInjection == null ? 0 : FixedInjection.RelativeId;
            target.WriteInteger(PropertyFixedInjection, fixedInjectionRelativeId);
        }
        #endregion
        #region ICmExtensibleDataObject Members
        /// <summary>
        /// Gets or sets this object's extension data.
        /// </summary>
        /// <value>This object's <see cref="CmExtensionDataObject"/>. Can be <see langword="null"/>.</value>
        public CmExtensionDataObject ExtensionData { get; set; }
        #endregion
        #region ICmFormattedSerializable Members
        /// <summary>
        /// Writes the state of the instance to formatted form.
        /// </summary>
        /// <param name="target">The <see cref="ICmFormattedSerializationTarget">serialization target</see> to which the object's state shall be written.</param>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // Report labels come from the localized ShortName attributes. The strings passed must
            // match the property names.
            GlobalizedPropertyAttributeInfo info = new GlobalizedPropertyAttributeInfo(typeof(BlankRunSubtraction));
            string fixedInjectionName = info.GetPropertyAttributeValue("FixedInjection", GlobalizedPropertyAttributeType.ShortName);
            if (FixedInjection == null)
            {
                // Writes an explicit null so the heading still appears when no fixed injection is
                // set.
                target.WriteProperty(fixedInjectionName, null);
            }
            else
            {
                // The name is shown together with the CopiedId that the binary form also stores.
                target.WriteProperty(fixedInjectionName, FixedInjection.Name, FixedInjection.CopiedId.ToString());
            }
            string subtractionModeName = info.GetPropertyAttributeValue("SubtractionMode", GlobalizedPropertyAttributeType.ShortName);
            target.WriteProperty(subtractionModeName, this.SubtractionMode.ToLocalizedString());
        }
        #endregion
    }
}
