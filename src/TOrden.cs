/// <summary>
/// Holds one order of a given type plus every parameter any order type might use, leaving unused
/// ones at their reset values. Each constructor first calls BorraVars and then fills only the
/// fields its overload takes. Orders are compared field by field through the == and != operators or
/// memcmp. CopyFrom and Serialise walk the same eleven fields, with the nested position, target and
/// pose objects handled through their own methods.
/// </summary>
public class TOrden
{
    /// <summary>
    /// Values run from 0 in declaration order, and Serialise stores them as a single byte.
    /// </summary>
    public enum TTipoOrden
    {
        NINGUNA,

        HAZTE_INVISIBLE,                // NO USADO
        HAZTE_VISIBLE,                         // NO USADO

        DISTRAETE,

        VE_A_PUNTO,
        VE_A_TARGET,
        PASA_POR_TRANSFER,
        VE_A_PUNTO_EN_FORMACION,
        VE_A_PUNTO_Y_ENCARA,

        ENFUNDA,

        MIRA_ALREDEDOR,
        ENCARA_ANGULO,                 // NO USADO
        ENCARA_POSICION,               // NO USADO

        ATIENDE_CADAVER,
        DISPARA_FOGUEO,                   // si bicho no tiene pistola

        CAMBIA_POSTURA,

        DEJA_LO_QUE_HACES,

        SE_FANTASMA,                  // NO USADO
        DEJA_DE_SER_FANTASMA,      // NO USADO

        APUNTA,
        APUNTA_QUIETO,
        APUNTA_CON_RETARDO,
        DISPARA,
        DETEN,
        ESPERA,
        BUSCA,
        PATEA,
        ECHA_BULLA,
        SAL_DE_HABITACULO,
        ESCANEA,
        DEJA_DE_ESCANEAR,
        COGE,

        MIRA_FACIL_TARGET,              // mirar a target durante unos segundos
        POSE_COSTUMBRISTA,
        ACTIVA_LA_CACHE,

        GRITAR_ALARMA,

        ENTRA_EN_CARCEL,

        DEJAS_DE_ESTAR_DETENIDO,

        /// <summary>
        /// Sits after the last real type, so its value is the number of order types.
        /// </summary>
        NUM_ORDENES
    }

    TTipoOrden Tipo;
    public TDescriptorPosicion DescPos = new TDescriptorPosicion();
    public TAngulo Ang;
    /// <summary>
    /// Set by the uint constructors and consumed through GetTiempoDec.
    /// </summary>
    uint uTiempo;
    CGestorEstadosLogicos.TEstadoLogico Postura;
    float fVel;
    bool bCorriendo;
    public CBicho pBicho;
    int iValor;  // utilizado para el mensaje Orden con tipo generico

    /// <summary>
    /// Created once per order and filled by CopyFrom or Init, so the instance itself is never
    /// replaced.
    /// </summary>
    CTargetVisto Target = new CTargetVisto();
    TPoseCostumbrista Pose = new TPoseCostumbrista();

    public TOrden()
    {
        BorraVars();
    }

    public TTipoOrden GetTipo()
    {
        return Tipo;
    }
    public CBicho GetBicho()
    {
        return pBicho;
    }
    public TDescriptorPosicion GetpDescPos()
    {
        return DescPos;
    }
    public TDescriptorPosicion GetDescPos()
    {
        return GetpDescPos();
    }
    public CTargetVisto GetpTarget()
    {
        return Target;
    }
    public CTargetVisto GetTarget()
    {
        return GetpTarget();
    }
    public CGestorEstadosLogicos.TEstadoLogico GetPostura()
    {
        return Postura;
    }
    public bool GetCorriendo()
    {
        return bCorriendo;
    }
    public float GetVel()
    {
        return fVel;
    }
    public int GetValor()
    {
        return iValor;
    }
    /// <summary>
    /// Returns the value before decrementing it. For example, with uTiempo at 3 the call returns 3
    /// and leaves 2. At 0 it returns 0 and wraps the field to uint.MaxValue.
    /// </summary>
    public uint GetTiempoDec()
    {
        return uTiempo--;
    }
    public TAngulo GetAngulo()
    {
        return Ang;
    }
    public TPoseCostumbrista GetpPose()
    {
        return Pose;
    }

