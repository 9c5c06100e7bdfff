// Stands for the iOS native plugin's iCloud key-value store (iCloudManager, iCloudData): values kept in
// memory by key; a request answers through OnCloudDataReceivedAction on a later frame. ChangeExternally
// stands for another device of the same player writing a value: the store tells OnStoreDidChangeExternally.
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public class iCloudManager : Singleton<iCloudManager>
{
    public static event Action<iCloudData> OnCloudDataReceivedAction;
    public static event Action<List<iCloudData>> OnStoreDidChangeExternally;

    private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

    static iCloudManager()
    {
        Host.ResetHooks += () =>
        {
            OnCloudDataReceivedAction = null;
            OnStoreDidChangeExternally = null;
        };
    }

    public void setString(string key, string value)
    {
        _values[key] = value;
    }

    public void requestDataForKey(string key)
    {
        string value;
        _values.TryGetValue(key, out value);
        Answer(() => OnCloudDataReceivedAction?.Invoke(new iCloudData(key, value)));
    }

    public void ChangeExternally(string key, string value)
    {
        _values[key] = value;
        OnStoreDidChangeExternally?.Invoke(new List<iCloudData> {new iCloudData(key, value)});
    }
}

public class iCloudData
{
    public readonly string key;
    public readonly string stringValue;

    public iCloudData(string key, string value)
    {
        this.key = key;
        stringValue = value;
    }

    public bool IsEmpty
    {
        get { return stringValue == null; }
    }
}
