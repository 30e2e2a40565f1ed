using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>Default render lights of the selected room, from the design toolbar.</summary>
public class RenderLightTests
{
    const string Bar = "PCCanvas/TopOpratePanel/";

    /// <summary>Opens the sample design (changed by <paramref name="change"/>), selects the room, picks the light package and asks for the default lights.</summary>
    static (Session s, RoomDto room) DefaultLights(string roomGUID, int package = 0, Action<HouseLayoutSolutionDto> change = null)
    {
        var s = DesignTests.OpenSample();
        change?.Invoke(ShareMethods.currentProgramData);
        s.Run("click " + DesignTests.Plan + roomGUID);
        s.Run("select " + Bar + "LightPackageDropdown " + package);
        s.Run("click " + Bar + "DefaultLightBtn");
        return (s, ShareMethods.GetRoomDtoDataByGUID(roomGUID));
    }

    [Fact]
    public void RectangularRoomGetsAWindowLightACeilingRowAndTheSun()
    {
        var (s, room) = DefaultLights(DesignTests.LivingRoom);
        using (s)
        {
            // the window is in the wall y = 0 at x = 1250; the room lies at y > 0
            var window = room.addLightList.Single(l => l.isWindowsLight);
            Assert.Equal(("1250_24", 4f), (window.coordinate, window.brightness));
            Assert.Equal(new[] { "750_1500", "1750_1500", "2750_1500" }, room.addLightList.Where(l => l.productGUID == null).Select(l => l.coordinate));
            Assert.Equal("1250_-3000", room.addLightList.Single(l => l.isSun).coordinate);
            Assert.Equal(5, room.addLightList.Count);
            Assert.Equal(1, room.ExposureControlValue);
            Assert.Contains("Tip: 默认灯光：5 盏", s.Output);
        }
    }

    [Fact]
    public void LShapedRoomLightsNoCellOutsideAndMergesNeighbouringCells()
    {
        const string B = "b1000000-0000-4000-8000-00000000000", C = "c1000000-0000-4000-8000-00000000000";
        var (s, room) = DefaultLights(DesignTests.Bedroom, 0, h =>
        {
            // the bedroom (4000..7000 × 0..3000) loses its corner 5500..7000 × 1500..3000
            h.PointList.AddRange(new[] { new RoomPointDto { gUID = "p7", x = 7000, y = 1500 }, new RoomPointDto { gUID = "p8", x = 5500, y = 1500 }, new RoomPointDto { gUID = "p9", x = 5500, y = 3000 } });
            h.WallList.Single(w => w.gUID == C + "6").EndPointGUID = "p7";
            h.WallList.Single(w => w.gUID == C + "7").BeginPointGUID = "p9";
            h.WallList.Add(new RoomWallDto { gUID = "w8", BeginPointGUID = "p7", EndPointGUID = "p8", WallmeshARoomGuid = DesignTests.Bedroom });
            h.WallList.Add(new RoomWallDto { gUID = "w9", BeginPointGUID = "p8", EndPointGUID = "p9", WallmeshARoomGuid = DesignTests.Bedroom });
            var bedroom = h.RoomList[1];
            bedroom.PointGUIDList = new List<string> { B + "2", B + "3", "p7", "p8", "p9", B + "5" };
            bedroom.WallGUIDList.AddRange(new[] { "w8", "w9" });
        });
        using (s)
        {
            // cells 4000..5500 × 0..1500 and × 1500..3000 are merged into one row; 5500..7000 × 0..1500 keeps its light
            Assert.Equal(new[] { "6250_750", "4750_2250", "4750_1250" }, room.addLightList.Where(l => l.productGUID == null).Select(l => l.coordinate));
        }
    }

    [Fact]
    public void ARoomOfManyCellsMergesEachRegionOnce()
    {
        // the bedroom becomes a room of 20 corners on a grid of 2 x 2 m cells from (4000, 0); a region merged late meets an earlier one
        var corners = new[] { (0, 0), (7, 0), (7, 1), (5, 1), (5, 2), (7, 2), (7, 6), (4, 6), (4, 5), (6, 5), (6, 3), (5, 3), (5, 4), (3, 4), (3, 6), (2, 6), (2, 5), (1, 5), (1, 6), (0, 6) };
        var (s, room) = DefaultLights(DesignTests.Bedroom, 0, h =>
        {
            h.PointList.AddRange(corners.Select((c, k) => new RoomPointDto { gUID = "q" + k, x = 4000 + c.Item1 * 2000, y = c.Item2 * 2000 }));
            h.WallList.AddRange(corners.Select((c, k) => new RoomWallDto { gUID = "v" + k, BeginPointGUID = "q" + k, EndPointGUID = "q" + (k + 1) % corners.Length, WallmeshARoomGuid = DesignTests.Bedroom }));
            h.RoomList[1].PointGUIDList = corners.Select((c, k) => "q" + k).ToList();
            h.RoomList[1].WallGUIDList = corners.Select((c, k) => "v" + k).ToList();
        });
        using (s)
        {
            // the cells 6000..10000 × 0..10000 are one region, lit along its middle
            Assert.Equal(Enumerable.Range(0, 9).Select(k => "8000_" + (9250 - k * 1000)), room.addLightList.Select(l => l.coordinate).Where(c => c.StartsWith("8000_")));
        }
    }

    [Fact]
    public void Gamma22PackageWithLargeWindowsHalvesTheWindowBrightness()
    {
        var (s, room) = DefaultLights(DesignTests.LivingRoom, (int)RenderLightPackage.CVRenderNormalGamma22, h => h.WallList[0].WallWindowList[0].realSize = "4000_240_2000");
        using (s)
            Assert.Equal(2, room.addLightList.Single(l => l.isWindowsLight).brightness);
    }

    [Fact]
    public void SavedHouseHoldsTheRoomsLights()
    {
        var (s, room) = DefaultLights(DesignTests.LivingRoom);
        using (s)
        {
            // the toolbar's save is not in this build: the program's save is called as SaveWithSolutionPanel calls it
            PCController.pcController.saveHouseLayoutSolution(ShareMethods.currentProgramData, new ClientsResponseData { ID = 1 }, new List<string>());
            s.Settle();
            var saved = JObject.Parse(s.Server.HouseFiles[ShareMethods.currentProgramData.gUID])["RoomList"].Single(r => (string)r["gUID"] == DesignTests.LivingRoom)["addLightList"];
            Assert.Equal(room.addLightList.Select(l => l.coordinate), saved.Select(l => (string)l["coordinate"]));
        }
    }
}
