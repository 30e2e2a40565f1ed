/*
 * Checks the material-change panel opened from a 3D product's pop-up, on PC with pages and on iPad
 * with a scrolling list. EditSofa opens the sample design in 3D on the living room, then clicks
 * the sofa and its edit-material button. It can copy the sofa first, or switch the static device
 * type to iPad before opening. The tests then page, search, pick categories and apply materials,
 * reading item names and the sofa's renderers. Device type and network reachability are static, so
 * Dispose restores them after every test.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Changing a mini model's material: the PC page list and the pad list.</summary>
public class MaterialTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance per test and disposes it afterwards, so the pad and offline tests
    /// cannot leak their static settings into later tests.
    /// </summary>
    public void Dispose()
    {
        ShareMethods.curDeviceType = MyDeviceType.Windows;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    const string Sofa = "a2000000-0000-4000-8000-000000000001";
    /// <summary>
    /// Paths of the 3D furniture parent, the PC material panel and its page control, and the pad's
    /// material panel.
    /// </summary>
    const string Model = "DesignScene/FurniturePanel/", Panel = "PCCanvas/ChangeMatNodePanel/", Pc = Panel + "pageCtl/", Pad = "DesignScene/MiniMatNodePanel/";

    /// <summary>Opens the sample design in 3D, the sofa's pop-up and its edit-material button.</summary>
    static Session EditSofa(bool pad = false, bool copy = false)
    {
        // The device type is set before the session opens, so the design and its panels open as on
        // an iPad.
        if (pad) ShareMethods.curDeviceType = MyDeviceType.iPad;
        var s = DesignTests.OpenSample();
        s.Run("click " + DesignTests.Plan + DesignTests.LivingRoom);
        s.Run("click PCCanvas/TopOpratePanel/Go3DBtn");
        s.Run("wait 1");
        s.Run("click " + Model + Sofa + "_3D");
        if (copy)
        {
            // When a copy is wanted, the sofa is copied from its pop-up and then clicked again, so
            // the edit button opens for the original and not the copy.
            s.Run("click PCCanvas/HouseChick3DEventPanel/copyBtn");
            s.Run("wait 1");
            s.Run("click " + Model + Sofa + "_3D");
        }
        s.Run("click PCCanvas/HouseChick3DEventPanel/editMatBtn");
        return s;
    }

    /// <summary>
    /// Reads the NameText label of each item in the list, in child order.
    /// </summary>
    static string[] Names(Session s, string list) =>
        s.Player.Find(list).transform.Cast<Transform>().Select(t => t.Find("NameText").GetComponent<Text>().text).ToArray();

    static bool Disabled(Session s, string path) => !s.Find<Button>(path).interactable;

    [Fact]
    public void PagesOfACategoryWithNextAndPrevious()
    {
        using (var s = EditSofa())
        {
            // The first category holds 45 materials at 20 a page: 20, 20 and 5, hence 3 pages and
            // 20 items shown.
            Assert.Equal("/3", s.Text(Pc + "PageCountText"));
            Assert.Equal(20, Names(s, Pc + "ParentTrans").Length);
            Assert.True(Disabled(s, Pc + "PreBtn"));
            s.Run("click " + Pc + "NextBtn");
            s.Run("click " + Pc + "NextBtn");
            Assert.Equal(new[] { "木纹41", "木纹42", "木纹43", "木纹44", "木纹45" }, Names(s, Pc + "ParentTrans"));
            Assert.True(Disabled(s, Pc + "NextBtn"));
            s.Run("click " + Pc + "PreBtn");
            Assert.Equal("木纹21", Names(s, Pc + "ParentTrans")[0]);
            Assert.False(Disabled(s, Pc + "PreBtn") || Disabled(s, Pc + "NextBtn"));
            s.Run("type " + Panel + "searchInput 木纹4");
            // A search for 木纹4 keeps only its 6 matches, which fit on one page.
            Assert.Equal(new[] { "木纹40", "木纹41", "木纹42", "木纹43", "木纹44", "木纹45" }, Names(s, Pc + "ParentTrans"));
            Assert.Equal("/1", s.Text(Pc + "PageCountText"));
        }
    }

    [Fact]
    public void ATypedPageIsClampedToTheRange()
    {
        using (var s = EditSofa())
        {
            s.Run("type " + Pc + "pageIndexField 12");
            // Typing 12 is clamped to the last page and the field is rewritten to 3; typing 0
            // lands on page 1.
            Assert.Equal("3", s.Find<InputField>(Pc + "pageIndexField").text);
            s.Run("type " + Pc + "pageIndexField 0");
            Assert.Equal("木纹01", Names(s, Pc + "ParentTrans")[0]);
        }
    }

    [Fact]
    public void ClickingAMaterialShowsItsBigPreview()
    {
        using (var s = EditSofa())
        {
            s.Run("click " + Pc + "ParentTrans/ChangeMatPrefab(Clone)/ClickBtn");
            Assert.Equal("木纹01", s.Text(Pc + "bigshowName"));
            Assert.Equal(400, s.Find<Image>(Pc + "bigshowImage").sprite.texture.width);
            // The preview image is given a set size whatever the texture's size.
            Assert.Equal(new Vector2(398, 295), s.Find<Image>(Pc + "bigshowImage").rectTransform.sizeDelta);
        }
    }

    [Fact]
    public void ThumbnailsAreCachedOnDisk()
    {
        using (var s = EditSofa())
        {
            s.Run("wait 2");
            // The thumbnail is written under the material's folder. The server's URL is then
            // broken, and switching categories rebuilds the list, which must still show the
            // 200-pixel image read from disk.
            Assert.True(File.Exists(ShareMethods.materialsPath("1001", "tall.png")));
            s.Server.Data["materials"].First["DisplayImageUrl"] = "files/none/tall.png";
            s.Run("select " + Panel + "categoryDropdown 1");
            s.Run("select " + Panel + "categoryDropdown 0");
            Assert.Equal(200, s.Player.Find(Pc + "ParentTrans").transform.GetChild(0).Find("Image").GetComponent<Image>().sprite.texture.width);
        }
    }

    [Fact]
    public void AnEmptyCategoryIsSaid()
    {
        using (var s = EditSofa())
        {
            // Category 4 has no materials, and the panel shows a tip instead of items.
            s.Run("select " + Panel + "categoryDropdown 4");
            Assert.Contains("Tip: 暂无材质", s.Output);
        }
    }

    [Fact]
    public void AMaterialNeedsAPartFirst()
    {
        using (var s = EditSofa())
        {
            s.Run("click " + Pc + "ParentTrans/ChangeMatPrefab(Clone)/ClickBtn");
            Assert.Contains("Tip: 请先选择替换部分，或将材质拖拽至替换位置", s.Output);
            // Clicking a material with no part selected only shows the tip; the part keeps its own
            // material.
            Assert.Equal("框架", s.Player.Find(Model + Sofa + "_3D/Model/框架").GetComponent<Renderer>().material.name);
        }
    }

    [Fact]
    public void AMaterialReplacesTheSelectedPartAndBecomesAFavouriteAndGoesToTheSameProducts()
    {
        using (var s = EditSofa(copy: true))
        {
            // The copy made in EditSofa is the last product of the design.
            var copy = ShareMethods.currentProgramData.RoomProductDtoList.Last();
            s.Run("click " + Panel + "nodeParent/坐垫");
            s.Run("click " + Pc + "ParentTrans/ChangeMatPrefab(Clone)/ClickBtn");
            var part = s.Player.Find(Model + Sofa + "_3D/Model/坐垫").GetComponent<Renderer>();
            Assert.Equal("木纹01", part.material.name);
            Assert.Equal(400, part.material.mainTexture.width);
            Assert.Equal("木纹01", s.Text(Panel + "nodeParent/坐垫"));
            // The choice is stored on the product's data, keyed by part name, as material 1001.
            Assert.Equal(1001, ShareMethods.GetProductDataByGUID(Sofa).MiniModelMaterials["坐垫"].ID);
            // Applying a material also adds a favourite of type 7 for the current customer on the
            // fake server.
            Assert.Contains(s.Server.Data["favourites"], f => (int)f["Type"] == 7 && (int)f["TargetID"] == 1001 && (int)f["CustomerID"] == ZFTools.GetCustomerID());
            // The copy keeps its own part material until the apply-to-same button is used.
            Assert.Equal("坐垫", s.Player.Find(Model + copy.gUID + "_3D/Model/坐垫").GetComponent<Renderer>().material.name);
            s.Run("click " + Model + Sofa + "_3D");
            s.Run("click PCCanvas/HouseChick3DEventPanel/ApplySameBtn");
            Assert.Equal("木纹01", s.Player.Find(Model + copy.gUID + "_3D/Model/坐垫").GetComponent<Renderer>().material.name);
            Assert.Equal(1001, copy.MiniModelMaterials["坐垫"].ID);
            // Entering 3D from the bedroom and then the living room again destroys and rebuilds
            // the sofa from its data.
            foreach (string room in new[] { DesignTests.Bedroom, DesignTests.LivingRoom })
            {
                s.Run("click " + DesignTests.Plan + room);
                s.Run("click PCCanvas/TopOpratePanel/Go3DBtn");
                s.Run("wait 1");
            }
            var rebuilt = s.Player.Find(Model + Sofa + "_3D/Model/坐垫").GetComponent<Renderer>();
            // The old renderer is destroyed, and the rebuilt part carries the stored material and
            // texture.
            Assert.True(part == null && rebuilt.material.name == "木纹01" && rebuilt.material.mainTexture.width == 400);
        }
    }

    [Fact]
    public void PadListsAFirstPageAndAppendsTheNextOnScroll()
    {
        using (var s = EditSofa(pad: true))
        {
            Assert.Equal(20, Names(s, Pad + "padPageCtl/ParentTrans").Length);
            s.Run("drag " + Pad + "padPageCtl/scroll 0 100");
            // A scroll drag appends the next 20 items to the first 20, rather than replacing them.
            Assert.Equal(40, Names(s, Pad + "padPageCtl/ParentTrans").Length);
            s.Run("type " + Pad + "searchInput 木纹4");
            Assert.Equal(new[] { "木纹40", "木纹41", "木纹42", "木纹43", "木纹44", "木纹45" }, Names(s, Pad + "padPageCtl/ParentTrans"));
        }
    }

    [Fact]
    public void PadMarksMaterialsDownloadedAndListsTheLibraryOffline()
    {
        using (var s = EditSofa(pad: true))
        {
            // Counts the listed items whose downloaded mark is shown.
            Func<int> marked = () => s.Player.Find(Pad + "padPageCtl/ParentTrans").GetComponentsInChildren<ChangeMatPadItem>().Count(i => i.DownLoadedObj.activeSelf);
            Assert.Equal(0, marked());
            s.Run("wait 2");
            s.Run("drag " + Pad + "padPageCtl/scroll 0 100");
            s.Run("select " + Pad + "categoryDropdown 1");
            s.Run("select " + Pad + "categoryDropdown 0");
            // After the wait, the first 20 listed materials have been downloaded and show the mark
            // once the category is listed again.
            Assert.Equal(20, marked());
            Application.internetReachability = NetworkReachability.NotReachable;
            // With no network and the fake server disposed, category lists can only come from what
            // is on the device.
            s.Server.Dispose();
            s.Run("select " + Pad + "categoryDropdown 1");
            // Offline, category 1 lists only its three downloaded materials, and category 0 still
            // starts with 木纹01.
            Assert.Equal(new[] { "布艺01", "布艺02", "布艺03" }, Names(s, Pad + "padPageCtl/ParentTrans"));
            s.Run("select " + Pad + "categoryDropdown 0");
            Assert.Equal("木纹01", Names(s, Pad + "padPageCtl/ParentTrans")[0]);
        }
    }

    [Fact]
    public void PadLibraryKeepsTheServersOrderAfterASearch()
    {
        using (var s = EditSofa(pad: true))
        {
            s.Run("type " + Pad + "searchInput 木纹4");
            // Clearing the search brings back the full list before scrolling, so the next 40 items
            // are downloaded in the server's order.
            s.Run("type " + Pad + "searchInput ");
            s.Run("drag " + Pad + "padPageCtl/scroll 0 100");
            s.Run("wait 2");
            s.Run("select " + Pad + "categoryDropdown 1");
            s.Run("select " + Pad + "categoryDropdown 0");
            s.Run("drag " + Pad + "padPageCtl/scroll 0 100");
            // Listed again, all 40 first items carry the downloaded mark, so the local library
            // kept the server's order after the search.
            Assert.Equal(40, s.Player.Find(Pad + "padPageCtl/ParentTrans").GetComponentsInChildren<ChangeMatPadItem>().Count(i => i.DownLoadedObj.activeSelf));
        }
    }

    [Fact]
    public void PadAppliesAMaterialToTheSelectedPart()
    {
        using (var s = EditSofa(pad: true))
        {
            s.Run("click " + Pad + "nodeParent/靠枕");
            s.Run("click " + Pad + "padPageCtl/ParentTrans/ChangeMatPrefab(Clone)/ClickBtn");
            // On the pad, the clicked material replaces the selected part's material, and it is
            // saved as a favourite as on PC.
            Assert.Equal("木纹01", s.Player.Find(Model + Sofa + "_3D/Model/靠枕").GetComponent<Renderer>().material.name);
            Assert.Contains(s.Server.Data["favourites"], f => (int)f["TargetID"] == 1001);
        }
    }
}
