/*
 * Exposes fixed product identity text and two version numbers through read-only static properties
 * backed by private constants. Version is parsed from the version string on every read, while the
 * data-layer version is a separate value whose fourth part differs from the product's.
 */
using System;

namespace Brimerel.Chromeleon
{
  public static class ProductInfo
  {
    public static string Company
    {
      get
      {
        return s_Company;
      }
    }

    public static string Copyright
    {
      get
      {
        return s_Copyright;
      }
    }

    public static System.Version DataLayerVersion
    {
      get
      {
        return sm_DataLayerVersion;
      }
    }

    public static string Name
    {
      get
      {
        return s_MarketingName;
      }
    }

    public static string ProductName
    {
      get
      {
        return s_ProductName;
      }
    }

    public static string ProductVersionName
    {
      get
      {
        return s_ProductVersionName;
      }
    }

    public static string ShortName
    {
      get
      {
        return s_ShortMarketingName;
      }
    }

    public static System.Version Version
    {
      get
      {
        // Parsing maps the four dotted parts to Major, Minor, Build and Revision, so the current
        // string yields 7, 2, 5, 9783; a malformed string would make this getter throw.
        return new System.Version(VersionString);
      }
    }

    public static string VersionString
    {
      get
      {
        return s_VersionString;
      }
    }

    private const string s_Company = "Example Instruments Inc.";
    private const string s_Copyright = "© Copyright 2009-2018 Example Instruments Inc.";
    private const string s_MarketingName = "Example Instruments™ Chromeleon™ 7";
    private const string s_ProductName = "Example Instruments™ Chromeleon™ 7 7.2 SR5 MUd";
    private const string s_ProductVersionName = "7.2 SR5 MUd (9783)";
    private const string s_ShortMarketingName = "Chromeleon 7.2 SR5";
    private const string s_VersionString = "7.2.5.9783";
    /// <summary>
    /// Version cannot be a const, so this one instance is created at type initialization and shared
    /// by every caller.
    /// </summary>
    private static readonly System.Version sm_DataLayerVersion = new System.Version(7, 2, 5, 17);
  }
}
