/// <summary>
/// Extension form of ConversionUtils.lineWrap, as the popups call it on a string.
/// </summary>
public static class StringWrapExtensions
{
	public static string lineWrap(this string text, int maxCharsPerLine, bool forceWrap)
	{
		return ConversionUtils.lineWrap(text, maxCharsPerLine, forceWrap);
	}
}
