using UnityEngine;

public class MainCamera : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Camera cameraC = gameObject.GetComponent<Camera>();

        // ターゲットのアスペクト比
        float targetAspect = 9f / 16f;

        // 現在のアスペクト比
        float currentAspect = (float)Screen.width / Screen.height;

        // ターゲットのアスペクト比にするための係数
        float fixWidth = targetAspect / currentAspect;
        float fixHeight = currentAspect / targetAspect;

        // Half the leftover fraction centres the viewport; a 16:9 screen gives width ≈0.316 at x
        // ≈0.342.
        float fixValWidth = (1f - fixWidth) / 2f;
        float fixValHeight = (1f - fixHeight) / 2f;

        // Only one axis shrinks, so the other stays full at 1.
        if (targetAspect < currentAspect) // 横長
        {
            // rect (x, y, w, h)
            cameraC.rect = new Rect(fixValWidth, 0, fixWidth, 1);
        }
        else // 縦長
        {
            cameraC.rect = new Rect(0, fixValHeight, 1, fixHeight);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