    /// <summary>
    /// Uses 'is null' because writing == null here would call this operator again. Two null orders
    /// are equal, and a null order never equals a non-null one.
    /// </summary>
    public static bool operator ==(TOrden ord1, TOrden ord2)
    {
        if (ord1 is null)
            return ord2 is null;
        if (ord2 is null)
            return false;
        // pBicho is compared by reference, so two orders aimed at different creature objects
        // differ even when every other field matches.
        if ((ord1.Tipo == ord2.Tipo) &&
            (ord1.Ang.GetValorBruto() == ord2.Ang.GetValorBruto()) &&
            (ord1.uTiempo == ord2.uTiempo) &&
            (ord1.Postura == ord2.Postura) &&
            (ord1.DescPos.memcmp(ord2.DescPos) == 0) &&
            (ord1.fVel == ord2.fVel) &&
            (ord1.bCorriendo == ord2.bCorriendo) &&
            (ord1.pBicho == ord2.pBicho) &&
            (ord1.Target.memcmp(ord2.Target) == 0) &&
            (ord1.Pose.memcmp(ord2.Pose) == 0) &&
            (ord1.iValor == ord2.iValor))
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Defined as the exact negation of ==, so both operators keep the same null and field rules.
    /// </summary>
    public static bool operator !=(TOrden ord1, TOrden ord2)
    {
        return !(ord1 == ord2);
    }

    /// <summary>
    /// Reads or writes in place depending on _pRW. The order of these calls is the saved format, so
    /// loading needs the same sequence. Tipo goes through a byte, and Postura goes through a uint
    /// cast and back.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        Tipo = (TTipoOrden)_pRW.savType((byte)Tipo);
        Ang = _pRW.savType(Ang);
        uTiempo = _pRW.savType(uTiempo);
        Postura = (CGestorEstadosLogicos.TEstadoLogico)_pRW.savType((uint)Postura);
        DescPos.Serialise(_pRW);
        fVel = _pRW.savType(fVel);
        bCorriendo = _pRW.savType(bCorriendo);
        iValor = _pRW.savType(iValor);

        // The creature is stored through savPtr rather than as a value, after all the plain
        // fields.
        pBicho = _pRW.savPtr(pBicho);

        Target.Serialise(_pRW);
        Pose.Serialise(_pRW);

        return 0;
    }

    /// <summary>
    /// Copies the nested position, target and pose into this order's own instances rather than
    /// taking aSrc's references. aSrc must not be null.
    /// </summary>
    public void CopyFrom(TOrden aSrc)
    {
        Tipo = aSrc.Tipo;
        Ang = aSrc.Ang;
        uTiempo = aSrc.uTiempo;
        Postura = aSrc.Postura;
        DescPos.CopyFrom(aSrc.DescPos);
        fVel = aSrc.fVel;
        bCorriendo = aSrc.bCorriendo;
        pBicho = aSrc.pBicho;
        Target.CopyFrom(aSrc.Target);
        Pose.CopyFrom(aSrc.Pose);
        iValor = aSrc.iValor;
    }

    /// <summary>
    /// Every constructor runs this first. The field initializers for DescPos, Target and Pose have
    /// already run by then, so those objects exist to be reset.
    /// </summary>
    void BorraVars()
    {
        Tipo = TTipoOrden.NINGUNA;
        Ang = TAngulo.c_ZeroAng;
        uTiempo = 0;
        Postura = CGestorEstadosLogicos.TEstadoLogico.EL_INVALIDO;
        DescPos.DP_NULL();
        fVel = 0;
        bCorriendo = false;
        pBicho = null;
        Target.Init();
        Pose.Borravars();
        iValor = 0;
    }

    public TOrden(TTipoOrden _Tipo)
    {
        BorraVars();
        Tipo = _Tipo;
    }

