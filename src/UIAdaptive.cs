using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Picks a CanvasScaler match mode from the screen's aspect ratio against a 1334×750 reference and
/// records the canvas size in reference units; Adaptive runs once in Awake and can be called again
/// after a resize.
/// </summary>
public class UIAdaptive : MonoBehaviour
{
    public float standard_width = 1334;
    public float standard_height = 750;
    public float adjustor;
    [SerializeField] Vector2 realScaleResolution;

    public Vector2 GetRealScaleResolution()
    {
        return realScaleResolution;
    }
    
    private void Awake()
    {
        Adaptive();
    }

    public void Adaptive()
    {
        float real_width = 0;
        float real_height = 0;

        real_width = Screen.width;
        real_height = Screen.height;

        float standardAspect = standard_width / standard_height;
        float currentAspect = real_width / real_height;

        // For a screen narrower than 1334:750 (about 1.78), e.g. 4:3 at 1.33, adjustor becomes
        // 1.78 / 1.33 ≈ 1.33. Wider screens set it to 0.
        if (currentAspect < standardAspect)
        {
            adjustor = standardAspect / currentAspect;
        }
        else
        {
            adjustor = 0;
        }

        canvasScalerTemp = transform.root.GetComponent<CanvasScaler>();

        // Equal or wider screens match height, e.g. 2340×1080 (aspect ≈ 2.17) gives about
        // 1625×750; narrower ones match width, e.g. 4:3 gives 1334×1000.5.
        if (adjustor == 0)
        {
            canvasScalerTemp.matchWidthOrHeight = 1;
            realScaleResolution = new Vector2(standard_height * currentAspect, standard_height);
        }
        else
        {
            canvasScalerTemp.matchWidthOrHeight = 0;
            realScaleResolution = new Vector2(standard_width, standard_width / currentAspect);
        }
    }
    CanvasScaler canvasScalerTemp;
    /// <summary>
    /// Uses the scaler found by Adaptive, so it works only after Awake has run.
    /// </summary>
    public void SetCanvasMatchModel(float f)
    {
        canvasScalerTemp.matchWidthOrHeight = f;
    }
}
