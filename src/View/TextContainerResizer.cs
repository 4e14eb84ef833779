/*
 * Resizes a container so the text's area keeps the aspect ratio its rect had when first measured.
 * Update reacts to text or container size changes by restoring the saved size and starting
 * UpdateSize. UpdateSize waits for TMP to regenerate, sizes the container from the text bounds,
 * and enlarges it once more if the text then grew taller.
 */
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;

namespace Rendania.View
{
public class TextContainerResizer : MB
{
    [SerializeField] TextMeshProUGUI text;
    [SerializeField] RectTransform toResize;

    [SerializeField] float minHorizontal = 50;
    [SerializeField] float minVertical = 50;

    [Header("Settings")]
    [SerializeField] float horizontalOffset;
    [SerializeField] float verticalOffset;

    string lastText;
    Vector2 lastSize;

    float originalRatio;
    Vector2 originalSize;

    void Start()
    {
        Update();
    }

    void SaveRatio()
    {
        originalSize = toResize.sizeDelta;
        originalRatio = text.rectTransform.rect.width / text.rectTransform.rect.height;
    }

    void Update()
    {
        if (lastText == text.text && lastSize == toResize.sizeDelta)
            return;

        // Ratio and size are captured on the first change seen, while the ratio is still zero.
        if (originalRatio <= 0)
            SaveRatio();
        toResize.sizeDelta = originalSize;

        lastText = text.text;
        UpdateSize().Forget();
    }

    async UniTask UpdateSize()
    {
        // TMP clears havePropertiesChanged once it regenerates the text, so bounds are read only
        // after that.
        await Tasks.WaitUntil(IsMeshReady, GetDestroyToken());

        var prevHeight = text.textBounds.size.y;
        SetSize(Clamp(CalculateNewSize()));

        await Tasks.WaitUntil(IsMeshReady, GetDestroyToken());

        // Text more than 4 units taller after resizing gets the size recomputed and scaled by 1.1.
        if (text.textBounds.size.y - prevHeight > 4)
            SetSize(Clamp(CalculateNewSize() * 1.1f));
    }

    Vector2 CalculateNewSize()
    {
        // Zero is returned here and for empty bounds; Clamp then yields the minimum size.
        if (IsZero(originalRatio)) return Vector2.zero;
        if (text.textBounds.size.x <= 0 || text.textBounds.size.y <= 0) return Vector2.zero;

        var area = ToArea(text.textBounds.size);
        // Height sqrt(area / ratio) and width area / height keep the area at the saved ratio:
        // bounds 100x100 with ratio 4 give 200x50.
        var otherVal = Mathf.Abs(Mathf.Sqrt(area / originalRatio));

        return new Vector2(area / otherVal, otherVal) + new Vector2(horizontalOffset, verticalOffset);
    }

    Vector2 Clamp(Vector2 v) => new Vector2(Mathf.Max(v.x, minHorizontal), Mathf.Max(v.y, minVertical));

    float ToArea(Vector2 size) => size.x * size.y;

    bool IsMeshReady() => !text.havePropertiesChanged;

    bool IsZero(float v) => Mathf.Approximately(v, 0);

    void SetSize(Vector2 size)
    {
        toResize.sizeDelta = size;
        // lastSize stops Update from treating this resize as an outside change.
        lastSize = size;
    }

    void EditorSetUp()
    {
        EnsureComponent(text, out text);
        EnsureComponent(toResize, out toResize, null, 1);
    }

    void EditorResetSettings()
    {
        horizontalOffset = RectTransform.offsetMin.x - RectTransform.offsetMax.x;
        verticalOffset = RectTransform.offsetMin.y - RectTransform.offsetMax.y;

        minHorizontal = toResize.rect.width;
        minVertical = toResize.rect.height;
    }
}
}
