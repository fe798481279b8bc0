// The first scene's welcome panel (the Steam release's, over the main menu): an inactive holder that
// MainMenu shows on its Start, whose WelcomeHandler wakes then and hides its panel once the player
// has closed it (shown again by play time). The panel's two buttons: Close and Review; either, as it
// hides the panel, hands the selection back to the main menu's default (New Game) for the keys and the pad.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
    static void WelcomePanel(MainMenu menu, Selectable menuDefault)
    {
        GameObject welcome = new GameObject("Welcome");
        welcome.SetActive(false);
        welcome.transform.SetParent(menu.transform, false);
        WelcomeHandler handler = welcome.AddComponent<WelcomeHandler>();
        GameObject panel = MenuChild(welcome.transform, "Panel");
        Serialized(handler, "panel", panel);
        Serialized(handler, "checkByPlayTime", true);
        // Close keeps it closed and hides it; Review opens the store's review page, then closes it.
        Button close = MenuButton(panel.transform, "Close", handler.TriggerClosed);
        UnityEventTools.AddPersistentListener(close.onClick, handler.Close);
        UnityEventTools.AddPersistentListener(close.onClick, menuDefault.Select);
        Button review = MenuChild(panel.transform, "Review").AddComponent<Button>();
        UnityEventTools.AddIntPersistentListener(review.onClick, menu.OpenSocial, 5);
        UnityEventTools.AddPersistentListener(review.onClick, handler.TriggerReview);
        UnityEventTools.AddPersistentListener(review.onClick, menuDefault.Select);
        // Beside the main menu's column, right of it for the arrows and the stick.
        close.transform.position = new Vector3(1500, 0, 0);
        review.transform.position = new Vector3(1500, -60, 0);
        menu.m_welcomePanel = welcome;
    }
}
