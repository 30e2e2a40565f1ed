/*
 * These methods switch the editor into a 3D view of one selected room, and they clear the 3D
 * objects that belong to other rooms. Go3D checks the editor state and settles which room is
 * selected. It clears unused products and calls ClearOtherRoomObj for each room in dontRenderRoom,
 * then starts the Go3DByAsynchronous coroutine and keeps it in go3DCoroutine. ClearOtherRoomObj
 * destroys a room's ceiling, floor, wall, furniture, partition and BoDaXian objects, and it hands
 * walls to deleteYaoXianTiJiaoXianDingXianByWall to remove the decorations on their a and b faces.
 * All of them work on shared state: the CHouse3D parent lists, ShareMethods.currentProgramData,
 * ShareMethods.currentClickRoomGUID and dontRenderRoom. The two create methods at the end rebuild
 * BoDaXian and YaoXian objects for a room.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class DrawRoomScript : MonoBehaviour
{
    /// <summary>
    /// Removes the 3D objects of _room while keeping what belongs to selRoom, the room being shown.
    /// With a non-null selRoom, any wall group whose name is not one of selRoom's wall GUIDs is
    /// also destroyed, whether or not it belongs to _room. isCreateAloneWall only controls the
    /// extra decoration cleanup at the end. Go3D always passes false for it.
    /// </summary>
    public void ClearOtherRoomObj(RoomDto _room, RoomDto selRoom, bool isCreateAloneWall)
    {
        ShareMethods.shareMethods.AddLogStrMessage("ClearOtherRoomObj start ", false);
        // The loop runs from the back because RemoveAt shifts later entries down. A forward loop
        // would skip the entry after each removal.
        if (CHouse3D.all3DCeilingParent.Count > 0)
        {
            for (int i = CHouse3D.all3DCeilingParent.Count - 1; i >= 0; i--)
            {
                GameObject _tempCeilParent = CHouse3D.all3DCeilingParent[i];
                // Matching is by substring, so any ceiling parent whose name contains _room's GUID
                // is destroyed and dropped from the shared list.
                if (_tempCeilParent != null && _tempCeilParent.name.Contains(_room.gUID))
                {
                    if (_tempCeilParent != null)
                    {
                        DestroyImmediate(_tempCeilParent);
                        _tempCeilParent = null;
                    }
                    CHouse3D.all3DCeilingParent.RemoveAt(i);
                }
            }
        }
        ShareMethods.shareMethods.AddLogStrMessage("ClearOtherRoomObj 1 ", false);
        // Floor parents are cleared the same way as ceilings, by name containing the room GUID and
        // in reverse order.
        if (CHouse3D.all3DFloorParent.Count > 0)
        {
            for (int i = CHouse3D.all3DFloorParent.Count - 1; i >= 0; i--)
            {
                GameObject _tempParent = CHouse3D.all3DFloorParent[i];
                if (_tempParent != null && _tempParent.name.Contains(_room.gUID))
                {
                    if (_tempParent != null)
                    {
                        DestroyImmediate(_tempParent);
                        _tempParent = null;
                    }
                    CHouse3D.all3DFloorParent.RemoveAt(i);
                }
            }
        }
        // Collects _room's walls, and with isCreateAloneWall also the walls hanging off selRoom,
        // so that their decorations are deleted together in the last step.
        List<RoomWallDto> tempAllUserWalls = new List<RoomWallDto>();
        ShareMethods.shareMethods.AddLogStrMessage("ClearOtherRoomObj 2 ", false);
        if (CHouse3D.all3DWallParent.Count > 0)
        {
            for (int i = CHouse3D.all3DWallParent.Count - 1; i >= 0; i--)
            {
                // Skips an index that is no longer inside the list, in case the list has become
                // shorter than i during earlier removals.
                if (i <= CHouse3D.all3DWallParent.Count - 1)
                {
                    GameObject _tempWallGroup = CHouse3D.all3DWallParent[i];
                    bool removeWallGroup = false;

                    // This test uses list Contains, so the group name must equal a GUID in
                    // selRoom.WallGUIDList exactly. The next test only needs the name to contain
                    // one of _room's wall GUIDs.
                    if (selRoom != null && _tempWallGroup!=null && !selRoom.WallGUIDList.Contains(_tempWallGroup.name))
                    {
                        removeWallGroup = true;
                    }

                    if (!removeWallGroup)
                    {
                        // A group named after one of _room's walls is kept when selRoom also owns
                        // that wall, and the loop then checks the next GUID. It is removed when
                        // selRoom does not own the wall or when selRoom is null. For example, a
                        // wall shared by _room and selRoom survives, while a wall only _room owns
                        // is removed.
                        foreach (string tempString in _room.WallGUIDList)
                        {
                            if (_tempWallGroup!= null && _tempWallGroup.name.Contains(tempString))
                            {
                                if (selRoom != null)
                                {
                                    if (selRoom.WallGUIDList.Contains(tempString))
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        removeWallGroup = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    removeWallGroup = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (!removeWallGroup)
                    {
                        // This pass looks at every live wall outside _room. If one endpoint is a
                        // point of _room and the other endpoint falls outside _room according to
                        // TriangleInPolygonOuterOther_lantavia, the current group is marked for
                        // removal. The first endpoint that matches decides it.
                        foreach (RoomWallDto tempWall in ShareMethods.currentProgramData.WallList)
                        {
                            if (tempWall != null && tempWall.DeleteStatus != 1 && !_room.WallGUIDList.Contains(tempWall.gUID))
                            {
                                RoomPointDto fromP1 = null;
                                RoomPointDto fromP2 = null;
                                ShareMethods.GetWallBeginAndEndPoint(tempWall, out fromP1, out fromP2);
                                if (fromP1 != null && fromP2 != null)
                                {
                                    //继续判断其他墙体端点和需要判断墙体端点是否为同1点,如果为同1点则为删除,否则暂不删除
                                    //如果另1面墙体的点为源墙体的点，那么如果另外1面墙体的点不在该房间内，则需要删除该墙体
                                    if (_room.PointGUIDList.Contains(fromP1.gUID) && !ShareMethods.TriangleInPolygonOuterOther_lantavia(_room.WallGUIDList, new Vector2((float)fromP2.x, (float)fromP2.y)))
                                    {
                                        removeWallGroup = true;
                                    }
                                    else if (_room.PointGUIDList.Contains(fromP2.gUID) && !ShareMethods.TriangleInPolygonOuterOther_lantavia(_room.WallGUIDList, new Vector2((float)fromP1.x, (float)fromP1.y)))
                                    {
                                        removeWallGroup = true;
                                    }
                                }
                            }
                        }
                    }

                    if (removeWallGroup && _tempWallGroup!=null)
                    {
                        // Each child is unregistered through RemoveHasRender3D before the group is
                        // destroyed. The key is the part of the child name before the first '_',
                        // so a child named "WallMesh_A" gives "WallMesh".
                        for (int j = 0; j < _tempWallGroup.transform.childCount; j++)
                        {
                            if (j <= _tempWallGroup.transform.childCount - 1 && _tempWallGroup.transform.GetChild(j) != null)
                            {
                                GameObject _tempGObj = _tempWallGroup.transform.GetChild(j).gameObject;
                                AccurateDrawCreateGObj.current.RemoveHasRender3D(_tempGObj.name.Split('_')[0]);

                            }
                        }
                        // The decorations are deleted with selRoom as the room whose faces are
                        // kept. The group is then taken out of CHouse3D.all3DWallParent before it
                        // is destroyed, so the shared list holds no destroyed references.
                        RoomWallDto _tempWall =  ShareMethods.GetWallDataByGUID(_tempWallGroup.name);
                        deleteYaoXianTiJiaoXianDingXianByWall(_tempWall, selRoom);
                        CHouse3D.all3DWallParent.Remove(_tempWallGroup);
                        DestroyImmediate(_tempWallGroup);
                        _tempWallGroup = null;
                    }
                }
            }
        }
        ShareMethods.shareMethods.AddLogStrMessage("ClearOtherRoomObj 3", false);
        // Reverse order matters here because DestroyImmediate takes the child out of the panel at
        // once, which changes the indices of the children after it.
        for (int i = GlobalObject.furniturePanel.transform.childCount - 1; i >= 0; i--)
        {
            GameObject furnitureObj = GlobalObject.furniturePanel.transform.GetChild(i).gameObject;
            if (furnitureObj != null)
            {
                // The furniture's local x and z are scaled by ShareMethods.exceptNum into the 2D
                // plan's x and y, the same space that the wall polygon test uses.
                Vector2 tempV = new Vector2(furnitureObj.transform.localPosition.x * ShareMethods.exceptNum, furnitureObj.transform.localPosition.z * ShareMethods.exceptNum);
                // Only furniture outside _room whose name is longer than 20 characters is
                // destroyed. Children with shorter names stay whatever their position.
                if (!ShareMethods.TriangleInPolygonOuterOther(_room.WallGUIDList, tempV) && furnitureObj.name.Length > 20)
                {
                    FurnitureInfo3D productinfo = furnitureObj.GetComponentInChildren <FurnitureInfo3D>();
                    if (productinfo != null)
                    {
                        RoomProductDto tempProD = productinfo.GetMyProductDto();
                        if (tempProD != null)
                        {
                            // The TiJiaoXian and DingXian tied to the product are always deleted
                            // first. Its Yaoxian are deleted only when zhuZiYaoXianList is not
                            // null. The object itself is destroyed even when it has no
                            // FurnitureInfo3D or product data.
                            DownloadAndCreateAssect.downloadAndCreateAssect.DeleteTiJiaoXianAndDingXianByRoomProDto(tempProD);
                            if (tempProD.zhuZiYaoXianList != null)
                            {
                                DownloadAndCreateAssect.downloadAndCreateAssect.DeleteYaoxianByRoomProDto(tempProD);
                            }
                        }
                    }
                    DestroyImmediate(furnitureObj);
                    furnitureObj = null;
                }
            }
        }
        ShareMethods.shareMethods.AddLogStrMessage("ClearOtherRoomObj 4 ", false);
        // Each ceiling partition of _room is found by its GUID under
        // GlobalObject.CeilingPartitionParent. Entries that have no object are skipped.
        foreach (CeilingPartitionDto tempCIe in _room.CeilingPartitionList)
        {
            if (tempCIe != null)
            {
                GameObject partitionObj = ShareMethods.GetSubGameObjectBySubName(GlobalObject.CeilingPartitionParent, tempCIe.GUID);

                if (partitionObj!= null)
                {
                    DestroyImmediate(partitionObj);
                    partitionObj = null;

                }
            }
        }
        ShareMethods.shareMethods.AddLogStrMessage("ClearOtherRoomObj 5 ", false);
        GameObject _room3DCeil = null;
        GameObject _room3DFloor = null;

        // The floor is not destroyed but reset. Its texture is cleared and its material is applied
        // again from the room data. The mesh is then rebuilt from the width and height that
        // getFloorWidthAndHeight returns.
        ShareMethods.GetRoom3DCeilAnd3DFloorByRoomGUID(_room.gUID,out _room3DCeil, out _room3DFloor);
        ShareMethods.shareMethods.AddLogStrMessage("ClearOtherRoomObj 6 ", false);
        if (_room3DFloor != null)
        {
            _room3DFloor.GetComponent<Renderer>().material.mainTexture = null;
            ChangeFloorMaterial.changeFloorMaterial(_room3DFloor, _room);
            float _tempMatX;
            float _tempMatY;
            ChangeFloorMaterial.getFloorWidthAndHeight(_room, out _tempMatX, out _tempMatY);

            ShareMethods.Refresh3DFloorMesh(_room3DFloor, _tempMatX, _tempMatY, true);
        }
        ShareMethods.shareMethods.AddLogStrMessage("ClearOtherRoomObj 7 ", false);
        //删除铺贴线_创建其他房间的
        foreach (BoDaXianDto tempBoDaXianDto in _room.BoDaXianList)
        {
            // Every object in each BoDaXian group is destroyed. Its mainTexture is cleared first
            // when it has a Renderer, and null entries are skipped.
            List<GameObject> tempBoDaXianGObjs = DownloadAndCreateAssect.downloadAndCreateAssect.getBoDaXianGroupObjs(tempBoDaXianDto);
            for (int i = 0; i < tempBoDaXianGObjs.Count; i++)
            {
                if (tempBoDaXianGObjs[i] != null)
                {
                    if (tempBoDaXianGObjs[i].GetComponent<Renderer>() != null)
                    {
                        tempBoDaXianGObjs[i].GetComponent<Renderer>().material.mainTexture = null;
                    }
                    DestroyImmediate(tempBoDaXianGObjs[i]);
                }

            }
        }

        ShareMethods.shareMethods.AddLogStrMessage("ClearOtherRoomObj 8 ", false);
        // Adds _room's live walls to the list once each. Walls whose DeleteStatus is 1, or whose
        // GUID does not resolve, are left out.
        foreach (string tempWallGUID in _room.WallGUIDList)
        {
            RoomWallDto _tempWall = ShareMethods.GetWallDataByGUID(tempWallGUID);
            if (_tempWall != null && _tempWall.DeleteStatus != 1)
            {
                if (!tempAllUserWalls.Contains(_tempWall))
                {
                    tempAllUserWalls.Add(_tempWall);
                }

            }
        }

        // This block runs only when both selRoom and isCreateAloneWall are set. It adds walls that
        // lie outside selRoom, touch one of selRoom's points, and have their other endpoint
        // outside selRoom. It then deletes decorations for every collected wall.
        if (selRoom != null && isCreateAloneWall)
        {
            foreach (RoomWallDto tempWall in ShareMethods.currentProgramData.WallList)
            {
                if (tempWall != null && tempWall.DeleteStatus != 1 && !selRoom.WallGUIDList.Contains(tempWall.gUID))
                {
                    RoomPointDto fromP1 = null;
                    RoomPointDto fromP2 = null;
                    ShareMethods.GetWallBeginAndEndPoint(tempWall, out fromP1, out fromP2);
                    if (fromP1 != null && fromP2 != null)
                    {
                        bool isDel = false;
                        //继续判断其他墙体端点和需要判断墙体端点是否为同1点,如果为同1点则为删除,否则暂不删除
                        //如果另1面墙体的点为源墙体的点，那么如果另外1面墙体的点不在该房间内，则需要删除该墙体
                        if (selRoom.PointGUIDList.Contains(fromP1.gUID) && !ShareMethods.TriangleInPolygonOuterOther_lantavia(selRoom.WallGUIDList, new Vector2((float)fromP2.x, (float)fromP2.y)))
                        {
                            isDel = true;
                        }
                        else if(selRoom.PointGUIDList.Contains(fromP2.gUID) && !ShareMethods.TriangleInPolygonOuterOther_lantavia(selRoom.WallGUIDList, new Vector2((float)fromP1.x, (float)fromP1.y)))
                        {
                            isDel = true;
                        }

                        if (isDel)
                        {
                            if (!tempAllUserWalls.Contains(tempWall))
                            {
                                tempAllUserWalls.Add(tempWall);
                            }
                        }
                    }
                }
            }

            foreach (RoomWallDto tempWall in tempAllUserWalls)
            {
                // _room is passed as curRoom here. For _room's own walls, the faces that the
                // wall's left or right room maps to _room keep their decorations. Walls that are
                // not in _room lose both faces.
                deleteYaoXianTiJiaoXianDingXianByWall(tempWall, _room);
            }
        }
        ShareMethods.shareMethods.AddLogStrMessage("ClearOtherRoomObj end ", false);
    }
    
    /// <summary>
    /// Deletes the YaoXian, their WallTex objects and "Panding" children, and the TiJiaoXian and
    /// DingXian objects on one or both faces of a wall. Face a pairs with the room on the wall's
    /// left, and face b with the room on its right. A face is kept only when that side's room is
    /// curRoom.
    /// </summary>
    public void deleteYaoXianTiJiaoXianDingXianByWall(RoomWallDto wall, RoomDto curRoom)
    {
        if (wall == null)
        {
            return;
        }
        ShareMethods.shareMethods.AddLogStrMessage("deleteYaoXianTiJiaoXianDingXianByWall 1 ", false);
        bool clearFaceA = true;
        bool clearFaceB = true;

        // When curRoom does not own the wall, both faces are cleared. When curRoom is null the
        // code goes to the else branch, but both flags stay true because every comparison there
        // needs curRoom.
        if (curRoom != null && !curRoom.WallGUIDList.Contains(wall.gUID))
        {
            clearFaceA = true;
            clearFaceB = true;
        }
        else
        {
            RoomDto _leftRoom = null;
            RoomDto _rightRoom = null;
            ShareMethods.Get2DWallMeshInRoom(wall, out _leftRoom, out _rightRoom);
            GameObject wall3DParent = ShareMethods.getWallObjectByGUID(wall.gUID);

            GameObject wallMeshA = ShareMethods.GetSubGameObjectBySubName(wall3DParent, "WallMesh_A");
            GameObject wallMeshB = ShareMethods.GetSubGameObjectBySubName(wall3DParent, "WallMesh_B");

            // Example: if the wall lies between curRoom on its left and another room on its right,
            // face a is kept and face b is cleared.
            if (_leftRoom != null && curRoom != null && _leftRoom.gUID == curRoom.gUID)
            {
                clearFaceA = false;
            }

            if (_rightRoom != null && curRoom != null && _rightRoom.gUID == curRoom.gUID)
            {
                clearFaceB = false;
            }
        }
        ShareMethods.shareMethods.AddLogStrMessage("deleteYaoXianTiJiaoXianDingXianByWall 2 ", false);
        if (clearFaceA)
        {
            foreach (YaoXianDto tempYaoXian in wall.YaoXianList)
            {
                // The face is chosen by a substring test on WallMeshName. Any name that contains a
                // lowercase "a" counts as face a, and YaoXian already marked deleted are skipped.
                if (tempYaoXian != null && tempYaoXian.DeleteStatus != 1 && tempYaoXian.WallMeshName.Contains("a"))
                {
                    // Both the YaoXian and its WallTex object are found by GUID through
                    // GetProduct3DGObj. Each is destroyed if found, after its texture is cleared.
                    GameObject tempyaoXian = ShareMethods.GetProduct3DGObj(tempYaoXian.GUID);
                    GameObject wallTexyaoXian = ShareMethods.GetProduct3DGObj(tempYaoXian.WallTex.GUID);

                    if (tempyaoXian != null)
                    {
                        if (tempyaoXian.GetComponent<Renderer>() != null)
                        {
                            tempyaoXian.GetComponent<Renderer>().material.mainTexture = null;
                        }
                        DestroyImmediate(tempyaoXian);
                    }

                    if (wallTexyaoXian != null)
                    {
                        if (wallTexyaoXian.GetComponent<Renderer>() != null)
                        {
                            wallTexyaoXian.GetComponent<Renderer>().material.mainTexture = null;
                        }
                        DestroyImmediate(wallTexyaoXian);
                    }

                    // The "Panding" objects are every child of GlobalObject.yaoXianParent whose
                    // name contains the GUID followed by "Panding". They are collected for both
                    // the YaoXian and its WallTex.
                    List<GameObject> tempPandingObjs = ShareMethods.GetSubGameObjectsBySubName(GlobalObject.yaoXianParent,tempYaoXian.GUID + "Panding");
                    List<GameObject> wallTexPandingObjs = ShareMethods.GetSubGameObjectsBySubName(GlobalObject.yaoXianParent, tempYaoXian.WallTex.GUID + "Panding");

                    for (int j = wallTexPandingObjs.Count - 1; j >= 0; j--)
                    {
                        GameObject tempData = wallTexPandingObjs[j];
                        if (tempData != null)
                        {
                            DestroyImmediate(tempData);
                        }
                    }

                    for (int j = tempPandingObjs.Count - 1; j >= 0; j--)
                    {
                        GameObject tempData = tempPandingObjs[j];
                        if (tempData != null)
                        {
                            DestroyImmediate(tempData);
                        }
                    }
                }
            }
            ShareMethods.shareMethods.AddLogStrMessage("deleteYaoXianTiJiaoXianDingXianByWall 2 aaa ", false);
            GameObject tijiao1 = null;
            GameObject tijiao2 = null;
            GameObject dingx1 = null;
            GameObject dingx2 = null;

            GameObject cTijiao1 = null;
            GameObject cTijiao2 = null;

            // GetWallTiJiaoXianAndDingXian returns up to six objects for face "a". Each one that
            // exists is destroyed after its mainTexture is cleared when it has a Renderer.
            ShareMethods.GetWallTiJiaoXianAndDingXian(wall.gUID, "a", out tijiao1, out tijiao2, out dingx1, out dingx2, out cTijiao1, out cTijiao2);

            if (tijiao1 != null)
            {
                if (tijiao1.GetComponent<Renderer>() != null)
                {
                    tijiao1.GetComponent<Renderer>().material.mainTexture = null;
                }
                DestroyImmediate(tijiao1);
            }

            if (dingx1 != null)
            {
                if (dingx1.GetComponent<Renderer>() != null)
                {
                    dingx1.GetComponent<Renderer>().material.mainTexture = null;
                }
                DestroyImmediate(dingx1);
            }

            if (cTijiao1 != null)
            {
                if (cTijiao1.GetComponent<Renderer>() != null)
                {
                    cTijiao1.GetComponent<Renderer>().material.mainTexture = null;
                }
                DestroyImmediate(cTijiao1);
            }

            if (tijiao2 != null)
            {
                if (tijiao2.GetComponent<Renderer>() != null)
                {
                    tijiao2.GetComponent<Renderer>().material.mainTexture = null;
                }
                DestroyImmediate(tijiao2);
            }

            if (cTijiao2 != null)
            {
                if (cTijiao2.GetComponent<Renderer>() != null)
                {
                    cTijiao2.GetComponent<Renderer>().material.mainTexture = null;
                }
                DestroyImmediate(cTijiao2);
            }

            if (dingx2 != null)
            {
                if (dingx2.GetComponent<Renderer>() != null)
                {
                    dingx2.GetComponent<Renderer>().material.mainTexture = null;
                }
                DestroyImmediate(dingx2);
            }
            ShareMethods.shareMethods.AddLogStrMessage("deleteYaoXianTiJiaoXianDingXianByWall 2 bbb ", false);
        }

        ShareMethods.shareMethods.AddLogStrMessage("deleteYaoXianTiJiaoXianDingXianByWall 3 ", false);
        if (clearFaceB)
        {
            foreach (YaoXianDto tempYaoXian in wall.YaoXianList)
            {
                // Same as face a, but the test is for a lowercase "b" in WallMeshName.
                if (tempYaoXian != null && tempYaoXian.DeleteStatus != 1 && tempYaoXian.WallMeshName.Contains("b"))
                {
                    GameObject _tempYaoXian = ShareMethods.GetProduct3DGObj(tempYaoXian.GUID);
                    GameObject wallTexyaoXian = ShareMethods.GetProduct3DGObj(tempYaoXian.WallTex.GUID);

                    if (_tempYaoXian != null)
                    {
                        if (_tempYaoXian.GetComponent<Renderer>() != null)
                        {
                            _tempYaoXian.GetComponent<Renderer>().material.mainTexture = null;
                        }
                        DestroyImmediate(_tempYaoXian);
                    }

                    if (wallTexyaoXian != null)
                    {
                        if (wallTexyaoXian.GetComponent<Renderer>() != null)
                        {
                            wallTexyaoXian.GetComponent<Renderer>().material.mainTexture = null;
                        }
                        DestroyImmediate(wallTexyaoXian);
                    }

                    List<GameObject> tempPandingObjs = ShareMethods.GetSubGameObjectsBySubName(GlobalObject.yaoXianParent, tempYaoXian.GUID + "Panding");
                    List<GameObject> wallTexPandingObjs = ShareMethods.GetSubGameObjectsBySubName(GlobalObject.yaoXianParent, tempYaoXian.WallTex.GUID + "Panding");

                    for (int j = wallTexPandingObjs.Count - 1; j >= 0; j--)
                    {
                        GameObject tempData = wallTexPandingObjs[j];
                        if (tempData != null)
                        {
                            DestroyImmediate(tempData);
                        }
                    }

                    for (int j = tempPandingObjs.Count - 1; j >= 0; j--)
                    {
                        GameObject tempData = tempPandingObjs[j];
                        if (tempData != null)
                        {
                            DestroyImmediate(tempData);
                        }
                    }
                }
            }
            ShareMethods.shareMethods.AddLogStrMessage("deleteYaoXianTiJiaoXianDingXianByWall 4 ", false);
            GameObject tijiao1 = null;
            GameObject tijiao2 = null;
            GameObject dingx1 = null;
            GameObject dingx2 = null;

            GameObject cTijiao1 = null;
            GameObject cTijiao2 = null;

            // Same lookup as for face a, this time for face "b". Its six results are cleaned up in
            // the same way.
            ShareMethods.GetWallTiJiaoXianAndDingXian(wall.gUID, "b", out tijiao1, out tijiao2, out dingx1, out dingx2,out cTijiao1, out cTijiao2);


            if (tijiao1 != null)
            {
                if (tijiao1.GetComponent<Renderer>() != null)
                {
                    tijiao1.GetComponent<Renderer>().material.mainTexture = null;
                }
                DestroyImmediate(tijiao1);
            }

            if (dingx1 != null)
            {
                if (dingx1.GetComponent<Renderer>() != null)
                {
                    dingx1.GetComponent<Renderer>().material.mainTexture = null;
                }

                DestroyImmediate(dingx1);
            }

            if (cTijiao1 != null)
            {
                if (cTijiao1.GetComponent<Renderer>() != null)
                {
                    cTijiao1.GetComponent<Renderer>().material.mainTexture = null;
                }

                DestroyImmediate(cTijiao1);
            }

            if (tijiao2 != null)
            {
                if (tijiao2.GetComponent<Renderer>() != null)
                {
                    tijiao2.GetComponent<Renderer>().material.mainTexture = null;
                }
                DestroyImmediate(tijiao2);
            }
            if (cTijiao2 != null)
            {
                if (cTijiao2.GetComponent<Renderer>() != null)
                {
                    cTijiao2.GetComponent<Renderer>().material.mainTexture = null;
                }
                DestroyImmediate(cTijiao2);
            }

            if (dingx2 != null)
            {
                if (dingx2.GetComponent<Renderer>() != null)
                {
                    dingx2.GetComponent<Renderer>().material.mainTexture = null;
                }
                DestroyImmediate(dingx2);
            }
            ShareMethods.shareMethods.AddLogStrMessage("deleteYaoXianTiJiaoXianDingXianByWall 5 ", false);
        }
    }
    
    /// <summary>
    /// Entry point for entering the 3D view. isUseMemoryJudge chooses whether the selected room's
    /// walls are collected and unused 2D products are cleared before the coroutine starts.
    /// </summary>
    public void Go3D(bool isUseMemoryJudge)
    {
        Debug.Log("Go3D 111");
        AppCurrentMode = AppMode.NormalMode;
        ShareMethods.shareMethods.AddLogStrMessage("Go3D 11 ShareMethods.currentClickRoomGUID  = " + ShareMethods.currentClickRoomGUID ,false);
        // While a facsimile base image is being set, the method shows a toast and returns before
        // anything else changes except AppCurrentMode.
        if (facsimileStart)
        {
            ShareMethods.shareMethods.AddLogStrMessage("Go3D  begin 正在设置临摹底图 return" , false);
            CSencesController.Instance.fnNewAlertCommonToast3DToIOS("正在设置临摹底图", 0);
            return;
        }
        // A room drawing in progress is ended before the product-group check. So it ends even if
        // Go3D then returns early.
        if (isDrawRoom)
        {
            ShareMethods.shareMethods.AddLogStrMessage("Go3D  isDrawRoom ", false);
            EndDrawRoom();
        }
        if (ShareMethods.shareMethods.isAddProductGroup)
        {
            CSencesController.Instance.fnNewAlertCommonToast3DToIOS("正在设置组合", 0);
            return;
        }
        if (ShareMethods.currentProgramData.RoomList.Count >= 1)
        {
            Debug.Log("Go3D 111 aaa");
            List<RoomDto> roomDtos_Others = new List<RoomDto>();
            // Only rooms that are not null and whose DeleteStatus is not 1 count as live rooms for
            // the selection rules below.
            for (int i = 0; i < ShareMethods.currentProgramData.RoomList.Count; i++)
            {
                if (ShareMethods.currentProgramData.RoomList[i] != null && ShareMethods.currentProgramData.RoomList[i].DeleteStatus != 1)
                {
                    roomDtos_Others.Add(ShareMethods.currentProgramData.RoomList[i]);

                }
            }

            Debug.Log("Go3D 111 bbb ShareMethods.currentClickRoomGUID = " + ShareMethods.currentClickRoomGUID);
            // With more than one live room, a room must already be selected. Without one, a toast
            // is shown and the method returns.
            if (roomDtos_Others.Count > 1 && string.IsNullOrEmpty(ShareMethods.currentClickRoomGUID))
            {
                Debug.Log("Go3D 111 ccc");
                CSencesController.Instance.fnNewAlertCommonToast3DToIOS("需选中一间房间", 0);
                return;
            }

            // With exactly one live room, that room is selected automatically. For example, if
            // RoomList holds three rooms and two have DeleteStatus 1, the remaining room becomes
            // currentClickRoomGUID and goes through TapSelectRoom.
            if (roomDtos_Others.Count == 1)
            {
                Debug.Log("Go3D 111 ddd");
                ShareMethods.currentClickRoomGUID = roomDtos_Others[0].gUID;
                TapSelectRoom(roomDtos_Others[0]);
            }
        }
        else if (ShareMethods.currentProgramData.RoomList.Count == 0)
        {

            // Only an empty RoomList leads here. A list whose rooms are all deleted passes both
            // checks above and goes on with the existing selection.
            Debug.Log("Go3D 111 eee");
            ShareMethods.shareMethods.AddLogStrMessage("Go3D  return 没有封闭房间! " , false);
            CSencesController.Instance.fnNewAlertCommonToast3DToIOS("没有封闭房间", 0);
            return;
        }

        ShareMethods.shareMethods.AddLogStrMessage("Go3D ShareMethods.currentClickRoomGUID  = " + ShareMethods.currentClickRoomGUID , false);
        // _selRoom is null when no room matches the GUID. In that case the loading UI below is
        // still set, but no clearing or coroutine runs.
        RoomDto _selRoom = ShareMethods.GetRoomDtoDataByGUID(ShareMethods.currentClickRoomGUID);
        ShareMethods.currentProgramData.DisplayType = -1;
        LoadingPanel.loadingPanel.cancelType = LoadingCancelType.ShowCancle;
        Debug.Log("Go3D 222");
        CUserInterface.fnSetLoading("1");

        List<RoomWallDto> _tempUserWall = new List<RoomWallDto>();
        // The selected room's walls are read before clearAll2DDontUsedPro runs. The list is then
        // passed to the coroutine.
        if (isUseMemoryJudge)
        {
            ShareMethods.shareMethods.AddLogStrMessage("Go3D isUseMemoryJudge" , false);
            if (!string.IsNullOrEmpty(ShareMethods.currentClickRoomGUID) && _selRoom != null)
            {
                _tempUserWall = ShareMethods.shareMethods.getCurrentRoomAllWallData(_selRoom);
            }
            ShareMethods.shareMethods.clearAll2DDontUsedPro();
            CUserInterface.fnGetMemoryToIOS();
        }

        if (_selRoom != null)
        {
            // Clears the products that getRemoveProductIDsByRoom returns for the selected room.
            ShareMethods.shareMethods.clearDontUsedProByIDs(ShareMethods.shareMethods.getRemoveProductIDsByRoom(_selRoom), _selRoom);
        }
        ShareMethods.shareMethods.AddLogStrMessage("Go3D 1" , false);
        if (_selRoom != null)
        {
            // Go3DIsCreateDoorWin is emptied before each build.
            Go3DIsCreateDoorWin.Clear();

            // Each room in dontRenderRoom is cleared with the selected room kept and
            // isCreateAloneWall set to false. The list is then emptied so those rooms are not
            // cleared again on the next call.
            if (dontRenderRoom != null && dontRenderRoom.Count>0)
            {
                foreach (RoomDto _tempRoom in dontRenderRoom)
                {
                    ClearOtherRoomObj(_tempRoom, _selRoom, false);
                }
            }
            dontRenderRoom.Clear();

            mySendLogController.createU3DSingleRoomGo3DTimeLog(sendLogCheckNum.StartTime, "currentRoom = " + _selRoom.gUID);
            if (!isUseMemoryJudge)
            {
                Debug.Log("Go3D 333");
                ShareMethods.shareMethods.AddLogStrMessage("Go3D isUseMemoryJudge !isUseMemoryJudge" , false);
                // The coroutine handle is kept in go3DCoroutine so that stopGo3DCoroutine can stop
                // it. In this branch null is passed instead of a wall list.
                go3DCoroutine = StartCoroutine(Go3DByAsynchronous(isUseMemoryJudge, _selRoom, null, false, true));
            }
            else
            {
                Debug.Log("Go3D 444");
                ShareMethods.shareMethods.AddLogStrMessage("Go3D isUseMemoryJudge isUseMemoryJudge" , false);
                go3DCoroutine = StartCoroutine(Go3DByAsynchronous(isUseMemoryJudge, _selRoom, _tempUserWall, false, true));
            }
        }
        ShareMethods.shareMethods.AddLogStrMessage("Go3D END" , false);
    }

    /// <summary>
    /// Stops the running 3D build coroutine if there is one. The field is reset either way, so a
    /// second call does nothing.
    /// </summary>
    public void stopGo3DCoroutine()
    {
        if (go3DCoroutine != null)
        {
            StopCoroutine(go3DCoroutine);
        }
        go3DCoroutine = null;
    }

    /// <summary>
    /// Stops the coroutine held in readJsonCoroutine if there is one, then resets the field.
    /// </summary>
    public void stopReadJsonCoroutine()
    {
        if (readJsonCoroutine != null)
        {
            StopCoroutine(readJsonCoroutine);
        }
        readJsonCoroutine = null;
    }

    /// <summary>
    /// 创建当前房间的波打线
    /// </summary>
    /// <param name="cRoomDto"></param>
    /// <param name="is3D"></param>
    public void createCurrentRoomBoDaXian(RoomDto cRoomDto, bool is3D , bool isGo3D = false)
    {
        ShareMethods.shareMethods.AddLogStrMessage("createCurrentRoomBoDaXian state is3D =" + is3D.ToString(),false);
        if (cRoomDto.BoDaXianList != null && cRoomDto.BoDaXianList.Count > 0)
        {
            for (int i = 0; i < cRoomDto.BoDaXianList.Count; i++)
            {
                // Only entries whose DeleteStatus is exactly 0 are created. is3D and isGo3D are
                // passed on to CreateBoDaXianObj unchanged.
                if (cRoomDto.BoDaXianList[i] != null && cRoomDto.BoDaXianList[i].DeleteStatus == 0)
                {
                    DownloadAndCreateAssect.downloadAndCreateAssect.CreateBoDaXianObj(cRoomDto.BoDaXianList[i], is3D, isGo3D);
                }
            }
        }
        ShareMethods.shareMethods.AddLogStrMessage("createCurrentRoomBoDaXian end", false);
    }

    public void createCurrentRoomYaoXian(RoomDto cRoomDto)
    {
        ShareMethods.shareMethods.AddLogStrMessage("createCurrentRoomYaoXian start", false);
        //创建墙体的腰线及配件
        for (int i = 0; i < cRoomDto.WallGUIDList.Count; i++)
        {
            // RefreshYaoXian is called with true for each of the room's walls that resolves and
            // whose DeleteStatus is not 1. Walls that do not resolve are skipped.
            RoomWallDto _wallDto = ShareMethods.GetWallDataByGUID(cRoomDto.WallGUIDList[i]);
            if (_wallDto != null && _wallDto.DeleteStatus != 1)
            {
                DownloadAndCreateAssect.downloadAndCreateAssect.RefreshYaoXian(_wallDto, true);
            }
        }
        ShareMethods.shareMethods.AddLogStrMessage("createCurrentRoomYaoXian end", false);
    }
}
