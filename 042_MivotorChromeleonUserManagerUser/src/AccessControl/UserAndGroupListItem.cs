using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using Syncfusion.Windows.Forms;

using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;

using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;

namespace Mivotor.Chromeleon.UserManager.UserInterface.AccessControl
{
    /// <summary>
    /// Erweitert das OutlookStyleRichListBoxItem um Eigenschaften
    /// für die Verwendung im AccessControlListEditControl.
    /// </summary>
    internal class UserAndGroupListItem : OutlookStyleRichListBoxItem
    {
        #region Definitions

        /// <summary>
        /// Comparer zum Sortieren der ListItems anhand
        /// des zugrundeliegenden Identity-Namens.
        /// </summary>
        private class UserAndGroupListItemComparer : IComparer<UserAndGroupListItem>
        {
            #region Constants

            /// <summary>
            /// These values are the results of the IComparer contract: negative if x comes first,
            /// zero if x and y are equal, positive if y comes first.
            /// </summary>
            private const int x_smaller_y = -1;
            private const int x_equals_y = 0;
            private const int x_greater_y = 1;

            #endregion

            #region Fields

            private bool m_Ascending = false;
            private bool m_ByType = false;

            #endregion

            #region Constructor and Destructor

            /// <summary>
            /// Konstruktor
            /// </summary>
            /// <param name="ascending">Sortierrichtung</param>
            public UserAndGroupListItemComparer(bool ascending, bool byType)
            {
                m_Ascending = ascending;
                m_ByType = byType;
            }

            #endregion

            #region Private Methods

