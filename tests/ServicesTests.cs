/*
 * Tests for three services: the event manager's register, send and unregister rules, application
 * data defaults and persistence across a restart, and the encrypt/decipher round trip. The
 * constructor gives each test a new storage folder, and every test reaches its service through a
 * static Instance property.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ServicesTests
{
    public ServicesTests()
    {
        // A new GUID-named folder under the temp path means each test starts with no saved data.
        Host.Reset(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
    }

    [Fact]
    public void EventManager_registers_sends_with_arguments_and_unregisters()
    {
        var events = MonoSingleton<EventManager>.Instance;
        var got = new List<string>();
        EventManager.OnEvent first = p => got.Add("first:" + string.Join(",", p));
        EventManager.OnEvent second = p => got.Add("second:" + p.Length);

        Assert.True(events.Register("refresh", first));
        // Registering the same handler twice is refused.
        Assert.False(events.Register("refresh", first));
        Assert.True(events.Register("refresh", second));
        // The arguments arrive as one array, so "a", 7 gives "first:a,7" and a length of 2 to the
        // second handler, in registration order.
        Assert.True(events.Send("refresh", "a", 7));
        Assert.Equal(new[] { "first:a,7", "second:2" }, got);

        events.UnRegister("refresh", first);
        got.Clear();
        events.Send("refresh");
        Assert.Equal(new[] { "second:0" }, got);

        // With only a name, every handler for it goes, and Send then reports false.
        events.UnRegister("refresh");
        got.Clear();
        Assert.False(events.Send("refresh"));
        Assert.Empty(got);
    }

    [Fact]
    public void ApplicationData_defaults_and_values_kept_across_a_restart()
    {
        var data = ApplicationData.Instance;
        Assert.Equal(1, data.Check);
        Assert.Equal(5, data.Ti);
        Assert.Equal(3000, data.COIN);
        Assert.Equal(1, data.CURRENT_LEVEL);
        Assert.Equal("101", data.Vision);
        Assert.Equal("", data.UID);
        Assert.Equal(0, data.isLogin);
        Assert.Equal(10f, data.RedBagTime);
        Assert.Equal(1, data.tenBagStates);

        data.UID = "4711";
        data.COIN = 2500;
        data.drawCount = 0.3f;
        // Calling Reset without a path simulates a restart; the written values must come back, and
        // the untouched level keeps its default.
        Host.Reset();

        Assert.Equal("4711", ApplicationData.Instance.UID);
        Assert.Equal(2500, ApplicationData.Instance.COIN);
        Assert.Equal(0.3f, ApplicationData.Instance.drawCount);
        Assert.Equal(1, ApplicationData.Instance.CURRENT_LEVEL);
    }

    [Fact]
    public void EncryptDecipherTool_round_trip_with_default_and_given_key()
    {
        string text = "?uid=12&ti=3&add=0&名字=歌";
        string sealedText = EncryptDecipherTool.Encrypt(text);
        Assert.NotEqual(text, sealedText);
        Assert.Equal(text, EncryptDecipherTool.Decipher(sealedText));

        string key = "abcdefghijklmnopqrstuvwxyz012345";
        string other = EncryptDecipherTool.Encrypt(text, key);
        Assert.NotEqual(sealedText, other);
        Assert.Equal(text, EncryptDecipherTool.Decipher(other, key));
        // Text sealed with another key fails to decipher with the default key.
        Assert.ThrowsAny<Exception>(() => EncryptDecipherTool.Decipher(other));
    }
}
