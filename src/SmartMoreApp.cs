using System;

/// <summary>
/// One promoted app: its store url and its image url.
/// </summary>
[Serializable]
public class SmartMoreApp
{
	public string url;
	public string image;
}
