/*
 * Hosts the editor for a single custom variable: its short name, description, value type, context
 * and whether empty values are allowed. Each edit runs ValidateInputs, which checks every input,
 * sets error or warning icons and copies valid names onto the edited field. A state-changed
 * notification goes out only when validity flips. The editing field is either built by
 * CreateCustomField after Initialize has set Context, or supplied through UpdateControls. Save
 * renames that field and then commits a transaction registered with ItemCache. The
 * m_HandleControlEvents flag mutes the handlers while the code fills the controls itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using System.Transactions;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.CustomVariableManager.Properties;
using System.Text.RegularExpressions;

namespace Mivotor.Chromeleon.CustomVariableManager
{
    /// <summary>User control for Custom Variable, user can customize his own control. </summary>
    public partial class CustomVariableControl : UserControl
    {
        /// <summary>
        /// Matches names made only of word characters, colons and percent signs, with nothing else
        /// from start to end. "Conc_A:1" matches, while "Conc A" fails on the space. A failed match
        /// only adds a warning in IsVariableNameValid; the name still counts as valid.
        /// </summary>
        private static readonly string s_InstrumentUsagePattern = @"\A[\w:%]+\z";
        /// <summary>
        /// A name of 65 characters or more is rejected with an error.
        /// </summary>
        private static readonly int s_MaximumNameLength = 64;
        /// <summary>
        /// Description limit; an empty description is allowed and only text longer than this fails.
        /// </summary>
        private static readonly int s_MaximumDescriptionLength = 255;
        /// <summary>
        /// Created on the first Commit and reused after that. Save reads its transaction status to
        /// decide whether the save succeeded.
        /// </summary>
        private DataItemTransactionContext m_TransactionContext;
        /// <summary>
        /// The field being created or edited. It is null until CreateCustomField or UpdateControls
        /// runs. While it is null, every name is checked for duplicates and no rename happens
        /// during validation.
        /// </summary>
        private ICustomField m_CustomField;
        /// <summary>
        /// While false, the text, type, empty-value and enter handlers return at once. It is false
        /// from construction until OnLoad finishes, and again during the programmatic updates in
        /// UpdateControls.
        /// </summary>
        private bool m_HandleControlEvents;
        /// <summary>
        /// Maps the item interface stored in ICustomField.ValueItemType back to the context shown
        /// in the context combo box. Any other ValueItemType makes the dictionary lookup in
        /// UpdateControls throw KeyNotFoundException.
        /// </summary>
        static private Dictionary<Type, CustomFieldContext> s_TypeToCustomFieldContext =
            new Dictionary<Type, CustomFieldContext>() {
                                                        {typeof(IInjection),    CustomFieldContext.Injection},
                                                        {typeof(ISequence),    CustomFieldContext.Sequence},
                                                        {typeof(Data.IComponent),    CustomFieldContext.Component},
                                                    };
        /// <summary>
        /// Holds the DataChanged subscribers. It is raised from the name and description checks as
        /// well as from the handlers, so one edit can raise DataChanged more than once.
        /// </summary>
        private readonly EventManager m_DataChangedEventManager = new EventManager();
        /// <summary>
        /// The last validity reported. It starts at true, so a first report of true sends no
        /// notification, and OnLoad forces an initial report of false.
        /// </summary>
        private bool m_IsControlValid = true;
        /// <summary>
        /// Guards the compare-and-set of m_IsControlValid in RaiseStateChangedEvent.
        /// </summary>
        private object m_LockObject = new object();

        /// <summary>Initializes a new instance of the <see cref="CustomVariableControl"/> class.</summary>
        public CustomVariableControl()
        {
            // Must run first, because every control used below is created here.
            InitializeComponent();

            m_WarningProvider.Icon = Resources.WarningProvider;

            // Items are added in enum order, so a combo index equals the numeric value of
            // CustomFieldValueType. SelectedType's setter and the next line depend on that order.
            m_ComboBoxType.Items.AddRange(new string[] { EnumHelper.GetEnumDescription(CustomFieldValueType.Text),
                                                         EnumHelper.GetEnumDescription(CustomFieldValueType.Numeric),
                                                         EnumHelper.GetEnumDescription(CustomFieldValueType.List),
                                                         EnumHelper.GetEnumDescription(CustomFieldValueType.TimeDate)
                                                       });
            // Text is the default type for a new variable, which makes the text editor the active
            // SelectedTypeControl.
            m_ComboBoxType.SelectedIndex = (int)CustomFieldValueType.Text;

            // Context selection starts disabled; callers enable it through AllowContext.
            // UpdateControls disables it again for existing fields.
            AllowContext = false;
            m_ComboBoxContext.Items.AddRange(new string[] { EnumHelper.GetEnumDescription(CustomFieldContext.Component),
                                                            EnumHelper.GetEnumDescription(CustomFieldContext.Injection),
                                                            EnumHelper.GetEnumDescription(CustomFieldContext.Sequence)
                                                          });

            // Any edit inside one of the four type editors runs a full ValidateInputs. This keeps
            // the error icons and the reported state current.
            m_NumericControl.ControlModified += OnVariableChanged;
            m_DateTimeControl.ControlModified += OnVariableChanged;
            m_ListControl.ControlModified += OnVariableChanged;
            m_TextControl.ControlModified += OnVariableChanged;
        }

        /// <summary>
        /// Shared ControlModified handler. Unlike the text handlers, it does not check
        /// m_HandleControlEvents.
        /// </summary>
        private void OnVariableChanged(object sender, EventArgs e)
        {
            ValidateInputs();
        }

        /// <summary> Occurs when the data in the control is changed. </summary>
        public event EventHandler DataChanged
        {
            // Subscribers are stored in the EventManager instead of a compiler-generated event
            // field.
            add { m_DataChangedEventManager.Add(value); }
            remove { m_DataChangedEventManager.Remove(value); }
        }

        /// <summary>Gets or sets the custom field context.</summary>
        /// <value>The context.</value>
        public CustomVariablesContext Context { get; set; }

        /// <summary>Gets the mapping name.</summary>
        /// <value>The name of the mapping.</value>
        public string MappingName { get; private set; }

        /// <summary>Gets the selected type control.</summary>
        /// <value>The selected type control.</value>
        public ITypeControl SelectedTypeControl
        {
            // Chooses the editor from the type combo box. Any value without its own case, Text
            // included, falls back to the text editor.
            get
            {
                switch (SelectedType)
                {
                    case CustomFieldValueType.TimeDate:
                        return m_DateTimeControl;
                    case CustomFieldValueType.Numeric:
                        return m_NumericControl;
                    case CustomFieldValueType.List:
                        return m_ListControl;
                    case CustomFieldValueType.Text:
                    default:
                        return m_TextControl;
                }
            }
        }

        private CustomFieldValueType SelectedType
        {
            get
            {
                // Converts the displayed description back to the enum value through EnumHelper.
                var selectedString = m_ComboBoxType.SelectedItem as string;
                return (CustomFieldValueType)EnumHelper.GetEnumValue(selectedString, typeof(CustomFieldValueType));
            }

            set
            {
                // Setting the index only when it differs avoids raising SelectedIndexChanged for
                // an unchanged selection.
                if (m_ComboBoxType.SelectedIndex != (int)value)
                {
                    m_ComboBoxType.SelectedIndex = (int)value;
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether the selection of the Context is enabled.</summary>
        /// <value><c>true</c> if [allow context]; otherwise, <c>false</c>.</value>
        public bool AllowContext
        {
            // The enabled state of the context combo box is the only storage for this property.
            get { return m_ComboBoxContext.Enabled; }
            set { m_ComboBoxContext.Enabled = value; }
        }

        /// <summary>Gets the description.</summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return m_TextBoxDescription.Text; }
        }

        /// <summary>Gets the short descrption (variable).</summary>
        /// <value>The short descrption.</value>
        public string ShortName
        {
            get { return m_VariableName.Text; }
        }

        /// <summary>
        /// Set by the limit and empty-value scans over the container item. It means at least one
        /// existing value of this field is empty, and IsEmptyValueValid uses it.
        /// </summary>
        internal bool HasEmptyValue { get; set; }

        /// <summary>Initializes the specified context.</summary>
        /// <param name="context">The context.</param>
        public void Initialize(CustomVariablesContext context)
        {
            // A null context is rejected here, before any field changes.
            if (context == null)
                throw new ArgumentNullException("context");

            // Setting SelectedItem below raises OnCustomVariableContextChanged, which writes the
            // same context back into Context.CustomFieldType.
            Context = context;
            //make sure we select the right context                
            m_ComboBoxContext.SelectedItem = EnumHelper.GetEnumDescription(Context.CustomFieldType);
        }


        /// <summary>
        ///     Creates CustomField through GUI wizard.
        ///     The mappingname of the CustomField is generated automatically.
        /// </summary>      
        /// <returns>CustomField that created through GUI wizard</returns>
        public ICustomField CreateCustomField()
        {
            // A fresh mapping name is generated on each call. Calling this twice therefore yields
            // two different fields, and m_CustomField keeps the second.
            MappingName = CustomVariableManagerHelper.GenerateUniqueMappingName();
            // The description is masked with the new mapping name before it becomes the long name.
            // UpdateControls reverses this with UnmaskDescription.
            string longName = CustomVariableManagerHelper.MaskDescription(m_TextBoxDescription.Text, MappingName);
            // Uses the context selected in Context, so Initialize must have run first. Storing the
            // result in m_CustomField makes later validation check duplicates against this field
            // and rename it.
            return m_CustomField = CreateCustomField(MappingName, m_VariableName.Text, longName, Context.CustomFieldType);
        }

        /// <summary>Creates the custom field.</summary>
        /// <param name="mappingName">Name of the mapping.</param>
        /// <param name="shortName">Name of the short.</param>
        /// <param name="longName">Name of the long.</param>
        /// <param name="context">The context.</param>
        /// <returns>Custom field created as parameter.</returns>
        public ICustomField CreateCustomField(
            string mappingName, string shortName, string longName, CustomFieldContext context)
        {
            // Turns the context enum into the item type that the field's values will belong to.
            Type valueItemContext = CustomVariablesBrowser.CustomFieldContextToType[context];
            // The value type comes from whichever type editor matches the type combo box.
            IType customType = SelectedTypeControl.GetCustomType();
            return new CustomField(mappingName, shortName, longName, customType, valueItemContext);
        }

        /// <summary>Updates the variable controls when there is new data.</summary>
        /// <param name="customField">The custom field.</param>
        /// <param name="type">The type.</param>
        /// <param name="variableName">Name of the variable.</param>
        /// <param name="description">The description.</param>
        /// <param name="allowEditing">if set to <c>true</c> [allow editing].</param>
        public void UpdateControls(
            ICustomField customField, IType type, string variableName, string description, bool allowEditing)
        {
            // A null field is rejected before any control changes.
            if (customField == null)
                throw new ArgumentNullException("customField");

            // Stored first, so the limit and empty-value scans in UpdateControls(SelectedType) can
            // find values belonging to this field.
            m_CustomField = customField;

            // The type of an existing field cannot be changed in this control.
            m_ComboBoxType.Enabled = false;

            // Any other IType leaves the type combo box unchanged.
            if (type is TypeString)
            {
                // Setting SelectedType can raise OnCustomVariableTypeChanged here. That handler
                // runs only if m_HandleControlEvents is still true, because the flag is cleared
                // only further down.
                SelectedType = CustomFieldValueType.Text;
            }
            else if (type is TypeDateTime)
            {
                SelectedType = CustomFieldValueType.TimeDate;
            }
            else if (type is TypeNumeric)
            {
                var numericType = type as TypeNumeric;
                if (numericType != null)
                {
                    // A numeric type with no range, or with at least one discrete value, is shown
                    // as a list. For example, discrete values {1, 2, 3} select List, while a range
                    // with no discrete values selects Numeric.
                    if ((numericType.Range == null) ||
                        (numericType.DiscreteValues.Count > 0))
                    {
                        SelectedType = CustomFieldValueType.List;
                    }
                    else
                    {
                        SelectedType = CustomFieldValueType.Numeric;
                    }
                }
            }

            // The editor is chosen only after SelectedType has been set, so these calls reach the
            // editor that matches the field's type.
            SelectedTypeControl.AllowEditing = allowEditing;
            SelectedTypeControl.UpdateControls(type);

            // Mutes the handlers while the name, description, checkbox and context are filled in,
            // so these assignments do not each start a validation.
            m_HandleControlEvents = false;
            // Shows the matching editor and scans the container item for limits and empty values
            // of m_CustomField.
            UpdateControls(SelectedType);
            // Update empty value's check box
            if (SelectedType == CustomFieldValueType.Text)
            {
                // For text, the checkbox reflects the text editor's AllowEmptyString after it was
                // loaded from the type above. For other types it reflects AllowNullValue.
                m_CheckBoxEmptyValues.Checked = (m_TextControl.GetCustomType() as TypeString).AllowEmptyString;
            }
            else
            {
                m_CheckBoxEmptyValues.Checked = type.AllowNullValue;
            }

            MappingName = m_CustomField.MappingName;
            m_VariableName.Text = variableName;
            // The stored long name carries the masked mapping name, which is removed here for
            // display.
            m_TextBoxDescription.Text = CustomVariableManagerHelper.UnmaskDescription(description, customField.MappingName);

            // A field that already exists keeps its context. The combo box only shows the context
            // and cannot be used to change it.
            AllowContext = false;
            if (customField.ValueItemType != null)
            {
                CustomFieldContext context = s_TypeToCustomFieldContext[customField.ValueItemType];
                m_ComboBoxContext.SelectedItem = EnumHelper.GetEnumDescription(context);
            }
            m_HandleControlEvents = true;

            // One validation after all controls are filled; a notification is sent only if the
            // result differs from the last reported state.
            RaiseStateChangedEvent(ValidateInputs());
        }

        /// <summary>Updates the variable cotnrols.</summary>
        /// <param name="customField">The custom field.</param>
        /// <param name="type">The type.</param>
        /// <param name="allowEditing">if set to <c>true</c> [allow editing].</param>
        public void UpdateControls(ICustomField customField, IType type, bool allowEditing)
        {
            // Convenience overload that shows the field's own short and long names.
            UpdateControls(
                customField, type, customField.ShortName, customField.LongName, allowEditing);
        }

        /// <summary>Saves the specified data source.</summary>
        /// <param name="dataSource">The data source.</param>
        /// <returns><c>true</c> if save the Custom Variable is adccesful, <c>false</c> otherwise.</returns>
        public bool Save(IDataSource dataSource)
        {
            try
            {
                // Nothing is saved, and false is returned, when the data source, field or context
                // is missing or any input fails validation.
                if (dataSource != null && m_CustomField != null && Context != null && ValidateInputs())
                {
                    // Applies the current name and description to the field before the commit.
                    CustomVariableManagerHelper.Rename(m_CustomField, Context.FilteredFields, m_VariableName.Text, m_TextBoxDescription.Text);
                    Commit(dataSource);
                    // Success means the transaction is now committed. When Commit catches an abort
                    // or an invalid operation, the status stays uncommitted and Save returns
                    // false.
                    return m_TransactionContext != null && m_TransactionContext.Transaction != null &&
                           m_TransactionContext.Transaction.TransactionInformation.Status == TransactionStatus.Committed;
                }
                return false;
            }
            catch (MissingPrivilegeException mpe)
            {
                // A missing privilege during rename or commit is reported through the shared
                // handler, and the save counts as failed.
                ChromeleonExceptionHandler.ReportError(mpe, ErrorReportMode.ReportOnceOldErrors);
                return false;
            }
        }

        /// <summary>Validates the inputs.</summary>
        /// <returns>Return true if the inputs are valid, false otherwise.</returns>
        public bool ValidateInputs()
        {
            // Uses non-short-circuit & so every check runs and sets its own error icon, even after
            // an earlier check has failed.
            var isControlValid = IsVariableNameValid()
                               & IsDescriptionValid()
                               & IsEmptyValueValid()
                               & SelectedTypeControl.ValidateInputs();

            // Rename Missing PR_31021:		Missing difference between the ShortName and the LongName of a custom variable
            if (isControlValid && (m_CustomField != null))
            {
                CustomVariableManagerHelper.Rename(m_CustomField, Context.FilteredFields, m_VariableName.Text, m_TextBoxDescription.Text);
            }
            RaiseStateChangedEvent(isControlValid);
            return isControlValid;
        }

        /// <summary>
        /// Sends the helper's state-changed notification only when validity actually flips.
        /// Repeated valid results produce a single notification.
        /// </summary>
        private void RaiseStateChangedEvent(bool isValid)
        {
            lock (m_LockObject)
            {
                if (m_IsControlValid != isValid)
                {
                    m_IsControlValid = isValid;
                    CustomVariableManagerHelper.RaiseStateChangedEvent(this, m_IsControlValid);
                }
            }
        }

        /// <summary>Gets or sets the container item.</summary>
        /// <value>The container item.</value>
        public IDataItem ContainerItem { get; set; }

        /// <summary>Creates a new transaction context for the specified data source.</summary>
        /// <param name="dataSource">The <see cref="IDataSource"/> for which the transaction context should be created.</param>
        private void CreateTransaction(IDataSource dataSource)
        {
            // The second constructor argument is passed as false. Its meaning is defined by
            // DataItemTransactionContext.
            m_TransactionContext = new DataItemTransactionContext(dataSource, false);

            // Expects ItemCache's current context to be a MultiTransactionContext, so this commit
            // joins the shared transaction set.
            var multiContext = ItemCache.TransactionContext as MultiTransactionContext;
            multiContext.AddSubTransactionContext(m_TransactionContext);

            // TimeSpan.MaxValue gives the transaction an effectively unlimited timeout.
            m_TransactionContext.Transaction = new CommittableTransaction(TimeSpan.MaxValue);
        }

        private void Commit(IDataSource dataSource)
        {
            // An empty message means the commit succeeded. Any caught failure fills it with text.
            string errMsg = string.Empty;

            try
            {
                // The context is created only on the first commit and kept in the field
                // afterwards; a transaction that is no longer active is replaced.
                if (m_TransactionContext == null)
                {
                    // First commit on this control: creates and registers the context along with
                    // its first transaction.
                    CreateTransaction(dataSource);
                }
                else if (m_TransactionContext.Transaction == null ||
                         m_TransactionContext.Transaction.TransactionInformation.Status != TransactionStatus.Active)
                {
                    // A committed or aborted transaction cannot be committed again, so a new one
                    // is attached to the existing context.
                    m_TransactionContext.Transaction = new CommittableTransaction(TimeSpan.MaxValue);
                }

                ((CommittableTransaction)m_TransactionContext.Transaction).Commit();

            }
            catch (TransactionAbortedException tae)
            {
                // An aborted commit is not rethrown; it is shown as a warning below, and Save
                // returns false.
                errMsg = tae.Message;
            }
            catch (InvalidOperationException ioe)
            {
                // An invalid operation during commit is handled the same way: shown as a warning,
                // never rethrown.
                errMsg = ioe.Message;
            }

            if (!string.IsNullOrEmpty(errMsg))
            {
                // The warning uses the application's product name as its title.
                MessageBox.Show(errMsg, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Makes exactly one type editor visible. It then prepares only what that editor needs from
        /// the container item.
        /// </summary>
        private void UpdateControls(CustomFieldValueType type)
        {
            m_TextControl.Visible = type == CustomFieldValueType.Text;
            m_ListControl.Visible = type == CustomFieldValueType.List;
            m_NumericControl.Visible = type == CustomFieldValueType.Numeric;
            m_DateTimeControl.Visible = type == CustomFieldValueType.TimeDate;

            switch (type)
            {
                case CustomFieldValueType.List:
                    // List editors need the values already in use, plus the empty-value flag used
                    // by IsEmptyValueValid.
                    m_ListControl.InitializeUsedValues(ContainerItem, m_CustomField, Context);
                    CheckEmptyField(ContainerItem);
                    break;

                case CustomFieldValueType.Numeric:
                    // Numeric and text editors get limits built from existing values. The same
                    // scan also sets HasEmptyValue.
                    m_NumericControl.Limits = GetCustomFieldLimits(ContainerItem);
                    break;

                case CustomFieldValueType.TimeDate:
                    CheckEmptyField(ContainerItem);
                    break;

                // Text and any other type share this branch.
                default:
                    m_TextControl.Limits = GetCustomFieldLimits(ContainerItem);
                    break;
            }
        }

        /// <summary>
        /// Only sequences and processing methods have values to scan. Any other container,
        /// including null, yields null limits and leaves HasEmptyValue unchanged.
        /// </summary>
        private FieldLimits GetCustomFieldLimits(IDataItem containerItem)
        {
            var sequence = containerItem as ISequence;
            if (sequence != null)
            {
                return GetSequenceFieldLimits(sequence);
            }

            var processingMethod = containerItem as IProcessingMethod;
            if (processingMethod != null)
            {
                return GetComponentFieldLimits(processingMethod);
            }

            return null;
        }

        /// <summary>
        /// Adds each injection's values of this field to one FieldLimits and copies its empty flag
        /// to HasEmptyValue.
        /// </summary>
        private FieldLimits GetSequenceFieldLimits(ISequence sequence)
        {
            FieldLimits limits = new FieldLimits();

            foreach (var injection in sequence.Injections)
            {
                GetFieldLimits(injection.CustomFieldValues, limits);
            }
            HasEmptyValue = limits.HasEmptyValue;
            return limits;
        }

        private FieldLimits GetComponentFieldLimits(IProcessingMethod processingMethod)
        {
            FieldLimits limits = new FieldLimits();

            // A processing method without a component list gives null limits and does not touch
            // HasEmptyValue.
            IComponentList components = processingMethod.Components;
            if (components == null)
            {
                return null;
            }

            foreach (var componet in components)
            {
                GetFieldLimits(componet.CustomFieldValues, limits);
            }
            HasEmptyValue = limits.HasEmptyValue;
            return limits;
        }

        /// <summary>
        /// Passes every value of the edited field in one collection to UpdateLimits. Values of
        /// other fields are skipped, and a null collection adds nothing.
        /// </summary>
        private void GetFieldLimits(ICustomFieldValueCollection customFieldValues, FieldLimits fieldLimits)
        {
            if (customFieldValues == null)
            {
                return;
            }

            foreach (var customFieldValue in customFieldValues)
            {
                // Every entry is cast to CustomFieldValue. An entry of another type makes the cast
                // throw InvalidCastException.
                var cfv = (CustomFieldValue)customFieldValue;
                if (cfv.CustomField == m_CustomField)
                {
                    fieldLimits.UpdateLimits(cfv.Value);
                }
            }
        }

        private void CheckEmptyField(IDataItem containerItem)
        {
            // Reset first, so a flag left from an earlier scan or another field cannot survive
            // this check.
            HasEmptyValue = false;
            var sequence = containerItem as ISequence;
            if (sequence != null)
            {
                CheckSequenceEmptyField(sequence);
                return;
            }

            var processingMethod = containerItem as IProcessingMethod;
            if (processingMethod != null)
            {
                CheckComponentEmptyField(processingMethod);
            }
        }

        /// <summary>
        /// Stops at the first injection holding an empty value of this field.
        /// </summary>
        private void CheckSequenceEmptyField(ISequence sequence)
        {
            foreach (var injection in sequence.Injections)
            {
                if (CheckEmptyValues(injection.CustomFieldValues))
                {
                    HasEmptyValue = true;
                    return;
                }
            }
        }

        private void CheckComponentEmptyField(IProcessingMethod procMethod)
        {
            // A processing method without components leaves HasEmptyValue false.
            IComponentList comps = procMethod.Components;
            if (comps == null)
            {
                return;
            }
            foreach (var comp in comps)
            {
                if (CheckEmptyValues(comp.CustomFieldValues))
                {
                    HasEmptyValue = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns true for the first value of this field that is a numeric or date/time value with
        /// a null Value. Text values are never counted as empty here.
        /// </summary>
        private bool CheckEmptyValues(ICustomFieldValueCollection customFieldValues)
        {
            if (customFieldValues == null)
            {
                return false;
            }

            foreach (var customFieldValue in customFieldValues)
            {
                var cfv = (CustomFieldValue)customFieldValue;
                if (cfv.CustomField == m_CustomField)
                {
                    var numericValue = cfv.Value as INumericValue;
                    if (numericValue != null && numericValue.Value == null)
                    {
                        return true;
                    }

                    var dateTimeValue = cfv.Value as IDateTimeValue;
                    if (dateTimeValue != null && dateTimeValue.Value == null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private bool IsVariableNameValid()
        {
            // Clears earlier warnings so the character-pattern warning below reflects only the
            // current name.
            m_WarningProvider.Clear();
            string errMsg = string.Empty;

            // An empty name is checked first. The length and duplicate checks below run only for a
            // non-empty name.
            if (string.IsNullOrEmpty(m_VariableName.Text))
            {
                errMsg = Resources.EmptyNameError;
            }
            else
            {
                if (m_VariableName.Text.Length > s_MaximumNameLength)
                {
                    errMsg =
                        string.Format(
                            CultureInfo.CurrentCulture,
                            Resources.MaximumLengthValidationMessageFormat,
                            s_MaximumNameLength);
                }
                else if (Context != null)
                {
                    // The name check is keyed by mapping name. Dictionary.Add throws
                    // ArgumentException if two filtered fields share a mapping name.
                    Dictionary<string, ICustomField> currentFields = new Dictionary<string, ICustomField>();
                    foreach (ICustomField field in Context.FilteredFields)
                    {
                        currentFields.Add(field.MappingName, field);
                    }

                    // New fields are always checked. An existing field is checked only when the
                    // name differs from its current short name, using a case-sensitive culture
                    // comparison: renaming "pH" to "PH" is checked, while keeping "pH" is not.
                    bool checkForDuplicateName = (m_CustomField == null);
                    if ((m_CustomField != null) &&
                        !string.Equals(m_CustomField.ShortName, m_VariableName.Text, StringComparison.CurrentCulture))
                    {
                        checkForDuplicateName = true;
                    }
                    if (checkForDuplicateName)
                    {
                        if (CustomVariableManagerHelper.IsShortNameUsed(m_VariableName.Text, currentFields))
                        {
                            errMsg = Resources.CustomFieldInUse;
                        }
                    }
                }
            }

            // Any error ends the check here. The pattern warning is then not applied, and
            // DataChanged is not raised.
            if (!string.IsNullOrEmpty(errMsg))
            {
                m_ErrorProvider.SetError(m_VariableName, errMsg);
                return false;
            }

            // A name outside the allowed characters stays valid but gets a warning icon.
            if (!Regex.IsMatch(m_VariableName.Text, s_InstrumentUsagePattern))
            {
                m_WarningProvider.SetError(m_VariableName, Resources.InvalidForInstrumentMethod);
            }
            // Clears an earlier error, then raises DataChanged, so every valid name check notifies
            // subscribers.
            m_ErrorProvider.SetError(m_VariableName, string.Empty);
            m_DataChangedEventManager.RaiseEvent(this);
            return true;
        }

        private bool IsDescriptionValid()
        {
            // Reports invalid if the description box does not exist.
            if (m_TextBoxDescription != null)
            {
                string errMsg = string.Empty;

                if (!string.IsNullOrEmpty(m_TextBoxDescription.Text))
                {
                    if (m_TextBoxDescription.Text.Length > s_MaximumDescriptionLength)
                    {
                        errMsg =
                            string.Format(
                                CultureInfo.CurrentCulture,
                                Resources.MaximumLengthValidationMessageFormat,
                                s_MaximumDescriptionLength);
                    }
                }

                // An error icon is set when the description is too long. Otherwise the icon is
                // cleared and DataChanged is raised.
                if (!string.IsNullOrEmpty(errMsg))
                {
                    m_ErrorProvider.SetError(m_TextBoxDescription, errMsg);
                    return false;
                }

                m_ErrorProvider.SetError(m_TextBoxDescription, string.Empty);
                m_DataChangedEventManager.RaiseEvent(this);
                return true;
            }

            return false;
        }

        private bool IsEmptyValueValid()
        {
            // Forbidding empty values is invalid only while existing values of this field are
            // empty, as found by the last scan.
            if (!m_CheckBoxEmptyValues.Checked && HasEmptyValue)
            {
                // string.Format with no arguments returns the resource text unchanged.
                m_ErrorProvider.SetError(m_CheckBoxEmptyValues, string.Format(Resources.CustomFieldHasEmptyValues));
                return false;
            }

            m_ErrorProvider.SetError(m_CheckBoxEmptyValues, string.Empty);
            return true;
        }

        /// <summary>
        /// Shared by the name and description boxes for each keystroke. After a valid result it
        /// raises DataChanged once more.
        /// </summary>
        private void OnControlTextChanged(object sender, EventArgs e)
        {
            if (!m_HandleControlEvents)
            {
                return;
            }

            if (ValidateInputs())
            {
                m_DataChangedEventManager.RaiseEvent(this);
            }
        }

        /// <summary>
        /// Switches the visible editor and rescans the container for the new type, then
        /// revalidates.
        /// </summary>
        private void OnCustomVariableTypeChanged(object sender, EventArgs e)
        {
            if (!m_HandleControlEvents)
            {
                return;
            }

            UpdateControls(SelectedType);

            ValidateInputs();
        }

        /// <summary>
        /// Validated handlers run even while m_HandleControlEvents is false.
        /// </summary>
        private void OnVariableNameValidated(object sender, EventArgs e)
        {
            ValidateInputs();
        }

        private void OnDescriptionValidated(object sender, EventArgs e)
        {
            ValidateInputs();
        }

        /// <summary>
        /// Ignored during programmatic updates, including the checkbox assignment in
        /// UpdateControls.
        /// </summary>
        private void OnEmptyValues(object sender, EventArgs e)
        {
            if (!m_HandleControlEvents)
            {
                return;
            }

            // The new setting reaches the types only when it does not conflict with existing empty
            // values. It is copied into all four editors, so a later type switch keeps it.
            if (IsEmptyValueValid())
            {
                (m_NumericControl.GetCustomType() as TypeNumeric).AllowNullValue = m_CheckBoxEmptyValues.Checked;
                (m_ListControl.GetCustomType() as TypeNumeric).AllowNullValue = m_CheckBoxEmptyValues.Checked;
                (m_DateTimeControl.GetCustomType() as TypeDateTime).AllowNullValue = m_CheckBoxEmptyValues.Checked;
                (m_TextControl.GetCustomType() as TypeString).AllowNullValue = m_CheckBoxEmptyValues.Checked;
                (m_TextControl.GetCustomType() as TypeString).AllowEmptyString = m_CheckBoxEmptyValues.Checked;

                // On success DataChanged is raised and valid is reported. Any failure reports
                // invalid.
                if (ValidateInputs())
                {
                    m_DataChangedEventManager.RaiseEvent(this);
                    RaiseStateChangedEvent(true);
                    return;
                }
            }
            RaiseStateChangedEvent(false);
        }

        /// <summary>
        /// Runs a validation when focus enters the control, or its name or description box, so
        /// error icons show up on entry.
        /// </summary>
        private void OnControlEnter(object sender, EventArgs e)
        {
            if (!m_HandleControlEvents)
            {
                return;
            }

            ValidateInputs();
        }

        /// <summary>
        /// Not guarded by m_HandleControlEvents, so programmatic selections in Initialize and
        /// UpdateControls also write the context back.
        /// </summary>
        private void OnCustomVariableContextChanged(object sender, EventArgs e)
        {
            var combo = sender as ComboBox;
            if (combo != null)
            {
                var selectedString = combo.SelectedItem as string;

                // Without a Context the selection is only displayed and never stored.
                if (Context != null)
                {
                    Context.CustomFieldType = (CustomFieldContext)EnumHelper.GetEnumValue(selectedString, typeof(CustomFieldContext));
                }
            }
        }

        /// <summary>
        /// Events are muted while the name box takes focus. The control then reports invalid,
        /// because m_IsControlValid starts true and a first false report is needed to notify
        /// listeners.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            m_HandleControlEvents = false;
            m_VariableName.Select();
            RaiseStateChangedEvent(false);
            m_HandleControlEvents = true;
        }

        /// <summary>
        /// Decides whether invalid input may let focus leave the control. The decision depends on
        /// the button that now has focus on the parent form.
        /// </summary>
        private void OnValidating(object sender, CancelEventArgs e)
        {
            var valid = ValidateInputs();
            if (!valid && ParentForm != null && ParentForm.ActiveControl != null)
            {
                // The button may sit on the form directly or inside a nested user control; one
                // level of nesting is checked.
                var btn = ParentForm.ActiveControl as Button;

                if (btn == null)
                {
                    var usrControl = ParentForm.ActiveControl as UserControl;
                    if (usrControl != null)
                    {
                        btn = usrControl.ActiveControl as Button;
                    }
                }

                // No button is active, so focus may leave, and valid is reported even though
                // validation failed.
                if (btn == null)
                {
                    RaiseStateChangedEvent(true);
                }
                else
                {
                    // Cancel buttons and buttons without a dialog result may leave with invalid
                    // input. Any other dialog result keeps focus here by cancelling validation.
                    if ((btn.DialogResult == DialogResult.Cancel) || (btn.DialogResult == DialogResult.None))
                    {
                        e.Cancel = false;
                        RaiseStateChangedEvent(true);
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
        }
    }
}
