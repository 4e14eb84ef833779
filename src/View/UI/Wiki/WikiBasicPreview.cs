/*
 * Fills the basic-topic preview from one WikiTopic: a video or a static image, the header from the
 * topic's label, and the body text. It then forces the text resizer and the listed layout groups
 * to rebuild and scrolls back to the top. Show stores the topic in the field that every SetUp step
 * reads, so it must come first. The steps run in this order so that layouts are rebuilt after the
 * text changes, and the scroll is reset once the content size is final.
 */
using Rendania.Model.Configs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.UI.Wiki
{
    public class WikiBasicPreview : MB
    {
        [SerializeField] private ScrollRect scroll;  
        [SerializeField] private TMP_Text header;
        [SerializeField] private TMP_Text text;
        [SerializeField] private VerticalTextResizer textResizer;
        [SerializeField] private Image staticImage;
        [SerializeField] private VideoPlayerController videoPlayer;
        [SerializeField] private LayoutGroup[] layouts;

        private WikiTopic topic;
        
        // --

        public void Show(WikiTopic topic)
        {
            this.topic = topic;
            
            SetUpGraphic();
            SetUpHeader();
            SetUpText();
            SetUpLayouts();
            SetUpScroll();
        }

        private void SetUpGraphic()
        {
            // A video takes precedence: when one is set, the static image is hidden even if the
            // topic also has an image.
            if (topic.video != null)
            {
                staticImage.SetActive(false);
                videoPlayer.SetUp(topic.video);
            }
            else
            {
                videoPlayer.Hide();
                staticImage.sprite = topic.image;
                staticImage.SetActive(true);
            }
        }

        private void SetUpHeader()
        {
            header.text = topic.label.GetText();
        }

        private void SetUpText()
        {
            text.text = topic.Text;
            textResizer.ForceRebuild();
        }

        private void SetUpLayouts()
        {
            // Rebuilt from the last array entry to the first, so entries listed earlier are laid
            // out after the later ones.
            for (int i = layouts.Length - 1; i >= 0; i--)
                LayoutRebuilder.ForceRebuildLayoutImmediate(layouts[i].GetRectTransform());
        }

        private void SetUpScroll()
        {
            // In a ScrollRect a vertical value of 1 is the top, so every topic starts scrolled to
            // its beginning.
            scroll.verticalNormalizedPosition = 1;
        }

        #region Editor
        private void EditorSetUp()
        {
            EnsureComponent(scroll, out scroll);
            EnsureComponent(header, out header, "Viewport/Content/Header");
            EnsureComponent(text, out text, "Viewport/Content/Text");
            EnsureComponent(textResizer, out textResizer, "Viewport/Content/Text");
            EnsureComponent(staticImage, out staticImage, "Viewport/Content/Image/Image");
            EnsureComponent(videoPlayer, out videoPlayer, "Viewport/Content/Image/Video");
            EnsureArray(layouts, out layouts);
        }
        #endregion
    }
}
