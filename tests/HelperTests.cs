using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;

// The helpers that the jobs rest on: the message bus, the cache's binary reader, the countdown,
// the native bridge's JSON and the server values found by the hash of their key.
public class HelperTests
{
    [Fact]
    public void MessageReachesEveryReceiverWhenOneUnregistersInItsCallback()
    {
        var first = new object();
        var second = new object();
        var got = new List<object>();
        GameManager.RegisterGameMessage(first, "HelperTest", m => { got.Add(first); GameManager.UnregisterGameMessage(first); });
        GameManager.RegisterGameMessage(second, "HelperTest", m => got.Add(second));
        Assert.True(GameManager.SendGameMessage("HelperTest"));
        GameManager.UnregisterGameMessage(second);
        Assert.Equal(new[] { first, second }, got);
    }

    [Fact]
    public void BinaryReaderReadsAnArray()
    {
        var reader = new SimpleBinaryReader(new byte[] { 0, 0, 0, 2, 0, 0, 0, 5, 0, 0, 0, 7 });
        Assert.Equal(new[] { 5, 7 }, reader.Deserialize<int[]>());
    }

    [Fact]
    public void PausedTimeLockerDoesNotExpire()
    {
        var locker = new TimeLocker(TimeSpan.FromMilliseconds(200), true);
        locker.Pause();
        Thread.Sleep(400);
        Assert.False(locker.IsExpired);
        Assert.False(locker.IsRunning);
        locker.Resume();
        Assert.False(locker.IsExpired);
        Thread.Sleep(400);
        Assert.True(locker.IsExpired);
    }

    [Fact]
    public void NativeJsonOfNoEntriesIsAnEmptyObject()
    {
        Assert.Equal("{}", iOSPlatformBridge.DictionaryToJson(new Dictionary<string, string>()));
        Assert.Equal("{\"a\":\"1\",\"b\":\"2\"}", iOSPlatformBridge.DictionaryToJson(new Dictionary<string, string> { { "a", "1" }, { "b", "2" } }));
    }

    [Fact]
    public void ServerValueIsFoundByAHashWithTheHighBitSet()
    {
        // "version" hashes to 2844480511, stored by the server as the signed -1450486785.
        var data = JsonObject.Parse("{\"strData\":[{\"hash\":-1450486785,\"value\":\"1.1.1\"}]}");
        Assert.Equal("1.1.1", data.GetStringValue("version"));
    }
}
