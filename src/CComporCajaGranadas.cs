/// <summary>
/// Grenade box with no state. Attach marks the creature TPB_CAJA_GRANADAS without info, sets
/// 524288u in its pickup flags and shows it still; messages are ignored.
/// </summary>
public class CComporCajaGranadas : CCompor
{

    public CComporCajaGranadas()
    {
    }    

    public override int Init(CMsb pMsb)
    {
        End();
        BorraVars();


        return base.Init(pMsb);



    }


    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }




    public override void RecibeMensaje(int iMensaje, object objParam)
    {
    }



    public override int Attach(CBicho pBicho)
    {
        int iReturn = base.Attach(pBicho);


        // The creature setup only happens when the base Attach returns RET_OK.
        if (iReturn == Base.RET_OK)
        {

            m_pBicho.SetTipoBicho(TipoBicho.TPB_CAJA_GRANADAS, null);
            m_pBicho.GetFlagsCogible().Set(524288u);
            m_pBicho.Anim_Quieto(true);



        }



        return iReturn;
    }


    public override void Detach()
    {
        
        base.Detach();




    }





    public void BorraVars()
    {
    }


    public void LiberaVars()
    {
    }




    public override int Serialise(ISavRW _pRW)
    {

        if (_pRW.IsReading())
        {
            BorraVars();
        }


        base.Serialise(_pRW);




        return Base.RET_OK;
    }

}
