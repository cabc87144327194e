/*
 * Extension helpers that report view code uses with a change command target, the property window
 * and injection data. Command execution skips a null target or command and passes any exception to
 * the exception handler instead of letting it propagate. The public ShowTableProperties overloads
 * choose a page by index, by exact type or by a type predicate. They all route through a private
 * overload, which finds the environment in the target's "Environment" status object, shows its
 * property window and activates the chosen page. The other helpers cover a peak group time test, a
 * predicate IndexOf, injection lookups and filling a channel combo box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView
{
  public static class ReportTableExtensions
  {
    /// <summary>
    /// A shortcut to check if <paramref name="target"/> and <paramref name="command"/> are not null
    /// and execute <paramref name="command"/> for <paramref name="target"/>.
    /// </summary>
    public static void TryExecuteCommandAndReportErrors(this IChangeCommandTarget target, IChangeCommand command)
    {
      // Returns quietly on a null target or command; a failure during execution is reported and
      // swallowed, so the caller continues as if it had succeeded.
      if (target == null)
        return;

      if(command == null)
        return;

      try
      {
        target.TryExecuteCommand(command);
      }
      catch (Exception ex)
      {
        ChromeleonExceptionHandler.ReportError(ex);
      }
    }



    /// <summary>
    /// Both ends are inclusive: a group from 1.0 to 2.0 contains both 1.0 and 2.0.
    /// </summary>
    public static bool Contains(this IUnidentifiedPeakGroup group, double time)
    {
      return group.StartTime.Value <= time && group.EndTime.Value >= time;
    }

    /// <summary>
    /// Returns the zero-based position of the first match and stops enumerating there; for [a, b,
    /// c] with a predicate matching b the result is 1, and no match gives -1.
    /// </summary>
    public static int IndexOf<T>(this IEnumerable<T> enumerable, Predicate<T> predicate)
    {
      if (enumerable == null)
        throw new ArgumentNullException("enumerable");
      if (predicate == null)
        throw new ArgumentNullException("predicate");

      int ret = 0;
      foreach (T item in enumerable)
      {
        if (predicate(item))
          return ret;

        ret++;
      }

      return -1;
    }

    public static void ShowTableProperties(this IChangeCommandTarget target, int pageIndex)
    {
      // The index is passed through unchanged and is not checked against the number of pages.
      target.ShowTableProperties((content) => pageIndex);
    }

    public static void ShowTableProperties(this IChangeCommandTarget target, Type pageType)
    {
      // Uses exact type equality, so a page whose type derives from pageType does not match.
      target.ShowTableProperties((content) => IndexOfPropertyPage(content, (t) => t == pageType));
    }

    public static void ShowTableProperties(this IChangeCommandTarget target, Func<Type, bool> predicate)
    {
      target.ShowTableProperties((content) => IndexOfPropertyPage(content, predicate));
    }

    /// <summary>
    /// Returns the first page whose runtime type satisfies the predicate, or -1 when no page
    /// matches or content is null.
    /// </summary>
    private static int IndexOfPropertyPage(IPropertyWindowContent content, Func<Type, bool> predicate)
    {
      var retValue = -1;
      if (content != null)
      {
        for (var i = 0; i < content.NumberOfPages; i++)
        {
          var pageType = content.GetPage(i).GetType();
          if (predicate(pageType))
          {
            retValue = i;
            break;
          }
        }
      }

      return retValue;
    }

    /// <param name="pageSelector">
    /// The input to the pageSelector delegate is the PropertyWindow content.  It should return the index of the page
    /// it wants to be displayed.
    /// </param>
    private static void ShowTableProperties(this IChangeCommandTarget target, Func<IPropertyWindowContent, int> pageSelector)
    {
      // Does nothing when there is no environment, no property window, no created window or no
      // content.
      var env = TryGetEnvironment(target);
      if (env == null)
        return;

      var propertyWindow = env.PropertyWindow;
      if (propertyWindow == null || !propertyWindow.HasWindow)
        return;

      var content = propertyWindow.Content;
      if (content == null)
        return;

      // The window is made visible before its page is set; the selector's result, which may be -1
      // when no page matched, is assigned as is.
      propertyWindow.Visible = true;
      
      propertyWindow.ActivePage = pageSelector(content);
    }



    /// <summary>
    /// A null target yields null without querying anything.
    /// </summary>
    private static IDataPresentationEnvironment TryGetEnvironment(IChangeCommandTarget target)
    {
      IDataPresentationEnvironment environment = null;

      if (target != null)
        environment = target.QueryStatusObject<IDataPresentationEnvironment>("Environment");

      return environment;
    }

    /// <summary>
    /// Get the "effective" injections (i.e. the selected injections if any)
    /// </summary>
    public static IEnumerable<IInjection> GetEffectiveInjections(this DataPresentationContextHelper contextHelper)
    {
      if (contextHelper == null)
        throw new ArgumentNullException("contextHelper");

      // Uses the selected injection list stored under this key; if that entry is missing or not an
      // IEnumerable<IInjection>, it falls back to the current sample list.
      var injections = contextHelper.GetOtherData("BatchReportingInjectionList") as IEnumerable<IInjection>;

      if (injections == null)
        injections = contextHelper.CurrentSampleList;

      return injections;
    }

      /// <summary>
      /// Format the given channels into this combo
      /// </summary>
      public static void PopulateWithChannels(this SpecialCaseComboBox comboBox, IEnumerable<SpecialCaseComboBox.SpecialCase> specialCases,
          IEnumerable<string> regularChannelNames)
      {
          if (comboBox == null)
              throw new ArgumentNullException("comboBox");
          if (specialCases == null)
              throw new ArgumentNullException("specialCases");
          if (regularChannelNames == null)
              throw new ArgumentNullException("regularChannelNames");

          // Every name equal to "MS_Quantitation", ignoring case, is removed from the regular
          // names, and a single special case is added for it. For example, ["UV_1",
          // "ms_quantitation"] gives regular ["UV_1"] plus the given special cases followed by the
          // MS quantitation entry.
          var msQuantitation = false;
          var channelNames = new List<string>();
          foreach (var channelName in regularChannelNames)
          {
              if (string.Equals(channelName, "MS_Quantitation", StringComparison.InvariantCultureIgnoreCase))
                  msQuantitation = true;
              else
                  channelNames.Add(channelName);
          }

          // ToList builds a new list, so the entry added below does not change the caller's
          // specialCases sequence.
          var specialCaseList = specialCases.ToList();
          if (msQuantitation)
              specialCaseList.Add(new SpecialCaseComboBox.SpecialCase(ProcessingMethod.MsQuanChannelDisplayName,
                  "MS_Quantitation"));

          comboBox.Populate(specialCaseList, channelNames);
      }

    /// <summary>
    /// Returns the selected rows current injection if any
    /// </summary>
    public static IInjection GetCurrentInjection(this IDataPresentationEnvironment environment)
    {
      // Walks environment, then Context, then SampleContextData, and returns null as soon as any
      // of them is null.
      if (environment == null)
        return null;
      
      var ctx = environment.Context;
      if (ctx == null)
        return null;

      var sampleContextData = ctx.SampleContextData;
      if (sampleContextData == null)
        return null;

      return sampleContextData.Sample;
    }
  }
}
