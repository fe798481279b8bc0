// The start's part of the level scene for playing with the mouse: the HUD prefab's top-right panel
// (HUD_TopRightPanel on the TopRight object that PauseScene makes: the eye button, which shows a
// soldier's view cone, and the objective tooltip). Each with the fields its code uses, its art
// blank, its buttons wired as the scene wires them.
using Coffee.UIExtensions;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
    static void HudScene(HudComponents hud)
    {
        GameObject topRight = hud.m_topRight;
        HUD_TopRightPanel panel = topRight.AddComponent<HUD_TopRightPanel>();
        hud.GetComponent<HUD_GameToUnity>().m_topRightPanel = panel;

        // The eye button and its sprites (pressed, unpressed, highlighted; blank).
        panel.m_eyeButton = MenuButton(topRight.transform, "Eye", panel.onEyeButtonPressed);
        panel.m_eyeImage = panel.m_eyeButton.gameObject.AddComponent<Image>();
        panel.m_eyePressedSprite = HudSprite("EyePressed");
        panel.m_eyeUnPressedSprite = HudSprite("EyeUnPressed");
        panel.m_eyeHighlightedSprite = HudSprite("EyeHighlighted");
        panel.m_eyeImage.sprite = panel.m_eyeUnPressedSprite;

        // The objective tooltip: a button with its greying effect, the third of its children too.
        GameObject tooltip = MenuChild(topRight.transform, "ObjectiveTooltip");
        tooltip.AddComponent<Button>();
        tooltip.AddComponent<UIEffect>();
        MenuChild(tooltip.transform, "Icon").AddComponent<Image>();
        MenuChild(tooltip.transform, "Frame").AddComponent<Image>();
        MenuChild(tooltip.transform, "Target").AddComponent<UIEffect>();
        panel.objectiveTooltip = tooltip.AddComponent<HUD_ShowToolTipOnHover>();
        panel.objectiveTooltip.setupDirectly = true;
    }

    static Sprite HudSprite(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        sprite.name = name;
        return sprite;
    }
}
