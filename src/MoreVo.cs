/*
 * Serializable app entry that Parse.GetMoreApp fills field by field from JSON.
 */
using System;
using UnityEngine;

[Serializable]
public class MoreVo
{
    public string appUrl;
    public string description;
    public string star;
    public string thumbnailUrl;
    public string title;
    
}
