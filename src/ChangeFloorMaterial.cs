/*
 * Applies a default floor material to a floor GameObject when a room or a bodaxian partition has
 * no chosen product, and records the matching tile size on that object's FloorTex as a
 * "width_height" string. The room and partition overloads of changeFloorMaterial only check their
 * inputs and find the RoomDto. They then hand off to setMaterialByRoomType, which picks a material
 * from DrawRoomScript.drawRoomScript.UserCompanyRange and the room's romeTypeCode.
 * getFloorWidthAndHeight parses the stored size back, falling back to 2048 by 2048.
 * getDefaultFloorTextureID repeats the same range and room-code branching to return a texture ID,
 * while the bool overload sets a material without touching any DTO.
 */
using UnityEngine;

public class ChangeFloorMaterial
{
    /// <summary>
    /// 更换户型整体的地板
    /// </summary>
    /// <param name="floorGObj">地板对象</param>
    /// <param name="gaiaRoom"></param>
    public static void changeFloorMaterial(GameObject floorGObj, GaiaDrawingEnginee.GaiaRoom gaiaRoom)
    {
        // A null floor object makes the call return without changing anything.
        if (floorGObj == null)
        {
            return;
        }
        if (gaiaRoom != null)
        {
            // The RoomDto is looked up from shared data by the room's GUID; if the lookup returns
            // null, nothing changes.
            RoomDto room = ShareMethods.GetRoomDtoDataByGUID(gaiaRoom.GUID);
            if (room != null)
            {
                // A default is applied only when no product has been chosen, meaning FloorTex is
                // missing or its ProductID is empty; a room with a product keeps its current
                // material.
                if (room.FloorTex == null || string.IsNullOrEmpty(room.FloorTex.ProductID))
                {
                    // Passing null as the partition sends setMaterialByRoomType down the room
                    // path, which writes the size to the room and also sets the shader.
                    setMaterialByRoomType(floorGObj, room, null);
                }
            }
        }
    }

    /// <summary>
    /// 更换户型整体的地板
    /// </summary>
    /// <param name="floorGObj">地板对象</param>
    /// <param name="roomDto"></param>
    public static void changeFloorMaterial(GameObject floorGObj, RoomDto roomDto)
    {
        if (floorGObj == null)
        {
            return;
        }
        if (roomDto != null)
        {
            if (roomDto.FloorTex == null || string.IsNullOrEmpty(roomDto.FloorTex.ProductID))
            {
                setMaterialByRoomType(floorGObj, roomDto, null);
            }
        }
    }

    /// <summary>
    /// 更换波打线分区的地板
    /// </summary>
    /// <param name="floorGObj">地板对象</param>
    /// <param name="bodaxianDto"></param>
    public static void changeFloorMaterial(GameObject floorGObj, BoDaXianDto bodaxianDto)
    {
        if (floorGObj == null)
        {
            return;
        }
        if (bodaxianDto != null)
        {
            // The owning room is resolved because the material choice depends on the room's type
            // code; if no room is found, nothing changes.
            RoomDto roomDto = ShareMethods.GetRoomDtoDataByGUID(bodaxianDto.RoomGUID);
            if (roomDto != null)
            {
                // Unlike the room overloads, this tests the partition's own FloorTex rather than
                // the room's.
                if (bodaxianDto.FloorTex == null || string.IsNullOrEmpty(bodaxianDto.FloorTex.ProductID))
                {
                    setMaterialByRoomType(floorGObj, roomDto, bodaxianDto);
                }
            }
        }
    }

