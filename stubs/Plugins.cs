// Plain stand-ins for the plug-ins the game calls: AppsFlyer analytics (keeps the key it is handed),
// AdMob banners and full-screen ads (show nothing) and the Easy Touch joystick (its two axes).
using UnityEngine;

public static class AppsFlyer
{
	public static string DevKey;

	public static void setAppsFlyerKey(string key)
	{
		DevKey = key;
	}

	public static void loadConversionData(string callbackObject, string callbackMethod)
	{
	}
}

public static class AdMobAndroid
{
	public static void hideBanner(bool Visible)
	{
	}
}

public class showAdMobFull
{
	public static showAdMobFull ins = new showAdMobFull();

	public void Show()
	{
	}
}

public class ETCJoystick : MonoBehaviour
{
	public Axis axisX = new Axis();

	public Axis axisY = new Axis();

	public class Axis
	{
		public float axisValue;
	}
}
