/*
 * Lets a character cycle through the uniforms in its grid's object list. GetUniformsForCharacter
 * rebuilds the uniforms list with the items that character may wear and sets currentUniformId to
 * the one being worn. CycleUniform advances that index with wraparound and sends the matching
 * order through the character's sub-interface. currentUniformId 0 means no uniform, and k means
 * uniforms[k - 1]. Both methods end in SetUniformBichoAndName(character), which refreshes image
 * and name. ID_WHISKY and ID_WILSON are treated as never wearing a uniform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ConsoleUniform : MonoBehaviour
{

    public Image currentUniformImage;
    public CBicho currentUniformBicho;
    public TextMeshProUGUI currentUniformReadout;

    [SerializeField] private Sprite defaultUniformSprite;

    private List<CBicho> uniforms = new List<CBicho>();
    private CLinkedListPtrIterator<TInfoObjeto> m_TInfoObjeto_Iter = new CLinkedListPtrIterator<TInfoObjeto>();
    private int currentUniformId;
    public string currentUniformName;

    /// <summary>
    /// For ID_WHISKY and ID_WILSON this is NINGUNTRAJE without reading ally info; other characters
    /// report their ally info's TipoTraje.
    /// </summary>
    private TTipoTraje GetCurrentUniformForCharacter(CBicho character)
    {
        IdAliado.Val allyId = IdAliado.GetIdAliadoPorBicho(character);

        if(allyId == IdAliado.Val.ID_WHISKY || allyId == IdAliado.Val.ID_WILSON)
        {
            return TTipoTraje.NINGUNTRAJE;
        } else
        {
          return character.GetInfoAliado().TipoTraje;
        }
    }

    /// <summary>
    /// Rank of the worn suit, compared only for UNIFORME items; 0 for ID_WHISKY and ID_WILSON.
    /// </summary>
    private int GetCurrentUniformRangeForCharacter(CBicho character)
    {
        IdAliado.Val allyId = IdAliado.GetIdAliadoPorBicho(character);

        if (allyId == IdAliado.Val.ID_WHISKY || allyId == IdAliado.Val.ID_WILSON)
        {
            return 0;
        }
        else
        {
            return character.GetInfoAliado().RangoTraje;
        }
    }

    private void SetUniformBichoAndName(CBicho character)
    {
        
        // The image's parent panel is hidden while the character is not in a valid state and shown
        // otherwise; the image and name below are updated either way.
        if(!IsCharacterInValidState(character))
        {
            if(currentUniformImage.transform.parent.gameObject.activeSelf)
            {
                currentUniformImage.transform.parent.gameObject.SetActive(false);
            }
        } else if(!currentUniformImage.transform.parent.gameObject.activeSelf)
        {
            currentUniformImage.transform.parent.gameObject.SetActive(true);
        }

        // A nonzero ID shows uniforms[id - 1] with its tooltip and inventory sprite, so ID 2 shows
        // the second listed uniform. ID 0 shows the character's own tooltip with the default
        // sprite.
        if (currentUniformId > 0)
        {
            currentUniformBicho = uniforms[currentUniformId - 1];

            currentUniformName = currentUniformBicho.GetToolTip();
            Sprite spriteForUniform = HUD_Inventory.Instance().GetItemSprite(currentUniformBicho);
            currentUniformImage.sprite = spriteForUniform;
        } else
        {
            currentUniformBicho = null;
            currentUniformName = character.GetToolTip();
            currentUniformImage.sprite = defaultUniformSprite;
        }

        if (currentUniformReadout != null)
        {
            currentUniformReadout.text = currentUniformName;
        }

        if (!currentUniformImage.gameObject.activeInHierarchy)
        {
            currentUniformImage.gameObject.SetActive(true);
        }
        
    }

    /// <summary>
    /// Clears the name and readout and hides the image; no character is needed.
    /// </summary>
    public void SetUniformBichoAndName()
    {
        currentUniformName = "";
        
        if(currentUniformReadout != null)
        {
            currentUniformReadout.text = currentUniformName;
        }

        currentUniformImage.gameObject.SetActive(false);
    } 

    private bool IsCharacterInValidState(CBicho character)
    {
        IdAliado.Val allyId = IdAliado.GetIdAliadoPorBicho(character);

        if (allyId == IdAliado.Val.ID_WHISKY || allyId == IdAliado.Val.ID_WILSON)
        {
            return false;
        }

        // Valid only in FST_AGACHADO, FST_ANDANDO or FST_ENHABITACULO; any other state blocks
        // cycling and hides the panel.
        if (character.GetEstadoFisico() != CBicho.TEstadoFisico.FST_AGACHADO && character.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ANDANDO && character.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ENHABITACULO)
        {
            return false;
        }

        return true;
    }

    public void GetUniformsForCharacter(CBicho character)
    {
        IdAliado.Val allyId = IdAliado.GetIdAliadoPorBicho(character);

        // ID_WHISKY gets ID 0 and the default display; ID_WILSON returns with the display
        // untouched. For both, the uniforms list is not rebuilt.
        if(allyId == IdAliado.Val.ID_WHISKY || allyId == IdAliado.Val.ID_WILSON)
        {
            if(allyId == IdAliado.Val.ID_WHISKY)
            {
                currentUniformId = 0;
                SetUniformBichoAndName(character);
            }
            return;
        }

        currentUniformId = 0;

        // The previous character's list is dropped and its spare capacity released before
        // rebuilding.
        uniforms.Clear();
        uniforms.TrimExcess();

        CLinkedListPtr<TInfoObjeto> Lista = character.GetCuadricula().GetListaObjetos();

        for (m_TInfoObjeto_Iter.Set(Lista); !m_TInfoObjeto_Iter.IsAtEnd; m_TInfoObjeto_Iter++)
        {
            TInfoObjeto iInfo = (TInfoObjeto)m_TInfoObjeto_Iter;

            // Only TPB_UNIFORME, TPB_EQUIPO_BUCEO and TPB_TRAJEGENERICO items are candidates; the
            // checks below skip those this ally may not wear.
            if (iInfo.pBicho.GetTipoBicho() == TipoBicho.TPB_UNIFORME || iInfo.pBicho.GetTipoBicho() == TipoBicho.TPB_EQUIPO_BUCEO || iInfo.pBicho.GetTipoBicho() == TipoBicho.TPB_TRAJEGENERICO)
            {
                CBicho uniformBicho = iInfo.pBicho;

                TInfoTraje uniformInfo = (TInfoTraje)uniformBicho.GetInfoEspecial();

                // TPB_EQUIPO_BUCEO items are kept only for ID_LANCHERO, and VESTIDONATACHA only
                // for ID_NATACHA.
                if (allyId != IdAliado.Val.ID_LANCHERO && uniformBicho.GetTipoBicho() == TipoBicho.TPB_EQUIPO_BUCEO)
                {
                    continue;
                }

                if (allyId != IdAliado.Val.ID_NATACHA)
                {
                    if (uniformInfo.TipoTraje == TTipoTraje.VESTIDONATACHA)
                    {
                        continue;
                    }
                }

                // Uniform types whose enum name contains "CABO" or "OFICIAL" are kept only for
                // ID_ESPIA.
                if (allyId != IdAliado.Val.ID_ESPIA)
                {
                    if (uniformInfo.GetTipoUniformeActual().ToString().Contains("CABO"))
                    {
                        continue;
                    }
                }

                if (allyId != IdAliado.Val.ID_ESPIA)
                {
                    if (uniformInfo.GetTipoUniformeActual().ToString().Contains("OFICIAL"))
                    {
                        continue;
                    }
                }


                uniforms.Add(iInfo.pBicho);

                // A kept item that matches the worn suit type sets the ID to the list count, which
                // is its one-based index; UNIFORME items must also match the worn rank. If the
                // third kept item matches, the ID becomes 3 and uniforms[2] is shown. With several
                // matches the last wins, and with none the ID stays 0.
                if (uniformInfo.TipoTraje == GetCurrentUniformForCharacter(character))
                {

                    if(uniformInfo.TipoTraje == TTipoTraje.UNIFORME)
                    {
                        if(uniformInfo.RangoTraje == GetCurrentUniformRangeForCharacter(character))
                        {
                            currentUniformId = uniforms.Count;
                        }
                    } else
                    {
                        currentUniformId = uniforms.Count;
                    }


                }
            }
        }//end for each element in lista

        m_TInfoObjeto_Iter.End();

        SetUniformBichoAndName(character);
    }

    public void CycleUniform(CBicho character)
    {
        // Outside a valid state, the index and the worn suit are left unchanged.
        if(!IsCharacterInValidState(character))
        {
            return;
        }

        // The test equals currentUniformId < uniforms.Count, so the ID runs 0..Count and then
        // wraps. With 2 uniforms it goes 0, 1, 2, 0.
        if (currentUniformId + 1 < uniforms.Count + 1)
        {
            currentUniformId = currentUniformId + 1;
        }
        else
        {
            currentUniformId = 0;
        }

        CSubInterfaz subI = Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(character);

        TOrdenUsuario order = new TOrdenUsuario();
        order.m_Verbo = TOrdenUsuario.Verbo.Val.V_NULO;

        // Cycling back to 0 sends V_QUITAR_TRAJE and refreshes the display.
        if (currentUniformId == 0)
        {
            order.m_Verbo = TOrdenUsuario.Verbo.Val.V_QUITAR_TRAJE;

            subI.MandaOrden(order, false);

            SetUniformBichoAndName(character);
            return;
        }

        TInfoTraje uniformInfo = (TInfoTraje)uniforms[currentUniformId - 1].GetInfoEspecial();

        // Suit types map straight to a verb. For UNIFORME, the uniform kind picks
        // V_USA_DISFRAZ_CABO, V_USA_DISFRAZ_PATRULLERO for ID_UNIFORME_SOLDADO_SS,
        // V_USA_DISFRAZ_OFICIAL or V_USA_DISFRAZ_SOLDADO_JAPONES. Anything else falls back to
        // V_USA_DISFRAZ_SOLDADO, while a TipoTraje not listed leaves V_NULO in the order.
        switch (uniformInfo.TipoTraje)
        {

            case TTipoTraje.TRAJENIEVE:
                order.m_Verbo = TOrdenUsuario.Verbo.Val.V_PONTE_TRAJENIEVE;
                break;
            case TTipoTraje.TRAJEBUZO:
                order.m_Verbo = TOrdenUsuario.Verbo.Val.V_PONTE_TRAJE_BUZO;
                break;
            case TTipoTraje.TRAJEPRESO:
                order.m_Verbo = TOrdenUsuario.Verbo.Val.V_PONTE_TRAJE_PRESO;
                break;
            case TTipoTraje.VESTIDONATACHA:
                order.m_Verbo = TOrdenUsuario.Verbo.Val.V_PONTE_VESTIDONATACHA;
                break;
            case TTipoTraje.TRAJENIEVEALIADO:
                order.m_Verbo = TOrdenUsuario.Verbo.Val.V_PONTE_TRAJE_NIEVE_ALIADO;
                break;
            case TTipoTraje.UNIFORME:
                if(uniformInfo.GetTipoUniformeActual() == TTiposUniforme.ID_UNIFORME_CABO || uniformInfo.GetTipoUniformeActual() == TTiposUniforme.ID_UNIFORME_CABO_JAPO || uniformInfo.GetTipoUniformeActual() == TTiposUniforme.ID_UNIFORME_CABO_NIEVE)
                {
                    order.m_Verbo = TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_CABO;
                }
                if (uniformInfo.GetTipoUniformeActual() == TTiposUniforme.ID_UNIFORME_SOLDADO_SS)
                {
                    order.m_Verbo = TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_PATRULLERO;
                }
                if (uniformInfo.GetTipoUniformeActual() == TTiposUniforme.ID_UNIFORME_OFICIAL || uniformInfo.GetTipoUniformeActual() == TTiposUniforme.ID_UNIFORME_OFICIAL_JAPO || uniformInfo.GetTipoUniformeActual() == TTiposUniforme.ID_UNIFORME_OFICIAL_SS)
                {
                    order.m_Verbo = TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_OFICIAL;
                }
                if (uniformInfo.GetTipoUniformeActual() == TTiposUniforme.ID_UNIFORME_CANIONERO_JAPO || uniformInfo.GetTipoUniformeActual() == TTiposUniforme.ID_UNIFORME_CARCELERO_JAPO || uniformInfo.GetTipoUniformeActual() == TTiposUniforme.ID_UNIFORME_FUSILERO_JAPO || uniformInfo.GetTipoUniformeActual() == TTiposUniforme.ID_UNIFORME_JAPO_ALMIRANTE || uniformInfo.GetTipoUniformeActual() == TTiposUniforme.ID_UNIFORME_JAPO_CASCO || uniformInfo.GetTipoUniformeActual() == TTiposUniforme.ID_UNIFORME_JAPO_CURRITO || uniformInfo.GetTipoUniformeActual() == TTiposUniforme.ID_UNIFORME_JAPO_FRANCO || uniformInfo.GetTipoUniformeActual() == TTiposUniforme.ID_UNIFORME_JAPO_IGNIFUGO || uniformInfo.GetTipoUniformeActual() == TTiposUniforme.ID_UNIFORME_JAPO_INFANTE || uniformInfo.GetTipoUniformeActual() == TTiposUniforme.ID_UNIFORME_JAPO_MARINERO || uniformInfo.GetTipoUniformeActual() == TTiposUniforme.ID_UNIFORME_JAPO_RASO || uniformInfo.GetTipoUniformeActual() == TTiposUniforme.ID_UNIFORME_VIGIA_JAPO)
                {
                    order.m_Verbo = TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_SOLDADO_JAPONES;
                }
                if (order.m_Verbo == TOrdenUsuario.Verbo.Val.V_NULO)
                {
                    order.m_Verbo = TOrdenUsuario.Verbo.Val.V_USA_DISFRAZ_SOLDADO;
                }

                break;
        }


        // The display is refreshed from currentUniformId, not from any result of the order.
        subI.MandaOrden(order, false);

        SetUniformBichoAndName(character);
    }

}
