/*
 * Holds one component for the navigator together with its display name, identification status and
 * a status description. Both constructors reject a null component and copy its Name at
 * construction time. The one-argument constructor leaves the status at the enum's default value.
 * StatusDescription stays null unless it is set.
 */
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    public class ComponentData
    {
        private IComponent m_Component;
        private string m_Name;
        private IdentificationStatus m_IdentificationStatus;
        private string m_StatusDescription;

        public IComponent Component { get { return m_Component; } set { m_Component = value; } }
        public string Name { get { return m_Name; } set { m_Name = value; } }
        public IdentificationStatus IdentificationStatus { get { return m_IdentificationStatus; } set { m_IdentificationStatus = value; } }
        public string StatusDescription { get { return m_StatusDescription; } set { m_StatusDescription = value; } }

        public ComponentData(IComponent component)
        {
            if (component == null)
                throw new System.ArgumentNullException("component");

            Component = component;
            // Name is copied once, so setting Name later changes only this record, not the
            // component.
            Name = component.Name;
       }

        public ComponentData(IComponent component, IdentificationStatus identificationStatus)
        {
            if (component == null)
                throw new System.ArgumentNullException("component");

            Component = component;
            Name = component.Name;
            IdentificationStatus = identificationStatus;
        }
    }
}
