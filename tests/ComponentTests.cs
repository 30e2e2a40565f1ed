/*
 * Checks single components by adding each to a fresh GameObject under MobileCanvas of a booted
 * player, then driving time, wheel and drag through player commands. Each test owns its objects,
 * but the player and its clock come from Player.Boot per test instance.
 */
using System.Collections.Generic;
using System.Linq;
using PlayerHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ComponentTests
{
    readonly Player player = Player.Boot();

    /// <summary>
    /// Parents with worldPositionStays false, so the object takes MobileCanvas's space; Find throws
    /// on a null transform if MobileCanvas is absent.
    /// </summary>
    static T Under<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(GameObject.Find("MobileCanvas").transform, false);
        return go.AddComponent<T>();
    }

    [Fact]
    public void LoadingImageShowsTheFrameOfItsTime()
    {
        var loading = Under<LoadingImageFixedUpdate>("Loading");
        Assert.Null(loading.tipImage.sprite);
        player.Run("wait 1");
        Assert.Null(loading.tipImage.sprite);

        loading.sprite = Enumerable.Range(0, 7).Select(i => Sprite.Create(new Texture2D(i + 1, 1), new Rect(0, 0, 1, 1), Vector2.zero)).ToArray();
        player.Run("wait 0.5");
        float shown = 0;
        // The expected elapsed time is 18 additions of Time.deltaTime in float, so it rounds the
        // same way; the frame index is that time times fps, modulo the 7 sprites.
        for (int frame = 1; frame <= 15 + 3; frame++) shown += Time.deltaTime;
        Assert.Same(loading.sprite[(int)(shown * loading.fps) % 7], loading.tipImage.sprite);

        loading.tipImage.gameObject.SetActive(false);
        var before = loading.tipImage.sprite;
        player.Run("wait 0.2");
        Assert.Same(before, loading.tipImage.sprite);
    }

    [Fact]
    public void WheelSwitchesRaycastsOffForATenthOfASecond()
    {
        var cell = Under<ScrollDragUpdtateEvent>("Cell");
        var images = new[] { "A", "B/C" }.Select(p => cell.transform.Find(p).gameObject.AddComponent<Image>()).ToList();
        player.Run("wheel 1");
        Assert.All(images, i => Assert.False(i.raycastTarget));
        player.Run("wait 0.1");
        Assert.All(images, i => Assert.True(i.raycastTarget));
    }

    [Fact]
    public void SliderDragRaisesBeginThenEnd()
    {
        var slider = Under<MySlider>("Slider");
        // The first drag runs before the callbacks are set, so seen records only the second drag,
        // which must give begin before end.
        player.Run("drag MobileCanvas/Slider 5 0");
        var seen = new List<string>();
        slider.beginDrag = () => seen.Add("begin");
        slider.endDrag = () => seen.Add("end");
        player.Run("drag MobileCanvas/Slider 5 0");
        Assert.Equal(new[] { "begin", "end" }, seen);
    }

    [Fact]
    public void LoadingBoxShowsDeleteButtonAfterAwake()
    {
        Assert.True(Under<LoadingBoxDto>("Box").showDeleteBtn);
    }
}
