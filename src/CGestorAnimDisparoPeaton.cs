using Unity.Mathematics;

/// <summary>
/// Drives a character's draw, aim and fire animation, blending an upper and a lower aiming sequence
/// by the pitch toward the target.
/// </summary>
public class CGestorAnimDisparoPeaton : ISavRWSerialise
{
    CBicho m_pBicho;

    bool m_bOk;

    TVector3 m_vPosObjetivo;

    bool m_bApuntar;

    /// <summary>
    /// m_uSecA is the main sequence. m_uSecB0 is used when the target is at or above shoulder
    /// height, and m_uSecB1 when it is below.
    /// </summary>
    uint m_uSecA;
    uint m_uSecB0;
    uint m_uSecB1;

    float m_fOrientacion;

    uint m_uFotogramaActual;

    public CGestorAnimDisparoPeaton()
    {
        m_bOk = false;
    }

    public bool Run()
    {
        float fOrientacion = CalculaOrientacion();

        TVector3 vLinea = new TVector3();
        GlobalMembers.SubVector(ref vLinea, m_vPosObjetivo, m_pBicho.m_DescPos.Posicion);
        // 0.82 of the collision height is taken as the shoulder, so a positive z means the target
        // is above it.
        vLinea.z -= (m_pBicho.GetVolColision().GetAltura() * 0.82f);

        // When a sequence has played through, it restarts from frame 0 and takes up the current
        // orientation.
        if (m_uFotogramaActual >= m_pBicho.GetAnimador().GetLongitudSecActual())
        {
            m_uFotogramaActual = 0;
            
            m_fOrientacion = fOrientacion;
        }

        // ya sea para darle la orientacion corecta o para no interpolar si es el primer fotograma
        // real o uno por encima del limite al que doy por valido el angulo
        if (m_uFotogramaActual == 0 || ((m_pBicho.GetAnimador().GetNumSecActual() != m_uSecB0 && vLinea.z >= 0) || (m_pBicho.GetAnimador().GetNumSecActual() != m_uSecB1 && vLinea.z < 0)))
        {
            if (vLinea.z >= 0)
            {
                if (m_bApuntar)
                {   // por lo general aqui solo se llega hasta el fotograma sustituto aunque crie fallos en la interpolacion al estar el brazo quieto
                    // While aiming, the blend holds at the last frame of the main sequence, so the
                    // weapon stays raised.
                    m_pBicho.GetAnimador().Anim_SetInterpolacionManual(m_uSecB0, m_uSecA, fOrientacion,
                                                                    m_pBicho.GetAnimador().GetLongitudSecuencia(m_uSecA) - 1, 1);
                }
                else
                {   // si esta yendo la secuencia no hace falta hacer la interpolacion
                    m_pBicho.GetAnimador().Anim_SetInterpolacionManual(m_uSecB0, m_uSecA, fOrientacion, m_uFotogramaActual, 1);
                }
            }
            else
            {
                if (m_bApuntar)
                {
                    m_pBicho.GetAnimador().Anim_SetInterpolacionManual(m_uSecB1, m_uSecA, fOrientacion,
                                                                    m_pBicho.GetAnimador().GetLongitudSecuencia(m_uSecA) - 1, 1);
                }
                else
                {   // si esta yendo la secuencia no hace falta hacer la interpolacion
                    m_pBicho.GetAnimador().Anim_SetInterpolacionManual(m_uSecB1, m_uSecA, fOrientacion, m_uFotogramaActual, 1);
                }
            }
        }
        else
        {   // esto no se va a usar mucho, pero se incluye por si se decide apuntar de una forma mas fina
            // The normalised frame divides by length minus one, so the last frame maps to exactly
            // 1.
            m_pBicho.GetAnimador().Anim_SetFrameAbsolutoNormalizado((float)m_uFotogramaActual / (m_pBicho.GetAnimador().GetLongitudSecActual() - 1));
        }

        if (m_bApuntar == false)
        {   //si no quiere apuntar es que quiere disparar
            m_uFotogramaActual++;
        }

        // Aiming always returns true; firing returns false once every frame has played.
        return (m_bApuntar == true || m_uFotogramaActual < m_pBicho.GetAnimador().GetLongitudSecActual());
    }

