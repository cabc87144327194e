/*
 * Lists the operations that can be checked or performed on data items, as passed to
 * IConsoleProxy.CanPerform. Each member carries a ResourceDescription naming a key in the
 * Properties.Resources class, pairing it with a display text.
 */
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    public enum DataItemAction
    {
        [ResourceDescription("AddToAction", typeof(Properties.Resources))]
        AddTo,
        [ResourceDescription("RemoveFromAction", typeof(Properties.Resources))]
        RemoveFrom,
        [ResourceDescription("DeleteAction", typeof(Properties.Resources))] 
        Delete,
        [ResourceDescription("MoveAction", typeof(Properties.Resources))] 
        Move,
        [ResourceDescription("RenameAction", typeof(Properties.Resources))] 
        Rename,
        [ResourceDescription("LockAction", typeof(Properties.Resources))]
        Lock,
        [ResourceDescription("ChangePropertiesAction", typeof(Properties.Resources))]
        ChangeProperties,
        [ResourceDescription("TakeOfflineAction", typeof(Properties.Resources))]
        TakeOffline,
        [ResourceDescription("CopyAction", typeof(Properties.Resources))]
        Copy,
        [ResourceDescription("LoadAction", typeof(Properties.Resources))]
        Load,
        [ResourceDescription("RestructureAction", typeof(Properties.Resources))]
        Restructure,
        /// <summary>
        /// Members take implicit values from 0 upward in declaration order, so inserting one shifts
        /// the values of all later members.
        /// </summary>
        [ResourceDescription("PermanentAction", typeof(Properties.Resources))]
        Permanent,
    }
}
