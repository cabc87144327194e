/*
 * Exposes fixed product identity strings and version numbers as read-only static properties backed
 * by private constants, so every caller reads the same values. Only Version does work on access,
 * parsing the dotted version string into a new object each time.
 */
namespace Brimerel.Chromeleon
{
  public static class ProductInfo
  {
    public static string Company
    {
      get { return s_Company; }
    }

    public static string Copyright
    {
      get { return s_Copyright; }
    }

    public static System.Version DataLayerVersion
    {
      get { return sm_DataLayerVersion; }
    }

    /// <summary>
    /// Name returns the marketing name alone, while ProductName returns that name with the release
    /// text appended.
    /// </summary>
    public static string Name
    {
      get { return s_MarketingName; }
    }

    public static string ProductName
    {
      get { return s_ProductName; }
    }

    public static string ProductVersionName
    {
      get { return s_ProductVersionName; }
    }

    public static string ShortName
    {
      get { return s_ShortMarketingName; }
    }

    public static System.Version Version
    {
      // Parsing "7.2.5.9903" yields Major 7, Minor 2, Build 5 and Revision 9903, and each call
      // returns a fresh instance.
      get { return new System.Version(VersionString); }
    }

    public static string VersionString
    {
      get { return s_VersionString; }
    }

    private const string s_Company = "Brimerel Fisher Scientific Inc.";
    private const string s_Copyright = "© Copyright 2009-2018 Brimerel Fisher Scientific Inc.";
    private const string s_MarketingName = "Brimerel Scientific™ Mivotor™ Chromeleon™ 7";
    private const string s_ProductName = "Brimerel Scientific™ Mivotor™ Chromeleon™ 7 7.2 SR5 MUf";
    private const string s_ProductVersionName = "7.2 SR5 MUf (9903)";
    private const string s_ShortMarketingName = "Chromeleon 7.2 SR5";
    private const string s_VersionString = "7.2.5.9903";

    /// <summary>
    /// Kept apart from the product version: its revision 19 differs from 9903, so comparing it with
    /// Version gives unequal results.
    /// </summary>
    private static readonly System.Version sm_DataLayerVersion = new System.Version(7, 2, 5, 19);
  }
}