    /// <summary>
    /// 根据分类，设置材质
    /// </summary>
    /// <param name="floorGObj"></param>
    /// <param name="_room"></param>
    /// <param name="_boDaXian"></param>
    private static void setMaterialByRoomType(GameObject floorGObj, RoomDto _room, BoDaXianDto _boDaXian)
    {
        // An empty FloorTex is created before any TexSize write so that those writes have a
        // target; it stays attached even when a partition's size write is later skipped.
        if (_room != null && _room.FloorTex == null)
        {
            _room.FloorTex = new MyTextureDto();
        }
        if (_boDaXian != null && _boDaXian.FloorTex == null)
        {
            _boDaXian.FloorTex = new MyTextureDto();
        }
        // A null or empty range goes to the else branch, which always uses floor124396 with
        // defFloorSize.
        if (!string.IsNullOrEmpty(DrawRoomScript.drawRoomScript.UserCompanyRange))
        {
            // If the range is neither "办公" nor "民用", no material is assigned and texSize stays
            // empty; for a room that empty string is still stored, so getFloorWidthAndHeight then
            // reports 2048 by 2048.
            string texSize = "";
            if (DrawRoomScript.drawRoomScript.UserCompanyRange == "办公")
            {
                floorGObj.GetComponent<Renderer>().material = GlobalObject.floor160153;
                // Width and height are the same value, so a tile size of 600 would be stored as
                // "600_600".
                texSize = ShareMethods.defFloorTileSIze.ToString() + "_" + ShareMethods.defFloorTileSIze.ToString();
            }
            else if (DrawRoomScript.drawRoomScript.UserCompanyRange == "民用")
            {
                int code = 0;
                // A missing or non-numeric code parses to 0 and takes the default case. For
                // example, "120" gives floor127113 with defFloorTileSIze, while "abc" gives
                // floor124396 with defFloorSize. Each caller passes a non-null room here.
                int.TryParse(_room.romeTypeCode, out code);
                switch (code)
                {
                    case 103:
                    case 120:
                    case 200:
                    case 210:
                    case 230:
                    case 240:
                        floorGObj.GetComponent<Renderer>().material = GlobalObject.floor127113;
                        texSize = ShareMethods.defFloorTileSIze.ToString() + "_" + ShareMethods.defFloorTileSIze.ToString();
                        break;
                    default:
                        floorGObj.GetComponent<Renderer>().material = GlobalObject.floor124396;
                        texSize = ShareMethods.defFloorSize.ToString() + "_" + ShareMethods.defFloorSize.ToString();
                        break;
                }
            }
            // The partition path only records the size; it leaves the shader unchanged.
            if (_boDaXian != null)
            {
                //--------------------->检测是否有自定义图层使用，没有则可以设置该数据
                bool canSetTexSize = true;
                // Any custom image that blocks the write stops the size from being written: its
                // State is not 1, its category is "bodaxianfenqu" in any letter case, its WallGUID
                // contains this partition's GUID, and its ShowType is not JuZhong.
                foreach (var customItem in ShareMethods.currentProgramData.HouseUsedCustomImage)
                {
                    if (customItem != null && customItem.State != 1 && customItem.BelongCategory.ToLower() == "bodaxianfenqu" && customItem.WallGUID.Contains(_boDaXian.GUID)
                        && customItem.ShowType != CustomImageType.JuZhong)
                    {
                        canSetTexSize = false;
                        break;
                    }
                }
                if (canSetTexSize)
                {
                    _boDaXian.FloorTex.TexSize = texSize;
                }
            }
            else
            {
                // Room floors get the alpha shader while facsimileState is on and facsimileTexture
                // is active. _Alpha is set only if the shader defines that property; otherwise the
                // plain RotateUVs shader is used.
                if (DrawRoomScript.drawRoomScript.facsimileState && GlobalObject.facsimileTexture.activeSelf)
                {
                    floorGObj.GetComponent<Renderer>().material.shader = Shader.Find("Custom/RotateUVs_Alpha");
                    if (floorGObj.GetComponent<Renderer>().material.HasProperty("_Alpha"))
                    {
                        floorGObj.GetComponent<Renderer>().material.SetFloat("_Alpha", 0.39215687f);
                    }
                }
                else
                {
                    floorGObj.GetComponent<Renderer>().material.shader = Shader.Find("Custom/RotateUVs");
                }
                // The room's size is written every time, even when it is empty.
                _room.FloorTex.TexSize = texSize;
            }
        }
        else
        {
            string texSize = "";
            // Without a range, every floor gets the same material and size regardless of room type
            // code.
            floorGObj.GetComponent<Renderer>().material = GlobalObject.floor124396;
            texSize = ShareMethods.defFloorSize.ToString() + "_" + ShareMethods.defFloorSize.ToString();
            if (_boDaXian != null)
            {
                //--------------------->检测是否有自定义图层使用，没有则可以设置该数据
                bool canSetTexSize = true;
                // This uses the same blocking rule as the range branch, so a matching custom image
                // keeps the partition's existing TexSize.
                foreach (var customItem in ShareMethods.currentProgramData.HouseUsedCustomImage)
                {
                    if (customItem != null && customItem.State != 1 && customItem.BelongCategory.ToLower() == "bodaxianfenqu" && customItem.WallGUID.Contains(_boDaXian.GUID)
                        && customItem.ShowType != CustomImageType.JuZhong)
                    {
                        canSetTexSize = false;
                        break;
                    }
                }
                if (canSetTexSize)
                {
                    _boDaXian.FloorTex.TexSize = texSize;
                }
            }
            else
            {
                // The size is written before the shader is chosen here, which has the same result
                // as the range branch.
                _room.FloorTex.TexSize = texSize;

                if (DrawRoomScript.drawRoomScript.facsimileState && GlobalObject.facsimileTexture.activeSelf)
                {
                    floorGObj.GetComponent<Renderer>().material.shader = Shader.Find("Custom/RotateUVs_Alpha");
                    if (floorGObj.GetComponent<Renderer>().material.HasProperty("_Alpha"))
                    {
                        floorGObj.GetComponent<Renderer>().material.SetFloat("_Alpha", 0.39215687f);
                    }
                }
                else
                {
                    floorGObj.GetComponent<Renderer>().material.shader = Shader.Find("Custom/RotateUVs");
                }
            }
        }
    }

