/*
 * Shows a link as a QR code under a title. InitializeQC sets the title, encodes the text with
 * ZXing into a texture of about 256 pixels and opens the panel. Each read of Instance goes through
 * UIManger.OpenPanel.
 */
using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.QrCode;

/// <summary>
/// 二维码：把链接生成二维码显示
/// </summary>
public class QrCodeManger : UIView
{
    public static QrCodeManger Instance => UIManger.Instance.OpenPanel<QrCodeManger>();

    public RawImage QRImage;
    public Text TitleText;
    public Button CloseBtn;

    public override void Init()
    {
        CloseBtn.onClick.AddListener(Close);
    }

    public void InitializeQC(string url, string title)
    {
        TitleText.text = title;
        QRImage.texture = CreateQRCode(url, 256);
        Open();
    }

    private static Texture2D CreateQRCode(string content, int size)
    {
        BarcodeWriterPixelData writer = new BarcodeWriterPixelData
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new QrCodeEncodingOptions { Width = size, Height = size, Margin = 1, CharacterSet = "UTF-8" },
        };
        ZXing.Rendering.PixelData pixelData = writer.Write(content);
        // The array is sized from the rendered pixelData rather than from size, so it always
        // matches what ZXing drew.
        Color32[] colors = new Color32[pixelData.Width * pixelData.Height];
        for (int y = 0; y < pixelData.Height; y++)
        {
            for (int x = 0; x < pixelData.Width; x++)
            {
                // 像素数据自上而下，贴图自下而上
                int i = ((pixelData.Height - 1 - y) * pixelData.Width + x) * 4;
                // Pixels holds four bytes per pixel with blue first, so bytes i+2, i+1 and i
                // become red, green and blue, and alpha is forced opaque. Example: at height 256,
                // texture row 0 reads pixel row 255.
                colors[y * pixelData.Width + x] = new Color32(pixelData.Pixels[i + 2], pixelData.Pixels[i + 1], pixelData.Pixels[i], 255);
            }
        }
        Texture2D texture = new Texture2D(pixelData.Width, pixelData.Height);
        texture.SetPixels32(colors);
        // Apply uploads the written pixels; without it the texture would not show the code.
        texture.Apply();
        return texture;
    }
}
