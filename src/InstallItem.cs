/*
 * Serializable install-offer record that Parse.GetInstallItem fills from one JSON entry.
 */
using UnityEngine;
using System;

[Serializable]
public class InstallItem
{
	public int id;
	public string name;
	public string description;
	public string iconUrl;
	public string installUrl;
	public int coin;
}
