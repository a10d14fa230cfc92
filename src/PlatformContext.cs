using System;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// The settings of the running app (series id, names, store), read from the shipped settings file.
/// </summary>
[Serializable]
public class PlatformContext
{
    public enum StoreType
    {
        GooglePlay,
        AmazonStore,
    }

    [Serializable]
    public class LocalizedName
    {
        public string EN;
    }

    public string        appID;
    public LocalizedName appName;
    public string        appDisplayName;
    public StoreType     storeType;
    public string        bundleIdentifier;
    public string        localeID;
    public string        companyName;
    public string        storeURL;      // the app's store page, opened to write a review

    public static PlatformContext Load(string path)
    {
        TextAsset asset = Resources.Load<TextAsset>(path);
        if (asset == null)
        {
            Debug.LogError("PlatformContext : settings not found " + path);
            return null;
        }
        return JsonConvert.DeserializeObject<PlatformContext>(asset.text);
    }
}
