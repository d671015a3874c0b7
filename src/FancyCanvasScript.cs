/*
 * Runs the shared split-screen overlay: it keeps a divider on the left camera's right edge and
 * fades each side's damage flash. Other code raises damageLeftAmount or damageRightAmount, and
 * LateUpdate decays them and derives each image colour from its start colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class FancyCanvasScript : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is only usable once this object has awoken.
    /// </summary>
    public static FancyCanvasScript instance;
    RectTransform screenDivider;
    Image damageLeft;
    Color damageLeftStartColor;
    internal float damageLeftAmount;
    Image damageRight;
    Color damageRightStartColor;
    internal float damageRightAmount;
    private void Awake()
    {
        instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        screenDivider = transform.Find("ScreenDivider").GetComponent<RectTransform>();
        damageLeft =  transform.Find("DamageLeft").GetComponent<Image>();
        damageRight = transform.Find("DamageRight").GetComponent<Image>();
        // The authored colours are kept as the full-strength flash before the images are cleared.
        damageLeftStartColor = damageLeft.color;
        damageRightStartColor = damageRight.color;
        // Both flashes start clear; LateUpdate only recolours a side once its amount is set above
        // zero.
        damageLeft.color = new Color(0, 0, 0, 0);
        damageRight.color = new Color(0, 0, 0, 0);
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Converts the left camera's normalized right edge to pixels. Example: xMax 0.5 on a
        // 1920-wide screen puts the divider at x 960.
        screenDivider.position = new Vector2(ScreenShareRationer.instance.LeftCamera.rect.xMax * Screen.width, 0);
        if(damageLeftAmount > 0)
        {
            // Decays 0.05 per timescale unit, so a flash at 1 fades out over 20 units.
            damageLeftAmount = Mathf.Clamp01(damageLeftAmount - 0.05f * RootScript.timescale);
            // At amount 0 the colour is half-brightness with zero alpha, so the last frame of the
            // fade leaves the image invisible.
            damageLeft.color = Color.Lerp(new Color(damageLeftStartColor.r * 0.5f, damageLeftStartColor.g * 0.5f, damageLeftStartColor.b * 0.5f, 0), damageLeftStartColor, damageLeftAmount);
        }
        if(damageRightAmount > 0)
        {
            damageRightAmount = Mathf.Clamp01(damageRightAmount - 0.05f * RootScript.timescale);
            damageRight.color = Color.Lerp(new Color(damageRightStartColor.r * 0.5f, damageRightStartColor.g * 0.5f, damageRightStartColor.b * 0.5f, 0), damageRightStartColor, damageRightAmount);
        }
    }
}
