/*
 * Task action that copies source items to one TargetUrl using a CopyOptions value. The option is
 * held in a CopyOption adapter that is serialized as the required member "TargetRule". The action
 * needs source items and accepts only copy items. Clone builds a separate instance through the
 * copy constructor.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions
{
    using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
    using Mivotor.Common.Serialization;

    [CmDataContract]
    public class CopySingleItem : TaskAction
    {
        /// <summary>
        /// The adapter is created in every constructor and never replaced; the CopyOption property
        /// only reads and writes its Value.
        /// </summary>
        [CmDataMember(MemberName = "TargetRule", IsRequired = true)]
        private readonly CopyOption m_EnumSerializationAdapterCopyOptions;

        public CopySingleItem()
        {
            m_EnumSerializationAdapterCopyOptions = new CopyOption();
        }

        private CopySingleItem(CopySingleItem other)
            : base(other)
        {
            // The copy gets its own adapter, so changing the clone's option leaves the original
            // untouched.
            m_EnumSerializationAdapterCopyOptions = new CopyOption();
            CopyOption = other.CopyOption;
            TargetUrl = other.TargetUrl;
        }

        public override ActionType ActionType
        {
            get { return ActionType.CopySingleItem; }
        }

        public CopyOptions CopyOption
        {
            get { return m_EnumSerializationAdapterCopyOptions.Value; }
            set { m_EnumSerializationAdapterCopyOptions.Value = value; }
        }

        [CmDataMember]
        public string TargetUrl { get; set; }

        public override string GetParameterDescription()
        {
            // Produces "label target [option]", where the label is a resource string and the
            // option is rendered through CopyOptionItem.
            return string.Format("{0} {1} [{2}]",
                DataResources.ParamTransferDestination,
                TargetUrl,
                new CopyOptionItem(CopyOption));
        }

        public override bool CanStartWithoutSourceItems()
        {
            return false;
        }

        public override bool SupportsRedirectItems()
        {
            return false;
        }

        public override bool SupportsCopyItems()
        {
            return true;
        }

        public override bool SupportsQueryItems()
        {
            return false;
        }

        public override object Clone()
        {
            return new CopySingleItem(this);
        }
    }
}
