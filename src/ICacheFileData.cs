using System;

/// <summary>
/// Data kept in a cache file by CacheFileManager and fetched from "hall.resourceHandler.get" +
/// RemoteType. Implementers need a parameterless constructor.
/// </summary>
public interface ICacheFileData
{
    string Id { get; set; }

    int Version { get; }

    string RemoteType { get; }

    void FillData(JsonObject data, Action callback);
}
