/*
 * Plain data classes for house layout solutions: the in-editor solution model with its rooms,
 * walls, points, products and images, the request sent when saving, and the response shapes for
 * listing, fetching and deleting solutions and for listing clients. Most classes hold only public
 * fields. The only logic is two helpers that index rooms and points by GUID. Response classes wrap
 * their payload in Result and inherit their other members from defaultData.
 */
using System.Collections.Generic;

/// <summary>
/// 方案数据（当前设计的户型方案）
/// </summary>
public class HouseLayoutSolutionDto
{
    public int id;
    public string gUID;
    public string name;
    public string decorationStyleCode;
    public string solutionLayoutTypeCode;
    public int ProviderType;
    public int ProviderVersion;
    /// <summary>
    /// Lists are created empty, so a newly constructed solution can be iterated and appended to
    /// without null checks.
    /// </summary>
    public List<RoomDto> RoomList = new List<RoomDto>();
    public List<SolutionTextureDto> solutionTextures = new List<SolutionTextureDto>();
    public List<RoomProSubTexDto> roomProSubTexs = new List<RoomProSubTexDto>();
    public List<SolutionProductDto> ProductsList = new List<SolutionProductDto>();
    public List<AiRoomDto> AiRooms = new List<AiRoomDto>();
    public List<RoomWallDto> WallList = new List<RoomWallDto>();
    public List<RoomPointDto> PointList = new List<RoomPointDto>();
    public List<RoomProductDto> RoomProductDtoList = new List<RoomProductDto>();
    public List<HouseUsedCustomImage> HouseUsedCustomImage = new List<HouseUsedCustomImage>();
    public int DisplayType;
    public float Scale = 1;
    public float houseHeight;
    public string originalGUID;

    /// <summary>
    /// 房间（按 GUID）
    /// </summary>
    public Dictionary<string, RoomDto> getRoomDic()
    {
        // A fresh map is built on each call, so later changes to RoomList are not reflected in it;
        // a duplicate gUID keeps the later room, and a null gUID makes the indexer throw
        // ArgumentNullException.
        Dictionary<string, RoomDto> dic = new Dictionary<string, RoomDto>();
        foreach (RoomDto room in RoomList)
            dic[room.gUID] = room;
        return dic;
    }

    /// <summary>
    /// 墙点（按 GUID）
    /// </summary>
    public Dictionary<string, RoomPointDto> getPointDic()
    {
        // Same scheme as getRoomDic: a new map on each call, the later entry wins for a duplicate
        // gUID, and a null gUID throws.
        Dictionary<string, RoomPointDto> dic = new Dictionary<string, RoomPointDto>();
        foreach (RoomPointDto point in PointList)
            dic[point.gUID] = point;
        return dic;
    }
}

/// <summary>
/// A room as stored in the solution; walls, points and room products are referenced by GUID strings
/// in the lists below rather than held as objects, while trims, ceiling partitions and added lights
/// are held directly.
/// </summary>
public class RoomDto
{
    public string gUID;
    public string name;
    public int DeleteStatus;
    public int roomStyleID;
    public List<int> Products = new List<int>();
    public string romeTypeCode;
    public string floorTextureID;
    public string ceilingTextureID;
    public MyTextureDto FloorTex;
    public float ExposureControlValue;
    public List<string> WallGUIDList = new List<string>();
    public List<string> PointGUIDList = new List<string>();
    public List<string> RoomProductDtoGUIDList = new List<string>();
    public List<BoDaXianDto> BoDaXianList = new List<BoDaXianDto>();
    public List<CeilingPartitionDto> CeilingPartitionList = new List<CeilingPartitionDto>();
    public List<LightDto> addLightList = new List<LightDto>();
}

/// <summary>
/// 方案图片（效果图、全景图等）
/// </summary>
public class SolutionTextureDto
{
    public string gUID;
    public string RoomGUID;
    public bool isMainPhoto;
    public int Type;
    public int CloudRenderID;
    public int CloudRenderProgress;
    public string downLoadUrl;
    public string downLoadAllUrl;
    public string SmallImageUrl;
}

/// <summary>
/// Points to its room product only through roomProductGUID.
/// </summary>
public class RoomProSubTexDto
{
    public string gUID;
    public string roomProductGUID;
    public string MakeupID;
    public int DeleteStatus;
    public string GuiZaoNiTuAnImageURL;
}

