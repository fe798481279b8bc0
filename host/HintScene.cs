// The start's part of the level scene for the tutorial's hints: the level prefab's hint areas (its
// LevelData's breadcrumbs: TU01's first hint, an area that an ally walks into), the BreadCrumbs object
// that checks the allies against them, and the hint's overlay on GameUIManager's Breadcrumb object
// (BreadcrumbUI: its canvas group, the title, picture and body with a canvas group each, and the
// previous, next and quit buttons), its art blank.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
    static void HintScene(LevelData data, GameUIManager manager)
    {
        // TU01's hint BREAD_1: an area of ESC0 (scenario 0), its half width and half height in map units.
        if (data.name == "TU01_TU01.level")
            data.m_breadCrumbs = new[] { new LevelData.BreadCrumb { m_name = "BREAD_1", m_type = LevelData.BreadCrumb.Type.AREA,
                m_centre = new TVector3(960f, 840f, 0f), m_width = 40f, m_height = 40f, m_scenarioID = 0 } };
        new GameObject("BreadCrumbs").AddComponent<BreadCrumbs>();

        // The overlay: shown by its canvas group's object (the Breadcrumb object itself) while open.
        GameObject overlay = manager.m_breadcrumb;
        BreadcrumbUI hint = overlay.AddComponent<BreadcrumbUI>();
        Serialized(hint, "mainCanvasGroup", overlay.AddComponent<CanvasGroup>());
        GameObject title = MenuChild(overlay.transform, "Title"), image = MenuChild(overlay.transform, "Image"), body = MenuChild(overlay.transform, "Body");
        Serialized(hint, "elementCgs", new[] { title.AddComponent<CanvasGroup>(), image.AddComponent<CanvasGroup>(), body.AddComponent<CanvasGroup>() });
        Serialized(hint, "titleText", title.AddComponent<TextMeshProUGUI>());
        Serialized(hint, "hintImage", image.AddComponent<Image>());
        Serialized(hint, "bodyText", body.AddComponent<TextMeshProUGUI>());
        Serialized(hint, "prevButton", HintButton(overlay, "Prev", hint.PrevPage));
        Serialized(hint, "nextButton", HintButton(overlay, "Next", hint.NextPage));
        Serialized(hint, "quitButton", MenuButton(overlay.transform, "Quit", hint.ToggleUI, ""));
    }

    // The previous and next buttons, which the arrow keys click too.
    static Button HintButton(GameObject overlay, string name, UnityEngine.Events.UnityAction call)
    {
        Button button = MenuButton(overlay.transform, name, call);
        button.gameObject.AddComponent<ButtonSelectHighlighted>();
        return button;
    }
}
