/*
 * Serializable pair of strings: a thumbnail URL and an app URL.
 */
using System;
using UnityEngine;

[Serializable]
public class AdvertiseVo
{
    public string thumbnailUrl;
    public string appUrl;

    public AdvertiseVo()
    {
    }
}