/// <summary>
/// productPriceID is a string here, while the save request's PriceID is a nullable int, so the two
/// forms differ.
/// </summary>
public class SolutionProductDto
{
    public string RoomGUID;
    public int productID;
    public string productPriceID;
    public int count;
}

public class AiRoomDto
{
    public string GUID;
    public string SolutionGUID;
    public int StyleID;
    public int RoomType;
    /// <summary>
    /// Kept as a raw JSON string; nothing here parses it.
    /// </summary>
    public string ProRelationJson;
    public List<int> ProductIDs = new List<int>();
    public List<AiRoomImageDto> Images = new List<AiRoomImageDto>();
}

public class AiRoomImageDto
{
    /// <summary>
    /// A string here, not a bool as in SolutionTextureDto.
    /// </summary>
    public string isMainPhoto;
    public string downLoadUrl;
    public string SmallImageUrl;
}

/// <summary>
/// 客户（方案所属的业主）
/// </summary>
public class ClientsResponseData
{
    public int ID;
    public int CustomerID;
    public string GUID;
    public string Name;
}

/// <summary>
/// Unlike the solution model, none of the list fields here is initialized, so each stays null until
/// assigned.
/// </summary>
public class SaveHouseSolutionRequestData
{
    /// <summary>
    /// The client is carried both by SolutionUserGUID and as the full SolutionUser object.
    /// </summary>
    public string SolutionUserGUID;
    public ClientsResponseData SolutionUser;
    public int CutomerID;
    public int Authority;
    public string DecorationStyle;
    public string GUID;
    public string JsonFileKey;
    public List<SaveRoomRequesImagesData> Images;
    public string Introduction;
    public string CADJsonFileKey;
    public string Name;
    public int ProviderType;
    public int ProviderVersion;
    public int IntentStatus;
    public int SolutionRangeType;
    public List<SaveRoomRequestRoomsData> Rooms;
    public List<SaveRoomRequestAIRoomsData> AIRooms;
    public string SolutionLayoutType;
    public int SolutionUploadType;
}

public class SaveRoomRequesImagesData
{
    public string GUID;
    public bool IsMainImage;
    public int Type;
    public int CloudRenderID;
    public int CloudRenderProgress;
    public string ImageFileKey;
    public string ImageUrl;
    public string SmallImageFileKey;
    public string SmallImageUrl;
}

public class SaveRoomRequestRoomsData
{
    public string GUID;
    public string Name;
    public int StyleID;
    public List<int> ProductIDs;
    public string JsonFileKey;
    public List<SaveRoomRequestProductGroupsData> ProductGroups;
    public List<SaveRoomRequesImagesData> Images;
    public List<SaveRoomRequesTextrueResultData> UploadTextureColorsReplacementResults;
    public List<SaveRoomRequestProductsData> Products;
}

public class SaveRoomRequestProductGroupsData
{
}

public class SaveRoomRequesTextrueResultData
{
    public string GUID;
    public string TargetGUIDs;
    public int TextureID;
}

public class SaveRoomRequestProductsData
{
    public string GUID;
    public int ProductID;
    public int Count;
    /// <summary>
    /// Nullable, so a product can be saved without a price ID.
    /// </summary>
    public int? PriceID;
}

public class SaveRoomRequestAIRoomsData
{
    public string GUID;
    public string SolutionGUID;
    public int StyleID;
    public int RoomType;
    public string ProRelationJson;
    public List<int> Products;
    public string ImageUrl;
    public string SmallImageUrl;
}

public class SolutionUserData
{
    public int SolutionUserID;
    public string GUID;
}

public class UploadedFileUrlData
{
    public string Key;
    public string Url;
}

public class SaveRoomSolutionResultData
{
    public bool IsYZAppMemberShipExpired;
    public bool isBindCurDevice;
    public SolutionUserData SolutionUser;
    /// <summary>
    /// Starts as an empty list rather than null.
    /// </summary>
    public List<UploadedFileUrlData> UploadedFileUrls = new List<UploadedFileUrlData>();
}

