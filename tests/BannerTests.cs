/*
 * Tests the start-up banner and event tracking. Each test builds a Play from a channel file and an
 * Android flag, runs commands such as "wait", "click" and "scene", then checks the loaded scene,
 * the banner's layout and the log lines. ChannelWith writes a one-banner channel so that each
 * banner mode can be tried alone. Event order is checked by comparing the indexes of log lines.
 * One test makes Host.network return null so that a load never finishes.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The start-up banner and event tracking, through the Omniata servers' stand-in
public class BannerTests
{
	/// <summary>
	/// Folder beside the test binaries that channel.json is read from and that ChannelWith writes
	/// into.
	/// </summary>
	private static readonly string Channels = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "channel");

	/// <summary>
	/// Writes "only-&lt;mode&gt;.json" holding one banner whose id and mode are both the given
	/// mode, with package "com.example", replacing any earlier file of that name, and returns its
	/// path.
	/// </summary>
	private static string ChannelWith(string mode)
	{
		string file = Path.Combine(Channels, "only-" + mode + ".json");
		string image = "http://galnoza.engager.omniata.com/images/";
		File.WriteAllText(file, "{\"content\":[{\"id\":\"" + mode + "\",\"mode\":\"" + mode + "\",\"image\":\"" + image + "banner_always.png\",\"close_button\":\"" + image + "close.png\",\"android_package\":\"com.example\"}]}");
		return file;
	}

	[Fact]
	public void TheStartUpBannerShowsUntilClosedThenTheMainMenuComesAndTheChannelIsCached()
	{
		using (Play play = new Play(Path.Combine(Channels, "channel.json"), false))
		{
			play.Run("wait 0.5");
			RawImage background = Play.Find<RawImage>("BannerImage");
			Assert.Equal("StartUp", Application.loadedLevelName);
			Assert.True(GameObject.Find("CanvasBlocker").activeInHierarchy);
			// The downloaded image is 320 pixels wide but is laid out at 480 by 720, so both the
			// texture and the scaled rectangle are checked.
			Assert.Equal(320, background.texture.width);
			Assert.Equal(480f, background.GetPixelAdjustedRect().width);
			Assert.Equal(720f, background.GetPixelAdjustedRect().height);
			Assert.Equal(48f, Play.Find<RawImage>("CloseButton").GetPixelAdjustedRect().width, 3);
			// Five more seconds still leave the banner up, so a banner that is showing does not
			// end on the load timeout.
			play.Run("wait 5");
			Assert.Equal("StartUp", Application.loadedLevelName);
			play.Run("click Banners OnCloseButtonClicked", "wait 0.2");
			Assert.Equal("MainMenu", Application.loadedLevelName);
			// the load is tracked first, then the banner's end
			Assert.False(play.Logged("TrackLoad must be called first"));
			// version > 0 needs at least one line logged before it; "clicked=0" picks the banner
			// event sent by the close button rather than by a banner click.
			int version = play.Log.FindIndex(l => l.EndsWith("om_event_type=spsimplegames_version version=0.7u"));
			int banner = play.Log.FindIndex(l => l.Contains("om_event_type=spsimplegames_banner banner_id=") && l.EndsWith(" clicked=0"));
			Assert.True(version > 0 && version < banner);

			// A second run over the same data folder must serve the channel from the cache written
			// by the first run.
			play.Start(Path.Combine(Channels, "channel.json"), false);
			play.Run("wait 0.5");
			Assert.True(play.Logged("channel_id=startup&uid=" + SystemInfo.deviceUniqueIdentifier + " cached at"));
		}
	}

	// the package is installed on the device only where --android runs; elsewhere no package can be asked for
	[Fact]
	public void OnlyBannersWhoseModeAllowsThemShow()
	{
		// Eight runs: Android or not, package installed or not, and each of the two modes.
		foreach (bool android in new bool[] { false, true })
		{
			foreach (bool installed in new bool[] { false, true })
			{
				foreach (string mode in new string[] { "Installed", "NotInstalled" })
				{
					using (Play play = new Play(ChannelWith(mode), android))
					{
						if (installed)
						{
							// Added after the Play is built, whose Start calls Host.Reset, and
							// before the first wait lets the banner check run.
							Host.installedPackages.Add("com.example");
						}
						play.Run("wait 0.5");
						// "Installed" shows only on Android with the package present;
						// "NotInstalled" shows in the other three cases, for example off Android
						// with the package added: (false) == (false) gives true.
						bool shows = (mode == "Installed") == (android && installed);
						Assert.Equal(!shows, play.Logged("No showable banner found"));
						Assert.Equal(shows ? "StartUp" : "MainMenu", Application.loadedLevelName);
						// Clicking is tried only on Android, where the banner opens the store page
						// for its package and then moves on to the main menu.
						if (shows && android)
						{
							play.Run("click Banners OnBannerClicked", "wait 0.1");
							Assert.True(play.Logged("Application.OpenURL: https://play.google.com/store/apps/details?id=com.example"));
							Assert.Equal("MainMenu", Application.loadedLevelName);
						}
					}
				}
			}
		}
		// a banner whose image fails to download does not show
		string failing = ChannelWith("Always");
		// Points the image at missing.png so that its download fails.
		File.WriteAllText(failing, File.ReadAllText(failing).Replace("banner_always.png", "missing.png"));
		using (Play play = new Play(failing, false))
		{
			play.Run("wait 0.5");
			Assert.True(play.Logged("No showable banner found"));
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}
	}

	[Fact]
	public void ALoadStillUnderWayEndsOnTheTimeout()
	{
		using (Play play = new Play())
		{
			// Returning null keeps the stub WWW's isDone false, so the load never completes.
			Host.network = url => null;
			// StartUp is loaded again because the Play's own start-up ran before the network was
			// replaced; 2.9 s is still short of the timeout and 3.1 s is past it.
			play.Run("scene StartUp", "wait 2.9");
			Assert.Equal("StartUp", Application.loadedLevelName);
			play.Run("wait 0.2");
			Assert.True(play.Logged("BannerManager - Timeout"));
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}
	}

	[Fact]
	public void TheSampleTracksLoadAliasVersionAndScoresAndPausesWhileTheBannerShows()
	{
		using (Play play = new Play(Path.Combine(Channels, "channel.json"), false))
		{
			play.Run("scene SimpleGamesSample", "wait 0.5");
			string uid = "uid=" + SystemInfo.deviceUniqueIdentifier;
			int load = play.Log.FindIndex(l => l.StartsWith("Acquirer received: api_key=example-api-key " + uid + " om_event_type=om_load om_os_version="));
			int alias = play.Log.FindIndex(l => l == "Acquirer received: api_key=example-api-key " + uid + " om_event_type=om_alias");
			int version = play.Log.FindIndex(l => l == "Acquirer received: api_key=example-api-key " + uid + " om_event_type=spsimplegames_version version=0.7u");
			Assert.True(load >= 0 && load < alias && alias < version);
			// Off Android the load event carries no device fields.
			Assert.DoesNotContain("om_android_id", play.Log[load]);

			// The box does not turn while the banner shows, because the sample is paused.
			Quaternion turned = GameObject.Find("Box").transform.rotation;
			play.Run("wait 0.5");
			Assert.Equal(turned, GameObject.Find("Box").transform.rotation);

			play.Run("mouse 10 10", "mouse 240 400");
			Assert.Single(play.Log.FindAll(l => l.Contains("om_event_type=spsimplegames_score value=100")));

			// the revenue goes out with a decimal point whatever the device's culture
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// German formatting writes a comma as the decimal mark, so the "1.5" asserted below
			// proves a culture-independent format.
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try
			{
				UnityEngine.Object.FindObjectOfType<GalnoZa.SimpleGames.EventTracker>().TrackPurchase(1.5f, "EUR");
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			}
			Assert.True(play.Logged("om_event_type=om_revenue total=1.5 currency_code=EUR"));
		}
	}

	[Fact]
	public void OnAndroidTheLoadCarriesTheDeviceAndAClickedBannerSendsAnInstallWithItsMarketingKey()
	{
		using (Play play = new Play(Path.Combine(Channels, "channel.json"), true))
		{
			play.Run("scene SimpleGamesSample", "wait 0.5", "click Banners OnBannerClicked", "wait 0.1");
			// The Android id is the first 16 characters of the device's unique identifier.
			Assert.True(play.Logged("om_platform=Android om_device=PC om_android_id=" + SystemInfo.deviceUniqueIdentifier.Substring(0, 16) + " om_android_serial=" + Host.androidSerial + " om_android_device=" + Host.androidDevice + " om_android_hardware=" + Host.androidHardware));
			Assert.True(play.Logged("Acquirer received: api_key=marketing-"));
			Assert.True(play.Logged(" om_event_type=ad_install om_publisher=com.galnoza.portalrun om_campaign=MiniGames om_partner=GalnoZa om_silent=1"));
			Assert.True(play.Logged("om_event_type=spsimplegames_banner banner_id="));
			play.Run("wait 0.5");
			// After the banner click the box turns again, so the pause has ended.
			Assert.NotEqual(Quaternion.identity, GameObject.Find("Box").transform.rotation);
		}
	}
}
