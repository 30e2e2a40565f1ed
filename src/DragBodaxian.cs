/*
 * Lets the user drag one segment of a BoDaXian outline, moving both of its end points across the
 * segment. A press records the starting hit point in the local space of GlobalObject.lines, raises
 * the shared drag flags and tints the segment. Each drag step moves the end points in the
 * BoDaXianDto and redraws with RefreshBoDaXian(_dto, false). The release redraws with true, clears
 * the flags and restores white. Nothing happens while CSencesController.Instance.IsLock2Dand3D is
 * set.
 */
using UnityEngine;

public class DragBodaxian: MonoBehaviour {
	public UnityEngine.Transform target;
	private Plane referencePlane;
	private bool isPressed; //是否拖拽

    /// <summary>
    /// Hit point at press time, used to anchor referencePlane.
    /// </summary>
    private UnityEngine.Vector3 mLastPos = UnityEngine.Vector3.zero;
    public Vector3 scale = Vector3.one;
    /// <summary>
    /// Last contact point in lines-local space, reset on press and advanced on each drag step.
    /// </summary>
    private Vector3 dragOrigin;

    void OnPress(bool pressed)
	{
        if (CSencesController.Instance.IsLock2Dand3D)
        {
            return;
        }
        isPressed = pressed;
		if (pressed)
		{
            mLastPos = UICamera.lastHit.point;
            UnityEngine.Transform t = UICamera.currentCamera.transform;
            
            //以摄像机的朝向构造一个平面，该平面与Z轴垂直
            referencePlane = new Plane(t.rotation * UnityEngine.Vector3.back, mLastPos);
            target = transform;
            DrawRoomScript.drawRoomScript.isMovePointOrWall = true;
            ShareMethods.isDragWallandPoint = true;
            // The pressed segment is tinted (1, 0.765, 0.765) and set back to white on release;
            // .material gives this renderer its own material instance, so other segments keep
            // their colour.
            GetComponent<Renderer>().material.color = new UnityEngine.Color(255 / 255.0f, 195 / 255.0f, 195 / 255.0f);

            Ray ray = ShareMethods.DiliScreenPointToRay(UnityEngine.Input.mousePosition, UICamera.mainCamera);
            RaycastHit hitInfo;
            // If the press ray misses, dragOrigin keeps its previous value.
            if (Physics.Raycast(ray, out hitInfo))
            {
                dragOrigin = GlobalObject.lines.transform.InverseTransformPoint(hitInfo.point);
            }
        }
        else
        {
            BoDaXianDto _dto = GetComponent<FurnitureInfo3D>().boDaXianDto;
            if (_dto != null)
            {
                DownloadAndCreateAssect.downloadAndCreateAssect.RefreshBoDaXian(_dto, true);
            }

            DrawRoomScript.drawRoomScript.isMovePointOrWall = false;
            ShareMethods.isDragWallandPoint = false;
            GetComponent<Renderer>().material.color = new UnityEngine.Color(255 / 255.0f, 255 / 255.0f, 255 / 255.0f);
        }
    }

    /// <summary>
    /// When dragging, calculate where the object would be and move it there.
    /// </summary>
    void OnDrag(UnityEngine.Vector2 delta)
    {
        if (CSencesController.Instance.IsLock2Dand3D)
        {
            return;
        }

        // If the ray misses, there is no contact point and the segment stays where it is.
        Vector3 contactPoint = new Vector3();
        Ray ray = ShareMethods.DiliScreenPointToRay(UnityEngine.Input.mousePosition, UICamera.mainCamera);
        RaycastHit hitInfo;
        if (Physics.Raycast(ray, out hitInfo))
        {
            contactPoint = GlobalObject.lines.transform.InverseTransformPoint(hitInfo.point);

            DrawRoomScript.drawRoomScript.followMouseGObj.transform.position = hitInfo.point;
        }
        else
        {
            return;
        }

        //下面开始在修改的内存中，重绘线条的尺寸
        BoDaXianDto _dto = GetComponent<FurnitureInfo3D>().boDaXianDto;
        if (_dto != null)
        {
            //修改点的位置
            BoDaXianWallDto _wallDto = DownloadAndCreateAssect.downloadAndCreateAssect.getBoDaXianWallDto(this.name, _dto);
            // The wall is found by this GameObject's name, and its two end points by the wall's
            // begin and end GUIDs.
            BoDaXianPointDto _fromBoDaXianPointDto = DownloadAndCreateAssect.downloadAndCreateAssect.getBoDaXianPointDto(_wallDto.BeginPointGUID, _dto);
            BoDaXianPointDto _toBoDaXianPointDto = DownloadAndCreateAssect.downloadAndCreateAssect.getBoDaXianPointDto(_wallDto.EndPointGUID, _dto);

            if (_fromBoDaXianPointDto != null)
            {
                Vector2 fromPoint = new Vector2((float)_fromBoDaXianPointDto.X, (float)_fromBoDaXianPointDto.Y);
                Vector2 toPoint = new Vector2((float)_toBoDaXianPointDto.X, (float)_toBoDaXianPointDto.Y);
                float angle = DrawRoomScript.drawRoomScript.shareMathD.anglefromLine(fromPoint, toPoint);
                float deltaMoveX = 0;
                float deltaMoveZ = 0;
                // Angles within 45 degrees of 0, 180 or 360 count as horizontal: 30 moves the Y of
                // both end points to the contact point, while 100 moves their X. Both ends get the
                // same coordinate, so the segment moves parallel to itself.
                if (angle < 45 || (angle < (45 + 180) && angle > (180 - 45)) || angle > (360 - 45))
                {//是横着的，沿Y方向移动
                    deltaMoveZ = contactPoint.y - dragOrigin.y;
                    // With dragOrigin.y at 2.0 and a contact at 2.5, the delta is 0.5 and
                    // dragOrigin.y becomes 2.5, so the next step measures from the new position.
                    dragOrigin = new Vector3(dragOrigin.x, dragOrigin.y + deltaMoveZ, dragOrigin.z);//此墙已经移动完毕了，需要重新定位起始点
                    _fromBoDaXianPointDto.Y = contactPoint.y;
                    _toBoDaXianPointDto.Y = contactPoint.y;
                }
                else
                {//是竖着的，沿X方向移动
                    deltaMoveX = contactPoint.x - dragOrigin.x;
                    dragOrigin = new Vector3(dragOrigin.x + deltaMoveX, dragOrigin.y, dragOrigin.z);
                    _fromBoDaXianPointDto.X = contactPoint.x;
                    _toBoDaXianPointDto.X = contactPoint.x;
                }
                DownloadAndCreateAssect.downloadAndCreateAssect.RefreshBoDaXian(_dto, false);
            }
        }
    }

}
