using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The design scene: opening the sample design, its 2D plan, a new design, and back home.</summary>
public class DesignTests
{
    public const string Mine = "MobileCanvas/PersonHomePanel/personSolutionGameObject/";
    public const string Plan = "DesignScene/houseParent/";
    public const string LivingRoom = "a1000000-0000-4000-8000-000000000001", Bedroom = "a1000000-0000-4000-8000-000000000002";

    /// <summary>Signs in, finds the sample design in my solutions and enters it (or saves it as, with saveAsBtn); before changes the server first.</summary>
    public static Session OpenSample(string button = "enterBtn", System.Action<Server.BackEnd> before = null)
    {
        var s = new Session();
        before?.Invoke(s.Server);
        s.SignIn();
        s.Run("type " + Mine + "mInput 设计示例");
        s.Player.Do("click", s.Player.Find(Mine + "solutionParent").GetComponentsInChildren<SolutionButtonNode>().Single(n => n.nameText.text == "设计示例").gameObject);
        s.Run("click MobileCanvas/ViewSolutionsDetailsPanel/" + button);
        return s;
    }

    [Fact]
    public void OpeningASolutionDrawsItsRoomsAndKnowsItsProducts()
    {
        using (var s = OpenSample())
        {
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(new[] { LivingRoom, Bedroom }, s.Player.Find(Plan).transform.Cast<Transform>().Take(2).Select(t => t.name).ToArray());
            Assert.All(ShareMethods.currentProgramData.RoomProductDtoList, p => Assert.NotNull(CSencesController.Instance.fnGetProducts(p.productID)));
        }
    }

    [Fact]
    public void ClickingARoomSelectsIt()
    {
        using (var s = OpenSample())
        {
            s.Run("click " + Plan + Bedroom);
            Assert.Equal(Bedroom, ShareMethods.currentClickRoomGUID);
            // The node takes NGUI's click through a collider of the room's outline, in the plan's millimetres
            Assert.Equal("MeshCollider(bounds (4000, 0, 0)..(7000, 3000, 0) 2 triangles)", Engine.Describe(s.Find<MeshCollider>(Plan + Bedroom)));
            // in front of the plan's background: the plan's camera at a point of each room hits its node
            foreach (var (x, y, room) in new[] { (1000, 500, LivingRoom), (6000, 1000, Bedroom) })
            {
                Physics.Raycast(UICamera.mainCamera.ScreenPointToRay(new Vector3(x, y, 0)), out RaycastHit hit);
                Assert.Equal(room, hit.collider.name);
            }
        }
    }

    [Fact]
    public void NewDesignStartsAnEmptyHouseUnderTheDefaultName()
    {
        using (var s = new Session())
        {
            s.SignIn();
            s.Run("toggle MobileCanvas/PersonHomePanel/designBtn");
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Assert.StartsWith("未命名方案", ShareMethods.currentProgramData.name);
            Assert.Empty(ShareMethods.currentProgramData.RoomList);
            Assert.Empty(s.Player.Find(Plan).transform.Cast<Transform>());
        }
    }

    [Fact]
    public void HomeFromTheDesignShowsTheSignedInHub()
    {
        using (var s = OpenSample())
        {
            s.Run("click PCCanvas/TopOpratePanel/HomeBtn");
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
            Assert.Null(ShareMethods.currentProgramData);
            Assert.Equal("测试账号 13800000000", s.Text("MobileCanvas/PersonHomePanel/UserText"));
        }
    }
}
