//----------------------------------------------------------------------------------------
//  COMENTARIOS:  Componente que implementa la funcionalidad de las Boyas
//----------------------------------------------------------------------------------------

using System;
using UnityEngine;

public class CComporBoya: CCompor
{
    //TAMAÑO
    private const float HUNDIMIENTO_MAX = 23.5f;
    private const float HUNDIMIENTO_MIN = 1f;

    //ESTADO
    private float m_fAlturaHundimiento;

    //EXTRAS
    private bool m_bHundirse;
    private float m_fAceleracion;

	/// <summary>
	/// Not ready until Init succeeds, so an End call before Init does nothing here.
	/// </summary>
	public CComporBoya()
	{ 
        m_bOk = false;
	}

	// ***********************************************************************************
	// NOMBRE: Init
	// DESCRIPCIÓN: Inicializador del componente
	// PARÁMETROS: CMsb pMsb
	// ***********************************************************************************
	public override int Init(CMsb pMsb)
	{
		BorraVars();

		End();
		int iRes=0;
        
		if(iRes==0)
		{

			iRes=base.Init(pMsb  );
		}

		if(iRes!=0)
		{
			LiberaVars();
		}
		return iRes;
	}

    // ***********************************************************************************
    // NOMBRE: End
    // DESCRIPCIÓN: Terminar con todas las propiedades de esta componente antes de destruirla.
    // ***********************************************************************************
    public override void End()
	{
		if(IsOk()==true)
		{
			LiberaVars();
		}

		base.End();
    }
    
    // ***********************************************************************************
    // NOMBRE: Attach
    // DESCRIPCIÓN: Se le atacha al bicho.
    //              le asigna su tipo y lo hace pintable.
    // ***********************************************************************************
    public override int Attach(CBicho pBicho)
    {
        base.Attach(pBicho);

        // The base Attach result is ignored and the type and visibility are always set.
        m_pBicho.SetTipoBicho(TipoBicho.TPB_BOYA, null);
        m_pBicho.SetPintable(true);

        return 0;
    }

    // ***********************************************************************************
    // NOMBRE: Detach
    // DESCRIPCIÓN: Librea los recursos y atributos selectivos del bicho.
    // ***********************************************************************************
    public override void Detach()
    {
        base.Detach();
    }

    // ***********************************************************************************
    // NOMBRE: Run
    // DESCRIPCIÓN: Actualiza el comportamiento del bicho. Se ejecuta una vez
    //              por cada tick de reloj.
    // ***********************************************************************************
    public override void Run()
	{
        //ACTUALIZAMOS ALTURA
        if (m_bHundirse)
        {
            // While hit the buoy sinks 5 units per frame, up to 23.5.
            m_fAlturaHundimiento += 5f;

            if (m_fAlturaHundimiento > HUNDIMIENTO_MAX)
            {
                m_fAlturaHundimiento = HUNDIMIENTO_MAX;
            }
        }
        else
        {
            // After a hit it rises with a step that grows by 0.3 each frame (0, 0.3, 0.6 and so
            // on) until it settles at 1.
            if (m_fAlturaHundimiento - m_fAceleracion > HUNDIMIENTO_MIN)
            {
                m_fAlturaHundimiento -= m_fAceleracion;
                m_fAceleracion += 0.3f;
            }
            else
            {
                m_fAlturaHundimiento = HUNDIMIENTO_MIN;
            }
        }

        TVector3 nuevaPos = m_pBicho.GetPos();
        // The sink depth moves only the drawn position and the sort position, never the object's
        // logical position.
        nuevaPos.z -= m_fAlturaHundimiento;

        m_pBicho.Anim_FijarVisualDinamico_Ref(nuevaPos);
        m_pBicho.Anim_FuerzaPosOrdenacion(nuevaPos);
        
        //SET_FALSE
        m_bHundirse = false;
    }

    // ***************************************************************************
    // NOMBRE: RecibeMensaje
    // DESCRIPCIÓN: Recibe un mensaje externo.
    // ***************************************************************************
    public override void RecibeMensaje(int iMsg, System.Object uParam)
	{
        TMensaje mensaje = (TMensaje)iMsg;
        switch (mensaje)
		{
			case TMensaje.MSG_COLISION_DINAMICA:
                CBicho pBicho = (CBicho)uParam;
                if (pBicho != null )
                {
                    // Only vehicles make the buoy sink; other colliding objects are ignored.
                    if (pBicho.GetTipoBicho() == TipoBicho.TPB_VEHICULO)
                    {
                        m_bHundirse = true;
                        // Each vehicle hit restarts the rise from zero speed.
                        m_fAceleracion = 0.0f;
                    }
                }
				break;
		}
	}

	// ***********************************************************************************
	// NOMBRE: PostInit
	// DESCRIPCIÓN: Ejecuta unas operaciones después de inicializar en el constructor y
	//              antes de fijarlo en el motor gráfico.
	// ***********************************************************************************
	public override void PostInit()
	{
        //La boya está moviendose siempre tengo que tener esta secuencia repe
		m_pBicho.Anim_SetSecLibre( (uint)ESecLibre.ESecLibre_BOTELLAS_Y_BOYA_RELAJAR , -1.0f, 1f  );
    }

    // ***********************************************************************************
    // NOMBRE: BorraVars
    // DESCRIPCIÓN: Inicializa a valores por defecto las variables del componente
    // ***********************************************************************************
    private void BorraVars()
	{
        m_fAlturaHundimiento = HUNDIMIENTO_MIN;

        //FLAGS
        m_bHundirse = false;
        m_fAceleracion = 0;
	}

    // ***********************************************************************************
    // NOMBRE: LiberaVars
    // DESCRIPCIÓN: Libera las variables del componente
    // ***********************************************************************************
    private void LiberaVars()
	{
		
	}

	// ***********************************************************************************
	// NOMBRE: Serialise
	// DESCRIPCIÓN: Serializa los datos del componente
	// ***********************************************************************************
	public override int Serialise(ISavRW _pRW)
	{
		// Init previo a cargarnos
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		base.Serialise(_pRW);

		if (IsOk())
		{
            m_fAlturaHundimiento = _pRW.savType(m_fAlturaHundimiento);

            m_bHundirse = _pRW.savType(m_bHundirse);
            m_fAceleracion = _pRW.savType(m_fAceleracion);
        }

		// Ok
		return 0;
	}
}
