/*
 * Fixes the main camera to a 1280:720 aspect, about 1.778, and sets its orthographic size to 720 *
 * 0.01 / 1.44 = 5 world units of half-height.
 */
using UnityEngine;

public class Melsatro_AutoResize : MonoBehaviour
{
    // 摄像机
    private Camera mainCamera;

    /**
     * 最小调整宽度(作为基准，减少屏幕适配的运算量,如果是竖屏的时候填写的参数是高度),以2018年上线手机最小分辨率为基准1280 * 720
     */
    private static float devWidth = 1280;
    private static float devHeight = 720;
    private static float devAspect = devWidth / devHeight;

    void Start()
    {
        // 获取相机的主相机
        mainCamera = Camera.main;
        mainCamera.aspect = devAspect;
        //（屏幕高度像素*0.01/1.44 )（固定值按游戏界面的实际需求和素材资源的像素进行调整）
        mainCamera.orthographicSize = devHeight * 0.01f / 1.44f;
    }

}
