/*
 * Persists the console rack view's display options as user settings in one named configuration
 * section. Load creates an empty settings object and copies its values onto the rack view only
 * when the configuration layer reports a successful load. Save takes a snapshot of the rack view's
 * current values and hands it to the configuration layer. The nested settings class carries the
 * values in both directions, so a new setting has to be copied in both its constructor and Apply.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.RackView;
using Mivotor.Common.Configuration;

namespace Mivotor.Chromeleon.SequenceEditorControl.RackView
{
  internal static class RackViewUserSettingsSerializer
  {
    public static void Load(InjectionRackViewConsoleIntegration injectionRackView)
    {
      var settings = new RackViewSettings();
      // When the load fails, the rack view keeps its current values and no error is reported.
      if (CmConfiguration.TryLoadUserSettings(settings))
        settings.Apply(injectionRackView);
    }

    public static void Save(InjectionRackViewConsoleIntegration injectionRackView)
    {
      var settings = new RackViewSettings(injectionRackView);
      // The result of TrySaveUserSettings is discarded, so a failed save goes unnoticed.
      CmConfiguration.TrySaveUserSettings(settings);
    }

    [CmConfigurationSection(Name = "ConsoleRackView")]
    private class RackViewSettings
    {
      [CmConfigurationSetting(Name = "Collapsed")]
      public bool Collapsed { get; set; }

      [CmConfigurationSetting(Name = "PreviousSplitterDistance")]
      public int PreviousSplitterDistance { get; set; }

      [CmConfigurationSetting(Name = "ShowOverview")]
      public bool ShowOverView { get; set; }

      [CmConfigurationSetting(Name = "ShowLogicalNames")]
      public bool ShowLogicalNames { get; set; }

      [CmConfigurationSetting(Name = "ShowPhysicalNames")]
      public bool ShowPhysicalNames { get; set; }

      [CmConfigurationSetting(Name = "ShowTrayNames")]
      public bool ShowTrayNames { get; set; }

      [CmConfigurationSetting(Name = "Light")]
      public bool Light { get; set; }

      [CmConfigurationSetting(Name = "PlotAllTrays")]
      public bool PlotAllTrays { get; set; }

      [CmConfigurationSetting(Name = "EnableScaling")]
      public bool EnableScaling { get; set; }

      [CmConfigurationSetting(Name = "EnableRotation")]
      public bool EnableRotation { get; set; }

      [CmConfigurationSetting(Name = "ShowToolTip")]
      public bool ShowToolTip { get; set; }

      /// <summary>
      /// The configuration loader fills this object; until then every flag is false and the
      /// splitter distance is 0.
      /// </summary>
      public RackViewSettings()
      {
      }

      public RackViewSettings(InjectionRackViewConsoleIntegration injectionRackView)
      {
        Collapsed = injectionRackView.Collapsed;
        // The cast narrows the rack view's splitter distance to the int type that the setting
        // stores.
        PreviousSplitterDistance = (int)injectionRackView.PreviousSplitterDistance;

        ShowOverView = injectionRackView.ShowOverview;
        ShowLogicalNames = injectionRackView.ShowLogicalNames;
        ShowPhysicalNames = injectionRackView.ShowPhysicalNames;
        ShowTrayNames = injectionRackView.ShowTrayNames;
        Light = injectionRackView.Light;
        PlotAllTrays = injectionRackView.PlotAllTrays;
        EnableScaling = injectionRackView.EnableScaling;
        EnableRotation = injectionRackView.EnableRotation;
        ShowToolTip = injectionRackView.ShowToolTip;
      }

      public void Apply(InjectionRackViewConsoleIntegration injectionRackView)
      {
        injectionRackView.Collapsed = Collapsed;
        // A stored distance of zero or less, such as 0 or -10, is replaced by 50, both here and on
        // the rack view.
        if (PreviousSplitterDistance <= 0)
          PreviousSplitterDistance = 50;
        injectionRackView.PreviousSplitterDistance = PreviousSplitterDistance;

        injectionRackView.ShowOverview = ShowOverView;
        injectionRackView.ShowLogicalNames = ShowLogicalNames;
        injectionRackView.ShowPhysicalNames = ShowPhysicalNames;
        injectionRackView.ShowTrayNames = ShowTrayNames;
        injectionRackView.Light = Light;
        injectionRackView.PlotAllTrays = PlotAllTrays;
        injectionRackView.EnableScaling = EnableScaling;
        injectionRackView.EnableRotation = EnableRotation;
        injectionRackView.ShowToolTip = ShowToolTip;
      }
    }
  }
}
