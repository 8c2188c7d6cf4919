/*
 * Resolves each font family name once, when the class is first used. iOS gets the bare font name,
 * Android gets the "file#name" asset form, and any other platform gets an empty string.
 */
using Xamarin.Forms;

namespace beltenix
{
	public static class Fonts
	{
		static string GetPlatformString(string iosString, string androidString)
		{
			switch (Device.RuntimePlatform)
			{
				case Device.iOS: return iosString;
				case Device.Android: return androidString;
				default: return string.Empty;
			}
		}

		public static readonly string FontSanFranciscoRegular = GetPlatformString("SFUIText-Regular", "SFUIText-Regular.otf#SFUIText-Regular");
		public static readonly string FontRobotoRegular = GetPlatformString("Roboto-Regular", "Roboto-Regular.ttf#Roboto-Regular");
		public static readonly string FontRobotoBold = GetPlatformString("Roboto-Bold", "Roboto-Bold.ttf#Roboto-Bold");
	}
}