    public TOrden(TTipoOrden _Tipo, TDescriptorPosicion _pDescPos)
    {
        BorraVars();
        Tipo = _Tipo;
        DescPos.CopyFrom(_pDescPos);
    }
    public TOrden(TTipoOrden _Tipo, CBicho _pBicho)
    {
        BorraVars();
        Tipo = _Tipo;
        pBicho = _pBicho;
    }
    public TOrden(TTipoOrden _Tipo, TAngulo _Ang)
    {
        BorraVars();
        Tipo = _Tipo;
        // BorraVars has just set Ang to c_ZeroAng, and Set then overwrites it with the given
        // angle.
        Ang.Set(_Ang);
    }
    public TOrden(TTipoOrden _Tipo, TDescriptorPosicion _pDescPos, TAngulo _Ang)
    {
        BorraVars();
        Tipo = _Tipo;
        DescPos.CopyFrom(_pDescPos);
        Ang.Set(_Ang);
    }
    public TOrden(TTipoOrden _Tipo, TDescriptorPosicion _pDescPos, TAngulo _Ang, float _fVel, bool _bCorriendo, CGestorEstadosLogicos.TEstadoLogico _Postura)
    {
        BorraVars();
        Tipo = _Tipo;
        DescPos.CopyFrom(_pDescPos);
        fVel = _fVel;
        bCorriendo = _bCorriendo;
        Postura = _Postura;
        Ang.Set(_Ang);
    }
    public TOrden(TTipoOrden _Tipo, TDescriptorPosicion _pDescPos, float _fVel, bool _bCorriendo, CGestorEstadosLogicos.TEstadoLogico _Postura)
    {
        BorraVars();
        Tipo = _Tipo;
        DescPos.CopyFrom(_pDescPos);
        fVel = _fVel;
        bCorriendo = _bCorriendo;
        Postura = _Postura;
    }
    public TOrden(TTipoOrden _Tipo, CBicho _pBicho, float _fVel, bool _bCorriendo, CGestorEstadosLogicos.TEstadoLogico _Postura)
    {
        BorraVars();
        Tipo = _Tipo;
        pBicho = _pBicho;
        fVel = _fVel;
        bCorriendo = _bCorriendo;
        Postura = _Postura;
    }
    public TOrden(TTipoOrden _Tipo, CTargetVisto _Target, float _fVel, bool _bCorriendo, CGestorEstadosLogicos.TEstadoLogico _Postura)
    {
        BorraVars();
        Tipo = _Tipo;
        Target.CopyFrom(_Target);
        fVel = _fVel;
        bCorriendo = _bCorriendo;
        Postura = _Postura;
    }
    public TOrden(TTipoOrden _Tipo, CTargetVisto _Target, float _fVel, bool _bCorriendo, CGestorEstadosLogicos.TEstadoLogico _Postura, TDescriptorPosicion _pDescPos)
    {
        BorraVars();
        Tipo = _Tipo;
        Target.CopyFrom(_Target);
        fVel = _fVel;
        bCorriendo = _bCorriendo;
        Postura = _Postura;
        DescPos.CopyFrom(_pDescPos);
    }
    public TOrden(TTipoOrden _Tipo, CGestorEstadosLogicos.TEstadoLogico _Postura)
    {
        BorraVars();
        Tipo = _Tipo;
        Postura = _Postura;
    }
    public TOrden(TTipoOrden _Tipo, CTargetVisto _Target)
    {
        BorraVars();
        Tipo = _Tipo;
        Target.CopyFrom(_Target);
    }
    public TOrden(TTipoOrden _Tipo, CTargetVisto _Target, uint _uTiempo)
    {
        BorraVars();
        Tipo = _Tipo;
        Target.CopyFrom(_Target);
        uTiempo = _uTiempo;
    }
    /// <summary>
    /// Overload resolution picks this constructor only for a uint argument. A plain int literal
    /// such as 5 binds to the int overload below and lands in iValor, so a time needs a suffix such
    /// as 5u.
    /// </summary>
    public TOrden(TTipoOrden _Tipo, uint _uTiempo)
    {
        BorraVars();
        Tipo = _Tipo;
        uTiempo = _uTiempo;
    }
    public TOrden(TTipoOrden _Tipo, int _iValor)
    {
        BorraVars();
        Tipo = _Tipo;
        iValor = _iValor;
    }
    public TOrden(TTipoOrden _Tipo, TPoseCostumbrista _pPose)
    {
        BorraVars();
        Tipo = _Tipo;
        Pose.CopyFrom(_pPose);
    }


    /// <summary>
    /// Returns 0 when all eleven fields match and -1 otherwise, never a positive value, so the
    /// result says only whether two orders are the same. It is not an ordering. The angle is
    /// compared through m_uiValor directly, where == uses GetValorBruto.
    /// </summary>
    public int memcmp(TOrden anOther)
    {
        if (( Tipo == anOther.Tipo) &&
            ( Ang.m_uiValor == anOther.Ang.m_uiValor) &&
            ( uTiempo == anOther.uTiempo) &&
            ( Postura == anOther.Postura) &&
             (DescPos.memcmp(anOther.DescPos) == 0) &&
             ( fVel == anOther.fVel) &&
             ( bCorriendo == anOther.bCorriendo) &&
             ( iValor == anOther.iValor ) &&
             ( pBicho == anOther.pBicho ) &&
             ( Target.memcmp(anOther.Target) == 0 ) &&
             ( Pose.memcmp(anOther.Pose) == 0 ) ) 
        {
            return 0;
        }

        return -1;
	}
};
