/// <summary>
/// Extension form of ConversionUtils.addSeparateCharToValue, as the shop popups call it on an int.
/// </summary>
public static class IntFormatExtensions
{
	public static string addSeparateCharToValue(this int number, string separator)
	{
		return ConversionUtils.addSeparateCharToValue(number, separator);
	}
}
