namespace Rendania.View
{
/// <summary>
/// TextSizer under the name the wiki preview uses: sizes the text rect's height to its text.
/// </summary>
public class VerticalTextResizer : TextSizer
{
}
}
