/*
 * Fills one news slot: the header and content texts are picked for the current platform, and the
 * link label is localized only when the entry asks for it. A click either calls the platform
 * wishlist or opens the entry's URL. Both read the entry stored by SetUp, so SetUp must run before
 * the first click.
 */
using Rendania.Model.Configs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.GameNews
{
  public class MenuNewsSlot : MB
  {
    [SerializeField] TMP_Text header;
    [SerializeField] TMP_Text content;
    [SerializeField] TMP_Text linkText;
    [SerializeField] Button linkButton;

    MarketingNews news;

    void Start ()
    {
      linkButton.AddCallback(OpenLink);
    }

    public void SetUp (MarketingNews news)
    {
      this.news = news;

      SetUpTexts();
      SetUpLinks();

      SetActive(true);
    }

    void SetUpTexts ()
    {
      header.text = news.header.GetTextFor(MB.Build.platform);
      content.text = news.content.GetTextFor(MB.Build.platform);
    }

    void SetUpLinks ()
    {
      // Without a link, the whole link container (the label's parent) is hidden.
      if (!news.hasLink)
      {
        linkText.transform.parent.SetActive(false);
        return;
      }

      linkText.text = news.ShouldLocalizeDisplayUrl()
        ? GetText(news.GetDisplayUrl())
        : news.GetDisplayUrl();
    }

    void OpenLink ()
    {
      if (news.IsWishlistButton())
      {
        MB.PlatformService.Wishlist();
        return;
      }

      Application.OpenURL(news.GetUrl());
    }

    void EditorSetUp ()
    {
      this.EnsureComponent(header, out header, "Header/Text");
      this.EnsureComponent(content, out content, "Content/Text");
      this.EnsureComponent(linkText, out linkText, "Link/Text");
      this.EnsureComponent(linkButton, out linkButton, "Link/Text");
    }
  }
}
