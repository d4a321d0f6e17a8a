/*
 * Turns a numeric response code into display text, with its own message for two adjacent codes and
 * a described message otherwise.
 */
using App.Bootloader;

namespace App.Bootloader
{
	public static class MessageFormatter
	{
		public static string FormatResponse(int code)
		{
			int num = code;
			if (ConstantSource.GetInt(320) != num)
			{
				if (ConstantSource.GetInt(320) + 1 != num)
				{
					// Any other code is cast to the enum and described.
					return Sentinel32.Format(StaticHolder80.Describe((Mboot.Responses)code), ResourceLookup.GetString(4555 - 3524), code);
				}
				return StaticHolder98.Format(ResourceLookup.GetString(4617 - 3635), code);
			}
			return StaticHolder98.Format(ResourceLookup.GetString(4531 - 3592), code);
		}
	}
}
