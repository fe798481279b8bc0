// The start's part of the level scene for playing with the mouse: the HUD prefab's top-right panel
// (HUD_TopRightPanel on the TopRight object that PauseScene makes: the eye button, which shows a
// soldier's view cone, and the objective tooltip), and the bottom-right panel's items (HudItem, one
// for each element its m_items names) with the action buttons' categories and pop-out arrows. Each
// with the fields its code uses, its art blank, its buttons wired as the scene wires them.
using System;
using System.Linq;
using System.Reflection;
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

        HudItems(hud.m_bottomRight);
    }

    // The action panel's categories: the weapons (TablasConsolas' weapons, the knife, the stun...),
    // the items used on the scenery, those used at once and those aimed with a second click; the
    // stances and examining (the bottom row) and the additionals. An item's pop-out slot is its place
    // in its category modulo eight, so the items one character carries (his own in KeyBindActions'
    // character groups; TU01's commando the stun, the stick and the knife) are ordered into slots of
    // their own. The interface's other elements (faces, backpack, batch, eye...) are buttons, only
    // shown or hidden.
    static readonly (HudItem.ItemCatagory category, string[] elements)[] ItemCategories = {
        (HudItem.ItemCatagory.WEAPONS, new[] { "PISTOLA", "METRALLETA", "RIFLECORTO", "RIFLE", "CUCHILLO", "GOLPEAR", "CUCHILLO_LANZABLE", "BAZOOKA",
            "GRANADA", "BOMBA_GAS", "PEGARSE_A_BICHO", "INSIGNIA", "PINTALABIOS", "LANZARTABACO", "DISPARAR_ARPON", "MOLOTOV",
            "RIFLE_ASOMADO", "LANZALLAMAS", "GOLPEAR_CON_BOTELLA", "BOMBA_HUMO" }),
        (HudItem.ItemCatagory.SCENARY, new[] { "GANZUA", "TENAZAS", "SOPLETE", "REPARAR", "ESCALA_ENROLLABLE", "GARFIO", "ESCALA_DE_SABANAS", "PALA",
            "ZODIAK", "COGER_ZODIAK", "INT_EXT_VEHICULO", "PEGARSE", "DESPEGARSE", "APVEN", "APVEN_ALIADO" }),
        (HudItem.ItemCatagory.ONEPRESS, new[] { "SENUELOON", "SENUELOOFF", "TECLADOON", "TECLADOOFF", "DISFRAZSOLDADO", "DISFRAZCABO", "DISFRAZOFICIAL",
            "DISFRAZCIVIL", "DISFRAZSOLDADOJAPO", "SUMERGIR", "EMERGER", "SALIR", "PONER_TRAJE_BUZO", "QUITAR_TRAJE_BUZO", "PONER_VESTIDONATACHA",
            "PONER_VESTIDONATACHA_JAPO", "QUITAR_VESTIDONATACHA", "PONER_TRAJENIEVE", "QUITAR_TRAJENIEVE", "PONER_TRAJE_PRESO", "QUITAR_TRAJE_PRESO",
            "ENTERRARSE", "SILBATO", "LATA_COMIDA", "LADRAR_DISTRAER", "APOSTAR_NOMAS", "ASOMAR_BUCEANDO", "DESASOMAR_BUCEANDO", "SOLTAR_A_WHISKY",
            "TRAJE_NIEVE_ALIADO", "DESPEGAR", "ATERRIZAR", "FLAUTA" }),
        (HudItem.ItemCatagory.TWOPRESS, new[] { "SENUELO", "BOMBA", "BOMBA_ACT", "MINA", "MINACONTRACARRO", "DETECTOR", "BOTIQUIN", "PRISMATICOS",
            "BOTELLA", "JERINGUILLA", "COMIDAPERRO", "COMIDAPECES", "CEPO", "CABLETRAMPA", "ESPIAMIRAR", "ESPIAIRA", "SELECCIONAR", "INTERROGAR",
            "MUNECO", "NARCOTICOS", "BOTELLA_NARCOTIZADA", "COMIDA_PERRO_NARCOTIZADA" }),
        (HudItem.ItemCatagory.STANCE, new[] { "AGACHARSE", "LEVANTARSE_NORMAL", "LEVANTARSE_SIGILO", "AGACHARSE_LEVANTARSE", "AGACHARSEM", "LEVANTARSEM" }),
        (HudItem.ItemCatagory.EXAMINE, new[] { "EXAMINAR" }),
        (HudItem.ItemCatagory.ADDITIONAL, new[] { "RADIO_RYAN", "RADIO_PARACAIDAS" }),
    };

    // The keys whose name is not the element's (the key the subinterface's key control presses).
    static readonly (string element, string key)[] ItemKeys = {
        ("GOLPEAR", "ATONTAR"), ("LANZARTABACO", "TABACO"), ("DISPARAR_ARPON", "ARPON"), ("PEGARSE_A_BICHO", "PEGARSE_BICHO"),
        ("ESCALA_DE_SABANAS", "ESCALA_SABANAS"), ("BOMBA_HUMO", "BOMBAHUMO"), ("LADRAR_DISTRAER", "LADRARDISTRAER"),
        ("COMIDA_PERRO_NARCOTIZADA", "COMIDAPERRO_NARCOTIZADA"), ("PONER_TRAJE_PRESO", "PONER_TRAJEPRESO"), ("QUITAR_TRAJE_PRESO", "QUITAR_TRAJEPRESO") };

    // The bottom-right panel's items, one for each element that m_items names (from ELEM_PISTOLA on):
    // its category and its slot in the pop-out (its place in its category, eight slots), the key its
    // button presses (JVK_BOTON_ and the element's name), blank icons; and each action button's
    // category and pop-out and pop-back arrows.
    static void HudItems(HUD_BottomRightPanel panel)
    {
        string[] names = typeof(HUD_BottomRightPanel).GetField("m_items").GetCustomAttribute<NamedArrayAttribute>().names;
        GameObject holder = Child(panel.gameObject, "Items", true);
        panel.m_items = new HudItem[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            IdElem.Val element = (IdElem.Val)(i + 1);
            string name = element.ToString().Replace("ELEM_", "");
            HudItem item = Child(holder, element.ToString(), true).AddComponent<HudItem>();
            item.m_itemInterfazID = element;
            item.m_itemCatagory = HudItem.ItemCatagory.BUTTON;
            foreach (var (category, elements) in ItemCategories)
                if (elements.Contains(name))
                {
                    item.m_itemCatagory = category;
                    item.m_itemSlot = Array.IndexOf(elements, name) % 8;
                }
            item.m_consoleItemCatagory = item.m_itemCatagory;
            item.m_consoleItemSlot = item.m_itemSlot;
            string key = ItemKeys.FirstOrDefault(k => k.element == name).key ?? name;
            item.m_virtualKey = Enum.TryParse("JVK_BOTON_" + key, out TJVKey virtualKey) ? virtualKey : TJVKey.JVK_NINGUNA;
            item.m_icon = HudSprite(element + "Icon");
            item.m_highlightIcon = HudSprite(element + "Highlight");
            item.m_consoleIcon = HudSprite(element + "Console");
            panel.m_items[i] = item;
        }

        // The pop-out (opened by a right click on an action button) shows its buttons with it, an
        // empty one drawn clear.
        HUD_ActionPanelMulti actions = panel.m_actionPanelMulti;
        panel.m_popOutPanel = actions.m_menu.gameObject;
        foreach (HUD_ActionPopupElement element in actions.m_menu.m_buttons)
            element.gameObject.SetActive(true);
        ActionButtonCategory(actions.m_WeaponButton, HudItem.ItemCatagory.WEAPONS);
        ActionButtonCategory(actions.m_scenaryButton, HudItem.ItemCatagory.SCENARY);
        ActionButtonCategory(actions.m_onePressButton, HudItem.ItemCatagory.ONEPRESS);
        ActionButtonCategory(actions.m_twoPressButton, HudItem.ItemCatagory.TWOPRESS);
    }

    static void ActionButtonCategory(HUD_MultiActionButton button, HudItem.ItemCatagory category)
    {
        button.m_catagory = category;
        Serialized(button, "popOutButton", Child(button.gameObject, "PopOut", false));
        Serialized(button, "popBackButton", Child(button.gameObject, "PopBack", false));
    }

    static Sprite HudSprite(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        sprite.name = name;
        return sprite;
    }
}
