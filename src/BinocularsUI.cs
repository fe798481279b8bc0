/*
 * Fades in an overlay with a CBicho's rank, weapon, patrol state and health, and fades it out
 * again. The first instance becomes a static singleton driven by Show and Hide. Each fade is a
 * coroutine that switches the PIP canvases and display and clears the fading flag when done.
 * Update reads that flag so it restores full alpha only when no fade is running, and it zeroes
 * alpha while a pause, load/save or inventory screen is open.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BinocularsUI : MonoBehaviour
{
    [Header("Display")]
    public GameObject m_display;

    [Header("PIP Overlays")]
    public Canvas[] m_canvasList;

    [Header("Strings")]
    public TextMeshProUGUI m_rank;
    public TextMeshProUGUI m_weapon;
    public TextMeshProUGUI m_patrol;

    [Header("Images")]
    public RectTransform m_healthBar;

    private CanvasGroup m_alphaGroup; //used to fade the entire binoculars canvas group
    private static BinocularsUI s_instance;
    private bool fading;

    public void Awake()
    {
        m_display.SetActive(false);
        m_alphaGroup = m_display.GetComponent<CanvasGroup>();

        if (s_instance == null)
        {
            s_instance = this;
        }
        else //copies of this script are created if ace returns to the same map
        {
            // Destroy(this) removes only this component, not its GameObject.
            Destroy(this);
        }
    }

    public void OnDestroy()
    {
        // Guarded so a destroyed duplicate does not clear the live singleton.
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    public static void Show(CBicho aBicho)
    {
        if (s_instance)
        {
            s_instance.Fade(true);
            // With a null bicho the panel fades in but keeps the texts from the last update.
            if (aBicho != null)
            {
                s_instance.UpdateInfo(aBicho);
            }
        }
    }

    public static void Hide()
    {
        if (s_instance)
        {
            s_instance.Fade(false);
        }
    }

    /// <summary>
    /// A new fade stops any fade still running, so the last call made sets the final state.
    /// </summary>
    public void Fade(bool aFadeUpFlag)
    {
        StopAllCoroutines();
        fading = true;
        if (aFadeUpFlag)
        {
            StartCoroutine(FadeUp(0.5f));
        }
        else
        {
            StartCoroutine(FadeDown(0.5f));
        }
    }

    IEnumerator FadeUp(float aTime)
    {
        foreach(Canvas c in m_canvasList)
        {
            c.gameObject.SetActive(true);
        }

        // Alpha is zeroed before the display turns on, so the display does not appear at full
        // opacity.
        m_alphaGroup.alpha = 0;
        m_display.SetActive(true);

        yield return new WaitForSeconds(0.2f);

        int numberOfFrames = 15;
        // After a 0.2 s wait, alpha steps through 0, 1/15 … 14/15, one step per frame; the line
        // after the loop snaps it to 1.
        for (int i = 0; i < numberOfFrames; i++)
        {
            yield return new WaitForEndOfFrame();
            m_alphaGroup.alpha = i / (float) numberOfFrames;
        }

        m_alphaGroup.alpha = 1;
        fading = false;
    }

    IEnumerator FadeDown(float aTime)
    {
        int numberOfFrames = 9;
        // Alpha steps from 1 down to 8/9 over nine frames, then the display is switched off
        // without alpha reaching 0.
        for (int i = 0; i < numberOfFrames; i++)
        {
            yield return new WaitForEndOfFrame();
            m_alphaGroup.alpha = 1-(i / (float) numberOfFrames);
        }

        m_display.SetActive(false);
        foreach(Canvas c in m_canvasList)
        {
            c.gameObject.SetActive(false);
        }
        fading = false;
    }

    //sets the UI elements to relevant information
    public void UpdateInfo(CBicho aBicho)
    {
        //info strings
        string rank = Globals.g_pGestorStrGlobal.FindString("RANG", false) + ": " + Ranges.GetStringDeRangoTraje(aBicho.GetRango());

        string weapon = Globals.g_pGestorStrGlobal.FindString("ARMA", false) + ": ";

        string patrol = Globals.g_pGestorStrGlobal.FindString("SASI", false) + ": ";
        // A direct cast: a null result skips the block, so weapon and patrol keep only their
        // labels.
        TINFO_ALESCRIPT alerta = (TINFO_ALESCRIPT)aBicho.GetInfoEspecial();

        if (alerta != null)
        {
            //weapon string logic
            if ((alerta.uFlags & 0x2) != 0)
            {
                // Bit 0x2 of uFlags picks the stored uIdArma; without it the ARMA_NULO name is
                // used. Bit 0x1 likewise picks SSAL or NSAL.
                weapon += CNomAnimArmas.GetStrGlobalArmaPorId((IdArma.Val)alerta.uIdArma);
            }
            else
            {
                weapon += CNomAnimArmas.GetStrGlobalArmaPorId(IdArma.Val.ARMA_NULO);
            }

            //patrol string logic
            if ((alerta.uFlags & 0x1) != 0)
            {
                patrol += Globals.g_pGestorStrGlobal.FindString("SSAL", false);
            }
            else
            {
                patrol += Globals.g_pGestorStrGlobal.FindString("NSAL", false);
            }
        }

        //health bar
        float health = (aBicho.GetVidaActual()) / ((float)aBicho.GetVidaInicial());
        //NOTE: cant use anchors to resize because they get so small they get ignored by the shader. we need a consistent base size.

        //assigning values
        m_rank.text = rank;
        m_weapon.text = weapon;
        m_patrol.text = patrol;

        // Width is 480 times the health fraction, so 50 of 100 gives 0.5 and a width of 240;
        // height is kept.
        Vector2 baseSize = m_healthBar.sizeDelta;
        //160 is the max width when scale = 1
        baseSize.x = 160* 3 * health;
        m_healthBar.sizeDelta = baseSize;

    }

    void Update()
    {
        if ((PauseManager.Instance() != null && PauseManager.Instance().gameObject.activeInHierarchy) ||
            (ConsoleInteractionHandler.Instance != null && ConsoleInteractionHandler.Instance.loadSaveMode) ||
            (HUD_Inventory.Instance() != null && HUD_Inventory.Instance().m_leftInventory.gameObject.activeInHierarchy))
        {
            // Only a fully shown panel is hidden, so a fade in progress is left alone.
            if (m_alphaGroup.alpha == 1)
            {
                m_alphaGroup.alpha = 0;
            }
        }
        else
        {
            // Needs fading false, so the alpha of 0 that FadeUp sets at its start is not jumped
            // straight to 1.
            if (!fading && m_alphaGroup.alpha == 0)
            {
                m_alphaGroup.alpha = 1;
            }
        }
    }

}
