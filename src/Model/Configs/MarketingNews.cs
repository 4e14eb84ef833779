/*
 * News entry asset with a per-platform localized header and content, an ordering value, demo
 * visibility flags and one link record per platform. Every public link getter goes through
 * GetLinkData, which picks the record for the running build's platform.
 */
using System;
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenu( menuName = "Rendania/Marketing News" )]
  public class MarketingNews : SO
  {
    [Header( "Header" )]
    public PlatformLocaText header;

    [Header( "Content" )]
    public PlatformLocaText content;

    [Space( 30 )]
    public int order;

    public bool onlyInDemo;
    public bool hideInDemo;
    public bool hasLink;

    [SerializeField]
    PlatformLinkData steamUrl;
    [SerializeField]
    PlatformLinkData gogUrl;
    [SerializeField]
    PlatformLinkData epicUrl;
    [SerializeField]
    PlatformLinkData msUrl;

    public bool IsWishlistButton() => GetLinkData().isWishlistButton;
    public string GetUrl() => GetLinkData().url;
    public string GetDisplayUrl() => GetLinkData().displayUrl;
    public bool ShouldLocalizeDisplayUrl() => GetLinkData().localizeDisplayUrl;

    PlatformLinkData GetLinkData()
    {
      // Reads the current platform through SO.Controller.Build on each call.
      var platform = SO.Controller.Build.platform;

      // Three platforms have their own record; every other value, Clean included, falls back to
      // the first link field.
      return platform switch
      {
        BuildPlatform.GOG => gogUrl,
        BuildPlatform.Epic => epicUrl,
        BuildPlatform.Microsoft => msUrl,
        _ => steamUrl
      };
    }

    [Serializable]
    class PlatformLinkData
    {
      public bool isWishlistButton;
      public string url;
      public string displayUrl;
      public bool localizeDisplayUrl;
    }
  }
}
