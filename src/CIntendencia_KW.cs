/*
 * Local intendencia with no state of its own. It supplies identifier 5 and passes Init, End and
 * Serialise through to the shared CIntendenciaLocal behaviour, so the mission runs entirely on
 * what the base class provides.
 */
using UnityEngine;

public class CIntendencia_KW
: CIntendenciaLocal
{
    // ==============================
    // function --- PUBLIC
    // ==============================

    public override int Init(CMsb pMsb)
    {
        int iRes = Base.RET_OK;
    
        // iRes never leaves RET_OK here, so Init always calls the base Init() and reports success.
        End();
    
        BorraVars();
    
        if (iRes == Base.RET_OK)
        {
            Init();
        }

        return iRes;
    }
    
    // --------------------------------------
    
    public override void End()
    {
        if (IsOk() == true)
        {
            LiberaVars();
        }
    }

    // --------------------------------------

    public override uint GetId()
    {
        return 5;
    }

    // --------------------------------------

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading() == true)
        {
            // On load the empty reset runs before the base data is read. Nothing else is written,
            // so this mission's save holds only the base class fields.
            BorraVars();
        }

        base.Serialise(_pRW);

        return Base.RET_OK;
    }




    // ==============================
    // function --- PRIVATE
    // ==============================

    private void BorraVars() {
        //NO_HACEN_FALTA
    }
    
    // --------------------------------------
    
    private void LiberaVars() {
        //NO_HAY_NADA_QUE_HACER
    } 




    // ==============================
    // ATRIBUTOS --- PRIVATE
    // ==============================
    //NO_HAY
    
} //de la clase CIntendencia_KW