            /// <summary>
            /// Bestimmt die Position des Types innerhalb der
            /// Sortierung.
            /// </summary>
            /// <param name="type">Eine Types.</param>
            /// <returns>Position des Types innerhalb der Sortierung.</returns>
            private int TypeIndex(IdentityType type)
            {
                // Unknown and any unlisted enum value share index 2, so both sort after users.
                switch (type)
                {
                    case IdentityType.Group:
                        return 0;

                    case IdentityType.User:
                        return 1;

                    case IdentityType.Unknown:
                        return 2;

                    default:
                        return 2;
                }
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// Vergleicht zwei UserAndGroupListItems.
            /// </summary>
            /// <param name="x">UserAndGroupListItem a</param>
            /// <param name="y">UserAndGroupListItem b</param>
            /// <returns>
            /// -1 wenn a small b, 0 wenn a equals b, 1 wenn a greater b
            /// </returns>
            public int Compare(UserAndGroupListItem x, UserAndGroupListItem y)
            {
                // Two nulls compare as equal, and a null item sorts before any non-null item.
                if ((x == null) && (y == null))
                    return x_equals_y;

                if (x == null)
                    return x_smaller_y;

                if (y == null)
                    return x_greater_y;

                // Type order puts groups (0) first, then users (1), then unknown or any other type
                // (2). Names only decide the order within one type.
                if (m_ByType)
                {
                    // Es wird zusätzlich nach dem Typ sortiert.

                    int typeIndexOfX = TypeIndex(x.IdentityType);
                    int typeIndexOfY = TypeIndex(y.IdentityType);

                    if (typeIndexOfX < typeIndexOfY)
                        return x_smaller_y;

                    if (typeIndexOfX > typeIndexOfY)
                        return x_greater_y;
                }

                // Der Typ ist für beide Elemente identisch oder es wird nur
                // nach dem Identity-Namen sortiert:
                // Namen via Current Culture vergleichen.
                return m_Ascending
                    ? String.Compare(x.Identity.Name, y.Identity.Name, true)
                    : String.Compare(y.Identity.Name, x.Identity.Name, true);
            }

            #endregion
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Definition der Schaltfläche zum Entfernen der Identity
        /// aus der Access Control List.
        /// </summary>
        private RichListBoxItemButton m_RemoveButton;

        /// <summary>
        /// Merker, ob das Item gerade Read / Write oder nur
        /// Read only ist.
        /// </summary>
        private bool m_ReadOnly;

        /// <summary>
        /// Merker, ob das Item einen Benutzer oder einen Zugriffsgruppe
        /// darstellt.
        /// </summary>
        private IdentityType m_IdentityType = IdentityType.Unknown;

        #endregion

        #region Props

        /// <summary>
        /// Access Control List für die Identity.
        /// </summary>
        public List<IAccessControlEntry> Acl { get; set; }

        /// <summary>
        /// Hält einen Verweis auf das übergeordnete AccessControlListEditControl.
        /// </summary>
        public AccessControlListEditControl Parent { get; set; }

        /// <summary>
        /// Hält einen Verweis auf die zum Item gehörende Identity.
        /// </summary>
        public IIdentity Identity { get; set; }

        /// <summary>
        /// Definiert den IdentityType des List-Items.
        /// Sofern die Identity einem Benutzer entspricht, wird IdentityType.User
        /// zurückgegeben. Entspricht die Identity einem Gruppe, liefert die
        /// Eigenschaft IdentityType.Group, ansonsten IdentityType.Unknown.
        /// </summary>
        public IdentityType IdentityType
        {
            get { return m_IdentityType; }
        }

        /// <summary>
        /// Definert, ob das Item gerade Read / Write oder nur Read only ist.
        /// </summary>
        public bool ReadOnly
        {
            get { return m_ReadOnly; }
            set
            {
                m_ReadOnly = value;
                // The remove button follows the read-only state. A read-only item shows the
                // disabled (empty) image and cannot be removed from the list.
                m_RemoveButton.Enabled = !m_ReadOnly;
                // Invalidate forces a repaint so the button change shows at once.
                Invalidate();
            }
        }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="identity">Die mit dem Item verknüpfte Identity</param>
        /// <param name="parent">AccessControlListEditControl, welches das Item hostet</param>
        public UserAndGroupListItem(IIdentity identity, AccessControlListEditControl parent)
        {
            Identity = identity;
            Parent = parent;

            // Without OrgUnits the plain name is shown. With OrgUnits, a name from another OrgUnit
            // is shown as "OrgUnitName\IdentityName", for example "Lab2\jsmith".
            if (!LogonData.AreOrgUnitsEnabled)
            {
                Text = identity.Name;
            }
            else
            {
                // Falls OrgUnits installiert sind, wird der Namen nur dann alleine
                // angezeigt, wenn die OrganisationUnit der Identity auch die
                // aktiveOrgUnit ist.
                // Ansonsten wird der Name durch die OrgUnit-Bezeichnung wie folgt
                // kenntlich gemacht:
                // OrgUnitName \ IdentityName
                // dies geschieht weiter unten.
                Guid orgUnitIdOfIdentity = identity.GetOrgUnitId();
                if (orgUnitIdOfIdentity == LogonData.ActiveOrgUnitId)
                {
                    Text = identity.Name;
                }
                else
                {
                    OrgUnit orgUnit = LogonData.GetOrgUnit(orgUnitIdOfIdentity);
                    // The OrgUnit returned for the identity's OrgUnit id is dereferenced without a
                    // null check.
                    Text = orgUnit.Name + "\\" + identity.Name;
                }
            }

            // The ACL starts empty. The three-argument constructor replaces it only when it is
            // given a non-null entry list.
            Acl = new List<IAccessControlEntry>();

            // Schaltfläche zum Entfernen des zugrundeliegende Identity aus der Access Control List.
            #region Delete Button
            m_RemoveButton = new RichListBoxItemButton(UserManagementImages.DeleteImage_16x16);
            m_RemoveButton.DisabledImage = UserManagementImages.EmptyImage_16x16;
            m_RemoveButton.BackgroundColorHovered = Syncfusion.Windows.Forms.Office2007Colors.Default.ComboBoxAdvHotBackColor;
            m_RemoveButton.FrameColorHovered = Syncfusion.Windows.Forms.Office2007Colors.Default.ComboBoxAdvHotBorderColor;
            TailControls.Add(m_RemoveButton);
            #endregion Delete Button

            // The type is detected once here. MeasureItem tries again while the result is still
            // Unknown.
            m_IdentityType = Parent.TryDetectIdentityType(Identity);
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="identity">Die mit dem Item verknüpfte Identity</param>
        /// <param name="parent">AccessControlListEditControl, welches das Item hostet</param>
        /// <param name="aceList">
        /// Enumeration von Access Control Entries, aus der alle
        /// Entries übernommen werden, deren zugrundeligende Identity
        /// der übergebenen entspricht.
        /// </param>
        public UserAndGroupListItem(IIdentity identity, AccessControlListEditControl parent, IEnumerable<IAccessControlEntry> aceList)
            : this(identity, parent)
        {
            if (aceList != null)
                Acl = new List<IAccessControlEntry>(from IAccessControlEntry ace in aceList where ace.Identity.Id == identity.Id select ace);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Berechnet die nötige Höhe und Breite des Items
        /// unter Berücksichtigung der verschiedenen Elemente.
        /// Im Gegensatz zur Oberklasse wird hier noch das
        /// entsprechende Benutzer- bzw. Zugriffsgruppen-Image
        /// gesetzt.
        /// </summary>
        /// <param name="e"></param>
        public override void MeasureItem(MeasureItemEventArgs e)
        {
            // Wenn der IdentityType momentan unbekannt ist:
            // Bestimme den Identity-Type und merke ihn.
            if (m_IdentityType == IdentityType.Unknown)
                m_IdentityType = Parent.TryDetectIdentityType(Identity);

            switch (m_IdentityType)
            {
                case IdentityType.User:
                    Image = UserManagementImages.UserImage_16x16;
                    break;

                case IdentityType.Group:
                    Image = UserManagementImages.AccessGroupImage_16x16;
                    break;

                default:
                    // An identity of unknown type is drawn without an image.
                    Image = null;
                    break;
            }
            // The image must be set before the base measurement, because the base class sizes the
            // item from its current elements.
            base.MeasureItem(e);
        }

        /// <summary>
        /// Behandelt das Klicken auf den Lösch-Knopf.
        /// </summary>
        /// <param name="e">Event-Parameter des Klickens</param>
        protected override void OnItemClicked(RichListBoxItemEventArgs e)
        {
            // A click on the remove button asks the parent to remove this identity and does not
            // reach the base handler. Every other click goes to the base handler.
            if (e.Control == m_RemoveButton)
            {
                // Löschen...
                Parent.RemoveIdentityFromAcl(Identity.Id);
            }
            else
                base.OnItemClicked(e);
        }

        /// <summary>
        /// Entfernt alle Erlaubnisse sowie Verbote für die
        /// übergebene Rolle aus der Acl der Identity, welche
        /// mit dem ListItem im Zusammenhang steht.
        /// </summary>
        /// <param name="role"></param>
        public void RemoveAllRoleAcl(IRole role)
        {
            RemoveRoleAcl(role, true, true);
        }

        /// <summary>
        /// Entfernt die übergebene Erlaubnis für die
        /// übergebene Rolle aus der Acl der Identity,
        /// welche mit dem ListItem im Zusammenhang steht.
        /// </summary>
        /// <param name="role"></param>
        /// <param name="which"></param>
        public void RemoveRoleAcl(IRole role, AccessControlEntryType which)
        {
            // Any value other than Allow is treated as Deny.
            if (which == AccessControlEntryType.Allow)
                RemoveRoleAcl(role, true, false);
            else
                RemoveRoleAcl(role, false, true);
        }

        /// <summary>
        /// Entfernt für die die übergebene Rolle die
        /// Erlaubnis / das Verbot aus der Acl der Identity,
        /// welche mit dem ListItem im Zusammenhang steht.
        /// </summary>
        /// <param name="role"></param>
        /// <param name="removeAllow"></param>
        /// <param name="removeDeny"></param>
        private void RemoveRoleAcl(IRole role, bool removeAllow, bool removeDeny)
        {
            // With a null ACL, nothing is removed.
            if (Acl == null)
            {
                // Fehler abfangen.
                return;
            }

            // Alle bestehenden Komplement-Einträge der übergebenen Rolle zur Bearbeitung holen.
            var list = new List<IAccessControlEntry>(from IAccessControlEntry ace in Acl
                                                    where
                                                        (ace.Role.Id == role.Id) &&
                                                        ((ace.EntryType == AccessControlEntryType.Allow) && (removeAllow == true) ||
                                                         (ace.EntryType == AccessControlEntryType.Deny) && (removeDeny == true))
                                                    select ace);

            // Suchschleife nach vorhanden Access Control Entry.
            foreach (var existingAce in list)
            {
                // Gefundenen ACE aus der Identity Acl entfernen.
                Acl.Remove(existingAce);
            }
        }

        /// <summary>
        /// Setzt die Berechtigung für eine bestimmte Rolle auf den übergebenen
        /// Wert. Eventuell geänderte Berechtigungen werden in der Access
        /// Control List aktualisiert.
        /// </summary>
        /// <param name="role">Access Control Rolle, die geändert werden soll.</param>
        /// <param name="access">Definiert Berechtigung, nämlich Allow oder Deny.</param>
        /// <param name="newValue">bool-Wert für die Berechtigung, entweder true oder false.</param>
        public void SetAccess(IRole role, AccessControlEntryType access, bool newValue)
        {
            if (newValue == true)
            {
                // Im Fall eines "ja" wird ein neuer Access Control Entry erzeugt
                // und in die Access Control List für zugrundeliegende Identity
                // aufgenommen.
                AccessControlEntry newEntry = new AccessControlEntry(Identity, role, access);
                // Every Allow and Deny entry for the role is removed before the new entry is
                // added. This keeps at most one entry per role, so setting Allow replaces an
                // existing Deny.
                RemoveAllRoleAcl(role);
                Acl.Add(newEntry);
            }
            else
            {
                // Einen eventuell bestehenden Access Control Entry entspechend
                // der übergebenen Bestätigung aus der Acl der Identity entfernen.
                RemoveRoleAcl(role, access);
            }
        }

        /// <summary>
        /// Erzeugt einen Comparer, der zwei UserAndGroupListItems sowohl
        /// nach ihrem zugrundeliegenden Identity-Namen als auch nach ihrem Typ,
        /// sortiert.
        /// </summary>
        /// <param name="ascending">Sortierrichtung</param>
        /// <param name="byType">true wenn nach Typ zusätzlich sortiert wird.</param>
        /// <returns>UserAndGroupListItemComparer mit entsprechender Sortiermimik.</returns>
        public static IComparer<UserAndGroupListItem> CreateComparer(bool ascending, bool byType)
        {
            return new UserAndGroupListItemComparer(ascending, byType);
        }
        #endregion

    }
}
