/*
 * Drives the design app through a Session to check entering 3D from the top toolbar. It covers the
 * tip when no room is selected or none is closed, the build of the selected room, its neighbour
 * and their products, and the rebuild for another room. It also covers coatings and their
 * patterns, failed downloads with retry and delete, the triangulated floor of an L-shaped room,
 * border dragging and cancelling. Each test opens the sample design, sometimes editing the fake
 * server's data in the before callback first, then clicks a room on the plan, clicks Go3D and
 * waits before finding scene objects by path. WorldSize, Hit and Pieces turn meshes, raycasts and
 * mesh descriptions into values the asserts can compare.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>Entering 3D from the toolbar: the selected room, its neighbour, the other room, the floor border.
/// Products are built from their downloaded models.</summary>
public class Go3DTests
{
    /// <summary>
    /// Scene paths shared by the tests: the toolbar click command, the global tip text, and the
    /// parents under which walls, 3D furniture and the plan's floor border are built.
    /// </summary>
    const string Go3D = "click PCCanvas/TopOpratePanel/Go3DBtn", Tip = "MobileCanvas/AlertGlobalTipPanel/TipText";
    const string Walls = "DesignScene/WallParent/", Furniture = "DesignScene/FurniturePanel/";
    const string Border = "DesignScene/Lines/BoDaXian_e1000000-0000-4000-8000-000000000001/";

    /// <summary>The world size of the object's meshes (their vertices through the transforms), in metres rounded to mm.</summary>
    public static Vector3 WorldSize(GameObject obj)
    {
        // Every vertex of every child mesh is taken into world space with its own transform, so
        // parent scale and rotation count. An object with no meshes leaves the array empty, and
        // Max then throws.
        var points = obj.GetComponentsInChildren<MeshFilter>().SelectMany(f => f.mesh.vertices.Select(f.transform.TransformPoint)).ToArray();
        // Rounding to 3 decimals keeps float noise from breaking exact Vector3 comparisons. For
        // example, vertices spanning 0.0000001 to 1.4000002 give 1.4.
        float Size(System.Func<Vector3, float> axis) => (float)System.Math.Round(points.Max(axis) - points.Min(axis), 3);
        return new Vector3(Size(p => p.x), Size(p => p.y), Size(p => p.z));
    }

    [Fact]
    public void ThreeDNeedsASelectedRoomOrAClosedOne()
    {
        using (var s = DesignTests.OpenSample())
        {
            s.Run(Go3D);
            Assert.Equal("需选中一间房间", s.Text(Tip));
            // With no room selected, the click only shows the tip, and no wall of the sample is
            // built.
            Assert.Null(s.Player.Find(Walls + "c1000000-0000-4000-8000-000000000001"));
        }
        // A fresh session signed in and sent to the design page holds no closed room, which gives
        // the second tip.
        using (var s = new Session())
        {
            s.SignIn();
            s.Run("toggle MobileCanvas/PersonHomePanel/designBtn");
            s.Run(Go3D);
            Assert.Equal("没有封闭房间", s.Text(Tip));
        }
    }

    [Fact]
    public void ThreeDBuildsTheSelectedRoomAndItsNeighbour()
    {   // the table's makeup left unset: its model's first
        using (var s = DesignTests.OpenSample(before: server => server.HouseFiles["00000039-1111-4000-8000-000000000039"] = server.HouseFiles["00000039-1111-4000-8000-000000000039"].Replace("\"MakeupID\":\"1100101\"", "\"MakeupID\":null")))
        {
            s.Run("click " + DesignTests.Plan + DesignTests.LivingRoom);
            s.Run(Go3D);
            // The loading panel with its cancel button appears at once, before the wait; it must
            // be gone once the build ends.
            Assert.NotNull(s.Player.Find("MobileCanvas/LoadingPanel/CancelBtn"));
            // The asserts below read the finished scene, so the build is given a second to
            // complete.
            s.Run("wait 1");
            Transform window = s.Player.Find(Walls + "c1000000-0000-4000-8000-000000000001/d2000000-0000-4000-8000-000000000001_window").transform;
            // The window model's world size is 1.5 by 1.5 m and 0.24 m deep, which is the wall's
            // thickness seen elsewhere.
            Assert.Equal(new Vector3(1.5f, 1.5f, 0.24f), WorldSize(window.gameObject));
            Assert.Equal(new Vector3(-0.75f, 0.9f, 0), window.localPosition);
            // The window's first child holds the frame and the glass parts, in that order.
            Assert.Equal(new[] { "窗框", "玻璃" }, window.GetChild(0).Cast<Transform>().Select(t => t.name));
            Transform wall = s.Player.Find(Walls + "c1000000-0000-4000-8000-000000000003/c1000000-0000-4000-8000-000000000003_Wall").transform;
            Assert.Equal(new Vector3(4, 2.8f, 0.24f), wall.localScale);
            Assert.NotNull(s.Player.Find(Walls + "c1000000-0000-4000-8000-000000000002/d1000000-0000-4000-8000-000000000001_door"));
            Assert.NotNull(s.Player.Find(Walls + "c1000000-0000-4000-8000-000000000004/f1000000-0000-4000-8000-000000000001_CustomImage"));
            // The floor of the neighbouring bedroom is built too, with its own material name.
            Assert.Equal("floor124396", s.Player.Find("DesignScene/FloorParent/Floor_" + DesignTests.Bedroom + "/Floor").GetComponent<Renderer>().material.name);
            Assert.Equal(new Vector3(2, 0, 2.2f), s.Player.Find(Furniture + "a2000000-0000-4000-8000-000000000001_3D").transform.localPosition);
            // The coating product is bound to wall c…06, the wall it lies before.
            Assert.Equal("c1000000-0000-4000-8000-000000000006", s.Player.Find(Furniture + "a2000000-0000-4000-8000-000000000005_3D").GetComponentInChildren<FurnitureInfo3D>().parentWall.name);
            // The coating 2 mm before its wall's face (x 6.88); seen from the bedroom (looking +x, the right being -z) u grows to the right, v upward
            Assert.Equal("MeshFilter(bounds (6.878, 0, 0)..(6.878, 2.8, 3) uv (0, 0)..(1, 1) 2 triangles facing (-1, 0, 0) corners (6.878, 0, 0) uv (1, 0), (6.878, 0, 3) uv (0, 0), (6.878, 2.8, 3) uv (0, 1), (6.878, 2.8, 0) uv (1, 1))",
                Engine.Describe(s.Find<MeshFilter>(Furniture + "a2000000-0000-4000-8000-000000000005_3D/Model/FurnitureDefault")));
            // The table's renderers get 400-pixel textures even though its makeup was set to null,
            // which shows the model's first makeup being applied.
            Assert.Equal(new[] { 400, 400 }, s.Player.Find(Furniture + "a2000000-0000-4000-8000-000000000006_3D").GetComponentsInChildren<Renderer>().Select(r => r.material.mainTexture.width));
            // The loaded model cached for the table keeps no main texture on its shared materials,
            // so the textures were set on instance materials only.
            Assert.All(((GameObject)ShareMethods.shareMethods.loaderObjectDic.Single(p => p.Key.EndsWith("11001.u3d")).Value).GetComponentsInChildren<Renderer>(), r => Assert.Null(r.sharedMaterial.mainTexture));
            // The plan's floor border keeps its 4 segments after the 3D build.
            Assert.Equal(4, s.Player.Find(Border).transform.childCount);
            Transform segment = s.Player.Find("DesignScene/FloorParent/Floor_" + DesignTests.LivingRoom + "/BoDaXian_e1000000-0000-4000-8000-000000000001/e3000000-0000-4000-8000-000000000001").transform;
            // The 3D copy of the border segment sits under the living room's floor in metres; the
            // plan copy at Border is in millimetres.
            Assert.Equal(new Vector3(2, 0, 0.3f), segment.localPosition);
            Assert.Equal(new Vector3(3.5f, 0.001f, 0.1f), segment.localScale);
            Assert.Contains("进入3D完成", ShareMethods.shareMethods.logStr);
            // The log line and the closed loading panel mark the end of the build.
            Assert.Null(s.Player.Find("MobileCanvas/LoadingPanel"));
        }
    }

    [Fact]
    public void TheOtherRoomClearsThePreviousPassBeforeBuilding()
    {
        using (var s = DesignTests.OpenSample())
        {
            s.Run("click " + DesignTests.Plan + DesignTests.Bedroom);
            s.Run(Go3D);
            s.Run("wait 1");
            Assert.Null(s.Player.Find("MobileCanvas/LoadingPanel"));
            // The door model built for the bedroom has two child parts.
            Assert.Equal(2, s.Player.Find(Walls + "c1000000-0000-4000-8000-000000000002/d1000000-0000-4000-8000-000000000001_door/Model").transform.childCount);
            // References to the living room's sofa and floor from the bedroom pass are kept so
            // their destruction can be checked after the second pass.
            GameObject sofa = s.Player.Find(Furniture + "a2000000-0000-4000-8000-000000000001_3D"), floor = s.Player.Find("DesignScene/FloorParent/Floor_" + DesignTests.LivingRoom);
            s.Run("click " + DesignTests.Plan + DesignTests.LivingRoom);
            s.Run(Go3D);
            s.Run("wait 1");
            // Unity's overloaded == reports destroyed objects as null, so this proves the first
            // pass's sofa and floor were destroyed before rebuilding.
            Assert.True(sofa == null && floor == null);
            Assert.NotNull(s.Player.Find(Furniture + "a2000000-0000-4000-8000-000000000001_3D"));
            // Destroyed entries are skipped, and exactly one living-room floor remains registered,
            // so the rebuild left no duplicate.
            Assert.Single(CHouse3D.all3DFloorParent, f => f != null && f.name.Contains(DesignTests.LivingRoom));
        }
    }

    [Fact]
    public void TheCoatingShowsItsMakeupAndItsPatternsAndTheOpeningsTheirMakeup()
    {
        using (var s = DesignTests.OpenSample(before: server =>
        {   // a second coating, of a product with no model, and a lamp of another (product 1 has none): their downloads fail
            // Product 105 is cloned as 111 without a ModelID, so the new coating has no model to
            // fetch.
            var product = (JObject)server.Table("products").First(p => (int)p["ID"] == 105).DeepClone();
            product["ID"] = 111;
            product.Remove("ModelID");
            server.Table("products").Add(product);
            // The house JSON is parsed and rewritten whole, since two list entries are added.
            var house = JObject.Parse(server.HouseFiles["00000039-1111-4000-8000-000000000039"]);
            var coating = house["RoomProductDtoList"].First(p => (string)p["productID"] == "105").DeepClone();
            coating["gUID"] = "a2000000-0000-4000-8000-000000000011";
            coating["productID"] = "111";
            var lamp = house["RoomProductDtoList"].First(p => (string)p["productID"] == "104").DeepClone();
            lamp["gUID"] = "a2000000-0000-4000-8000-000000000010";
            // The lamp copy points at product 1, which has no model, so its download fails.
            lamp["productID"] = "1";
            ((JArray)house["RoomProductDtoList"]).Add(coating);
            ((JArray)house["RoomProductDtoList"]).Add(lamp);
            server.HouseFiles["00000039-1111-4000-8000-000000000039"] = house.ToString();
        }))
        {
            s.Run("click " + DesignTests.Plan + DesignTests.Bedroom);
            s.Run(Go3D);
            s.Run("wait 1");
            const string Face = Furniture + "a2000000-0000-4000-8000-000000000005_3D/Model/FurnitureDefault";
            // The coating face shows its makeup as a 400-pixel texture.
            Assert.Equal(400, s.Find<Renderer>(Face).material.mainTexture.width);
            // Only one pattern is live, so the face has exactly that pattern as its only child,
            // and its texture is the 200-pixel one.
            Assert.Equal(new[] { "b5000000-0000-4000-8000-000000000001" }, s.Player.Find(Face).transform.Cast<Transform>().Select(t => t.name));
            Assert.Equal(200, s.Find<Renderer>(Face + "/b5000000-0000-4000-8000-000000000001").material.mainTexture.width);
            // Every renderer of the door takes the opening's makeup texture.
            Assert.All(s.Player.Find(Walls + "c1000000-0000-4000-8000-000000000002/d1000000-0000-4000-8000-000000000001_door").GetComponentsInChildren<Renderer>(), r => Assert.Equal(400, r.material.mainTexture.width));
            // The lamp with product 1 gets a loading box marked as a download error.
            Assert.True(DownloadAndCreateAssect.downloadAndCreateAssect._3DLoadingBoxDic["a2000000-0000-4000-8000-000000000010"].GetComponent<LoadingBoxDto>().isDownloadError);
            // The coating of product 111, which has no model, never gets a loading box.
            Assert.False(DownloadAndCreateAssect.downloadAndCreateAssect._3DLoadingBoxDic.ContainsKey("a2000000-0000-4000-8000-000000000011"));
        }
    }

    /// <summary>The name of the object whose collider the ray hits first.</summary>
    public static string Hit(Vector3 origin, Vector3 direction) => Physics.Raycast(new Ray(origin, direction), out RaycastHit hit) ? hit.collider.name : null;

    [Fact]
    public void TheCoatingLiesBeforeItsWallReadsTheSameFromItsRoomOnEitherSideAndTakesAClick()
    {
        // Path of the coating's Model node; the face mesh and the clickable Furniture_XNT object
        // are found under it.
        const string Coating = Furniture + "a2000000-0000-4000-8000-000000000005_3D/Model/";
        // the face's corners in the world (z, y) with their UVs
        string[] Corners(Session s)
        {
            var face = s.Find<MeshFilter>(Coating + "FurnitureDefault");
            // Each vertex becomes a world z, y and UV string, sorted so the vertex order of the
            // mesh does not matter. The two drawings of the wall can then be compared as plain
            // arrays.
            return face.mesh.vertices.Select((v, i) => $"{face.transform.TransformPoint(v).z:0.#} {face.transform.TransformPoint(v).y:0.#} {face.mesh.uv[i].x} {face.mesh.uv[i].y}").OrderBy(c => c).ToArray();
        }
        string[] sideA;
        using (var s = DesignTests.OpenSample())
        {
            s.Run("click " + DesignTests.Plan + DesignTests.Bedroom);
            s.Run(Go3D);
            s.Run("wait 1");
            sideA = Corners(s);
            // The pattern lies at 6.877, 1 mm further into the room than the coating face at
            // 6.878.
            Assert.StartsWith("MeshFilter(bounds (6.877, 0, 0)..(6.877, 2.8, 3)", Engine.Describe(s.Find<MeshFilter>(Coating + "FurnitureDefault/b5000000-0000-4000-8000-000000000001")));
            // Rays from the room at the face's corners (off the walls beside it) hit Furniture_XNT, which holds the product's info, and the click opens its pop-up
            foreach (var (y, z) in new[] { (0.05f, 0.2f), (0.05f, 2.8f), (2.75f, 0.2f), (2.75f, 2.8f) })
                Assert.Equal("Furniture_XNT", Hit(new Vector3(5, y, z), new Vector3(1, 0, 0)));
            s.Run("click " + Coating + "Furniture_XNT");
            // The pop-up shows the product ID 105 of the clicked coating.
            Assert.Equal("105", s.Text("PCCanvas/HouseChick3DEventPanel/text"));
        }
        // The wall drawn the other way round: the bedroom on its B side
        using (var s = DesignTests.OpenSample(before: server =>
        {
            // Reloaded from the sample, the same house is edited before the session opens.
            var house = Newtonsoft.Json.Linq.JObject.Parse(server.HouseFiles["00000039-1111-4000-8000-000000000039"]);
            var wall = house["WallList"].First(w => (string)w["gUID"] == "c1000000-0000-4000-8000-000000000006");
            (wall["BeginPointGUID"], wall["EndPointGUID"], wall["WallmeshARoomGuid"], wall["WallmeshBRoomGuid"]) = (wall["EndPointGUID"], wall["BeginPointGUID"], "", DesignTests.Bedroom);
            house["roomProSubTexs"][1]["DeleteStatus"] = 0; // and a second live pattern
            server.HouseFiles["00000039-1111-4000-8000-000000000039"] = house.ToString();
        }))
        {
            s.Run("click " + DesignTests.Plan + DesignTests.Bedroom);
            s.Run(Go3D);
            s.Run("wait 1");
            // The corners and UVs equal those of the first drawing, so the face reads the same
            // from the bedroom whichever way the wall runs.
            Assert.Equal(sideA, Corners(s));
            Assert.StartsWith("MeshFilter(bounds (6.878, 0, 0)..(6.878, 2.8, 3) uv (0, 0)..(1, 1) 2 triangles facing (-1, 0, 0)", Engine.Describe(s.Find<MeshFilter>(Coating + "FurnitureDefault")));
            // the second pattern 1 mm before the first (6.877)
            Assert.StartsWith("MeshFilter(bounds (6.876, 0, 0)..(6.876, 2.8, 3)", Engine.Describe(s.Find<MeshFilter>(Coating + "FurnitureDefault/b5000000-0000-4000-8000-000000000002")));
        }
    }

    [Fact]
    public void AProductBoxFailedOnEnteringThreeDHasRetryAndNoDeleteAndRetryBuildsTheProduct()
    {
        // The table product and the model file it downloads.
        const string Table = "a2000000-0000-4000-8000-000000000006", Model = "models/design/11001.u3d";
        byte[] file = null;
        // The model file is kept and then removed from the fake server, so the table's download
        // fails; it is put back before the retry.
        using (var s = DesignTests.OpenSample(before: server => { file = server.ModelFiles[Model]; server.ModelFiles.Remove(Model); }))
        {
            s.Run("click " + DesignTests.Plan + DesignTests.LivingRoom);
            s.Run(Go3D);
            // This waits longer than the successful builds before the failure is checked.
            s.Run("wait 5");
            Assert.True(s.Find<LoadingBoxDto>(Table + "_3D").isDownloadError);
            // A box failed on entering 3D offers retry but no delete button.
            Assert.Null(s.Player.Find(Table + "_3D/deleteBtn"));
            // From above, the retry button stands before the box (x 1.3..2.7, z 0.6..1.4), which takes the rest
            Assert.Equal("retryBtn", Hit(new Vector3(1.6f, 5, 1), new Vector3(0, -1, 0)));
            Assert.Equal(Table + "_3D", Hit(new Vector3(2.6f, 5, 0.7f), new Vector3(0, -1, 0)));
            s.Server.ModelFiles[Model] = file;
            s.Run("click " + Table + "_3D/retryBtn");
            s.Run("wait 1");
            // After the retry, the loading box is gone from the scene root and the product stands
            // under the furniture parent.
            Assert.Null(s.Player.Find(Table + "_3D"));
            // The table measures 1.4 by 0.75 by 0.8 m, the footprint of the box it replaced.
            Assert.Equal(new Vector3(1.4f, 0.75f, 0.8f), WorldSize(s.Player.Find(Furniture + Table + "_3D")));
            // Rays from outside at the table top's corners hit the table's collider
            foreach (var (x, z) in new[] { (1.31f, 0.61f), (2.69f, 1.39f) })
            {
                Assert.Equal(Table + "_3D", Hit(new Vector3(x, 5, z), new Vector3(0, -1, 0)));
                // A horizontal ray at y 0.74, just below the 0.75 m top, from z 0.3 toward +z
                // meets the table's side.
                Assert.Equal(Table + "_3D", Hit(new Vector3(x, 0.74f, 0.3f), new Vector3(0, 0, 1)));
            }
        }
    }

    /// <summary>The world bounds of each piece of the wall, in order.</summary>
    static string[] Pieces(Session s, string wall) => s.Player.Find(Walls + wall).transform.Cast<Transform>().Where(t => t.name.StartsWith(wall + "_Wall"))
        .Select(t => Engine.Describe(t.GetComponent<MeshFilter>())).Select(d => d.Substring(18, d.IndexOf(" uv") - 18)).ToArray();

    [Fact]
    public void TheSurfacesShowTheirProductsAndEachWallIsBuiltAroundItsOpenings()
    {
        using (var s = DesignTests.OpenSample())
        {
            s.Run("click " + DesignTests.Plan + DesignTests.LivingRoom);
            s.Run(Go3D);
            s.Run("wait 1");
            // Paths of the living room's floor and of its first border segment in 3D.
            const string Floor = "DesignScene/FloorParent/Floor_" + DesignTests.LivingRoom + "/";
            const string Segment = Floor + "BoDaXian_e1000000-0000-4000-8000-000000000001/e3000000-0000-4000-8000-000000000001";
            Assert.Equal(new[] { 400, 400 }, new[] { Floor + "Floor", Segment }.Select(path => s.Find<Renderer>(path).material.mainTexture.width));
            // Textures repeat by their size (800 and 600 mm) over the 4 x 3 m floor, the floor facing up, and along the 3.5 m segment
            Assert.StartsWith("MeshFilter(bounds (0, 0, 0)..(4, 0, 3) uv (0, 0)..(5, 3.75) 2 triangles facing (0, 1, 0) ", Engine.Describe(s.Find<MeshFilter>(Floor + "Floor")));
            // The segment's UVs are its world coordinates over the 0.6 m texture: 0.25 / 0.6 gives
            // 0.417, 3.75 / 0.6 gives 6.25 and 0.35 / 0.6 gives 0.583.
            Assert.StartsWith("MeshFilter(bounds (0.25, -0.001, 0.25)..(3.75, 0.001, 0.35) uv (0.417, 0.417)..(6.25, 0.583)", Engine.Describe(s.Find<MeshFilter>(Segment)));
            // The ceiling's two triangles face down, the opposite of the floor.
            Assert.Contains("2 triangles facing (0, -1, 0) ", Engine.Describe(s.Find<MeshFilter>("DesignScene/CeilingParent/Ceiling_" + DesignTests.LivingRoom + "/Ceiling")));
            const string Window = "c1000000-0000-4000-8000-000000000001", Hole = "c1000000-0000-4000-8000-000000000005";
            // The 4 m wall is cut around a window spanning x 0.5 to 2 and y 0.9 to 2.4. This gives
            // a full-height piece on each side, one below the sill and one above the head, all
            // 0.24 m thick.
            Assert.Equal(new[] { "(0, 0, -0.12)..(0.5, 2.8, 0.12)", "(0.5, 0, -0.12)..(2, 0.9, 0.12)", "(0.5, 2.4, -0.12)..(2, 2.8, 0.12)", "(2, 0, -0.12)..(4, 2.8, 0.12)" }, Pieces(s, Window));
            // Every wall piece of that wall carries material 102 with its 400-pixel texture.
            Assert.All(s.Player.Find(Walls + Window).GetComponentsInChildren<Renderer>().Where(r => r.name.Contains("_Wall")), r => Assert.Equal("102 400", r.material.name + " " + r.material.mainTexture.width));
            // The hole in wall c…05 reaches the floor at x 5.1 to 5.9 and up to 2 m. Only the two
            // sides and a lintel are built, with nothing below it.
            Assert.Equal(new[] { "(4, 0, -0.12)..(5.1, 2.8, 0.12)", "(5.1, 2, -0.12)..(5.9, 2.8, 0.12)", "(5.9, 0, -0.12)..(7, 2.8, 0.12)" }, Pieces(s, Hole));
            // Wall c…03 has no product on it, so its material has no texture.
            Assert.Null(s.Find<Renderer>(Walls + "c1000000-0000-4000-8000-000000000003/c1000000-0000-4000-8000-000000000003_Wall").material.mainTexture);
            // The wallpaper mesh is a slab 1 cm deep, from z 2.87 to 2.88, over the whole 4 by 2.8
            // m wall.
            Assert.StartsWith("MeshFilter(bounds (0, 0, 2.87)..(4, 2.8, 2.88)", Engine.Describe(s.Find<MeshFilter>(Furniture + "a2000000-0000-4000-8000-000000000002_3D/Model/浅灰墙纸")));
            // The skirting is 15 mm deep from x 0.12, half the 0.24 m wall thickness, 80 mm tall
            // and runs the full 3 m.
            Assert.StartsWith("MeshFilter(bounds (0.12, 0, 0)..(0.135, 0.08, 3)", Engine.Describe(s.Find<MeshFilter>(Furniture + "a2000000-0000-4000-8000-000000000003_3D/Model/实木踢脚线")));
        }
    }

    [Fact]
    public void AFailedImageLeavesTheDefaultAndDeletingAFailedDoorMakesItsWallWhole()
    {
        using (var s = DesignTests.OpenSample(before: server =>
        {
            // The door's model, product 101's texture and the tall.png image used in the house are
            // all made to fail.
            server.ModelFiles.Remove("models/design/10701.u3d");
            server.Table("products").First(p => (int)p["ID"] == 101)["Texture"] = "files/images/missing.jpg";
            server.HouseFiles["00000039-1111-4000-8000-000000000039"] = server.HouseFiles["00000039-1111-4000-8000-000000000039"].Replace("files/images/tall.png", "files/images/missing.png");
        }))
        {
            s.Run("click " + DesignTests.Plan + DesignTests.LivingRoom);
            s.Run(Go3D);
            s.Run("wait 5");
            // With its texture failed, the floor keeps a material with no main texture.
            Assert.Null(s.Find<Renderer>("DesignScene/FloorParent/Floor_" + DesignTests.LivingRoom + "/Floor").material.mainTexture);
            // The coating's pattern image failed, so the face has no pattern child.
            Assert.Empty(s.Player.Find(Furniture + "a2000000-0000-4000-8000-000000000005_3D/Model/FurnitureDefault").transform.Cast<Transform>());
            const string Door = "c1000000-0000-4000-8000-000000000002";
            // While the door's box stands in, the wall stays cut into three pieces around the
            // opening.
            Assert.Equal(3, Pieces(s, Door).Length);
            Assert.True(s.Find<LoadingBoxDto>(Walls + Door + "/d1000000-0000-4000-8000-000000000001_3D").isDownloadError);
            s.Run("click " + Walls + Door + "/d1000000-0000-4000-8000-000000000001_3D/deleteBtn");
            // Deleting the failed door rebuilds the wall as one 3 m piece, 0.24 m thick and
            // centred on x 4.
            Assert.Equal(new[] { "(3.88, 0, 0)..(4.12, 2.8, 3)" }, Pieces(s, Door));
            // The door's data is marked deleted rather than removed, so searchDoorFromData still
            // finds it.
            Assert.Equal(1, ShareMethods.searchDoorFromData("d1000000-0000-4000-8000-000000000001", true).DeleteStatus);
            // The failures of one moment each reported and ended their downloads: once the image is there, the floor fetches it again
            Assert.DoesNotContain("IOException", s.Output);
            // The missing image is now served with a real file, so a second Go3D can load the
            // floor's texture.
            s.Server.Uploads["images/missing.jpg"] = System.IO.File.ReadAllBytes(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data/files/images/room.jpg"));
            s.Run(Go3D);
            s.Run("wait 1");
            Assert.Equal(400, s.Find<Renderer>("DesignScene/FloorParent/Floor_" + DesignTests.LivingRoom + "/Floor").material.mainTexture.width);
        }
    }

    [Fact]
    public void AnLShapedRoomsFloorAndCeilingAreTrianglesCoveringItsOutline()
    {
        using (var s = DesignTests.OpenSample())
        {
            // 4 x 3 m less its 2 x 1.5 m corner: 9 m²
            var points = new[] { (0, 0), (4000, 0), (4000, 1500), (2000, 1500), (2000, 3000), (0, 3000) }.Select((p, i) => new RoomPointDto { gUID = "L" + i, x = p.Item1, y = p.Item2 }).ToDictionary(p => p.gUID);
            // The floor and ceiling are built directly from the DTOs, without entering 3D, under
            // the room GUID L.
            CHouse3D.cHouse3D.Create3DCeilAndFloor(new RoomDto { gUID = "L", PointGUIDList = points.Keys.ToList() }, false, points);
            foreach (var (path, up) in new[] { ("DesignScene/FloorParent/Floor_L/Floor", 1), ("DesignScene/CeilingParent/Ceiling_L/Ceiling", -1) })
            {
                Mesh mesh = s.Find<MeshFilter>(path).mesh;
                var triangles = Enumerable.Range(0, mesh.triangles.Length / 3).Select(t => mesh.triangles.Skip(t * 3).Take(3).Select(i => mesh.vertices[i]).ToArray()).ToArray();
                // Unity's facing: (b - a) x (c - a), up for the floor, down for the ceiling; its length is twice the area
                float[] facings = triangles.Select(t => ((t[1].z - t[0].z) * (t[2].x - t[0].x) - (t[1].x - t[0].x) * (t[2].z - t[0].z)) * up).ToArray();
                Assert.All(facings, f => Assert.True(f > 0));
                // Half the summed cross products is the covered area, which must equal the
                // outline's 9 m², to 3 decimals.
                Assert.Equal(9, facings.Sum() / 2, 3);
                // Every triangle's centroid must fall outside the cut corner, where x ≥ 2 and z ≥
                // 1.5, so no triangle spans the notch.
                Assert.All(triangles.Select(t => (t[0] + t[1] + t[2]) / 3), c => Assert.True(c.x < 2 || c.z < 1.5f));
            }
        }
    }

    [Fact]
    public void DraggingAFloorBorderSegmentMovesItAndItsPoints()
    {
        using (var s = DesignTests.OpenSample())
        {
            s.Run("click " + DesignTests.Plan + DesignTests.LivingRoom);
            s.Run(Go3D);
            // The first drag moves the segment on the plan; the second goes off the plan and must
            // leave it where the first put it.
            s.Run("drag " + Border + "e3000000-0000-4000-8000-000000000001 0 200");
            s.Run("drag " + Border + "e3000000-0000-4000-8000-000000000001 0 200000"); // off the plan: the ray meets nothing and the segment stays
            // Both points of the dragged segment now have y 500 in the room's data, in
            // millimetres.
            Assert.All(ShareMethods.GetRoomDtoDataByGUID(DesignTests.LivingRoom).BoDaXianList[0].BoDaXianPointList.Take(2), p => Assert.Equal(500, p.Y));
            Assert.Equal(new Vector3(2000, 500, 0), s.Player.Find(Border + "e3000000-0000-4000-8000-000000000001").transform.localPosition);
            // The next segment's position also changes with the moved shared point; its y reads
            // 1600.
            Assert.Equal(1600, s.Player.Find(Border + "e3000000-0000-4000-8000-000000000002").transform.localPosition.y);
        }
    }

    [Fact]
    public void CancellingTheLoadingPanelStopsTheBuild()
    {
        using (var s = DesignTests.OpenSample())
        {
            s.Run("click " + DesignTests.Plan + DesignTests.LivingRoom);
            s.Run(Go3D);
            // Cancel is clicked before any wait, while the build is still running.
            s.Run("click MobileCanvas/LoadingPanel/CancelBtn");
            // The build coroutine reference is cleared and the loading panel is removed.
            Assert.Null(DrawRoomScript.drawRoomScript.go3DCoroutine);
            Assert.Null(s.Player.Find("MobileCanvas/LoadingPanel"));
        }
    }
}
