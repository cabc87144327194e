#region Imported Types

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.GenericUndoRedo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

#endregion

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
	/// <summary>
	/// Implementations hold disposable resources and raise PropertyChanged, so callers must dispose
	/// them and may bind to them.
	/// </summary>
	public interface IContainedObject : IDisposable, INotifyPropertyChanged
	{
		string Name { get; set; }

		ContainedObjectType Type { get; }

		DateTimeOffsetValue DateModified { get; }

		string Comment { get; }

		string ModifiedBy { get; }

		DateTimeOffsetValue DateCreated { get; }

		string CreatedBy { get; }

		string Instrument { get; }

		string DataSource { get; }

		Uri Url { get; }

		Guid Id { get; }

		bool IsParent { get; }

		bool IsAncestorOfType(ItemTypeId typeId);

		IList<string> ChannelList { get; }

		/// <summary>
		/// Each call returns an Image, which is IDisposable.
		/// </summary>
		Image GetThumbnail();

		object GetPropertyValue(string propertyName);

		IDataItem DataItem { get; }

		bool IsReadOnly { get; }

		bool Locked { get; set; }

		bool CanRename { get; }

		bool CanMove { get; }

		int ListPosition { get; }

		bool IsExternal { get; }

		/// <summary>
		/// Null means the item carries no version number, as distinct from version 0.
		/// </summary>
		int? Version { get; }
	}

	/// <summary>
	/// SyncLock is exposed so callers can lock on the same object the implementation uses.
	/// </summary>
	public interface IDataVaultStatusManager
	{
		Uri DataVaultUri { get; }
		bool IsVaultAccessed { get; }
		bool IsVaultAccessible { get; }
		string Error { get; }
		void SetStatus(Exception exception);
		bool CheckStatus();

		object SyncLock { get; }

		bool IsVaultNotPlannedToBeDown { get; }

		IUnavailabilityInfoModel DowntimeInfo { get; }

		string GetUnavailabilityMessage();

		bool IsCheckingStatus { get; }
	}

	public interface IUnavailabilityInfoModel
	{
		System.Uri DataSourceUri { get; }
		IDataSource DataVault { get; }
		Exception Exception { get; }
		MustBeAlwaysUpReason MustBeAlwaysUpReason { get; }
		bool MustBeSwitchedOff { get; }
		bool ReadOnly { get; }
		bool SettingsFound { get; }
		bool SuccessfullyConnected { get; }
		TimeZoneInfo TimeZone { get; }
		UnavailabilitySchedule Unavailability { get; }

		void Assign(UnavailabilitySchedule unavailability);
		void Connect(Uri dataVaultUri);
		/// <summary>
		/// Overload with a flag that lets a caller ask to skip the connection attempt.
		/// </summary>
		void Connect(System.Uri dataVaultUri, bool skipConnecting);
		void Refresh();
		/// <summary>
		/// Returns false when the schedule could not be saved.
		/// </summary>
		bool Save(UnavailabilitySchedule unavailability);
	}

	public interface IUnavailabilityInfoStatus
	{
		Exception Exception { get; }

		bool IsReadOnly { get; }

		/// <summary>
		/// The parameter is contravariant, so a memento for a base type can serve where one for a
		/// derived type is expected.
		/// </summary>
		void Transfer();
	}

	public enum LockedDownState
	{
		/// <summary>
		/// None is 0 and therefore the default when no lock state has been assigned.
		/// </summary>
		None,
		InUse,
		DataModified,
		SequenceDownloaded,
		SequenceRunning,
		SequenceSigned,
		InjectionsLocked
	}

	///<summary>
	/// Indicates whether a Data Vault is either:
	///  1. Either Server V1 / CM6 Legacy;
	///  or 
	///  2. Microsoft SQL Server Express Service.<br />
	/// In either scenarios, there will be potential data loss <br />
	/// due to the limitation in these scenarios. <br />
	/// <br />
	/// If the scenario is nothing of the above, <br />
	/// the state will be: MustBeAlwaysUpReason.None
	/// </summary>
	public enum MustBeAlwaysUpReason
	{
		/// <summary>
		/// None is 0 and so is the default value of an unset field or a new array element.
		/// </summary>
		None,

		XVaultNotSupported,

		Cm6LegacyNotSupported,

		SqlExpressServerNotSupported,

		PreventDataLoss
	}

	/// <summary>
	/// Distinct bit values let states combine, e.g. Selected | Locked = 0x03. Normal is 0, so
	/// HasFlag(Normal) is always true; compare with == to test for no flags.
	/// </summary>
	[Flags]
	enum ImageState
	{
		Normal = 0,

		Selected = 0x01,

		Locked = 0x02,

		Legacy = 0x04,

		Inaccessible = 0x08,

		Submitted = 0x10,

		Reviewed = 0x20,

		Approved = 0x40,

		Imported = 0x80,

		/// <summary>
		/// This is 0x100, the first value above one byte, so the underlying type must stay wider
		/// than byte.
		/// </summary>
		ImportedReprocessed = 0x100
	}
}

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.GenericUndoRedo
{
	/// <summary>
	/// Interface for a memento object. A memento is an object that can recreate the original state of the object at
	/// the time the memento object was created. It knows how to "undo" itself.
	/// </summary>
	/// <typeparam name="T">
	/// The type of the object to which the memento can be applied to.
	/// </typeparam>
	public interface IMemento<in T>
	{
		/// <summary>
		/// Restores the target's state to the state it was before this object was applied.
		/// </summary>
		/// <param name="target">
		/// The object to which this memento object will be applied to and undo itself.
		/// </param>
		/// <returns>
		/// Another memento object that can be used to recreate the state of <paramref name="target"/> at the time of
		/// this function is being called. This can be used to make this object redo-able after for example, if it
		/// already get undone.
		/// </returns>
		IMemento<T> Restore(T target);
	}
}
