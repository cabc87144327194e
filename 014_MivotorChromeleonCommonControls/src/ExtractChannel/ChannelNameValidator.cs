using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

// ReSharper disable once CheckNamespace
namespace Mivotor.Chromeleon.CommonControls.ExtractChannel
{
  /// <summary>
  /// Class which validates the channel name.
  /// </summary>
  public class ChannelNameValidator
  {
    /// <summary>
    /// Flag to check if one or all of the injections are running.
    /// </summary>
    private bool m_CheckAllInjections = true;

    /// <summary>
    /// Flag to check if injection is running.
    /// </summary>
    private bool m_CheckForRunningInjection;

    /// <summary>
    /// Flag to check if signal already exists.
    /// </summary>
    private bool m_CheckForForAlreadyExistingSignal = true;

    /// <summary>
    /// Injection to be checked.
    /// </summary>
    private Data.IInjection m_Injection;

    /// <summary>
    /// Injection list to be checked.
    /// </summary>
    private IList<Data.IInjection> m_InjectionList;

    /// <summary>
    /// Initializes a new instance of the <see cref="T:Mivotor.Chromeleon.CommonControls.ExtractChannel.ChannelNameValidator"/> class.
    /// </summary>
    /// <param name="injection">The injection.</param>
    ///
    /// <exception cref="ArgumentNullException">
    /// <paramref name="injection"/> is <see langword="null" />.
    /// </exception>
    public ChannelNameValidator(Data.IInjection injection)
    {
      if (injection == null)
      {
        throw new ArgumentNullException(nameof(injection));
      }

      m_Injection = injection;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="T:Mivotor.Chromeleon.CommonControls.ExtractChannel.ChannelNameValidator"/> class.
    /// </summary>
    /// <param name="injectionList">The injection list.</param>
    ///
    /// <exception cref="ArgumentNullException">
    /// <paramref name="injectionList"/> is <see langword="null" />.
    /// </exception>
    public ChannelNameValidator(IList<Data.IInjection> injectionList)
    {
      if (injectionList == null)
      {
        throw new ArgumentNullException(nameof(injectionList));
      }

      m_InjectionList = injectionList;
    }

    /// <summary>
    /// Gets or sets a value indicating whether to check all the injections in injection list.
    /// </summary>
    ///
    /// <value><c>true</c> if check all injections; otherwise, <c>false</c>.</value>
    public bool CheckAllInjections
    {
      get
      {
        return m_CheckAllInjections;
      }

      set
      {
        m_CheckAllInjections = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to check for running injection.
    /// </summary>
    ///
    /// <value><c>true</c> if check for running injection; otherwise, <c>false</c>.</value>
    public bool CheckForRunningInjection
    {
      get
      {
        return m_CheckForRunningInjection;
      }

      set
      {
        m_CheckForRunningInjection = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to check for already existing signal.
    /// </summary>
    /// <value><c>true</c> if check for for already existing signal; otherwise, <c>false</c>.</value>
    public bool CheckForForAlreadyExistingSignal
    {
      get
      {
        return m_CheckForForAlreadyExistingSignal;
      }

      set
      {
        m_CheckForForAlreadyExistingSignal = value;
      }
    }

    /// <summary>
    /// Gets or sets the injection.
    /// </summary>
    /// <value>
    /// The injection.
    /// </value>
    public Data.IInjection Injection
    {
      get
      {
        return m_Injection;
      }

      set
      {
        m_Injection = value;
      }
    }

    /// <summary>
    /// Gets or sets the injection list.
    /// </summary>
    /// <value>
    /// The injection list.
    /// </value>
    public IList<Data.IInjection> InjectionList
    {
      get
      {
        return m_InjectionList;
      }

      set
      {
        m_InjectionList = value;
      }
    }

    /// <summary>
    /// Validates the specified channel name.
    /// </summary>
    /// <param name="channelName">Name of the channel.</param>
    /// <param name="error">The error.</param>
    /// <returns>returns true if Channel name is valid else false</returns>
    public bool Validate(string channelName, out string error)
    {
      // The checks run in a fixed order and the first failure wins. The order is empty name,
      // naming rules, reserved names, running injection, existing signal, then lock.
      if (string.IsNullOrEmpty(channelName))
      {
        error = Properties.Resources.ErrorEmptyName;
        return false;
      }

      ValidationResult res = DataItemArgumentTester.ValidateItemName(channelName, ItemTypeId.Signal);
      if (!res.Successful)
      {
        error = string.Format(Properties.Resources.ErrorInvalidSignalName, res.Message);
        return false;
      }

      // The fixed names are compared invariant-culture, and the display names current-culture. A
      // reserved name is rejected whether it is typed in its fixed form or its display form.
      if (string.Equals(channelName, "TIC", StringComparison.InvariantCultureIgnoreCase) ||
          string.Equals(channelName, "MS_Quantitation", StringComparison.InvariantCultureIgnoreCase) ||
          string.Equals(channelName, "All_Channels", StringComparison.InvariantCultureIgnoreCase) ||
          string.Equals(channelName, Data.ProcessingMethod.AllChannelsDisplayName, StringComparison.CurrentCultureIgnoreCase) ||
          string.Equals(channelName, Data.ProcessingMethod.TicChannelDisplayName, StringComparison.CurrentCultureIgnoreCase) ||
          string.Equals(channelName, Data.ProcessingMethod.MsQuanChannelDisplayName, StringComparison.CurrentCultureIgnoreCase))
      {
        error = string.Format(Properties.Resources.ErrorInvalidSignalName, Properties.Resources.ErrorReservedSignalName);
        return false;
      }

      // The running check is off by default. A caller must set CheckForRunningInjection for it to
      // happen.
      if (CheckForRunningInjection && InjectionIsRunning())
      {
        // The message depends only on whether InjectionList is set, not on CheckAllInjections. So
        // a set list gives the "any injection" text even when only Injection was checked.
        if (InjectionList != null)
        {
          error = Properties.Resources.ErrorAnyInjectionIsRunning;
        }
        else
        {
          error = Properties.Resources.ErrorInjectionIsRunning;
        }

        return false;
      }

      if (CheckForForAlreadyExistingSignal && SignalAlreadyExists(channelName))
      {
        // With a list present this uses the sequence-level warning text, but it still fails
        // validation.
        if (InjectionList != null)
        {
          error = string.Format(Properties.Resources.WarningSignalAlreadyExistsInSequence, channelName);
        }
        else
        {
          error = string.Format(Properties.Resources.ErrorSignalAlreadyExistsInInjection, channelName);
        }

        return false;
      }

      // Unlike the other checks, the lock check always runs and has no flag to turn it off.
      if (IsSingleInjectionLocked())
      {
        // The list case uses the single-injection lock text, and the single case uses the "any
        // injection" text.
        if (InjectionList != null)
        {
          error = Properties.Resources.ErrorInjectionIsLocked;
        }
        else
        {
          error = Properties.Resources.WarningAnyInjectionIsLocked;
        }

        return false;
      }

      // On success the error is an empty string, never null.
      error = string.Empty;
      return true;
    }

    /// <summary>
    /// Injections the is running.
    /// </summary>
    /// <returns>returns true if any injection is running}; otherwise, <c>false</c>.</returns>
    private bool InjectionIsRunning()
    {
      // The whole list is scanned only when CheckAllInjections is true and a list is set.
      // Otherwise only Injection is tested, which may be null when the list constructor was used.
      if (CheckAllInjections && InjectionList != null)
      {
        // The loop casts each element to the concrete Data.Injection. An IInjection of another
        // type throws InvalidCastException.
        foreach (Data.Injection injection in InjectionList)
        {
          if (InjectionIsRunning(injection))
          {
            return true;
          }
        }

        return false;
      }

      // A null Injection counts as not running.
      return InjectionIsRunning(Injection);
    }

    /// <summary>
    /// Injections the is running.
    /// </summary>
    /// <param name="injection">The injection.</param>
    /// <returns>returns true if any injection is running}; otherwise, <c>false</c>.</returns>
    private static bool InjectionIsRunning(Data.IInjection injection)
    {
      // NOTE: 'Preparing' (1) is used by the instrument software while the instrument is in the 'Run' state
      //       but hasn't yet actually started the injection. This distinguishes between the time when
      //       Chromeleon is waiting for the instrument to signal the start of the run and the time once it
      //       has actually started.
      return injection != null && (injection.Status.Value == (double)InjectionStatus.Running || injection.Status.Value == (double)InjectionStatus.Preparing);
    }

    /// <summary>
    /// Signals the already exists.
    /// </summary>
    /// <param name="channelName">Name of the channel.</param>
    /// <returns>returns true if any signal with this name is already exists in injection list}; otherwise, <c>false</c>.</returns>
    private bool SignalAlreadyExists(string channelName)
    {
      // This follows the same list-or-single rule as InjectionIsRunning.
      if (CheckAllInjections && InjectionList != null)
      {
        // This uses the same cast to Data.Injection as the running check.
        foreach (Data.Injection injection in InjectionList)
        {
          if (SignalAlreadyExists(injection, channelName))
          {
            return true;
          }
        }

        return false;
      }

      // A null Injection counts as having no signals.
      return SignalAlreadyExists(Injection, channelName);
    }

    /// <summary>
    /// Signals the already exists.
    /// </summary>
    /// <param name="injection">The injection.</param>
    /// <param name="channelName">Name of the channel.</param>
    /// <returns>returns true if any signal with this name is already exists in injection list}; otherwise, <c>false</c>.</returns>
    private static bool SignalAlreadyExists(Data.IInjection injection, string channelName)
    {
      if (injection == null)
      {
        return false;
      }

      // The match follows the Signals dictionary's own key comparer, which may differ from the
      // case-insensitive reserved-name checks.
      return injection.Signals.ContainsKey(channelName);
    }

    /// <summary>
    /// Determines whether selected injections are locked.
    /// </summary>
    /// <returns><c>true</c> if any selected injection is locked; otherwise, <c>false</c>.</returns>
    private bool IsSingleInjectionLocked()
    {
      // This follows the same list-or-single rule as the other aggregate checks.
      if (CheckAllInjections && InjectionList != null)
      {
        // This uses the same cast to Data.Injection as the running check.
        foreach (Data.Injection injection in InjectionList)
        {
          if (IsSingleInjectionLocked(injection))
          {
            return true;
          }
        }

        return false;
      }

      // A null Injection counts as unlocked.
      return IsSingleInjectionLocked(Injection);
    }

    /// <summary>
    /// Determines whether the specified injection is locked.
    /// </summary>
    /// <param name="injection">The injection.</param>
    /// <returns><c>true</c> if the injection is locked; otherwise, <c>false</c>.</returns>
    private static bool IsSingleInjectionLocked(Data.IInjection injection)
    {
      if (injection == null)
      {
        return false;
      }

      return injection.SingleInjectionLocked;
    }
  }
}