    /// <summary>
    /// 设置地板材质
    /// </summary>
    /// <param name="floorGObj">地板对象</param>
    /// <param name="is2DFloor">是否是二维地板</param>
    public static void changeFloorMaterial(GameObject floorGObj, bool is2DFloor)
    {
        if (floorGObj == null)
        {
            return;
        }
        // "办公" gets floor160153, and every other range, including an empty one, gets defWallMat.
        // The shader is replaced only for 2D floors.
        if (DrawRoomScript.drawRoomScript.UserCompanyRange == "办公")
        {
            floorGObj.GetComponent<Renderer>().material = GlobalObject.floor160153;
        }
        else
        {
            floorGObj.GetComponent<Renderer>().material = GlobalObject.defWallMat;
        }
        if (is2DFloor)
        {
            floorGObj.GetComponent<Renderer>().material.shader = Shader.Find("Custom/RotateUVs");
        }
    }

    /// <summary>
    /// --------------->获取地板的大小
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public static void getFloorWidthAndHeight(RoomDto _room, out float width, out float height)
    {
        // These 2048 values are what the caller gets when there is no room, no FloorTex, or no
        // size.
        width = 2048f;
        height = 2048f;
        if (_room != null && _room.FloorTex != null && !string.IsNullOrEmpty(_room.FloorTex.TexSize))
        {
            char[] delimiterChars = { '_' };
            string[] widthAndHeight = _room.FloorTex.TexSize.Split(delimiterChars);
            // Only a string that splits into exactly two non-empty parts is parsed. "800_600"
            // gives 800 and 600, while "800" or "800_600_1" keep 2048. A part that fails
            // float.TryParse sets that value to 0.
            if (widthAndHeight.Length == 2 && !string.IsNullOrEmpty(widthAndHeight[0]) && !string.IsNullOrEmpty(widthAndHeight[1]))
            {
                float.TryParse(widthAndHeight[0], out width);
                float.TryParse(widthAndHeight[1], out height);
            }
        }
    }

    /// <summary>
    /// Parses the partition's TexSize with the same rules and 2048 fallback as the room version.
    /// </summary>
    public static void getFloorWidthAndHeight(BoDaXianDto _boDaXian, out float width, out float height)
    {
        width = 2048f;
        height = 2048f;
        if (_boDaXian != null && _boDaXian.FloorTex != null && !string.IsNullOrEmpty(_boDaXian.FloorTex.TexSize))
        {
            char[] delimiterChars = { '_' };
            string[] widthAndHeight = _boDaXian.FloorTex.TexSize.Split(delimiterChars);
            if (widthAndHeight.Length == 2 && !string.IsNullOrEmpty(widthAndHeight[0]) && !string.IsNullOrEmpty(widthAndHeight[1]))
            {
                float.TryParse(widthAndHeight[0], out width);
                float.TryParse(widthAndHeight[1], out height);
            }
        }
    }

    #region -------------默认地板贴图
    /// <summary>
    /// 默认地板贴图ID
    /// </summary>
    /// <returns></returns>
    public static long getDefaultFloorTextureID(RoomDto _room)
    {
        // This value is returned when the range is neither "办公" nor "民用", including when it is
        // empty.
        long textureID = 930848L;

        if (DrawRoomScript.drawRoomScript.UserCompanyRange == "办公")
        {
            textureID = 971818L;
        }
        else if (DrawRoomScript.drawRoomScript.UserCompanyRange == "民用")
        {
            textureID = 930848L;
            if (_room != null)
            {
                int code = 0;
                int.TryParse(_room.romeTypeCode, out code);
                // These codes match the ones in setMaterialByRoomType, so the ID chosen here
                // corresponds to the floor127113 material there and the default corresponds to
                // floor124396.
                switch (code)
                {
                    case 103:
                    case 120:
                    case 200:
                    case 210:
                    case 230:
                    case 240:
                        textureID = 938248L;
                        break;
                    default:
                        textureID = 930848L;
                        break;
                }
            }
        }
        return textureID;
    }

    //=================波打线分区默认材质
    public static long getDefaultFloorTextureID(BoDaXianDto bodaxianDto)
    {
        long textureID = 930848L;

        if (DrawRoomScript.drawRoomScript.UserCompanyRange == "办公")
        {
            textureID = 971818L;
        }
        else if (DrawRoomScript.drawRoomScript.UserCompanyRange == "民用")
        {
            textureID = 930848L;
            if (bodaxianDto != null)
            {
                // The partition's room type decides the ID; if the partition is null or its room
                // isn't found, the "民用" default is kept.
                RoomDto room = ShareMethods.GetRoomDtoDataByGUID(bodaxianDto.RoomGUID);
                if (room != null)
                {
                    int code = 0;
                    int.TryParse(room.romeTypeCode, out code);
                    switch (code)
                    {
                        case 103:
                        case 120:
                        case 200:
                        case 210:
                        case 230:
                        case 240:
                            textureID = 938248L;
                            break;
                        default:
                            textureID = 930848L;
                            break;
                    }
                }
            }
        }
        return textureID;
    }
    #endregion
}
