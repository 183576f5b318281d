// Stand-in for the Omniata engager and acquirer servers that GalnoZa's BannerManager and EventTracker
// talk to (they cannot be had here). Set as the Unity stand-in's network: the engager answers /channel
// with the banner list of a JSON file, the acquirer takes /event requests and logs each event's
// parameters, and any other path is answered from the files beside the channel file.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class OmniataServers
{
	private readonly string channelFile;

	public OmniataServers(string channelFile)
	{
		this.channelFile = channelFile;
	}

	public byte[] Answer(string url)
	{
		Uri uri = new Uri(url);
		if (uri.AbsolutePath == "/event")
		{
			List<string> parameters = new List<string>();
			foreach (string pair in uri.Query.TrimStart('?').Split('&'))
			{
				parameters.Add(Uri.UnescapeDataString(pair.Replace('+', ' ')));
			}
			Debug.Log("Acquirer received: " + string.Join(" ", parameters.ToArray()));
			return new byte[0];
		}
		string file = null;
		if (channelFile != null)
		{
			file = uri.AbsolutePath == "/channel" ? channelFile : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(channelFile)), Path.GetFileName(uri.AbsolutePath));
		}
		if (file == null || !File.Exists(file))
		{
			throw new Exception("404 Not Found");
		}
		return File.ReadAllBytes(file);
	}
}