/// <summary>
/// Response envelope for a save: Result holds the payload, and the other members come from
/// defaultData.
/// </summary>
public class SaveRoomSolutionResponseData : defaultData
{
    public SaveRoomSolutionResultData Result;
}

/// <summary>
/// 方案详情
/// </summary>
public class GetHouseLayoutSolutionDetailReponseData
{
    public int ID;
    public string GUID;
    public string Name;
    public string FactorySolutionName;
    public string JsonUrl;
    public string SolutionUserGUID;
    public bool IsCustomerFavourite;
    public int TimeRemaining;
    public int Authority;
    public List<SolutionDetailProductData> Products = new List<SolutionDetailProductData>();
    public List<BuildingImages> Images = new List<BuildingImages>();
    /// <summary>
    /// SolutionArea and SummaryItem stay null unless set, unlike the two lists above, which start
    /// empty.
    /// </summary>
    public SolutionAreaData SolutionArea;
    public SolutionSummaryItemData SummaryItem;
}

public class SolutionDetailProductData
{
    public int ProductID;
    public Products Product;
}

/// <summary>
/// 方案图片：类型 0 普通效果图，3 全景，5 漫游，7/8/9 视频
/// </summary>
public class BuildingImages
{
    public string GUID;
    public string ImageURL;
    public string SmallImageURL;
    public int Type;
    public bool IsMainImage;
    public int RenderLightPackage;
    public int CloudRenderID;
}

public class SolutionAreaData
{
    public string ProvinceName;
    public string CityName;
    public string Address;
    public double Area;
}

public class SolutionSummaryItemData
{
    /// <summary>
    /// Nullable, so a solution can carry no linked client.
    /// </summary>
    public int? ClientID;
    public string ClientGUID;
}

/// <summary>
/// Adds no fields to defaultData, so a delete reply is read only through what defaultData holds.
/// </summary>
public class DeleteHouseLayoutSolutionReponseResultData : defaultData
{
}

/// <summary>
/// Query for a page of solutions: the booleans and the two int arrays narrow the set, OrderBy with
/// IsOrderByDescending sets the order, and PageIndex with PageSize pick the page.
/// </summary>
public class GetHouseLayoutSolutionsRequestData
{
    public int LoginCustomerID;
    public string SolutionName;
    public bool GetDisplayToFactory;
    public bool IsListCustomerAllSolutions;
    public bool IsOlnyCustomerFavorite;
    public bool IsOrderByDescending;
    public int[] SolutionAuthorityTypes;
    public int[] Status;
    public int OrderBy;
    public int PageSize;
    public int PageIndex;
}

/// <summary>
/// 方案列表中的一项
/// </summary>
public class GetHouseLayoutMutiData
{
    public int SolutionID;
    public string SolutionGUID;
    public string SolutionName;
    public string FactorySolutionName;
    public string SmallImageFullName;
    /// <summary>
    /// Creation and update times stay as strings; nothing here parses them.
    /// </summary>
    public string CreatedOn;
    public string UpdatedOn;
    public int TimeRemaining;
    public int SolutionRangeType;
    public int ProviderVersion;
    /// <summary>
    /// Both amounts are nullable, so either may be absent for a solution.
    /// </summary>
    public double? FurnitureAmount;
    public double? CorssedFurnitureAmount;
}

public class GetHouseLayoutSolutionResponseData
{
    public int RecordCount;
    /// <summary>
    /// Starts null, unlike the lists in the detail and client data.
    /// </summary>
    public List<GetHouseLayoutMutiData> Solutions;
}

public class GetHouseLayoutSolutionResponseResultData : defaultData
{
    public GetHouseLayoutSolutionResponseData Result;
}

public class GetCustomerClientsResultData
{
    public int RecordCount;
    /// <summary>
    /// Starts empty; RecordCount is carried separately from Items.Count.
    /// </summary>
    public List<ClientsResponseData> Items = new List<ClientsResponseData>();
}

public class GetCustomerClientsData : defaultData
{
    public GetCustomerClientsResultData Result;
}

/// <summary>
/// Response envelope for a solution's details: Result holds the payload, and the other members come
/// from defaultData.
/// </summary>
public class GetHouseLayoutSolutionDetailReponseResultData : defaultData
{
    public GetHouseLayoutSolutionDetailReponseData Result;
}
