/*
 * Defines a bottle crate whose only state, a narcotized flag in TInfoCajaDeBotellas, is registered
 * with the creature in Attach and after loading. Init reads an optional event from
 * EVENTO_AL_ENVENENARSE. On MSG_TE_HE_NARCOTIZADO the flag is set and that event, if any, is fired
 * through GetIntendencia().LanzarEvento. The flag also chooses the grid graphic name.
 */
using System;

public class TInfoCajaDeBotellas
{
    public bool bNarcotizada;


    public int Serialise(ISavRW _pRW)
    {
        bNarcotizada = _pRW.savType(bNarcotizada);

        return Base.RET_OK;
    }


}





public class CComporCajaDeBotellas : CCompor
{

    /// <summary>
    /// Event code converted by Base.Str2Fli; 0 means no event is fired.
    /// </summary>
    private uint m_uFliEvento;

    private TInfoCajaDeBotellas m_InfoCaja = new TInfoCajaDeBotellas();


    public CComporCajaDeBotellas()
    {
    }

    public override int Init(CMsb pMsb)
    {
        End();
        BorraVars();


        int iReturn = base.Init(pMsb);

        if (iReturn == Base.RET_OK)
        {

            String sEvento = pMsb.FindKeyedStr("EVENTO_AL_ENVENENARSE", "");

            if (sEvento.Length > 0)
            {
                m_uFliEvento = Base.Str2Fli(sEvento);
            }


        }


        return iReturn;
    }


    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }


    public override void Run()
    {

    }




    public override void RecibeMensaje(int _msg, object objParam)
    {

        TMensaje eMensaje = (TMensaje)_msg;


        switch (eMensaje)
        {
            case TMensaje.MSG_TE_HE_NARCOTIZADO:

                // Each such message fires the event again, even on a crate that is already
                // narcotized.
                m_InfoCaja.bNarcotizada = true;

                // Lanzamos el evento si lo hay
                if (m_uFliEvento != 0)
                {
                    Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uFliEvento);
                }

               break;
        }

    }




    public override int Attach(CBicho pBicho)
    {

        int iReturn = base.Attach(pBicho);

        if (iReturn == Base.RET_OK)
        {

            m_pBicho.SetTipoBicho(TipoBicho.TPB_CAJADEBOTELLAS, m_InfoCaja);
        }


        return iReturn;
    }


    public override void Detach()
    {
        base.Detach();
    }





    public void BorraVars()
    {
        m_InfoCaja.bNarcotizada = false;

        m_uFliEvento = 0;
    }


    public void LiberaVars()
    {
    }










    public override void GetGfxBichoEnCuadricula(ref String pszGfx)
    {

        if (m_InfoCaja.bNarcotizada)
        {
            pszGfx = "CCajaDeBotellasNarcotizada";
        }
        else
        {
            pszGfx = "CCajaDeBotellas";
        }

    }


    public override int Serialise(ISavRW _pRW)
    {

        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {

            m_InfoCaja.Serialise(_pRW);

            m_uFliEvento = _pRW.savType(m_uFliEvento);

            // After loading, the crate info is registered with the creature again.
            if (_pRW.IsReading())
            {
                m_pBicho.SetTipoBicho(TipoBicho.TPB_CAJADEBOTELLAS, m_InfoCaja);
            }

        }

        return Base.RET_OK;
    }

}
