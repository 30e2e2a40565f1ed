using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plain data holder on a loading box UI element; the empty Start and Update do no work.
/// </summary>
public class LoadingBoxDto : MonoBehaviour
{
    [HideInInspector]
    public bool isDownloadError;

    /// <summary>
    /// 当前对象（项目，集合，场景，其他）的id
    /// </summary>
    [HideInInspector]
    public string proID;
    [HideInInspector]
    public string guid;
    [HideInInspector]
    public bool showDeleteBtn;
    public GameObject loadingfillGObj;
    public GameObject loadingfillCoverGObj;


    private void Awake()
    {
        // Set in Awake rather than as a field initializer, so the delete button shows by default
        // even if serialized data held false; callers may clear it afterwards.
        showDeleteBtn = true;
    }

    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
