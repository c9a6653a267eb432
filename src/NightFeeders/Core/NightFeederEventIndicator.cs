/*
 * Draws a small centred banner at the top of the screen while FogController reports the fog as
 * active, using only IMGUI calls from OnGUI. The styles and three one-pixel textures are created
 * lazily on the first repaint, and the textures are released in OnDestroy.
 */
using UnityEngine;

namespace NightFeeders.Core;

/// <summary>
/// Lightweight NightFeeder event banner drawn with Unity IMGUI.
/// It draws only after the Hud exists and only while the fog event is active.
/// </summary>
internal sealed class NightFeederEventIndicator : MonoBehaviour
{
    private GUIStyle _titleStyle;
    private GUIStyle _subtitleStyle;
    private GUIStyle _iconStyle;
    private Texture2D _background;
    private Texture2D _border;
    private Texture2D _iconBackground;

    /// <summary>
    /// DrawTexture stretches a one-pixel texture into a flat colour fill. Apply with
    /// makeNoLongerReadable drops the CPU-side copy.
    /// </summary>
    private static Texture2D MakePixel(Color color)
    {
        Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
        // HideAndDontSave textures are not unloaded with scenes, which is why OnDestroy destroys
        // them explicitly.
        texture.hideFlags = HideFlags.HideAndDontSave;
        texture.SetPixel(0, 0, color);
        texture.Apply(false, true);
        return texture;
    }

    private void EnsureStyles()
    {
        // GUI.skin is usable only inside OnGUI, so the styles are built on the first draw.
        if (_titleStyle != null) return;

        _background = MakePixel(new Color(0.04f, 0.035f, 0.042f, 0.87f));
        _border = MakePixel(new Color(0.56f, 0.14f, 0.09f, 0.92f));
        _iconBackground = MakePixel(new Color(0.42f, 0.085f, 0.065f, 0.96f));

        _titleStyle = new GUIStyle(GUI.skin.label);
        _titleStyle.alignment = TextAnchor.MiddleLeft;
        _titleStyle.fontStyle = FontStyle.Bold;
        _titleStyle.fontSize = 15;
        _titleStyle.normal.textColor = new Color(1.0f, 0.77f, 0.57f, 1.0f);

        _subtitleStyle = new GUIStyle(GUI.skin.label);
        _subtitleStyle.alignment = TextAnchor.MiddleLeft;
        _subtitleStyle.fontSize = 11;
        _subtitleStyle.normal.textColor = new Color(0.86f, 0.82f, 0.78f, 1.0f);

        _iconStyle = new GUIStyle(GUI.skin.label);
        _iconStyle.alignment = TextAnchor.MiddleCenter;
        _iconStyle.fontStyle = FontStyle.Bold;
        _iconStyle.fontSize = 24;
        _iconStyle.normal.textColor = Color.white;
    }

    private void OnGUI()
    {
        // Filtering to Repaint skips OnGUI's layout and input passes, which need no drawing here.
        if (Event.current == null || Event.current.type != EventType.Repaint) return;
        if (Application.isBatchMode || Player.m_localPlayer == null
            || Hud.instance == null || !FogController.IsFogActive) return;

        EnsureStyles();

        // On a 1920-pixel-wide screen the 300-wide panel starts at x 810. The background is drawn
        // one pixel inside it, so the border shows as a frame.
        Rect panel = new Rect((Screen.width - 300f) * 0.5f, 26f, 300f, 58f);
        GUI.DrawTexture(panel, _border);
        GUI.DrawTexture(new Rect(panel.x + 1f, panel.y + 1f, 298f, 56f), _background);

        Rect iconBox = new Rect(panel.x + 12f, panel.y + 9f, 39f, 39f);
        GUI.DrawTexture(iconBox, _iconBackground);
        // The sine term maps to 0..1, so alpha swings between 0.76 and 1 with a period of about
        // 2.1 seconds.
        float pulse = 0.76f + 0.24f * (0.5f + 0.5f * Mathf.Sin(Time.unscaledTime * 3f));
        _iconStyle.normal.textColor = new Color(1.0f, 0.86f, 0.65f, pulse);
        GUI.Label(iconBox, "!", _iconStyle);

        GUI.Label(new Rect(panel.x + 61f, panel.y + 8f, 226f, 23f), "NIGHTFEEDERS", _titleStyle);
        GUI.Label(new Rect(panel.x + 61f, panel.y + 29f, 228f, 20f), "THE MIST HAS ARRIVED", _subtitleStyle);
    }

    private void OnDestroy()
    {
        if (_background != null) Destroy(_background);
        if (_border != null) Destroy(_border);
        if (_iconBackground != null) Destroy(_iconBackground);
    }
}
