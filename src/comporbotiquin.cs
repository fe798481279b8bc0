//----------------------------------------------------------------------------------------
//  COMENTARIOS:  Componente que implementa la funcionalidad de los Botiquines
//----------------------------------------------------------------------------------------
using System;
using System.Globalization;
using UnityEngine;

public class TInfoBotiquin : IInventoryItem
{
	public uint iCantDeDosis;

	public uint GetInventoryCount()
	{
		return iCantDeDosis;
	}

    public int Serialise( ISavRW _pRW )
	{
        iCantDeDosis = _pRW.savType( iCantDeDosis );

        // Ok
        return 0;
    }
};

public class CComporBotiquin : CCompor
{
    TInfoBotiquin m_InfoBotiquin = new TInfoBotiquin();
    public CComporBotiquin() {}

    public override int Init( CMsb pMsb )
    {
        int iRes = base.Init( pMsb );

        // Todo OK?
        if( iRes == 0 )
        {
			// CANT_DE_DOSIS
			m_InfoBotiquin.iCantDeDosis = (uint)pMsb.FindKeyedInt("CANT_DE_DOSIS", 0);
			// The value is unsigned, so this only catches zero; a negative value in the data wraps
			// to a large number and is clamped later in PostInit.
			if( m_InfoBotiquin.iCantDeDosis <= 0 )
			{
				m_InfoBotiquin.iCantDeDosis = 1;
			}
        }

        // Fin
        return iRes;
    }

    public override void PostInit()
    {
		// Dose count is capped at the fusion maximum for medkits, which is also the denominator
		// shown in GetFraseNumeritoEnCuad.
		if (m_InfoBotiquin.iCantDeDosis > TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_BOTIQUIN))
		{
			m_InfoBotiquin.iCantDeDosis = TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_BOTIQUIN);
		}

		if (m_InfoBotiquin.iCantDeDosis <= 0)
		{
			m_InfoBotiquin.iCantDeDosis = 1;
		}
    }

    // ***********************************************************************************
    // NOMBRE: Attach
    // DESCRIPCIÓN: Se le atacha al bicho.
    //              lo marca para que el personaje le pueda coger.
    // ***********************************************************************************
    public override int Attach( CBicho pBicho )
    {
        // Ok?
        if( base.Attach( pBicho ) == 0 )
        {
            m_pBicho.SetTipoBicho( TipoBicho.TPB_BOTIQUIN, m_InfoBotiquin );
            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_BOTIQUIN);
        }

        // Ok
        return 0;
    }

    // ***********************************************************************************
    // NOMBRE: Detach
    // DESCRIPCIÓN: Librea los recursos y atributos selectivos del bicho.
    // ***********************************************************************************
    public override void Detach()
    {
        m_pBicho.SetTipoBicho( TipoBicho.TPB_NULL, null );
        m_pBicho.GetFlagsCogible().Clear(CBicho.TFlagsCoger.FC_BOTIQUIN);
        base.Detach();
    }
    // ****************************************************************************
    // NOMBRE: RecibeMensaje
    // DESCRIPCIÓN: Recibe el mensaje que indica que el personaje ha cogido una cura.
    // CRITERIO: Al coger una cura, se descuenta una dosis del botiquín
    // ******************************************************************************
    public override void RecibeMensaje( int iMensaje, System.Object objParam )
    {
        TMensaje msgId = (TMensaje)iMensaje;

        if( msgId == TMensaje.MSG_COJO_UNA_CURA )
        {
            // Never goes below zero; an empty medkit stays at zero instead of wrapping.
            if( m_InfoBotiquin.iCantDeDosis > 0 )
            {
                m_InfoBotiquin.iCantDeDosis--;
            }
        }
    }    
    // *****************************************************************************
    // NOMBRE: BorraVars
    // DESCRIPCIÓN: Inicializa a valores por defecto las variables del componente
    // *****************************************************************************
    public void BorraVars()
    {
        m_InfoBotiquin.iCantDeDosis = 0;    
    }
    // *****************************************************************************
    // NOMBRE: LiberaVars
    // DESCRIPCIÓN: Libera los recursos del componente
    // *****************************************************************************
    public void LiberaVars()
    {
    }

    public override bool GetFraseNumeritoEnCuad( ref string pszNum, int iLongSz )
    {
        // Shown as "current/max", for example "3/5".
        pszNum = string.Format( CultureInfo.InvariantCulture, "{0:D}/{1:D}", m_InfoBotiquin.iCantDeDosis, TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_BOTIQUIN) );

        return true;
    }

	// ***********************************************************************************
	// NOMBRE: Serialise
	// DESCRIPCIÓN: Serializa los datos del componente
	// ***********************************************************************************
	public override int Serialise( ISavRW _pRW )
	{
	    // Clearing before reading means that a save without the component data leaves zero doses.
	    if( _pRW.IsReading() )
	    {
		    BorraVars();
	    }

		base.Serialise(_pRW);

		if( IsOk() )
		{
			m_InfoBotiquin.Serialise(_pRW);
			// Registered again after loading so that the object type points at this instance's
			// dose info.
			m_pBicho.SetTipoBicho( TipoBicho.TPB_BOTIQUIN, m_InfoBotiquin );
		}

		// Ok
		return 0;
	}
};