    /// <summary>
    /// Maps each draw sequence to its _Z variant and picks the matching aim sequences. It returns
    /// NOT_OK for any other sequence, or when the character lacks one of the needed sequences, but
    /// m_bOk is still set true.
    /// </summary>
    public int Init(CBicho pBicho, TVector3 vPosObj, uint uAnim, bool bApuntar = false)
    {
        int iRet;

        // Liberando
        End();

        // Borrando
        BorraVars();

        // Reservando
        iRet = Base.RET_OK;

        m_pBicho = pBicho;
        m_vPosObjetivo = vPosObj;

        m_bOk = true;

        m_uFotogramaActual = 0;

        m_uSecA = uAnim;
        m_bApuntar = bApuntar;

        if(m_pBicho.Anim_TieneSecuencia(m_uSecA))        
        {
            switch ((Sequence)m_uSecA)
            {
            case Sequence.SEC_DESENFUNDAR_FUSIL:
                m_uSecA = (uint)Sequence.SEC_DESENFUNDAR_FUSIL_Z;
                m_uSecB0 = (uint)Sequence.SEC_Z_APUNTAR_DERECHA;
                m_uSecB1 = (uint)Sequence.SEC_Z_APUNTAR_IZQUIERDA;
                break;

            case Sequence.SEC_DISPARAR_FUSIL:
                m_uSecB0 = (uint)Sequence.SEC_Z_APUNTAR_DERECHA;
                m_uSecB1 = (uint)Sequence.SEC_Z_APUNTAR_IZQUIERDA;
                break;

            case Sequence.SEC_DESENFUNDAR_PISTOLA:
                m_uSecA = (uint)Sequence.SEC_DESENFUNDAR_PISTOLA_Z;
                m_uSecB0 = (uint)Sequence.SEC_P_APUNTAR_DERECHA;
                m_uSecB1 = (uint)Sequence.SEC_P_APUNTAR_IZQUIERDA;
                break;

            case Sequence.SEC_DISPARAR_PISTOLA:
                m_uSecB0 = (uint)Sequence.SEC_P_APUNTAR_DERECHA;
                m_uSecB1 = (uint)Sequence.SEC_P_APUNTAR_IZQUIERDA;
                break;

            case Sequence.SEC_DESENFUNDAR_Z:
                m_uSecA = (uint)Sequence.SEC_DESENFUNDAR_Z_Z;
                m_uSecB0 = (uint)Sequence.SEC_Z_APUNTAR_DERECHA;
                m_uSecB1 = (uint)Sequence.SEC_Z_APUNTAR_IZQUIERDA;
                break;

            case Sequence.SEC_DISPARAR_Z:
                m_uSecB0 = (uint)Sequence.SEC_Z_APUNTAR_DERECHA;
                m_uSecB1 = (uint)Sequence.SEC_Z_APUNTAR_IZQUIERDA;
                break;

            default:
                iRet = Base.RET_FAIL;
                break;
            }
            
            // comprobando que esten las secuencias necesarias
            if (iRet == Base.RET_OK && (!m_pBicho.Anim_TieneSecuencia(m_uSecB0) || !m_pBicho.Anim_TieneSecuencia(m_uSecB1)))
            {
                iRet = Base.RET_FAIL;
            }
        }
        else
        {   // no se dispone de esa animacion
            iRet = Base.RET_FAIL;
        }

        return iRet;
    }

    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }
    
    public bool IsOk()
    {
        return m_bOk;
    }

    // de momento se asume que no se va a cambiar el tipo de apuntado una vez creado
    public void SetPosObjetivo(TVector3 vPosObj)
    {
        m_vPosObjetivo = vPosObj;
    }

    //---------------------------------------------------------------------------
    // Serialización
    //---------------------------------------------------------------------------
    public virtual int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        m_bOk = _pRW.savType(m_bOk);

        if (m_bOk)
        {
            m_pBicho = _pRW.savPtr(m_pBicho);

            m_vPosObjetivo = _pRW.savType(m_vPosObjetivo);

            m_bApuntar = _pRW.savType(m_bApuntar);

            m_uSecA = _pRW.savType(m_uSecA);
            m_uSecB0 = _pRW.savType(m_uSecB0);
            m_uSecB1 = _pRW.savType(m_uSecB1);

            m_fOrientacion = _pRW.savType(m_fOrientacion);

            m_uFotogramaActual = _pRW.savType(m_uFotogramaActual);
        }

        return Base.RET_OK;
    }

    //---------------------------------------------------------------------------
    // Metodos privados
    //---------------------------------------------------------------------------
    float CalculaOrientacion()
    {
        TVector3 vLinea = new TVector3();

        // buscando la diferencia entre el objetivo y el hombro
        GlobalMembers.SubVector(ref vLinea, m_vPosObjetivo, m_pBicho.m_DescPos.Posicion);

        // se basa en math.arctan(Y/X)
        float radio = (float)GlobalMembers.DistVectorXY(m_vPosObjetivo, m_pBicho.m_DescPos.Posicion) + 0.1f;
        // The tangent of the pitch is taken as height over horizontal distance. Adding 0.1 to the
        // distance avoids dividing by zero when the target is straight above.
        float altura = math.abs((vLinea.z - (m_pBicho.GetVolColision().GetAltura() * 0.82f)) / radio);
         
        // pasando a grados
        TAngulo tang = new TAngulo();

        tang.SetAtan(altura);
        
        // The angle is scaled to 0..1, so 90 degrees gives 1. For example, 45 degrees gives 0.5.
        float res = (float)(tang.GetGrados() / 90.0f);

        switch (m_uSecA)
        {
            // para conseguir que mire a algo lejano los pongo mirar a mas de 60 grados el maximo hacia arriba
            case (uint)Sequence.SEC_DESENFUNDAR_FUSIL_Z:
                // Multiplying by 1.5 reaches the full blend at 60 degrees, so targets steeper than
                // that are clamped to 1.
                res = (1.5f * res) < 1.0f ? (1.5f * res) : 1.0f;
                break;

            case (uint)Sequence.SEC_DESENFUNDAR_PISTOLA_Z:
                res = (1.0588236f * res) < 1.0f ? (1.0588236f * res) : 1.0f;
                break;

            case (uint)Sequence.SEC_DESENFUNDAR_Z_Z:
                res = (1.2f * res) < 1.0f ? (1.2f * res) : 1.0f;
                break;
        }

        return res;
    }

    void BorraVars()
    {
        m_pBicho = null;

        m_vPosObjetivo = TVector3.Zero;

        m_uFotogramaActual = 0;
    }

    void LiberaVars()
    {
        ;
    }
}
