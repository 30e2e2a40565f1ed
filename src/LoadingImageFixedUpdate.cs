using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 解决WebGL不支持Image.type类型为Filled问题
/// </summary>
public class LoadingImageFixedUpdate : MonoBehaviour
{
    public float fps = 30f;

	public Sprite[] sprite;
	public Image tipImage;

    // Update is called once per frame
    float time = 0;
    void Update()
    {
		//动态修改贴图
		if(tipImage.gameObject.activeSelf&&sprite.Length!=0)
		{
			time += Time.deltaTime;
			// Elapsed time picks the frame. At 30 fps, 0.5 s gives frame 15, and the index wraps
			// by the sprite count.
			int frameIndex = (int)(time * fps) % sprite.Length;
			
			//修改贴图
			if(tipImage != null)
				tipImage.sprite = sprite[frameIndex];
		}
    }
}
