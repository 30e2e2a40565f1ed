/*
 * Exercises the 3D product pop-up on DesignTests' sample design. OpenOn loads the design, selects
 * the living room, enters 3D and clicks one product's object. Each test then drives the pop-up's
 * buttons, inputs and price options by command and checks three places that must stay in step: the
 * product's entry in ShareMethods.currentProgramData, read by Dto; its 3D object, read by Obj; and
 * the fake server. Objects are named by product GUID plus _3D under the furniture panel, and the
 * helpers look them up on every use because several actions rebuild or replace them.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The product pop-up in 3D: size, nudge, rotate, mirror, copy, delete, favourite, price options, replace.</summary>
public class ProductPopupTests
{
    /// <summary>
    /// Path prefixes for the pop-up, its price options and the furniture parent, and the GUIDs of
    /// the sofa (product 103) and the table (product 110) that the tests open.
    /// </summary>
    const string Pop = "PCCanvas/HouseChick3DEventPanel/", Prices = Pop + "orderPanel/priceParent/", Furniture = "DesignScene/FurniturePanel/", Sofa = "a2000000-0000-4000-8000-000000000001", Table = "a2000000-0000-4000-8000-000000000006";

    /// <summary>Opens the sample, selects the living room, enters 3D and clicks one of its products.</summary>
    static Session OpenOn(string guid, System.Action<Server.BackEnd> before = null)
    {
        // The before hook is passed on to OpenSample, so server changes such as a removed model
        // file apply before the design loads.
        var s = DesignTests.OpenSample(before: before);
        s.Run("click " + DesignTests.Plan + DesignTests.LivingRoom);
        s.Run("click PCCanvas/TopOpratePanel/Go3DBtn");
        // The wait lets the 3D objects be built before one is clicked.
        s.Run("wait 1");
        s.Run("click " + Furniture + guid + "_3D");
        return s;
    }

    /// <summary>
    /// Single throws unless exactly one entry has the GUID; deleted products stay in the list with
    /// DeleteStatus 1.
    /// </summary>
    static RoomProductDto Dto(string guid) => ShareMethods.currentProgramData.RoomProductDtoList.Single(p => p.gUID == guid);
    /// <summary>
    /// Looked up on each call because copy, swap and rebuild can replace the object.
    /// </summary>
    static Transform Obj(Session s, string guid) => s.Player.Find(Furniture + guid + "_3D").transform;
    static string Input(Session s, string name) => s.Find<InputField>(Pop + name).text;

    [Fact]
    public void ClickingAProductOpensItsPopup()
    {
        using (var s = OpenOn(Sofa))
        {
            var pop = s.Find<HouseChick3DEventPanel>(Pop);
            // The inputs show length, width, height and clearance in that order; the sofa starts
            // at 2000, 900, 800 and 0.
            Assert.Equal("103", s.Text(Pop + "text"));
            Assert.Equal(new[] { "2000", "900", "800", "0" }, new[] { "lengthInput", "widthInput", "heightIput", "disLandInput" }.Select(n => Input(s, n)));
            Assert.Same(pop.unFavrioutSprite, s.Find<Image>(Pop + "favroiteBtn/Image").sprite);
            // The chair and apply-same buttons are hidden for the sofa, while the table shows the
            // chair button.
            Assert.False(pop.putChiarBtn.gameObject.activeSelf);
            Assert.False(pop.ApplySameBtn.gameObject.activeSelf);
            s.Run("click " + Pop + "closeBtn");
            s.Run("click " + Furniture + Table + "_3D");
            Assert.Equal("110", s.Text(Pop + "text"));
            Assert.True(pop.putChiarBtn.gameObject.activeSelf);
            // the edit-material button, in the hidden chair button's place for the sofa, is back in its own
            Assert.Equal(new Vector3(0, -120, 0), pop.editMatBtn.transform.localPosition);
        }
    }

    [Fact]
    public void AColourWhoseModelFailsClosesThePopUpAndLeavesAFailedBoxThatDeleteRemoves()
    {
        // The hook removes the model file that the 岩板 colour loads, so picking that colour fails.
        using (var s = OpenOn(Table, server => server.ModelFiles.Remove("models/design/11002.u3d")))
        {
            s.Run("wait 1");
            s.Run("toggle " + Pop + "orderTog");
            s.Run("click " + Prices + "颜色Panel/岩板");
            // The longer wait gives the download time to fail.
            s.Run("wait 5");
            Assert.Null(s.Player.Find(Furniture + Table + "_3D"));
            // The failed product's object is replaced by a loading box flagged as a download
            // error, and the pop-up is destroyed, not just hidden.
            Assert.True(s.Find<LoadingBoxDto>(Table + "_3D").isDownloadError);
            Assert.Null(s.Player.Find(Pop));
            // The box's delete button removes the box and marks the product deleted in the program
            // data.
            s.Run("click " + Table + "_3D/deleteBtn");
            Assert.Null(s.Player.Find(Table + "_3D"));
            Assert.Equal(1, Dto(Table).DeleteStatus);
        }
    }

    [Fact]
    public void SureSetsSizeAndClearanceUnlessAnInputIsOutOfRange()
    {
        using (var s = OpenOn(Sofa))
        {
            var pop = s.Find<HouseChick3DEventPanel>(Pop);
            s.Run("type " + Pop + "widthInput 5");
            s.Run("click " + Pop + "sureBtn");
            // One out-of-range input blocks the whole sure, so realSize, in length_width_height
            // order, stays unchanged.
            Assert.Contains("Tip: 宽须在10到9999999之间", s.Output);
            Assert.Equal("2000_900_800", Dto(Sofa).realSize);
            s.Run("type " + Pop + "widthInput 1000");
            s.Run("type " + Pop + "lengthInput 2400");
            s.Run("type " + Pop + "disLandInput 100");
            s.Run("click " + Pop + "sureBtn");
            // The typed clearance of 100 is stored as marginFloor 10, and it lifts the object to y
            // 0.01.
            Assert.Equal("2400_1000_800", Dto(Sofa).realSize);
            Assert.Equal(10, Dto(Sofa).marginFloor);
            // its collider fits the longer model: a ray from above at its end (x 0.8..3.2) hits it
            Assert.Equal(Sofa + "_3D", Go3DTests.Hit(new Vector3(3.1f, 5, 2.2f), new Vector3(0, -1, 0)));
            // World size takes length to x, height to y and width to z, each divided by 1000:
            // 2400, 800 and 1000 give 2.4, 0.8 and 1.
            Assert.Equal(new Vector3(2.4f, 0.8f, 1f), Go3DTests.WorldSize(Obj(s, Sofa).gameObject));
            Assert.Equal(0.01f, Obj(s, Sofa).localPosition.y, 3);
            // A successful sure hides the pop-up.
            Assert.False(pop.gameObject.activeSelf);
        }
    }

    [Fact]
    public void NudgeRotateAndMirrorMoveTheProduct()
    {
        using (var s = OpenOn(Sofa))
        {
            s.Run("click " + Pop + "rightBtn");
            s.Run("click " + Pop + "upBtn");
            // The coordinate uses the same units as the sizes, so its first part 2010 puts the
            // object at x 2.01.
            Assert.Equal("2010_2210", Dto(Sofa).coordinate);
            Assert.Equal(2.01f, Obj(s, Sofa).localPosition.x, 3);
            s.Run("drag " + Pop + "dragRotation 30 0");
            // A 30-unit horizontal drag turns the product by 30 degrees, which is stored in the
            // DTO and applied as the y rotation.
            Assert.Equal(30, Dto(Sofa).angle);
            Assert.Equal(30, Obj(s, Sofa).localEulerAngles.y, 3);
            // The Select is lazy, so the four mirror clicks run only when ToArray enumerates it,
            // one per element and in order.
            var states = Enumerable.Range(0, 4).Select(i => { s.Run("click " + Pop + "mirrorBtn"); return Dto(Sofa).FlipStatus + (Obj(s, Sofa).localScale.x < 0 ? "-x" : "") + (Obj(s, Sofa).localScale.z < 0 ? "-z" : ""); });
            // Mirroring cycles through four states: FlipStatus's first digit goes with a negative
            // x scale and its second with a negative z scale, and the fourth click returns to
            // unflipped.
            Assert.Equal(new[] { "10-x", "11-x-z", "01-z", "00" }, states.ToArray());
        }
    }

    [Fact]
    public void CopyAddsOneBesideItAndDeleteRemovesIt()
    {
        using (var s = OpenOn(Sofa))
        {
            s.Run("click " + Pop + "copyBtn");
            s.Run("wait 1");
            // Copies are appended to the list, so the last entry is the new one.
            var copy = ShareMethods.currentProgramData.RoomProductDtoList.Last();
            // The copy keeps the product ID and lies beside the sofa on the same second
            // coordinate.
            Assert.Equal(new[] { "103", "4000_2200" }, new[] { copy.productID, copy.coordinate });
            Assert.Equal(4f, Obj(s, copy.gUID).localPosition.x, 3);
            // The pop-up still acts on the original after copying, so delete removes the sofa, not
            // the copy.
            s.Run("click " + Pop + "delBtn");
            s.Settle();
            Assert.Equal(1, Dto(Sofa).DeleteStatus);
            // Cast enumerates only the furniture panel's direct children.
            Assert.Null(GlobalObject.furniturePanel.transform.Cast<Transform>().FirstOrDefault(t => t.name == Sofa + "_3D"));
        }
    }

    [Fact]
    public void ACopyAndARebuiltProductKeepTheirSizeThroughSureAndNudge()
    {
        using (var s = OpenOn(Sofa))
        {
            s.Run("type " + Pop + "lengthInput 2400");
            s.Run("type " + Pop + "widthInput 1000");
            s.Run("type " + Pop + "heightIput 850");
            s.Run("click " + Pop + "sureBtn");
            // Reselects the resized sofa so that the copy is taken from it.
            s.Run("click " + Furniture + Sofa + "_3D");
            s.Run("click " + Pop + "copyBtn");
            s.Run("wait 1");
            var copy = ShareMethods.currentProgramData.RoomProductDtoList.Last();
            s.Run("click " + Furniture + copy.gUID + "_3D");
            // A sure with untouched inputs must keep the copy's size rather than reset it.
            s.Run("click " + Pop + "sureBtn");
            var size = new Vector3(2.4f, 0.85f, 1f);
            Assert.Equal(size, Go3DTests.WorldSize(Obj(s, copy.gUID).gameObject));
            // Visiting another room and coming back rebuilds the living room's objects from the
            // program data.
            foreach (string room in new[] { DesignTests.Bedroom, DesignTests.LivingRoom })
            {
                s.Run("click " + DesignTests.Plan + room);
                s.Run("click PCCanvas/TopOpratePanel/Go3DBtn");
                s.Run("wait 1");
            }
            s.Run("click " + Furniture + Sofa + "_3D");
            // A nudge on the rebuilt sofa must keep the size set by the earlier sure.
            s.Run("click " + Pop + "upBtn");
            Assert.Equal(size, Go3DTests.WorldSize(Obj(s, Sofa).gameObject));
        }
    }

    [Fact]
    public void TheSizeLockKeepsTheRatios()
    {
        using (var s = OpenOn(Sofa))
        {
            s.Run("toggle " + Pop + "lockTogle");
            s.Run("type " + Pop + "lengthInput 3000");
            // With the lock on, a length going from 2000 to 3000 scales by 1.5: width 900 becomes
            // 1350 and height 800 becomes 1200.
            Assert.Equal(new[] { "1350", "1200" }, new[] { Input(s, "widthInput"), Input(s, "heightIput") });
        }
    }

    [Fact]
    public void FavouriteGoesOnAndOffOnTheServer()
    {
        using (var s = OpenOn(Sofa))
        {
            var pop = s.Find<HouseChick3DEventPanel>(Pop);
            s.Run("click " + Pop + "favroiteBtn");
            // The server keeps favourites as a list of customer IDs on the product; the first
            // click adds only the current customer.
            Assert.Equal(new[] { ZFTools.GetCustomerID() }, s.Server.Table("products").Single(p => (int)p["ID"] == 103)["FavouriteBy"].Values<int>());
            Assert.Same(pop.favrioutSprite, s.Find<Image>(Pop + "favroiteBtn/Image").sprite);
            s.Run("click " + Pop + "favroiteBtn");
            // The second click removes that ID, and the icon goes back.
            Assert.Empty(s.Server.Table("products").Single(p => (int)p["ID"] == 103)["FavouriteBy"]);
            Assert.Same(pop.unFavrioutSprite, s.Find<Image>(Pop + "favroiteBtn/Image").sprite);
        }
    }

    [Fact]
    public void PriceOptionsResizeAndSwapTheModel()
    {
        using (var s = OpenOn(Sofa))
        {
            // The wait lets the price options load before the order tab is opened.
            s.Run("wait 1");
            s.Run("toggle " + Pop + "orderTog");
            Assert.False(s.Find<Toggle>(Pop + "fineTog").isOn);
            // The sofa's options come as heading and panel pairs, in this order.
            Assert.Equal(new[] { "规格", "规格Panel", "产品型号", "产品型号Panel" }, s.Player.Find(Prices).transform.Cast<Transform>().Select(t => t.name));
            // A size option sets realSize, the model's size and the inputs together.
            s.Run("click " + Prices + "规格Panel/2400*1000*800");
            Assert.Equal("2400_1000_800", Dto(Sofa).realSize);
            Assert.Equal(2.4f, Go3DTests.WorldSize(Obj(s, Sofa).gameObject).x);
            Assert.Equal(new[] { "2400", "1000", "800" }, new[] { "lengthInput", "widthInput", "heightIput" }.Select(n => Input(s, n)));
            s.Run("click " + Prices + "产品型号Panel/贵妃款");
            // A model option swaps in a different product with its own model and price IDs while
            // keeping the chosen size.
            Assert.Equal(new[] { "109", "10901", "1034" }, new[] { Dto(Sofa).productID, Dto(Sofa).ModelID, Dto(Sofa).productPriceID });
            s.Run("wait 1");
            // The loader has fetched the new model's file.
            Assert.Contains(ShareMethods.shareMethods.loaderObjectDic.Keys, url => url.EndsWith("10901.u3d"));
            Assert.Equal("2400_1000_800", Dto(Sofa).realSize);
            Assert.Equal(new Vector3(2.4f, 0.8f, 1f), Go3DTests.WorldSize(Obj(s, Sofa).gameObject));
            s.Run("click " + Pop + "closeBtn");
            s.Run("click " + Furniture + Sofa + "_3D");
            // Reopening the pop-up keeps the chosen size.
            Assert.Equal(new[] { "2400", "1000", "800" }, new[] { "lengthInput", "widthInput", "heightIput" }.Select(n => Input(s, n)));
            // The quotation prices the swapped-in child at the option's price
            s.Run("click PCCanvas/TopOpratePanel/QuotationBtn");
            Assert.Equal("4299.00", s.Find<InputField>("PCCanvas/QuotationOrderPanel/sectionParent/" + DesignTests.LivingRoom + "/productParent/109/priceInput").text);
            // Another product's pop-up opens on the fine tab; its price tab lists its own options
            s.Run("click " + Pop + "closeBtn");
            s.Run("click " + Furniture + Table + "_3D");
            // No price options exist before the wait and the toggle.
            Assert.Null(s.Player.Find(Prices));
            s.Run("wait 1");
            s.Run("toggle " + Pop + "orderTog");
            Assert.Equal(new[] { "颜色", "颜色Panel" }, s.Player.Find(Prices).transform.Cast<Transform>().Select(t => t.name));
        }
    }

    [Fact]
    public void AColourShowsItsMakeupOrItsModelAndIsKeptOnReopening()
    {
        using (var s = OpenOn(Table))
        {
            // Names and main-texture widths of the parts under the table object's first child, in
            // child order.
            string Parts() => string.Join(" ", Obj(s, Table).GetChild(0).Cast<Transform>().Select(t => t.name + " " + t.GetComponent<Renderer>().material.mainTexture.width));
            s.Run("wait 1");
            s.Run("toggle " + Pop + "orderTog");
            s.Run("click " + Prices + "颜色Panel/胡桃色");
            s.Run("wait 1");
            // This colour keeps the same parts and changes only their textures.
            Assert.Equal("桌面 300 桌腿 300", Parts());
            // the pop-up still acts on the table
            s.Run("click " + Pop + "favroiteBtn");
            Assert.Equal(new[] { ZFTools.GetCustomerID() }, s.Server.Table("products").Single(p => (int)p["ID"] == 110)["FavouriteBy"].Values<int>());
            s.Run("click " + Prices + "颜色Panel/岩板");
            s.Run("wait 1");
            // 岩板 swaps the model, giving new part names and textures at the product's size.
            Assert.Equal("岩板桌面 240 金属桌腿 240", Parts());
            Assert.Equal(new Vector3(1.4f, 0.75f, 0.8f), Go3DTests.WorldSize(Obj(s, Table).gameObject));
            // the collider fits the new model (x 1.3..2.7, z 0.6..1.4): rays from above at its ends and long edges hit it
            foreach (var (x, z) in new[] { (1.32f, 1f), (2.68f, 1f), (2f, 0.62f), (2f, 1.38f) })
                Assert.Equal(Table + "_3D", Go3DTests.Hit(new Vector3(x, 5, z), new Vector3(0, -1, 0)));
            // ModelID, MakeupID and price ID all follow the chosen option.
            Assert.Equal(new[] { "11002", "1100201", "1103" }, new[] { Dto(Table).ModelID, Dto(Table).MakeupID, Dto(Table).productPriceID });
            s.Run("click " + Pop + "closeBtn");
            s.Run("click PCCanvas/TopOpratePanel/QuotationBtn");
            // The quotation prices the table at the chosen option's price.
            Assert.Equal("2299.00", s.Find<InputField>("PCCanvas/QuotationOrderPanel/sectionParent/" + DesignTests.LivingRoom + "/productParent/110/priceInput").text);
            // Saves the design, goes home, filters the user's solutions so a single node matches,
            // and opens it again.
            s.Run("click PCCanvas/TopOpratePanel/SaveBtn");
            s.Run("click PCCanvas/SaveWithEditPanel/SaveBtn");
            s.Run("click PCCanvas/TopOpratePanel/HomeBtn");
            s.Run("type " + DesignTests.Mine + "mInput 设计示例");
            s.Player.Do("click", s.Player.Find(DesignTests.Mine + "solutionParent").GetComponentsInChildren<SolutionButtonNode>().Single().gameObject);
            s.Run("click MobileCanvas/ViewSolutionsDetailsPanel/enterBtn");
            s.Run("wait 1");
            s.Run("click " + DesignTests.Plan + DesignTests.LivingRoom);
            s.Run("click PCCanvas/TopOpratePanel/Go3DBtn");
            s.Run("wait 1");
            // The reopened design keeps the chosen colour.
            Assert.Equal("岩板桌面 240 金属桌腿 240", Parts());
            // Reading the design narrowed only its own copy: the pop-up still has every model and makeup, and the options their images
            s.Run("click " + Furniture + Table + "_3D");
            s.Run("wait 1");
            s.Run("toggle " + Pop + "orderTog");
            Assert.Equal(300, s.Find<Image>(Prices + "颜色Panel/胡桃色/Image").sprite.texture.width);
            s.Run("click " + Prices + "颜色Panel/胡桃色");
            s.Run("wait 1");
            Assert.Equal("桌面 300 桌腿 300", Parts());
            Assert.Equal(new Vector3(1.4f, 0.75f, 0.8f), Go3DTests.WorldSize(Obj(s, Table).gameObject));
            // Choosing the first colour again restores the original model and makeup, and
            // originalSize stays 1400_800_750.
            Assert.Equal(new[] { "11001", "1100102", "1400_800_750" }, new[] { Dto(Table).ModelID, Dto(Table).MakeupID, Dto(Table).originalSize });
        }
    }

    [Fact]
    public void ReplaceOpensTheLeftMenuOnTheCategory()
    {
        using (var s = OpenOn(Sofa))
        {
            var pop = s.Find<HouseChick3DEventPanel>(Pop);
            s.Run("click " + Pop + "ReplaceBtn");
            // Replace opens the left menu on category 11 with the sofa as the product to replace,
            // and it hides the pop-up.
            Assert.Equal(11, s.Find<LeftMenuManger>("PCCanvas/LeftMenuManger").replaceCategoryID);
            Assert.Equal(Sofa, CUserInterface.userInterface.replaceProductData.productGUID);
            Assert.False(pop.gameObject.activeSelf);
        }
    }
}
